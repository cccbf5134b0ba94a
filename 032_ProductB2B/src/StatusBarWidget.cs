/*
 * Builds a status bar with a row of up to five quote bars on the left and, docked right, a status
 * board, a network icon, a keyboard-search button and a rotating operations text link. The
 * constructor creates five QuoteBar slots and fills them from IndexConfig through ReadXMLSetState.
 * On any exception it falls back to IfCatch, which shows three fixed securities. It then wires
 * size, market and language events. Size handlers hide or restore bars so the quote area stays
 * inside the width the right dock leaves free. SetData feeds the link text, a thread-pool timer
 * rotates it through the dispatcher, and a click runs the entry as a Func action.
 */
using CefSharp;
using CefSharp.WinForms;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using static Weldalio.Core.DataCenterExtension;
using static Weldalio.Sdk.HttpProxyHelper;
using Weldalio.DataModel.Business;
using Brushes = System.Windows.Media.Brushes;
using Link = Weldalio.Common.Link;
using Func = Weldalio.Common.Func;
using PassToFunction = Weldalio.Common.PassToFunction;
using action = Weldalio.Common.action;
using ParamName = Weldalio.Common.ParamName;
using Function = Weldalio.Common.Function;
using PageNames = Weldalio.Context.Misc.PageNames;
using NetworkStatusIcon = Weldalio.Common.NetworkStatusIcon;

namespace Product.B2B
{
    public class StatusBarWidget : Widget, IWeekEventLanguage
    {
        /// <summary>
        /// Always reports false, and the setter ignores any assigned value.
        /// </summary>
        public override bool isLogicSealMember { get => false; set { } }
        SynchronizationContext sc;
        ContextMenu menu;
        QuoteBarManager qbm = new QuoteBarManager();
        /// <summary>
        /// These hold the last seen widths of the whole bar and of the quote area. The two size
        /// handlers compare them against each other.
        /// </summary>
        double NowStateBarLength, NowLeftDockLength;

        double All_length;
        /// <summary>
        /// This holds the number of leading quote bars the configuration asks to show. Bars whose
        /// one-based position is above it get their ItemRootDock collapsed.
        /// </summary>
        int shouldShowCount;
        /// <summary>
        /// Counts finished yesterday-data requests so request_yestoday_data can tell when the first
        /// round has fully arrived.
        /// </summary>
        int FristShouldGetYesTodayCount;
        bool IsNeedAgingRequest;
        /// <summary>
        /// The index into m_ad_info_arrary of the text currently shown. The timer wraps it back to
        /// 0 when it reaches m_cur_show_ads_max.
        /// </summary>
        int m_cur_show_ads_index;
        int m_cur_show_ads_max;
        WebControl browser_control;
        ContextMenu ServerMenu;
        MenuItem itemGreen;
        public string language_id;
        bool IsFristClickSelf = true;
        IndexConfig Configger = new IndexConfig();
        DockPanel right_dock = new DockPanel() { LastChildFill = false };

        /// <summary>
        /// right_lenth is the width reserved for the right dock and also its MinWidth. show_offset
        /// is extra spacing taken out of the quote area's width.
        /// </summary>
        double right_lenth = 280, show_offset = 24;
        /// <summary>
        /// Maps long index names to shorter labels. FilterLongName applies it only to securities in
        /// the four listed Shanghai/Shenzhen markets.
        /// </summary>
        Dictionary<string, string> ShortNameDic = new Dictionary<string, string>
        {
            { "上证指数","沪指"},
            { "深证成指","深指"},
            { "创业板指","创指"},
            { "香港恒生指数","恒生指数"},
            { "恒生综合大型股指数","恒生大型股"},
            { "东京日经225指数","日经225"},
            { "台湾加权指数","台湾加权"},
            { "韩国综合指数","韩国综合"},
            { "澳大利亚普通股指数","澳大利亚"},
            { "新西兰股市NZ50指数","新西兰NZ50" },
            { "菲律宾马尼拉综合指数","马尼拉综合"},
            { "新加坡海峡指数", "新加坡海峡"},
            { "印度孟买Sensex指数","孟买Sensex"},
            { "印尼雅加达综合指数","雅加达综合"},
            { "马来西亚吉隆坡指数","亚吉隆坡指数"},
            { "道琼斯工业平均指数","道琼斯"},
            { "纳斯达克综合指数","纳斯达克"},
            { "标准普尔500指数","标普500"},
            { "美国证交所","美证交所"},
            { "圣保罗IBOVESPA指数","圣保罗IBOV"},
            { "阿根廷MERV指数", "阿根廷MERV"},
            { "墨西哥MXX指数", "墨西哥MXX"},
            { "纽约证交所综合指数","纽交所综合"},
            { "伦敦金融时报指数","伦敦富时100"},
            { "法国巴黎CAC40指数","法国CAC40"},
            { "德国法兰克福DAX指数","德国DAX"}
        };
        DockPanel root_panel = new DockPanel();

