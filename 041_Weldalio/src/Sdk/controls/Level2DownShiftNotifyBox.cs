/*
 * Shows a WPF prompt saying Level-2 quotes are being downshifted, with one button to switch to
 * Level-1. The constructor collects whichever L2 quotation pages the main container provides and
 * lays out an icon, a title, a message and the button. Clicking the button sets the static
 * IsDownShift flag and, when credentials are stored, runs DownShiftMarket. That method takes
 * markets from the static SessionTagString and filters them by operation switches into
 * _strDownShiftMarket. It then re-authenticates, so the auth-center callback can report that
 * string, resets each collected page and publishes a DownShiftEvent. The dialog closes with a true
 * result whether or not that work succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Operations.Defines;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// 降档提示框
    /// </summary>
    public class Level2DownShiftNotifyBox : WeakEventUserControl
    {
        /// <summary>
        /// 消息标题
        /// </summary>
        public TextBlock MessageTitle = new TextBlock
        {
            Width = 375,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            TextWrapping = System.Windows.TextWrapping.Wrap,
        };

        /// <summary>
        /// 消息内容
        /// </summary>
        public TextBlock MessageContent = new TextBlock
        {
            Width = 395,
            TextWrapping = System.Windows.TextWrapping.Wrap,
        };

        /// <summary>
        /// 左按钮（取消下线）
        /// </summary>
        public Button LeftButton = new Button
        {
            Width = 100,
            Margin = new Thickness(30, 3, 0, 3)
        };

        /// <summary>
        /// 存储一致不进行降档的市场，集合重开置为空
        /// </summary>
        public static HashSet<string> SessionTagString = new HashSet<string>();

        /// <summary>
        /// 右按钮（确认下线）
        /// </summary>
        public WeldalioPrimaryButton RightButton = new WeldalioPrimaryButton
        {
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
        };

        /// <summary>
        /// 是否需要左侧返回值
        /// </summary>
        public bool IsNeedLeftResult = true;

        /// <summary>
        /// 是否需要右侧返回值
        /// </summary>
        public bool IsNeedRightResult = true;

        /// <summary>
        /// 主面板布局
        /// </summary>
        public DockPanel MainPanel = new DockPanel
        {
            LastChildFill = false,
            Margin = new Thickness(20, 20, 20, 20),
        };

        /// <summary>
        /// 底部按钮面板
        /// </summary>
        public DockPanel BottomButtonPanel = new DockPanel
        {
            LastChildFill = false,
            Margin = new Thickness(0, 5, 20, 20),
        };

        /// <summary>
        /// 图标
        /// </summary>
        public Label ImageLabel = new Label
        {
            Width = 60,
            Height = 60,
            Margin = new Thickness(0, 0, 20, 0),
            Padding = ThickNessHelper.zero,
        };



        /// <summary>
        /// Static, so it is shared by every instance; the shown code only ever sets it to true.
        /// </summary>
        public static bool IsDownShift = false;

        //下线报文发给网关的字符串
        private string _strDownShiftMarket = string.Empty;

        //降档市场和市场对应的操作开关
        public static Dictionary<string, int> DownShiftMarketToOperationDefines = new Dictionary<string, int>()
            {
                { "HS_L2", OperationDefines.DownShiftHSMarket },
                { "ZJ_L2", OperationDefines.DownShiftZJMarket }
            };

        /// <summary>
        /// Filled once in the constructor; DownShiftMarket resets every page in this list in the
        /// order they were added.
        /// </summary>
        public List<IDownShiftPage> DownShiftPages = new List<IDownShiftPage>();


        /// <summary>
        /// 降档提示框构造函数
        /// </summary>
        public Level2DownShiftNotifyBox()
        {
            // Current may be null and GetPage may return nothing, so each page is added only when
            // it resolves; a missing page is simply skipped.
            IL2QuotationPage l2QuotationPage = MainContainerExtension.Current?.GetPage<IL2QuotationPage>() as IL2QuotationPage;
            if (l2QuotationPage != null)
            {
                DownShiftPages.Add(l2QuotationPage);
            }
            IL2QuotationPublicPage l2QuotationPublicPage = MainContainerExtension.Current?.GetPage<IL2QuotationPublicPage>() as IL2QuotationPublicPage;
            if (l2QuotationPublicPage != null)
            {
                DownShiftPages.Add(l2QuotationPublicPage);
            }
            IL2QuotationStandardPage l2QuotationStandardPage = MainContainerExtension.Current?.GetPage<IL2QuotationStandardPage>() as IL2QuotationStandardPage;
            if (l2QuotationStandardPage != null)
            {
                DownShiftPages.Add(l2QuotationStandardPage);
            }

            //只显示比例和文本，为了保证文本颜色随主题变化显示，只能设置此属性不然在apply theme时不会变化，ftonttype在不同主题下有区别
            ContentControlExtension.SetContentKey(RightButton, "Common.SwitchToL1");
            ContentControlExtension.SetForegroundKey(RightButton, BrushKeys.C1);

            TextBlockExtension.SetTextKey(MessageTitle, "Common.L2DownShiftForbidden");
            TextBlockExtension.SetTextKey(MessageContent, "Common.L2ForbiddenConsultation");

            TextBlockExtension.SetFontSizeKey(MessageTitle, FontKeys.Small);
            TextBlockExtension.SetFontSizeKey(MessageContent, FontKeys.Small);
            TextBlockExtension.SetForegroundKey(MessageTitle, BrushKeys.C1);
            TextBlockExtension.SetForegroundKey(MessageContent, BrushKeys.C1);

            Grid MessageGrid = new Grid();
            // Adds two auto-sized rows and two auto-sized columns, giving the icon, title and
            // message a 2x2 grid.
            Helpers.LoopAction(2, () => MessageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }));
            Helpers.LoopAction(2, () => MessageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto }));

            #region 图标和默认图片
            Image img = Level2KickNotifyBox.GetResImage("res/warning_normal.png");
            ImageLabel.Content = img;
            // The icon spans two rows, so the title and message, which differ only in their second
            // index, stack beside it.
            MessageGrid.AddElement(ImageLabel, 0, 0, row_span: 2);

            #endregion

            MessageGrid.AddElement(MessageTitle, 1, 0);
            MessageGrid.AddElement(MessageContent, 1, 1);

            // Because LastChildFill is false, the grid stays at the top and the button docked to
            // the bottom is not stretched.
            MainPanel.AddChild(MessageGrid, Dock.Top);

            #region 底部按钮面板
            // Only the right button is placed in the layout.
            MainPanel.AddChild(RightButton, Dock.Bottom);
            #endregion

            RightButton.Click += on_rightbutton_click;
            RightButton.Visibility = Visibility.Visible;

            this.Child = MainPanel;
        }

        private async void on_rightbutton_click(object sender, RoutedEventArgs e)
        {
            // Disabled before the awaited work so further clicks cannot start a second downshift
            // while this one runs.
            RightButton.IsEnabled = false;

            //下线提示框出现时则不弹该窗口
            IsDownShift = true;
            // Reports the click to the action tracker before any network work starts.
            WeldalioBratenor.Current.SendActionNew(25282, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new []{"全局","弹窗","切换至L1行情"});
            try
            {
                // Both username and password must be non-empty; otherwise no downshift is
                // attempted and control goes straight to the finally block.
                if (!string.IsNullOrEmpty(NewProtocol.UserName) && !string.IsNullOrEmpty(NewProtocol.Password))
                {
                    // isNew is false, so the empty set is ignored and the markets computed by
                    // GetDownShiftList are used.
                    await DownShiftMarket(new HashSet<string>(), false);
                }
            }
            finally
            {
                // In finally, so the dialog closes with a true result even if the downshift
                // throws.
                var window = Window.GetWindow(sender as DependencyObject);
                if (window != null)
                {
                    window.DialogResult = true;
                }
                // Automatic reconnection is allowed again once the attempt ends, whatever its
                // outcome.
                DataCenter.Current.IsStopAutoConnected = false;
            }
        }

        /// <summary>
        /// 执行降档事宜
        /// </summary>
        public async Task DownShiftMarket(HashSet<string> newDownShiftMarkets, bool isNew)
        {
            try
            {
                // Must run before KickDown, because it sets _strDownShiftMarket, which the
                // auth-center callback returns during re-authentication.
                List<string> downShiftList = await GetDownShiftList();
                await KickDown(downShiftList);
                List<string> marketList = new List<string>(downShiftList);
                // With isNew the pages and the event receive the caller's markets, while the auth
                // center still receives the computed list.
                if (isNew)
                {
                    marketList = newDownShiftMarkets.ToList();
                }
                Logger.Info("降档市场为" + String.Join(",", marketList));
                foreach (var downShiftPage in DownShiftPages)
                {
                    // Each page gets its own event instance, and one more is then published
                    // through the aggregator.
                    downShiftPage.ResetQuotationPage(new DownShiftEvent { DownMarketList = marketList });
                }
                AggregatorInstance.EventAggregator.Publisher(new DownShiftEvent(){DownMarketList = marketList});
            }
            catch (Exception e)
            {
                // Failures in any step are logged and sent to APM but not rethrown, so callers
                // never see them and the pages may stay unreset.
                Logger.Error("ReciveDownShiftMessageAgainExcetion:" + e.Message);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = nameof(Level2DownShiftNotifyBox),
                    Business = "DownShiftMarket",
                    Message = "再次收到降档消息后降档异常，异常情况可能是断网",
                }, e);
            }
        }

        /// <summary>
        /// 执行降档的操作，先在权限中心上线，然后重新获取凭证和权限
        /// </summary>
        public async Task KickDown(List<string> needDownGradeMarketList)
        {
            // Registers the callback the auth center uses to obtain the downshift market string;
            // the callback ignores the account it is given.
            AuthCenter.JoinDownShiftFlag(UpLoadAuthCenterDownShiftMarket);

            // Logs in again with the stored username and password so new credentials and rights
            // are issued.
            AuthTokenV1 token = await AuthCenter.AuthAsync(new AuthLoginTokenV1
            {
                Account = NewProtocol.UserName,
                AccountToken = NewProtocol.Password
            });

            // The passport is replaced only on an OK token; otherwise the previous passport stays
            // in place.
            if (token.IsTokenOk())
            {
                NewProtocol.CurrentToken.AuthPassport = token.AuthPassport;
            }
        }

        /// <summary>
        /// 从授权中心获取需要降档的市场
        /// </summary>
        public async Task<List<string>> GetDownShiftList()
        {
            List<string> needDownGradeMarketList = new List<string>();

            //尚未初始化操作开关，则初始化操作开关
            bool isInitiate = await OperationSwitches.Instance.InitialOperationSwich();

            // With an empty SessionTagString the result is empty and _strDownShiftMarket keeps its
            // value from any earlier call.
            if (SessionTagString.Count > 0)
            {
                foreach (string marketType in SessionTagString)
                {
                    // Tags without an entry in the map are skipped here.
                    if (DownShiftMarketToOperationDefines.TryGetValue(marketType, out int operationDefine))
                    {
                        // When switches are initialised, a market is added only if its switch is
                        // open. When they are not, every mapped market is added.
                        if (isInitiate)
                        {
                            if (OperationSwitches.Instance.IsOpen(operationDefine))
                            {
                                needDownGradeMarketList.Add(marketType);
                            }
                        }
                        else
                        {
                            needDownGradeMarketList.Add(marketType);
                        }
                    }
                }

                // Example: with tags {"HS_L2","XX"} and the HS switch closed, nothing is added, so
                // the fallback takes both tags and the string becomes "HS_L2,XX".
                if (needDownGradeMarketList.Count < 1)
                {
                    needDownGradeMarketList = SessionTagString.ToList();
                }
                // This comma-joined string is what UpLoadAuthCenterDownShiftMarket hands to the
                // auth center.
                _strDownShiftMarket = string.Join(",", needDownGradeMarketList);
            }
            return needDownGradeMarketList;
        }

        /// <summary>
        /// Passed to AuthCenter.JoinDownShiftFlag in KickDown; it returns the string built by the
        /// latest GetDownShiftList call.
        /// </summary>
        private string UpLoadAuthCenterDownShiftMarket(string account)
        {
            return _strDownShiftMarket;
        }
    }
}
