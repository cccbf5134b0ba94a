/*
 * Builds the bid/ask board's right-click menus, switches the visible depth between a 5 or 10 row
 * list and full-speed boards, refreshes one realtime Iwencai field on a timer, and opens a shared
 * detail window. Menu click handlers save each choice through personal_center and then either
 * relayout the board and restart its data feed, or fire RefreshByMoney. SetContextMenuVisibility
 * chooses which pair of menus the two list boxes get from the security's market, and builds the
 * option and BeiJing-bond menus on first need. The timer handlers run off the UI thread, so label
 * updates go through Dispatcher.Invoke.
 */
#nullable enable
using Weldalio;
using Weldalio.DataVisualization;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.UI.Data;
using static Weldalio.UI.Theme;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Shapes;
using Weldalio.Widgets.BidAskBoard;
using Weldalio.Common;
using System.Windows.Input;
using CefSharp.WinForms;
using Microsoft.VisualBasic;
using System.Security.Cryptography;
using System.Threading;
using Weldalio.Sdk.Apm;
using System.Web;
using System.Windows.Threading;
using Weldalio.Api.Quotes;
using System.Windows.Media.TextFormatting;
using System.Xaml;

using FullSpeedBoard = Weldalio.Plugins.FullSpeedBoard;
using Weldalio.DataModel.Business;
namespace Weldalio.Widgets
{
    public partial class NewBidAskBoardWidget : Widget, ISecuritySettable, ITradeInterface, Weldalio.Sdk.IBidAskDateReplyed, ISetFields, BidAskBoard.IQuickTipInterface, ISetHeaderVisibility, ISetBidAskBoardSpecial, IBidCountShowTypeSettable, IShieldFunctionSettable
    {

        private ISecuritySettable bid_security;
        private ISecuritySettable ask_security;
        private double preClose;
        /// <summary>
        /// Set by SetFields. Only the exact, case-sensitive value "level2" selects the Level2
        /// layout; any other key gets the default layout.
        /// </summary>
        internal string _key = "";
        private Dictionary<Field, object> lastedCache = new Dictionary<Field, object>();
        ModuleBlock header_title;
        Widget CommissionWidget;
        Widget BiddingWidget;
        Widget WeiTuoDetail_Widget;
        StackPanel main_panel;
        DockPanel ask_panel;
        DockPanel bid_panel;
        DockPanel ShirinkPanel;
        DockPanel BidShirinkPanel;
        FullSpeedBoard fullSpeedAsk;
        FullSpeedBoard fullSpeedBid;

        ListBox ask_list_box = null;
        ListBox bid_list_box = null;
        Label Shrink_LeftImage;
        Label BidShrink_LeftImage;
        internal ListBox CurrentListBox { get; set; } = null;

        DockPanel commission_line;


        Label ask_LeftImage;
        Label bid_LeftImage;

        ShowTipTextBlock lbl_First_Three_Tip;
        ShowTipTextBlock Bidlbl_First_Tip;

        Label lbl_second_Three_Tip;
        Label lbl_third_Three_Tip;
        Label lbl_Forth_Three_Tip;
        Label lbl_Fifth_Three_Tip;
        Label Bidlbl_second_Three_Tip;
        Label Bidlbl_third_Three_Tip;
        Label Bidlbl_Forth_Three_Tip;
        Label Bidlbl_Fifth_Three_Tip;
        Label Level2DetialIconLab;
        Label Level2CountLab;
        Label NormalDetialIconLab;

        DockPanel Level2Dock;

        WeldalioWindow WeiTuoDetailWindow;
        WindowButton WTMXBtn;

        System.Windows.Controls.MenuItem DetailMenuItem;
        System.Windows.Controls.MenuItem show_money_item;
        System.Windows.Controls.MenuItem five_count_item;
        System.Windows.Controls.MenuItem ten_count_item;
        System.Windows.Controls.MenuItem n_count_item;
        System.Windows.Controls.MenuItem full_price_item;

        /// <summary>
        /// Looked up by the depth strings "5", "10" and "500" in the count menu handlers. The
        /// Dictionary indexer throws KeyNotFoundException if one of those keys was not added.
        /// </summary>
        Dictionary<string, WeldalioIcon> WeldalioIcons =
            new Dictionary<string, WeldalioIcon>();

