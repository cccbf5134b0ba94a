/*
 * A chart context-menu item for the per-account buy/sell marks on candles. When the menu opens, it
 * is enabled only for suitable securities and periods, and its check state is read from the switch
 * stored for the current broker account. Clicking while the switch is on turns it off, raises
 * BSMarkSwitchChanegd and sends a tracking action, then stops. Otherwise the click sends a
 * tracking action with a different last argument when an account exists. In every other case it
 * posts a FishingWindow / PostionManage command to the futures helper.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization;
using Weldalio.UI; using Weldalio.UI.Controls;
using Jalsavan.Sdk;
using Weldalio.Sdk.FuturePro;
using Weldalio.Bratenor;
using Flight.API;

namespace Weldalio.CompositeControl
{
    public class CandleBSMarkMenuItem : MultipleSelectMenuItem, IMenuItem
    {
        private string _headerTextKey = "Candle.BSMark";
        public string HeaderTextKey
        {
            get { return _headerTextKey; }
            set
            {
                _headerTextKey = value;
                // Every key change is passed to SetHeaderText right away.
                this.SetHeaderText(value);
            }
        }

        public CandleBSMarkMenuItem() : base()
        {
            // Assigning the field to its own property runs the setter, so the default key is
            // applied at construction.
            HeaderTextKey = _headerTextKey;
            // PreviewMouseDown fires for any mouse button press, before the item's own click
            // handling.
            PreviewMouseDown += OnMenuItemClick;
        }

        public Security CurSecurity { get; set; }

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            // When not logged in, or with no account ID, the click skips the switch logic and goes
            // straight to the helper command.
            if (FlightCache.flightState == FlightState.Logined)
            {
                var currentAccount = TradeCallerManager.Main?.BrokerAccount?.AccountID;
                if (!string.IsNullOrEmpty(currentAccount))
                {
                    // A missing entry and a false value both count as "off".
                    if (ChartConfigManager.ChartShowConfig.CandleBSMarkSwitchs.TryGetValue(currentAccount, out bool value) && value)
                    {
                        ChartConfigManager.ChartShowConfig.CandleBSMarkSwitchs[currentAccount] = false;
                        ChartConfigManager.ExecuteEvent(ChartConfigEunm.BSMarkSwitchChanegd);
                        BratenorControl.SendActionAnywhere((int)CandleSettingBratenorId.BSMarkMenuItemClick,
                                                    PageNames.QuotationPage,
                                                    BratenorKeyInput.NoneKey,
                                                    BratenorMouseInput.LeftButtonDown,
                                                    BratenorBurying.CSBury,
                                                    null,
                                                    "日K成交点标注", "取消");
                        // The return keeps the "on → off" path from also opening the helper
                        // window.
                        return;
                    }
                    BratenorControl.SendActionAnywhere((int)CandleSettingBratenorId.BSMarkMenuItemClick,
                                                PageNames.QuotationPage,
                                                BratenorKeyInput.NoneKey,
                                                BratenorMouseInput.LeftButtonDown,
                                                BratenorBurying.CSBury,
                                                null,
                                                "日K成交点标注", "选择");
                }
            }
            ConsoleEvents.InvokeFutureHelper(new FutureHelperCommandArg() { CommandType = FutureCommandType.FishingWindow, MessageType = CommandMessageType.PostionManage });
        }
        public void OnNotifyContextMenuOpening(Security security, Period period)
        {
            CurSecurity = security;
            // `&&` binds tighter than `||`. The item is therefore disabled for filtered
            // securities, for any over-day period other than day (for example weekly), and for
            // tick. Daily and intraday non-tick periods stay enabled.
            if (CurSecurity.IsNeedFilterSecurity() || (period != Periods.day && period.IsOverDay || period == Periods.tick))
            {
                IsEnabled = false;
            }
            else
            {
                IsEnabled = true;
            }
            // Reset first, so the item shows unchecked when no broker account is available.
            this.IsChecked = false;
            if (TradeCallerManager.Main == null || TradeCallerManager.Main.BrokerAccount == null)
            {
                return;
            }
            // `value` is false when the account has no entry.
            ChartConfigManager.ChartShowConfig.CandleBSMarkSwitchs.TryGetValue(TradeCallerManager.Main.BrokerAccount.AccountID, out bool value);
            this.IsChecked = value;
        }
    }
}