        // 运营位相关的，定时更换、点击等等
        TextBlock m_ads_txt = new TextBlock();
        /// <summary>
        /// Rotation timer for the ad text. System.Timers.Timer fires on a thread-pool thread, so
        /// its handler must go through the Dispatcher before touching UI elements.
        /// </summary>
        System.Timers.Timer _timer = new System.Timers.Timer();
        /// <summary>
        /// Every 6 seconds this timer only sets is_can_ping back to true.
        /// </summary>
        System.Timers.Timer ping_timer = new System.Timers.Timer();
        bool is_can_ping = true;

        List<Widget> list_brief = new List<Widget>();
        Dictionary<Popup, Widget> dic_popup_Widget = new Dictionary<Popup, Widget>();
        /// <summary>
        /// Holds at most 20 links, a limit enforced by SetData.
        /// </summary>
        List<Link> m_ad_info_arrary = new List<Link>(20);

        bool IsOnline = true;
        private List<Label> PingListLabel = new List<Label>();

        bool IsFristGetYesToday = true;

        /// <summary>
        /// Collapses the whole given dock as soon as any child DockPanel holds exactly one element
        /// and has been laid out at zero width. The quote-area resize handler uses this to drop
        /// bars that no longer fit.
        /// </summary>
        private void IsDockVisible(DockPanel dock)
        {
            foreach (var child in dock.Children)
            {
                var panel = child as DockPanel;
                if (panel != null && panel.Children.Count == 1 && panel.ActualWidth == 0.0)
                    dock.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Order matters here. InitStatusBar must create the five bars before ReadXMLSetState or
        /// IfCatch index into them, and InitItemDock needs the securities those calls assign.
        /// </summary>
        public StatusBarWidget() : base(null)
        {
            Child = CreateDefaultLayout();
            InitIndexConfiggerMenu();

            // Runs when the quote area resizes. For example, with the whole bar 1000 wide the
            // limit is 1000 - 280 - 24 = 696. Growing the quote area past 696 starts trimming
            // bars.
            qbm.root_dock.SizeChanged += (s, e) =>
            {
                var new_w = e.NewSize.Width;
                NowLeftDockLength = e.NewSize.Width;

                var new_right_dock_w1 = NowStateBarLength - right_lenth - show_offset;

                if (new_w > new_right_dock_w1)
                {
                    foreach (var it in qbm.root_dock.Children)
                    {
                        var item = it as QuoteBar;
                        if (item != null && item.IsVisible)
                        {
                            // Checked from the last bar back to the second. The first bar is never
                            // passed to IsDockVisible here.
                            IsDockVisible(qbm.GetItem(4).ItemRootDock);
                            IsDockVisible(qbm.GetItem(3).ItemRootDock);
                            IsDockVisible(qbm.GetItem(2).ItemRootDock);
                            IsDockVisible(qbm.GetItem(1).ItemRootDock);
                        }
                    }
                    // Bar 4 is hidden when it has width but its controller dock differs in width
                    // from bar 0's controller dock.
                    if(qbm.GetItem(4).ActualWidth != 0.0)
                        if(qbm.GetItem(0).ControllerForDock.ActualWidth!= qbm.GetItem(4).ControllerForDock.ActualWidth)
                            qbm.GetItem(4).Visibility = Visibility.Collapsed;

                    // Keeps the first bar visible after trimming.
                    if (!qbm.GetItem(0).IsVisible)
                        qbm.GetItem(0).Visibility = Visibility.Visible;
                }
            };
            InitStatusBar(5);
            // A missing or unreadable configuration throws here. IfCatch then installs the three
            // default securities and asks Configger to create its default document.
            try
            {
                ReadXMLSetState();
            }
            catch (System.Exception e)
            {
                IfCatch();
            }

            qbm.Bars.ForEach((it) =>
            {
                InitItemDock(it);
            });

            // A fixed 20-unit spacer sits before the quote bars.
            root_panel.Children.Add(new Label() { Width = 20 });
            root_panel.Children.Add(qbm);
            this.SizeChanged += Status_bar_Widget_SizeChanged;

            var brief = ModuleHost.CreateWidget(WidgetKeys.SystemStatusBoard);

            // With LastChildFill off, the right dock added below keeps its own width instead of
            // stretching over the free space.
            root_panel.LastChildFill = false;
            ping_timer.Interval = 6000;
            ping_timer.Elapsed += ping_timer_elapsed;
            ping_timer.Enabled = true;
            var sys_setting_label = new Label()
            {
                ToolTip = "键盘精灵",
                Padding = new Thickness(5),
                Background = Brushes.Transparent,
                Cursor = Cursors.Hand,
                BorderThickness = ThickNessHelper.zero,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                Content = new WeldalioIcon("DrawingGroup.Search")
            };
            sys_setting_label.MouseLeftButtonUp += (object sender, MouseButtonEventArgs e) =>
            {
                WeldalioWindowExtension.PopupKeyboardElf(ParentWindow);
                // Reports the keyboard-search click through WeldalioBratenor with a fixed action
                // code and two descriptive strings.
                WeldalioBratenor.Current.SendActionAnywhere(25036, PageNames.GlobalPage, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new string[] { "按键", "键盘精灵" });
            };
            // On a market switch, every visible Widget under root_panel is told about the new
            // market. Hidden ones are skipped.
            DataService.MarketChanged += (sender, e) =>
            {
                foreach (var widget in Helpers.find_visual_children<Widget>(root_panel))
                {
                    if (widget.IsVisible)
                        widget.MarketChanged(e.market);
                }
            };
            var state = new NetworkStatusIcon();
            var ads_holder = new Label();
            // All four elements dock right, so the first added (brief) sits at the far right edge
            // and each later child lands to its left.
            DockPanel.SetDock(brief, Dock.Right);
            DockPanel.SetDock(ads_holder, Dock.Right);
            DockPanel.SetDock(state, Dock.Right);
            DockPanel.SetDock(sys_setting_label, Dock.Right);
            right_dock.Children.Add(brief);
            right_dock.Children.Add(state);
            right_dock.Children.Add(sys_setting_label);
            right_dock.Children.Add(ads_holder);
            right_dock.MinWidth = right_lenth;
            root_panel.Children.Add(right_dock);
            DockPanel.SetDock(right_dock, Dock.Right);
            m_ads_txt.Text = "";
            m_ads_txt.TextDecorations = TextDecorations.Underline;
            ads_holder.Content = m_ads_txt;

            ads_holder.Cursor = Cursors.Hand;
            ads_holder.HorizontalContentAlignment = HorizontalAlignment.Center;
            ads_holder.VerticalContentAlignment = VerticalAlignment.Center;
            m_ads_txt.VerticalAlignment = VerticalAlignment.Center;
            // The ad text is capped at 200 units wide. The else branch's 100 applies only when the
            // string is empty.
            String ads_max_width = "200";
            if (!String.IsNullOrEmpty(ads_max_width))
            {
                m_ads_txt.MaxWidth = System.Convert.ToDouble(ads_max_width);
            }
            else
            {
                m_ads_txt.MaxWidth = 100;
            }
            sc = new DispatcherSynchronizationContext();
            // When operation info updates, the status-bar entries replace the rotating ad list.
            B2BProduct.OperationInfoHelper.OnUpdated += delegate (object sender, EventArgs e)
            {
                Debug.WriteLine("背景操作信息回调了");
                SetData(B2BProduct.OperationInfoHelper.Info.StatusBar.Data);
            };
            // A click runs the current link's action and then reports the shown text with a fixed
            // action code.
            m_ads_txt.MouseDown += (sender, e) =>
            {
                var txt = sender as TextBlock;
                on_click_ads_button(sender, e);
                WeldalioBratenor.Current.SendActionAnywhere(25055, PageNames.GlobalPage, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new string[] { txt.Text, "右下运营位" });
            };
            // Pausing rotation while the pointer is over the text keeps the entry the user is
            // about to click from changing under them.
            m_ads_txt.MouseEnter += (object sender, MouseEventArgs e) =>
            {
                _timer.Stop();
            };
            m_ads_txt.MouseLeave += (object sender, MouseEventArgs e) =>
            {
                _timer.Start();
            };

            _timer.Interval = B2BProduct.Config.StatusBarAdChangeIntervel;
            _timer.Elapsed += _timer_elapsed;

            _timer.Start();

            // Anyone holding Passer.SaveData can now make this widget reload its configuration
            // through SaveDataWithSecurities.
            Passer.SaveData = new Product.B2B.SaveDataHandler(SaveDataWithSecurities);
        }

        /// <summary>
        /// Rebuilds the ad list from the first 20 items, each a URL action in orange. A null or
        /// empty list leaves the list empty and m_cur_show_ads_max at 0. update_text then returns
        /// early, so the previously shown text stays on screen.
        /// </summary>
        public void SetData(List<OperationInfoItem> list)
        {
            m_ad_info_arrary.Clear();
            m_cur_show_ads_index = 0;
            m_cur_show_ads_max = 1;
            if (list != null && list.Any())
            {
                foreach (var i in list)
                {
                    if (m_ad_info_arrary.Count >= 20)
                        break;
                    m_ad_info_arrary.Add(new Link() { Text = i.Content, Param = i.JumpUrl, FontColor = "#FF6600", FuncName = action.url });
                }
            }

            m_cur_show_ads_max = m_ad_info_arrary.Count;
            update_text();
        }
        public void InitIndexConfiggerMenu()
        {
            // Sets the widget's right-click menu, which holds the single display-settings entry.
            ContextMenu = MakeIndexConfiggerMenu();
        }
        /// <summary>
        /// Marks only the A group as selected in the configuration and clears the HK, USA and self
        /// groups.
        /// </summary>
        private void SetXMLStateA()
        {
            Configger.SetConfigState(XMLPosition.IsSeletionedStockA, XMLPosition.Seletioned);
            Configger.SetConfigState(XMLPosition.IsSeletionedHK, XMLPosition.NotSeletioned);
            Configger.SetConfigState(XMLPosition.IsSeletionedUSA, XMLPosition.NotSeletioned);
            Configger.SetConfigState(XMLPosition.IsSeletionedSelf, XMLPosition.NotSeletioned);
        }
        /// <summary>
        /// The local itemGreen shadows the field of the same name, so the field is never assigned
        /// here.
        /// </summary>
        public ContextMenu MakeIndexConfiggerMenu()
        {
            menu = new ContextMenu();
            var itemGreen = new MenuItem();
            itemGreen.Header = "指数显示设置";
            menu.Items.Add(itemGreen);
            itemGreen.Click += (s, e) =>
            {

                // Any exception while building or showing the dialog is swallowed, so a failure
                // leaves the bar unchanged.
                try
                {
                    SetXMLStateA();
                    var windowsForIndexConfigger = new WeldalioWindow(false, false) { };
                    windowsForIndexConfigger.Loaded += (s1, e1) =>
                    {
                        windowsForIndexConfigger.SetTitleContent("底部指数显示设置");
                        windowsForIndexConfigger.MaximizeButton.Visibility = Visibility.Hidden;
                        windowsForIndexConfigger.MinimizeButton.Visibility = Visibility.Hidden;
                        windowsForIndexConfigger.ResizeMode = ResizeMode.NoResize;
                        windowsForIndexConfigger.Title = "底部指数显示设置";
                    };
                    windowsForIndexConfigger.SizeToContent = SizeToContent.WidthAndHeight;
                    windowsForIndexConfigger.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    windowsForIndexConfigger.ResizeMode = ResizeMode.NoResize;
                    windowsForIndexConfigger.Owner = Application.Current.MainWindow;
                    var seletleindex = new QuoteBarConfigBoard("A") { Padding = new Thickness(8) };
                    windowsForIndexConfigger.Content = seletleindex;
                    // This static flag is set before ShowDialog, so the board sees it while the
                    // modal dialog runs.
                    QuoteBarConfigBoard.BeforeHand_ReSet = true;
                    // This call blocks until the user closes the modal settings window, which is
                    // owned by the main window.
                    windowsForIndexConfigger.ShowDialog();
                }
                catch (System.Exception)
                {
                }
            };
            menu.Width = 180;
            return menu;
        }
        /// <summary>
        /// Re-reads the configured securities, using the same fallback as the constructor. It then
        /// collapses every arrow image that is currently visible.
        /// </summary>
        public void SaveDataWithSecurities()
        {
            try
            {
                ReadXMLSetState();
            }
            catch (System.Exception)
            {
                IfCatch();
            }

            qbm.Bars.ForEach((item) =>
            {
                acb(item.ArrowImage);
            });
        }
        /// <summary>
        /// Child order is label, quote widget, arrow image, then the bar's controller dock, which
        /// starts with a vertical separator.
        /// </summary>
        private void InitItemRootDock(DockPanel dock, Widget brief, Label brief_label, Image imageDock, QuoteBar item, Security sec)
        {
            dock.Children.Add(brief_label);
            dock.Children.Add(brief);
            dock.Children.Add(imageDock);

            DockPanel.SetDock(imageDock, Dock.Left);
            // Arrow visibility depends on the security's market, so ItemSecurity must already be
            // set when this runs.
            setImageDockVisble(imageDock, sec);
            item.ControllerForDock.Children.Add(make_separator());
            dock.Children.Add(item.ControllerForDock);
        }
        private void InitItemDock(QuoteBar info_item)
        {
            if (info_item == null) return;
            InitItemRootDock(info_item.ItemRootDock, info_item.brief, info_item.Brief_label, info_item.ArrowImage, info_item, info_item.ItemSecurity);
            DockPanel.SetDock(info_item, Dock.Left);
        }
        /// <summary>
        /// Adds the given number of empty QuoteBar slots. The constructor uses 5, which
        /// ReadXMLSetState and IfCatch rely on.
        /// </summary>
        private void InitStatusBar(int init_item_count)
        {
            for (int i = 0; i < init_item_count; i++)
            {
                qbm.Add(new QuoteBar());
            }
        }
        /// <summary>
        /// Fetches the trend for data_time with only the transaction amount field and parses it on
        /// the thread pool. It refills yestoday_results with keys 1..n in reply order, so a
        /// three-point reply yields keys 1, 2 and 3. The continuation resumes on the caller's
        /// synchronization context.
        /// </summary>
        async void request_yestoday_data(string data_time, Dictionary<int, double> yestoday_results, Security _sec)
        {
            var response = await NewProtocol.DataCenter.RequestTrendV2(_sec, data_time, new QuoteField[] { QuoteFields.transaction_amount });
            var rsp_v2 = response;

            var trend_data = await Task.Run(() => new Weldalio.Core.TrendReplyData(rsp_v2, null));
            yestoday_results.Clear();
            var i = 0;
            foreach (var it in trend_data.data)
            {
                var val = it.field_values[QuoteFields.transaction_amount].ValueAsDouble();
                i++;
                yestoday_results.Add(i, val);
            }
            // Once the number of finished replies equals shouldShowCount, the first-round flag is
            // cleared. With three bars shown, that happens on the third reply.
            FristShouldGetYesTodayCount++;
            if (IsFristGetYesToday && FristShouldGetYesTodayCount == shouldShowCount)
            {
                IsFristGetYesToday = false;
            }
            // Every bar is refreshed, not just the one whose data arrived. SetImageDock skips bars
            // without data.
            qbm.Bars.ForEach((it) =>
            {
                SetImageDock(it);
            });
        }

        /// <summary>
        /// Rise/fall display is refreshed only for bars that have a nonzero current value and at
        /// least one yesterday value.
        /// </summary>
        void SetImageDock(QuoteBar item)
        {
            if (item.CurrentValue != 0 && item.YesTodayValues.Count != 0)
            {
                if (!item.ArrowImage.IsVisible && item.IsVisible)
                    setImageDockVisble(item.ArrowImage, item.ItemSecurity);
                item.RefreshRiseFall();
            }
        }
        void GetYestodayDataBySecurity(Security _sec, Dictionary<int, double> yestoday_result)
        {
        }
        /// <summary>
        /// Returns the short label only when both the name is a key and the security's market is
        /// one of the four listed. Otherwise the name comes back unchanged.
        /// </summary>
        public string FilterLongName(string longName, Security sec)
        {
            if (ShortNameDic.ContainsKey(longName) && sec.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                longName = ShortNameDic[longName];
            return longName;
        }
        public void SetVisibleWithWidget(Widget widget, Label label)
        {
            widget.Visibility = Visibility.Visible;
            label.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Both branches set Collapsed, so the arrow ends up collapsed for every market.
        /// </summary>
        private void setImageDockVisble(Image arrow_image, Security sec)
        {

            if (sec.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                arrow_image.Visibility = Visibility.Collapsed;
            else
                arrow_image.Visibility = Visibility.Collapsed;
        }

        public UserControl CreateDefaultLayout()
        {
            var w = new UserControl { Content = root_panel };
            w.SetDefaultFontConfig();
            return w;
        }


        private void GetCurrentLength()
        {
            All_length = this.ActualWidth;
        }
        /// <summary>
        /// Runs when the whole bar resizes while visible. With a width of 1000 the quote area is
        /// capped at 1000 - 280 - 24 + 1 = 697. Only growth restores bars: all are made visible
        /// first, then the count rule collapses those past shouldShowCount.
        /// </summary>
        void Status_bar_Widget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!this.IsVisible)
                return;
            GetCurrentLength();
            qbm.root_dock.MaxWidth = All_length - right_lenth - show_offset + 1;
            NowStateBarLength = e.NewSize.Width;
            if (e.NewSize.Width > e.PreviousSize.Width)
            {
                // Bars are re-shown only when the room left beside the right dock exceeds the
                // quote area's last known width.
                if (e.NewSize.Width - right_lenth > NowLeftDockLength)
                {
                    foreach (var it in qbm.root_dock.Children)
                    {
                        var item = it as QuoteBar;
                        if (item != null)
                        {
                            if (item.Visibility != Visibility.Visible || item.ItemRootDock.Visibility != Visibility.Visible)
                            {
                                item.Visibility = Visibility.Visible;
                                item.ItemRootDock.Visibility = Visibility.Visible;
                            }
                        }
                    }
                }

                qbm.Bars.ForEach((it) =>
                 {
                     SetStatusBarItemVisiualCount(it, shouldShowCount);
                 });
            }
        }
        /// <summary>
        /// This is the fallback layout: three fixed securities with translated short labels and
        /// visible arrows, plus bars 3 and 4 collapsed. shouldShowCount becomes 3 to match.
        /// </summary>
        void IfCatch()
        {
            shouldShowCount = 3;
            qbm.GetItem(0).Brief_label.Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(" 沪指");
            (qbm.GetItem(0).brief as ISecuritySettable).Security = new Security(Markets.ShanghaiIndex, "1A0001");
            qbm.GetItem(1).Brief_label.Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("深指");
            (qbm.GetItem(1).brief as ISecuritySettable).Security = new Security(Markets.ShenzhenIndex, "399001");
            qbm.GetItem(2).Brief_label.Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("创指"); ;
            (qbm.GetItem(2).brief as ISecuritySettable).Security = new Security(Markets.ShenzhenIndex, "399006");

            qbm.GetItem(0).ArrowImage.Visibility = Visibility.Visible;
            qbm.GetItem(1).ArrowImage.Visibility = Visibility.Visible;
            qbm.GetItem(2).ArrowImage.Visibility = Visibility.Visible;

            GetYestodayDataBySecurity(new Security(Markets.ShanghaiIndex, "1A0001"), new Dictionary<int, double>());
            GetYestodayDataBySecurity(new Security(Markets.ShenzhenIndex, "399001"), new Dictionary<int, double>());
            GetYestodayDataBySecurity(new Security(Markets.ShenzhenIndex, "399006"), new Dictionary<int, double>());
            if (qbm.GetItem(3) != null)
                qbm.GetItem(3).ItemRootDock.Visibility = Visibility.Collapsed;
            if (qbm.GetItem(4) != null)
                qbm.GetItem(4).ItemRootDock.Visibility = Visibility.Collapsed;
            // Asks Configger to create its default document so that later reads have a source.
            Configger.Greate_Default_Doc();

        }
        /// <summary>
        /// The security is set on the bar and on its brief widget, and the display label is the
        /// filtered short name run through the current language.
        /// </summary>
        private void FromXMLGetDataItem(QuoteBar item, SecurityInformation secInfor)
        {
            item.ItemSecurity = secInfor.security;
            (item.brief as ISecuritySettable).Security = secInfor.security;
            item.ItemSecurityName = FilterLongName(secInfor.sName, secInfor.security);
            item.Brief_label.Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(item.ItemSecurityName);
            (item.brief as ISecuritySettable).Security = item.ItemSecurity;
        }
        /// <summary>
        /// Reads the group count and the five configured securities into bars 0 to 4 in order. With
        /// fewer than five bars created, Bars[4] throws, and callers catch that by calling IfCatch.
        /// </summary>
        public void ReadXMLSetState()
        {
            // Convert.ToInt16 throws on a value that is not numeric or does not fit in a short.
            // That also sends callers into IfCatch.
            int count = System.Convert.ToInt16(Configger.GetAGoupCount());
            shouldShowCount = count;

            FromXMLGetDataItem(qbm.Bars[0], Configger.GetA_One_SecurityInformation());
            FromXMLGetDataItem(qbm.Bars[1], Configger.GetA_Two_SecurityInformation());
            FromXMLGetDataItem(qbm.Bars[2], Configger.GetA_Three_SecurityInformation());
            FromXMLGetDataItem(qbm.Bars[3], Configger.GetA_Four_SecurityInformation());
            FromXMLGetDataItem(qbm.Bars[4], Configger.GetA_Five_SecurityInformation());
            qbm.Bars.ForEach((it) =>
            {
                SetStatusBarItemVisiualCount(it, count);
            });
        }
        /// <summary>
        /// Compares one-based positions. With count 3, bars at indexes 0 to 2 are shown and bars 3
        /// and 4 get their ItemRootDock collapsed.
        /// </summary>
        private void SetStatusBarItemVisiualCount(QuoteBar it, int count)
        {
            if ((qbm.Bars.IndexOf(it) + 1) <= count)
            {
                setImageDockVisble(it.ArrowImage, it.ItemSecurity);
                GetYestodayDataBySecurity(it.ItemSecurity, it.YesTodayValues);
                it.Visibility = Visibility.Visible;
                it.ItemRootDock.Visibility = Visibility.Visible;
            }
            else
            {
                it.ItemRootDock.Visibility = Visibility.Collapsed;
            }

        }
        /// <summary>
        /// Draws a vertical divider as a 1-unit left border, using the theme's L1 brush key so it
        /// follows theme changes.
        /// </summary>
        private Border make_separator()
        {
            var separator = new Border
            {
                Margin = new Thickness(20, 3, 16, 3),
            };
            BorderExtension.SetBorderBrushKey(separator, BrushKeys.L1);
            separator.BorderThickness = new Thickness(1, 0, 0, 0);
            return separator;
        }
        /// <summary>
        /// Restarts the data feed of every visible Widget found under root_panel.
        /// </summary>
        void data_request()
        {
            foreach (var widget in Helpers.find_visual_children<Widget>(root_panel))
            {
                if (widget.IsVisible)
                    widget.RestartDataFeed();
            }
        }

        void ping_timer_elapsed(object sender, ElapsedEventArgs e)
        {
            is_can_ping = true;
        }
        /// <summary>
        /// Runs on a timer thread, so it reads the text's visibility through Dispatcher.Invoke. For
        /// example, with 3 entries the index goes 0, 1, 2 and then wraps back to 0.
        /// </summary>
        void _timer_elapsed(object sender, EventArgs e)
        {
            if (Dispatcher.Invoke(() => m_ads_txt.Visibility) == Visibility.Visible)
            {
                if (null == m_ad_info_arrary || m_ad_info_arrary.Count <= 0
                    || null == m_ad_info_arrary[0])
                {
                    return;
                }
                m_cur_show_ads_index++;
                if (m_cur_show_ads_index >= m_cur_show_ads_max)
                {
                    m_cur_show_ads_index = 0;
                }

                // Send priority runs the update ahead of other queued dispatcher work.
                Dispatcher.Invoke(() => { update_text(); }, DispatcherPriority.Send);

            }
        }

        /// <summary>
        /// Does nothing when there is no parent WeldalioWindow or it is minimized. Otherwise it
        /// restarts the feed of each visible QuoteBar's brief widget.
        /// </summary>
        void do_try_request()
        {
            WeldalioWindow hw = WeldalioWindow.GetParentWindow(this);
            if (null == hw || hw.WindowState == WindowState.Minimized)
                return;
            foreach (QuoteBar qb in Helpers.find_visual_Wiget_children<QuoteBar>(this))
            {
                if (qb.brief.IsVisible)
                    qb.brief.RestartDataFeed();
            }
        }
        /// <summary>
        /// The bounds check guards against the list having been replaced by SetData since the index
        /// was last set. The link text is passed along as the title.
        /// </summary>
        void on_click_ads_button(object sender, MouseButtonEventArgs e)
        {
            if (m_cur_show_ads_index < m_ad_info_arrary.Count
                && m_cur_show_ads_index >= 0)
            {
                Func func = new Func() { Param = m_ad_info_arrary[m_cur_show_ads_index].Param, FuncName = m_ad_info_arrary[m_cur_show_ads_index].FuncName };
                var extra = new Dictionary<ParamName, object>();
                extra.Add(ParamName.Title, m_ad_info_arrary[m_cur_show_ads_index].Text);
                func.DoAction(new PassToFunction() { function = Function.WeldalioB2b, extra_data = extra });
            }
        }
        /// <summary>
        /// The body is queued on the dispatcher, and the index is checked again there because the
        /// list may have changed in the meantime. The FontColor string is parsed into a frozen
        /// brush.
        /// </summary>
        private void update_text()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (m_ad_info_arrary.Count <= 0) return;
                if (m_cur_show_ads_index > m_ad_info_arrary.Count - 1)
                    return;
                m_ads_txt.Text = m_ad_info_arrary[m_cur_show_ads_index].Text;
                SolidColorBrush brush = Weldalio.UI.Factory.CreateFrozenSolidColorBrush((Color)ColorConverter.ConvertFromString(m_ad_info_arrary[m_cur_show_ads_index].FontColor));
                m_ads_txt.Foreground = brush;
            }));
        }

