/*
 * Shows bubble tips that point the user to CME permission pages and opens that page when the tip's
 * button is clicked. Each show, click and close is reported to WeldalioBratenor with fixed event
 * ids. When a tip closes, a personal-center config key is set to "false". The free-trial tip
 * chooses its page from the first realtime permission the user lacks. The stock-page tip uses the
 * sid of the security's market, and only one stock-page tip is tracked at a time through a static
 * field.
 */
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Sdk.WebIntegration.CefBrowser;
using Weldalio.UI;
using Weldalio.UI.Attach;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.CMEBusiness
{
    public class CMEOperationTip
    {
        /// <summary>
        /// The stock-page tip shown most recently, so HideTip or the next call can close it.
        /// </summary>
        private static MildTip _stockOperationTip;

        /// <summary>
        /// The tip is shown only if at least one of the four realtime permissions is missing and
        /// the server reports the trial as unused. Because &amp;&amp; short-circuits, users holding
        /// all four permissions cause no request.
        /// </summary>
        public static async void ShowFreeTrialTip(FrameworkElement target)
        {
            var showable = !(NewProtocol.CurrentToken.AuthPassport.IsCBOTRealtime() && 
                             NewProtocol.CurrentToken.AuthPassport.IsNYMEXRealtime() && 
                             NewProtocol.CurrentToken.AuthPassport.IsCOMEXRealtime() && 
                             NewProtocol.CurrentToken.AuthPassport.IsCMERealtime()) &&
                           await CMEAccess.Instance.IsTrialedFreeCMEAccessAsync() == CMETrialType.Untrialed;
            if (showable)
            {
                var freeTrialTip = new MildTip(target)
                {
                    TextKey = "CME.PartialTrialTip",
                    DirectionType = DirectionType.Top,
                    TipTypeKey = TipIconType.Hot,
                    CloseType = BubbleCloseType.Clock | BubbleCloseType.ClickClose | BubbleCloseType.SideMouseLeave,
                    Offset = (0d, 90d),
                    OperationButton = new WeldalioLinkButton { ContentKey = "CME.TrialClaimImmediate" }
                };
                freeTrialTip.OperationButton.Click += (s, e) =>
                {
                    freeTrialTip.CloseTip();
                    WeldalioBratenor.Current.SendActionNew(28921, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                                            "期货", "境外交易所", "外盘期货连续", "芝商所权益免费领取", "立即领取");
                    ShowImmdiateTrialPage();
                };
                freeTrialTip.OpenTip();
                WeldalioBratenor.Current.SendShow(28922, "期货", "境外交易所", "外盘期货连续", "芝商所权益免费领取");
                // Closing records the trial tip as dismissed under its config key and sends the
                // close event.
                freeTrialTip.Closed += (s, e) =>
                {
                    personal_center.instance.SetValue("CME/CME_TRIAL_TABLE", "false", false);
                    WeldalioBratenor.Current.SendActionNew(28923, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                                            "期货", "境外交易所", "外盘期货连续", "芝商所权益免费领取", "关闭");
                };
            }
        }
        /// <summary>
        /// Guests get the sign-in message instead of a page. Otherwise the claim page opens with
        /// renew off and the sid from GetSid.
        /// </summary>
        private static void ShowImmdiateTrialPage()
        {
            if (NewProtocol.CurrentToken.IsGuest)
            {
                Helpers.ShowGuestUserMessageBox();
                return;
            }
            var webWindow = WebWindowControl.OpenWebWindow(
                WebKeys.CMEPermission,
                CMEAccess.Instance.GetCMEReceiveUrl(false, "WeldalioPcFree", CMEAccess.GetSid()));
            webWindow?.Show();
        }

        /// <summary>
        /// Any earlier tip is closed first, so at most one stock-page tip stays open.
        /// </summary>
        public static void StockPageOperationTip(FrameworkElement target, Weldalio.Core.Security security, string source, string operationKey, string tipKey,
                                                        string tipText, string bratenorStr, string bratenorAction, string configStr,
                                                        TipIconType tipIconType = TipIconType.NoIcon)
        {
            HideTip();
            var stockOperationTip = new MildTip(target)
            {
                DirectionType = DirectionType.Top,
                TipTypeKey = tipIconType,
                CloseType = BubbleCloseType.Clock | BubbleCloseType.ClickClose | BubbleCloseType.SideMouseLeave,
                Offset = (0d, 120d),
                OperationButton = new WeldalioLinkButton { ContentKey = operationKey }
            };
            _stockOperationTip = stockOperationTip;
            // Both text sources are optional. The key is assigned after the literal text, so when
            // both are given, TextKey is set last.
            if (!string.IsNullOrEmpty(tipText))
            {
                _stockOperationTip.Text = Theme.Languages.GetCurrentLanguageText(tipText);
            }
            if (!string.IsNullOrEmpty(tipKey))
            {
                _stockOperationTip.TextKey = tipKey;
            }
            _stockOperationTip.OperationButton.Click += (s, e) =>
            {
                _stockOperationTip?.CloseTip();
                WeldalioBratenor.Current.SendActionNew(28917, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                                            "个股", "图表", "分时", bratenorStr, bratenorAction);
                if (NewProtocol.CurrentToken.IsGuest)
                {
                    Helpers.ShowGuestUserMessageBox();
                    return;
                }
                // The renewal page opens only for markets in CME_MARKET_TO_SID. Securities of
                // other markets close the tip and send the event without opening anything.
                if (CMEAccess.Instance.CME_MARKET_TO_SID.TryGetValue(security.Market, out var sid))
                {
                    var webWindow = WebWindowControl.OpenWebWindow(
                                WebKeys.CMEPermission,
                                CMEAccess.Instance.GetCMEReceiveUrl(true, source, sid));
                    webWindow?.Show();
                }
            };
            _stockOperationTip.OpenTip();
            WeldalioBratenor.Current.SendShow(28919, "个股", "图表", "分时", bratenorStr);
            // When the tip closes, the caller-supplied config key is set to "false".
            _stockOperationTip.Closed += (s, e) =>
            {
                personal_center.instance.SetValue(configStr, "false", false);
                WeldalioBratenor.Current.SendActionNew(28918, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown,
                                            "个股", "图表", "分时", bratenorStr, "关闭");
            };
        }

        /// <summary>
        /// Safe to call when no tip is shown. Clearing the field also stops the next call from
        /// closing a tip that is already gone.
        /// </summary>
        public static void HideTip()
        {
            _stockOperationTip?.CloseTip();
            _stockOperationTip = null;
        }
    }
}