        /// <summary>
        /// 用户交易下单开关
        /// </summary>
        WeldalioIcon InnerTradeSwitch;

        public override bool isLogicSealMember
        {
            get;
            set;
        }

        private BidAskBoardContextMenuManager BoardMenuManager
        {
            get;
        }

        Dictionary<Field, new_label_with_layout> map_id_to_label_struct = new Dictionary<Field, new_label_with_layout>();
        Dictionary<Field, BidAskSignPanel> map_id_to_sign_panel = new Dictionary<Field, BidAskSignPanel>();
        /// <summary>
        /// Each Label's Content is cast to WeldalioRoundButton by the queue-detail toggle. The
        /// button's Tag being non-null decides whether it may be shown.
        /// </summary>
        Dictionary<Field, Label> map_id_to_rectanges = new Dictionary<Field, Label>();
        private Dictionary<Field, object> resultDic = new Dictionary<Field, object>();
        private System.Timers.Timer _iwencai_timer;
        /// <summary>
        /// Counts every timer tick. Together with time_try_count it limits how often the Iwencai
        /// request is actually sent.
        /// </summary>
        private int retry_cout = 0;
        private int time_try_count = 1;//初始化只尝试一次就行了。
        private async void TimerIwencaiDoTryEventHandler(object sender, ElapsedEventArgs e)
        {
            // 添加重试次数判断
            retry_cout++;
            // While time_try_count is 1, this return never triggers, because retry_cout has
            // already been raised to at least 1.
            if (retry_cout < time_try_count)
            {
                return;
            }

            if (time_try_count > 1)
            {
                // Example with time_try_count at 5: retry_cout 12 gives a remainder of 2, so the
                // tick returns; retry_cout 15 gives 0, so it continues.
                if ((retry_cout % time_try_count) != 0)
                {
                    return;
                }
            }

            try
            {
                // Requests a single field for the current _security only.
                var result = await NewProtocol.DataCenter.RequestWencaiRealtime(new List<Security> { _security }, new List<IwencaiField> { retry_iwencai_field as IwencaiField }, string.Empty);
                var t = new WencaiRealtimeReplyData(result, null);
                var way = t.data.FirstOrDefault();
                // An empty reply shows "--" in the ask-side first tip. The bid-side tip is left
                // untouched.
                if (t.data.Count == 0)
                {
                    Dispatcher.Invoke(() => { lbl_First_Three_Tip.Text = "--"; });
                }
                else
                {
                    try
                    {
                        // The slower five-tick cadence begins once five ticks have passed or the
                        // reply leaves no field unanswered, whichever comes first.
                        if (retry_cout >= 5 || t.notReplyedFields.Count == 0)
                        {
                            if (time_try_count != 5)
                            {
                                time_try_count = 5;
                            }
                        }
                        // 查找 key 对应的值
                        var upperResult = way.Value.FirstOrDefault(q => q.Key is IwencaiField);
                        // The key's text decides the target. A key containing the given category
                        // label fills the ask-side first tip, and any other key fills the bid-side
                        // one. Dispatcher.Invoke blocks the timer thread until the UI thread has
                        // run the update.
                        Dispatcher.Invoke(() => { if (upperResult.Key.ToString().Contains("涨停原因类别")) lbl_First_Three_Tip.Text = upperResult.Value.ToString().GetCurrentLanguageText(); else Bidlbl_First_Tip.Text = upperResult.Value.ToString().GetCurrentLanguageText(); });

                    }
                    catch (Exception ex)
                    {
                        // The extra Message marks a failure while reading the reply, as distinct
                        // from the request failure logged below.
                        StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(NewBidAskBoardWidget), Business = "TimerIwencaiDoTryEventHandler", Message = "内层异常" }, ex);
                    }

                }
            }
            catch (Exception ex)
            {
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo { WidgetName = nameof(NewBidAskBoardWidget), Business = "TimerIwencaiDoTryEventHandler" }, ex);
            }
        }

        private System.Timers.Timer _timer;
        /// <summary>
        /// Like _timer, its Elapsed handler only raises a flag and touches no UI, so it needs no
        /// dispatcher call.
        /// </summary>
        private System.Timers.Timer _timer_Result;
        bool is_in_trade = false;
        bool is_in_Result = false;

        private BidQuickTip QuickTip
        {
            get;
            set;
        }

        private bool IsBidShinkPanelVisible = false;

        private bool IsAskShinkPanelVisible = false;

        private Widget bid_Widget;
        private Widget ask_Widget;

        public bool IsMultiStock
        {
            get;
            set;
        }

        /// <summary>
        /// Passed to the detail widget as StopBrand when InitWeiTuoWindow builds the window.
        /// </summary>
        private string StopBrandStr = string.Empty;

        private ContextMenu BidContextMenu { get; set; }
        private ContextMenu AskContextMenu { get; set; }
        private ContextMenu OptionBidContextMenu { get; set; }
        private ContextMenu OptionAskContextMenu { get; set; }

        private ContextMenu BeiJingBondsBidContextMenu { get; set; }
        private ContextMenu BeiJingBondsAskContextMenu { get; set; }

        bool _isDraging = false;

        /// <summary>
        /// Raised on a thread-pool thread. It only sets a bool and touches no UI element.
        /// </summary>
        private void _timer_elapsed(object sender, ElapsedEventArgs e)
        {
            is_in_trade = true;
        }

        void _timer_Result_elapsed(object sender, ElapsedEventArgs e)
        {
            is_in_Result = true;
        }

        /// <summary>
        /// The shield check and the B-share check can collapse the menus. The option and
        /// BeiJing-bond branches then assign visibility themselves, so those earlier results only
        /// carry through for other markets.
        /// </summary>
        private void SetContextMenuVisibility()
        {
            // There is nothing to attach menus to until both list boxes exist.
            if (ask_list_box == null || bid_list_box == null)
                return;
            var visibility = Visibility.Visible;
            if (ShieldFunctionClass.IsShiledFunction(this, ShieldFunctionType.DisableRightMenu))
                visibility = Visibility.Collapsed;

            if (Security.Market.IsOneOfStockB() && trade_commands.instance.IsSupportMarketB == false)
            {
                visibility = Visibility.Collapsed;
            }

            if (Security.Market.IsOption())
            {
                if (trade_commands.instance.IsSupportOption && Security.Market.IsFinancialOption())
                {
                    // Option menus are built once per side and reused on later calls.
                    if (OptionAskContextMenu == null)
                        OptionAskContextMenu = BoardMenuManager.CreateOptionContextMenu(ask_list_box);
                    if (OptionBidContextMenu == null)
                        OptionBidContextMenu = BoardMenuManager.CreateOptionContextMenu(bid_list_box);
                    ask_list_box.ContextMenu = OptionAskContextMenu;
                    bid_list_box.ContextMenu = OptionBidContextMenu;
                    visibility = Visibility.Visible;
                }
                else
                    visibility = Visibility.Collapsed;
            }
            else if (SecurityToBlock.instance.IsBeiJingBonds(Security))
            {
                if (BeiJingBondsAskContextMenu == null)
                    BeiJingBondsAskContextMenu = BoardMenuManager.CreateBJBondsContextMenu(ask_list_box);
                if (BeiJingBondsBidContextMenu == null)
                    BeiJingBondsBidContextMenu = BoardMenuManager.CreateBJBondsContextMenu(bid_list_box);
                ask_list_box.ContextMenu = BeiJingBondsAskContextMenu;
                bid_list_box.ContextMenu = BeiJingBondsBidContextMenu;
                visibility = Visibility.Visible;
            }
            else
            {
                // The normal menus come from AskContextMenu and BidContextMenu. If these are null,
                // the visibility step below skips that side.
                ask_list_box.ContextMenu = AskContextMenu;
                bid_list_box.ContextMenu = BidContextMenu;
            }
            if (ask_list_box != null && ask_list_box.ContextMenu != null)
            {
                ask_list_box.ContextMenu.Visibility = visibility;
                // Closes any menu left open from before the swap.
                ask_list_box.ContextMenu.IsOpen = false;
            }
            if (bid_list_box != null && bid_list_box.ContextMenu != null)
            {
                bid_list_box.ContextMenu.Visibility = visibility;
                bid_list_box.ContextMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// The menu toggles showing amounts. The new state is the inverse of the current check,
        /// saved as lowercase "true" or "false", after which RefreshByMoney redraws the board.
        /// </summary>
        private ContextMenu CreateNormalContextMenu()
        {
            var mm = new ContextMenu();
            mm.Items.Add(show_money_item);
            show_money_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "BidAskBoard.ShowType");

            show_money_item.Click += (sender, e) =>
            {
                var value = !show_money_item.IsChecked;
                show_money_item.IsChecked = value;
                personal_center.instance.SetValue("basic_set/Keyboard/Money", value.ToString().ToLower());
                RefreshByMoney.trigger();
            };
            return mm;
        }

        /// <summary>
        /// The three depth items act as a radio group. Each click handler checks its own item and
        /// unchecks the other two, so exactly one stays checked after any handled click.
        /// </summary>
        private ContextMenu CreateLevel2CountContextMenu()
        {
            var mm = new ContextMenu();
            mm.Items.Add(five_count_item);
            mm.Items.Add(ten_count_item);
            mm.Items.Add(n_count_item);
            five_count_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "BidAskBoard.FiveCount");
            ten_count_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "BidAskBoard.TenCount");
            n_count_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "BidAskBoard.NCount");

            five_count_item.Click += (sender, e) =>
            {
                // Clicking the depth already chosen does nothing, which avoids a needless relayout
                // and data-feed restart.
                if (five_count_item.IsChecked)
                    return;

                WeldalioBratenor.Current.SendActionNew(25171, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "盘口", "买卖档位", "设置", "5档" });

                // The depth is kept both in show_count and in personal settings as the strings
                // "5", "10" or "500". The icon lookup below needs a WeldalioIcons entry under that
                // same key.
                show_count = "5";
                five_count_item.IsChecked = true;
                ten_count_item.IsChecked = false;
                n_count_item.IsChecked = false;
                // The layout is switched first; only then is the base data feed restarted and the
                // choice saved.
                ResetItemsShow(5);
                base.RestartDataFeed();
                personal_center.instance.SetValue("basic_set/Keyboard/Count", "5");
                Level2CountLab.Content = WeldalioIcons["5"];
            };
            ten_count_item.Click += (sender, e) =>
            {
                if (ten_count_item.IsChecked)
                    return;
                WeldalioBratenor.Current.SendActionNew(25171, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "盘口", "买卖档位", "设置", "10档" });
                show_count = "10";
                five_count_item.IsChecked = false;
                ten_count_item.IsChecked = true;
                n_count_item.IsChecked = false;
                ResetItemsShow(10);
                base.RestartDataFeed();
                personal_center.instance.SetValue("basic_set/Keyboard/Count", "10");
                Level2CountLab.Content = WeldalioIcons["10"];
            };
            n_count_item.Click += (sender, e) =>
            {
                if (n_count_item.IsChecked)
                    return;
                WeldalioBratenor.Current.SendActionNew(25171, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股", "盘口", "买卖档位", "设置", "盘口" });
                // 500 is not 5 or 10, so ResetItemsShow takes its full-speed branch for this
                // choice.
                show_count = "500";
                five_count_item.IsChecked = false;
                ten_count_item.IsChecked = false;
                n_count_item.IsChecked = true;
                ResetItemsShow(500);
                base.RestartDataFeed();
                personal_center.instance.SetValue("basic_set/Keyboard/Count", "500");
                Level2CountLab.Content = WeldalioIcons["500"];
            };

            return mm;
        }
        /// <summary>
        /// 5 and 10 use the list boxes. In the bid list the first value rows show; in the ask list
        /// the last value rows show. Example with 10 rows and value 5: bid rows 0 to 4 show, and
        /// ask rows with i &gt; 10 - 5 - 1 = 4 show, which is rows 5 to 9. The loop indexes the ask
        /// list by the bid list's count, so the ask list needs at least as many items.
        /// </summary>
        public void ResetItemsShow(int value)
        {
            if (value == 5 || value == 10)
            {
                ask_list_box.Visibility = Visibility.Visible;
                bid_list_box.Visibility = Visibility.Visible;
                fullSpeedAsk.Visibility = Visibility.Collapsed;
                fullSpeedBid.Visibility = Visibility.Collapsed;
                for (int i = 0; i < bid_list_box.Items.Count; ++i)
                {
                    (bid_list_box.Items[i] as ListBoxItem).Visibility = i > (value - 1) ? Visibility.Collapsed : Visibility.Visible;
                    (ask_list_box.Items[i] as ListBoxItem).Visibility = i > (bid_list_box.Items.Count - value - 1) ? Visibility.Visible : Visibility.Collapsed;
                }
                // Height comes from the first visible row that has been measured. For example, 20
                // px rows at depth 5 give 20 * 5 + 2 = 102. Before layout, rows have ActualHeight
                // 0 and the heights stay unchanged.
                foreach (var item in bid_list_box.Items)
                {
                    var temp = item as ListBoxItem;
                    if (temp.IsVisible && temp.ActualHeight > 0)
                    {
                        bid_list_box.Height = temp.ActualHeight * value + 2;
                        ask_list_box.Height = temp.ActualHeight * value + 2;
                        break;
                    }
                }
            }
            else
            {
                // Any other value hides both list boxes and shows the full-speed boards instead.
                ask_list_box.Visibility = Visibility.Collapsed;
                bid_list_box.Visibility = Visibility.Collapsed;
                fullSpeedAsk.Visibility = Visibility.Visible;
                fullSpeedBid.Visibility = Visibility.Visible;
            }
            // The title is refreshed in both branches.
            SetTitle();
        }

        /// <summary>
        /// Initializes the tip with this widget on first request. QuickTip must already be
        /// assigned.
        /// </summary>
        public BidQuickTip GetQuickTip()
        {
            if (!QuickTip.IsInitialed)
                QuickTip.Initial(this);
            return QuickTip;
        }

        /// <summary>
        /// The tip label font is set before the layout is built. The title is refreshed after the
        /// layout is built.
        /// </summary>
        public void SetFields(string Key)
        {
            InitLabelFontSize(FontKeys.Smaller);
            _key = Key;
            if (Key == "level2")
                InitLevel2layout();
            else
                InitLDefaultlayout();
            SetTitle();
        }

        /// <summary>
        /// A single detail window is kept in BidAskBoardManager.Current for all boards. If it
        /// already exists, it is only restored from minimized, without pushing this board's
        /// Security or StopBrandStr to it.
        /// </summary>
        private void InitWeiTuoWindow()
        {
            if (BidAskBoardManager.Current.WeiTuoDetailWindow == null)
            {
                BidAskBoardManager.Current.WeiTuoDetailWindow = new WeldalioWindow(true, false) { ResizeMode = ResizeMode.NoResize };
                // The shared widget is re-pointed at this board's Security and stop-brand text
                // each time a new window is built.
                var window = BidAskBoardManager.Current.WeiTuoDetailWindow;
                window.EnableEscapeQuit();
                window.Focus();
                if (BidAskBoardManager.Current.WeiTuoDetailWidget == null)
                {
                    // The detail widget is created once and reused. Its security and the
                    // stop-brand text are refreshed on every open.
                    BidAskBoardManager.Current.WeiTuoDetailWidget = ModuleHost.CreateWidget(WidgetKeys.WeiTuoDetail);
                }
                (BidAskBoardManager.Current.WeiTuoDetailWidget as ISecuritySettable).Security = Security;
                (BidAskBoardManager.Current.WeiTuoDetailWidget as IWeiTuoDetailSetJiHeable).StopBrand = StopBrandStr;
                window.Content = BidAskBoardManager.Current.WeiTuoDetailWidget;

                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The owner is the window that hosts this widget, which CenterOwner uses for
                // placement.
                window.Owner = System.Windows.Window.GetWindow(this);
                window.ShowInTaskbar = true;
                window.SetTitleContentByKey("BidAskBoard.WTMX");
                window.Width = 954;
                window.Height = 600;
                window.HideCaptionBar();
                window.Loaded += (sender2, e2) =>
                {
                    window.BorderThickness = new Thickness(1);
                };

                window.Closing += (sender, e) =>
                {
                    // Detaches the reused widget so that a later window can take it as Content
                    // again.
                    window.Content = null;
                };

                window.Closed += (sender3, e3) =>
                {
                    // Clears the slot, so the next call builds a fresh window instead of restoring
                    // a closed one.
                    BidAskBoardManager.Current.WeiTuoDetailWindow = null;
                };

                window.Show();
            }
            else
            {
                BidAskBoardManager.Current.WeiTuoDetailWindow.WindowState = WindowState.Normal;
            }

        }

        Polygon ask_line;
        Polygon bid_line;

        private Security _security;
        private DateTime _CurTime;
        private Field retry_iwencai_field;
        private object _syc;
        private List<QuoteField> list_current_fields;
        private Visibility _headerVisibility;
        private DataPushJob FivePushJob;
        private readonly FiveHundredCaches cache;
        private List<DataPushJob> push_jobs;
        private Dictionary<double, double> map_buy_price_to_volume;
        private Dictionary<double, double> map_sell_price_to_volume;
        private Dictionary<int, double> map_buy_index_to_diff;
        private Dictionary<int, double> map_sell_index_to_diff;

        /// <summary>
        /// Applies one font key to the five ask-side and the five bid-side tip labels. All ten
        /// labels must already exist.
        /// </summary>
        private void InitLabelFontSize(string FontSize)
        {
            lbl_First_Three_Tip.SetFontSizeKey(FontSize);
            lbl_second_Three_Tip.SetFontSizeKey(FontSize);
            lbl_third_Three_Tip.SetFontSizeKey(FontSize);
            lbl_Forth_Three_Tip.SetFontSizeKey(FontSize);
            lbl_Fifth_Three_Tip.SetFontSizeKey(FontSize);

            Bidlbl_First_Tip.SetFontSizeKey(FontSize);
            Bidlbl_second_Three_Tip.SetFontSizeKey(FontSize);
            Bidlbl_third_Three_Tip.SetFontSizeKey(FontSize);
            Bidlbl_Forth_Three_Tip.SetFontSizeKey(FontSize);
            Bidlbl_Fifth_Three_Tip.SetFontSizeKey(FontSize);
        }

        /// <summary>
        ///  右菜单.
        /// </summary>
        /// <returns></returns>
        public ContextMenu CreateLevel2ExContextMenu()
        {
            var mm = new ContextMenu();
            mm.Items.Add(DetailMenuItem);
            mm.Items.Add(full_price_item);
            mm.Items.Add(show_money_item);
            show_money_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "BidAskBoard.ShowType");
            DetailMenuItem.SetResourceReference(HeaderedItemsControl.HeaderProperty, "BidAskBoard.ShowQueueDetails");
            full_price_item.SetResourceReference(HeaderedItemsControl.HeaderProperty, "BidAskBoard.ViewFullPrice");
            // Toggles the queue detail display. The flag goes to both full-speed boards, is saved
            // in lowercase, and decides which round buttons show.
            DetailMenuItem.Click += (sender, e) =>
            {
                is_ellipse_show = !DetailMenuItem.IsChecked;
                fullSpeedAsk.is_ellipse_show = is_ellipse_show;
                fullSpeedBid.is_ellipse_show = is_ellipse_show;
                DetailMenuItem.IsChecked = is_ellipse_show;
                if (is_ellipse_show)
                {
                    // The tracking action is sent only when the detail display is switched on.
                    WeldalioBratenor.Current.SendActionInPage(24948, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Buried, new string[] { "显示队列明细", "level2" });
                }
                personal_center.instance.SetValue("basic_set/Keyboard/Detail", is_ellipse_show.ToString().ToLower());
                foreach (var mapunit in map_id_to_rectanges)
                {
                    var btn = mapunit.Value.Content as WeldalioRoundButton;
                    // A button shows only when details are on and its Tag is set. Hidden, unlike
                    // Collapsed, keeps the button's space in the layout.
                    btn.Visibility = is_ellipse_show && btn.Tag != null ? Visibility.Visible : Visibility.Hidden;
                }
            };
            show_money_item.Click += (sender, e) =>
            {
                var value = !show_money_item.IsChecked;
                show_money_item.IsChecked = value;
                personal_center.instance.SetValue("basic_set/Keyboard/Money", value.ToString().ToLower());
                RefreshByMoney.trigger();
            };
            full_price_item.Click += (sender, e) =>
            {
                // Opens the full-price view for the current Security, passing this widget along.
                Level2Window.FiveHundredWindow.ShowFiveHundred(Security, this);
                WeldalioBratenor.Current.SendActionInPage(24957, BratenorInputDevice.Mouse, BratenorUserInput.Click, BratenorBurying.Buried, new string[] { "查看完整报价", "level2" });
            };

            return mm;
        }
    }
}