        /// <summary>
        /// A timeout or error writes the no-response text into the labels tagged with the sender's
        /// ip. Labels whose group host matches the reply address get the round-trip time, for
        /// example "(35ms)". UserState must be an AutoResetEvent; it is signaled on every path.
        /// </summary>
        private void PingCompletedCallback(object sender, PingCompletedEventArgs e)
        {
            PingReply reply = e.Reply;
            string ipaddress = reply?.Address?.ToString();
            string times = reply?.RoundtripTime.ToString();
            if (e.Cancelled)
            {
                ((AutoResetEvent)e.UserState).Set();
            }
            if (e.Error != null || reply?.Status == IPStatus.TimedOut)
            {
                foreach (Label item in PingListLabel)
                {
                    if (item.Tag is DataServerGroup && (item.Tag as DataServerGroup).HostOrIp.Equals((sender as PingEx).ip))
                    {
                        item.Content = "未响应";
                    }
                }
                ((AutoResetEvent)e.UserState).Set();
            }
            foreach (Label item in PingListLabel)
            {
                if (item.Tag is DataServerGroup && (item.Tag as DataServerGroup).HostOrIp.Equals(ipaddress))
                {
                    item.Content = "(" + times + "ms)";
                }
            }
            ((AutoResetEvent)e.UserState).Set();
        }
        /// <summary>
        /// Sends a ping and puts a small busy spinner into every label tagged with a group whose
        /// host matches ip. PingCompletedCallback later replaces that spinner. Any exception is
        /// swallowed.
        /// </summary>
        private void GetPingTime(string ip)
        {
            try
            {
                PingEx pingSender = new PingEx(ip);

                pingSender.PingCompleted += new PingCompletedEventHandler(PingCompletedCallback);

                pingSender.Send();
                foreach (Label item in PingListLabel)
                {
                    if (item.Tag is DataServerGroup && (item.Tag as DataServerGroup).HostOrIp.Equals(ip))
                    {
                        BusyBox busyBox = new BusyBox { Margin = new Thickness(20, 0, 0, 0), Width = 14, Height = 14 };
                        busyBox.Content = new WeldalioIcon("Wait");
                        item.Content = busyBox;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        public override void StartDataFeed()
        {

        }
        public override void StopDataFeed()
        {
        }
        /// <summary>
        /// Only bars within shouldShowCount reset their market data, and each receives
        /// GetYestodayDataBySecurity as its callback.
        /// </summary>
        public override void MarketChanged(string market)
        {
            qbm.Bars.ForEach((it) =>
            {
                if ((qbm.Bars.IndexOf(it) + 1) <= shouldShowCount)
                    it.ResetMarketData(market, GetYestodayDataBySecurity);
            });
        }
        /// <summary>
        /// Each label's current text is passed back through the language lookup. A label whose
        /// content is not a string passes null. The method always returns true.
        /// </summary>
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            foreach (var it in qbm.Bars)
            {
                it.Brief_label.Content = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(it.Brief_label.Content as string);
            }
            return true;
        }

        /// <summary>
        /// Collapses the arrow only when it is currently shown. A hidden arrow is left as it is.
        /// </summary>
        internal static void acb(Image arrow_image)
        {
            if (arrow_image.IsVisible)
            {
                arrow_image.Visibility = Visibility.Collapsed;
            }
        }
    }
}
