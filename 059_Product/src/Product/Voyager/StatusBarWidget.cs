/*
 * Builds a bottom status bar widget: a left-docked QuoteBarManager holding five QuoteBar slots for
 * index quotes, and a right dock with a system status board, a network icon, a keyboard-search
 * button and a rotating ad text. Which slots show, and with which securities, comes from
 * IndexConfig through ReadXMLSetState, with IfCatch as the fallback when reading throws. Two
 * size-change handlers share NowStateBarLength and NowLeftDockLength to collapse slots that no
 * longer fit and to bring them back when the bar grows, and the grow path then trims back to
 * shouldShowCount. Worker-thread timers re-arm a ping flag every 6 seconds and, every 180 seconds,
 * rotate the ad text and restart visible quote feeds on the UI thread.
 */
using Weldalio.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Sdk.WebIntegration;

using Dsp.DspManager;
using Weldalio.Core.DataModel;
using Microsoft.Win32;

namespace Product.Voyager {
    public class StatusBarWidget : Weldalio.Sdk.ModuleModel.Widget, IWeekEventListenerNode
    {
        /// <summary>
        /// Captured in the constructor as a DispatcherSynchronizationContext, so ad callbacks
        /// raised on other threads are sent back to the UI dispatcher before SetData touches
        /// controls.
        /// </summary>
        private System.Threading.SynchronizationContext sc;
        /// <summary>
        /// Owns the five QuoteBar slots; Bars is indexed 0 to 4 throughout, so InitStatusBar(5)
        /// must run before any code that reads Bars or GetItem.
        /// </summary>
        QuoteBarManager qbm = new QuoteBarManager();
        /// <summary>
        /// LastChildFill is off so the right-docked items keep their own widths instead of the last
        /// one stretching to fill the rest.
        /// </summary>
        DockPanel right_dock = new DockPanel() { LastChildFill = false };
        bool IsFristClickSelf = true;
        /// <summary>
        /// Source of the configured slot count and securities; ReadXMLSetState reads from it,
        /// IfCatch rewrites its default document, and the settings dialog sets its selection state
        /// before opening.
        /// </summary>
        IndexConfig Configger = new IndexConfig();
        private ContextMenu menu;//底部菜单显示设置

        //这里真正开始处理底部逻辑

        private double NowStateBarLength = 0.00;
        /// <summary>
        /// Last width reported by qbm.root_dock; the bar's own size handler compares the free width
        /// against it to decide whether hidden slots can come back.
        /// </summary>
        private double NowLeftDockLength = 0.00;
        /// <summary>
        /// right_lenth is reserved for the right dock and also becomes its MinWidth; show_offset is
        /// extra slack subtracted with it when computing how much width the quote slots may take.
        /// </summary>
        double right_lenth = 280.0, show_offset = 24;//底部菜单大小  右侧永久的长  右侧永久的长
        double All_length = 0.00;//获取到的总长度


        /// <summary>
        /// Number of leading slots that should be visible, from configuration or 3 after IfCatch;
        /// slot index i shows only when i + 1 &lt;= shouldShowCount.
        /// </summary>
        int shouldShowCount = 0;//现在需要显示的数量
        /// <summary>
        /// Counts completed yesterday-data replies; when it first reaches shouldShowCount,
        /// IsFristGetYesToday is cleared.
        /// </summary>
        int FristShouldGetYesTodayCount;

        bool IsNeedAgingRequest = false;  

        /// <summary>
        /// Index into m_ad_info_arrary of the ad text shown now; the 180-second timer advances it
        /// and wraps to 0 at m_cur_show_ads_max.
        /// </summary>
        private int m_cur_show_ads_index;
        private int m_cur_show_ads_max;
        private ContextMenu ServerMenu;
        private MenuItem itemGreen;
        public string language_id;

        /// <summary>
        /// Maps full index names to shorter display names; FilterLongName applies it only to
        /// Shanghai and Shenzhen A-share and index securities.
        /// </summary>
        Dictionary<string, string> ShortNameDic = new Dictionary<string, string>
        {
            { "上证指数" , "沪指" }, { "深证成指"  , "深指" }, { "创业板指"          , "创指"           },
            { "香港恒生指数" , "恒生指数" }, { "恒生综合大型股指数", "恒生大型股"}, { "东京日经225指数"      , "日经225"       },
            { "台湾加权指数" , "台湾加权" }, { "韩国综合指数" , "韩国综合" }, { "澳大利亚普通股指数"  , "澳大利亚"      },
            { "新西兰股市NZ50指数"  , "新西兰NZ50" },
            { "菲律宾马尼拉综合指数", "马尼拉综合" },
            { "新加坡海峡指数"  , "新加坡海峡" }, { "印度孟买Sensex指数", "孟买Sensex"}, { "印尼雅加达综合指数"  , "雅加达综合" },
            { "马来西亚吉隆坡指数" , "亚吉隆坡指数"}, { "道琼斯工业平均指数" , "道琼斯"}, { "纳斯达克综合指数"  , "纳斯达克"  },
            { "标准普尔500指数"     , "标普500" }, { "美国证交所"            , "美证交所"}, { "圣保罗IBOVESPA指数", "圣保罗IBOV"},
            { "阿根廷MERV指数" , "阿根廷MERV"}, { "墨西哥MXX指数"   , "墨西哥MXX"}, { "纽约证交所综合指数", "纽交所综合"},
            { "伦敦金融时报指数" , "伦敦富时100"}, { "法国巴黎CAC40指数"   , "法国CAC40"},{ "德国法兰克福DAX指数"  , "德国DAX"}


        };


        /// <summary>
       ///  检查状态栏右边图层是否隐藏
        /// </summary>
       ///  <param name="dock"></param>
        private void IsDockVisible(DockPanel dock)
        {
            // Collapses the whole dock when any child DockPanel holding exactly one child has a
            // laid-out width of zero, so a slot is hidden once its inner panel has been squeezed
            // to nothing.
            foreach (var item in dock.Children)
            {
                DockPanel childDock = item as DockPanel;
                if (childDock != null)
                {
                    if (childDock.Children.Count.Equals(1))
                    {
                        if (childDock.ActualWidth.Equals(0.00))
                        {
                            dock.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always reports false; assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Ad text on the right dock, underlined and capped in width, whose text and colour
        /// update_text takes from the current Link.
        /// </summary>
        TextBlock m_ads_txt = new TextBlock();
        /// <summary>
        /// Order matters here: the layout and root_panel exist before children are added, the five
        /// slots are created before ReadXMLSetState indexes Bars[0..4], and each slot's dock is
        /// filled only after its security has been assigned.
        /// </summary>
        public StatusBarWidget() : base(null) {
            Child = CreateDefaultLayout();
            InitIndexConfiggerMenu();
            // Runs when the quote area changes width; if it has grown past the space left after
            // the right dock, it collapses slots that no longer fit.
            qbm.root_dock.SizeChanged += (s, e) =>
            {

                // Stored for Status_bar_Widget_SizeChanged, which compares it with the bar width
                // to decide whether to re-show slots.
                double nowLength = e.NewSize.Width;
                NowLeftDockLength = e.NewSize.Width;

                // Threshold for the quote area; for a bar 900 wide it is 900 - 280 - 24 = 596, so
                // a quote area wider than 596 triggers the collapse checks.
                var _ = NowStateBarLength - right_lenth - show_offset;
                if (nowLength > _)//如果左侧图层大于状态栏长度
                {
                    //根据情况来决定控件是否隐藏(左侧图层的隐藏)
                    foreach (var item in qbm.root_dock.Children)
                    {
                        // Only QuoteBar children are inspected; for each visible one, the inner
                        // docks of slots 4 down to 1 are checked, so slot 0 is never collapsed by
                        // this loop.
                        var temp = item as QuoteBar;
                        if (temp != null)
                        {
                            if (temp.IsVisible == true)
                            {
                                IsDockVisible(qbm.GetItem(4).ItemRootDock);
                                IsDockVisible(qbm.GetItem(3).ItemRootDock);
                                IsDockVisible(qbm.GetItem(2).ItemRootDock);
                                IsDockVisible(qbm.GetItem(1).ItemRootDock);
                            }
                        }

                    }

                     //判断的是其实是图层有没有被完整的显示

                     if (qbm.GetItem(4).ActualWidth !=0.00&& qbm.GetItem(0).ControllerForDock.ActualWidth !=qbm.GetItem(4).ControllerForDock.ActualWidth)
                    {
                        // When slot 4 has some width but its controller dock does not match slot
                        // 0's controller width, the last slot is taken to be cut off and is
                        // collapsed.
                        qbm.GetItem(4).Visibility = Visibility.Collapsed;
                    }



                    // The first slot is forced visible so the bar never ends up with no quote
                    // shown.
                    if (qbm.GetItem(0).IsVisible == false)
                    {
                        qbm.GetItem(0).Visibility = Visibility.Visible;
                    }

                }

            };
        // 初始化状态栏QuoteBar数量，本身没有控件，就生成了五个自定义的QuoteBar控件
       InitStatusBar(5);//初始化框框

       

                 


        ////这里开始设置几个item本身的状态（显示还是不显示）
        try
        {
            // ReadXMLSetState throws on bad or missing configuration; the catch falls back to
            // IfCatch, which shows three default indices and regenerates the default document.
            ReadXMLSetState();//首先读取XML文件设置好显示状态
        }
        catch (Exception)
        {
            IfCatch();//如果沪指出错了，就取默认的显示
        }



        // Builds each slot's inner dock from its label, brief widget, arrow image and controller
        // dock, using the securities just assigned.
        qbm.Bars.ForEach(it => {

            InitItemDock(it);

        });


        // A fixed 20-wide spacer on the left edge before the quote area.
        root_panel.Children.Add(new Label() { Width = 20 });
        root_panel.Children.Add(qbm);

        ////大小改变的时候才会展开
        this.SizeChanged += Status_bar_Widget_SizeChanged;


        // Created through ModuleHost and given the system tool menu function when it supports
        // IFunctionSettable; it is docked rightmost in right_dock.
        Widget sys_win = ModuleHost.CreateWidget(WidgetKeys.SystemStatusBoard);//监视一级菜单有无改变
        if (sys_win is IFunctionSettable)
        {
            (sys_win as IFunctionSettable).weldalio_func = Weldalio.Sdk.ModuleModel.weldalio_function.execSysToolMenu;
        }

        // Turned off so the right dock, added last with Dock.Right, stays right-aligned instead of
        // stretching over the free space.
        root_panel.LastChildFill = false;

        // Elapsed fires on a thread-pool thread every 6000 ms and only re-arms is_can_ping.
        ping_timer.Interval = 6000;
        ping_timer.Elapsed += ping_timer_elapsed;
        ping_timer.Enabled = true;

        // Hand-cursor search icon that opens the keyboard popup on the parent window and reports
        // the click through WeldalioBratenor.
        Label label_for_key_elf = new Label()
        {
            ToolTip = "键盘精灵",
            Background = System.Windows.Media.Brushes.Transparent,
            Cursor = Cursors.Hand,
            BorderThickness = ThickNessHelper.zero,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(5, 0, 0,0)
        };
        WeldalioIcon icon_key_elf = new WeldalioIcon("DrawingGroup.Search");
        label_for_key_elf.Content = icon_key_elf;
        label_for_key_elf.MouseLeftButtonUp += (sender, e) => {

            WeldalioWindowExtension.PopupKeyboardElf(ParentWindow);
            WeldalioBratenor.Current.SendActionAnywhere(25036, PageNames.GlobalPage, BratenorInputDevice.Touch,
                BratenorUserInput.Click, BratenorBurying.Function, "按键", "键盘精灵");
        };

        // 子Widget（如盘后行情）可以监听Sdk的DataService.MarketChanged事件，
        // 以便当行情源切换的时候刷新UI
        DataService.MarketChanged += (object sender, MarketChangedEventArgs e) => {

            // 刷新QuoteBar
            foreach (var brief in Weldalio.Sdk.Helpers.find_visual_children<Weldalio.Sdk.ModuleModel.Widget>(root_panel))
            {
                // Only visible widgets under root_panel are told of the new market; the next loop
                // notifies every IMarketChanged child whether visible or not.
                if (brief.IsVisible)
                {
                    brief.MarketChanged(e.market);
                }
            }
            // 刷新简洁版盘后行情
            foreach (var ap in Weldalio.Sdk.Helpers.find_visual_children<IMarketChanged>(root_panel))
            {
                ap.MarketChanged(e.market);
            }
        };


        NetworkStatusIcon network = new NetworkStatusIcon();
        Label Empty_label = new Label();
        // With Dock.Right, children added to right_dock line up from the right edge in insertion
        // order: status board, network icon, search icon, then the ad label.
        DockPanel.SetDock(sys_win, Dock.Right);
        DockPanel.SetDock(Empty_label, Dock.Right);
        DockPanel.SetDock(network, Dock.Right);
        DockPanel.SetDock(label_for_key_elf, Dock.Right);
        right_dock.Children.Add(sys_win);
        right_dock.Children.Add(network);//添加那个原本信号显示图标
        right_dock.Children.Add(label_for_key_elf);//添加键盘精灵图标

        right_dock.Children.Add(Empty_label);//添加运营位

        // MinWidth reserves the same 280 that the size handlers subtract, so the quote area's
        // MaxWidth and the right dock do not overlap.
        right_dock.MinWidth = right_lenth;//右侧宽度,分为信号、修改、两个信号和显示文字

        root_panel.Children.Add(right_dock);//将右侧图层加入
        DockPanel.SetDock(right_dock, Dock.Right);//设置靠右对齐


        // 运营位
        m_ads_txt.Text = "";
        // The ad text starts empty and underlined; SetData below fills it immediately from the
        // requester's current links.
        m_ads_txt.TextDecorations = TextDecorations.Underline;

        Empty_label.Content = m_ads_txt;

        Empty_label.Cursor = Cursors.Hand;
        Empty_label.HorizontalContentAlignment = HorizontalAlignment.Center;
        Empty_label.VerticalContentAlignment = VerticalAlignment.Center;
        m_ads_txt.VerticalAlignment = VerticalAlignment.Center;

        // The string is a non-empty literal, so MaxWidth ends up 150; the 100 branch only applies
        // if it were empty.
        string maxWidth = "150";
        if (!string.IsNullOrEmpty(maxWidth))
            m_ads_txt.MaxWidth = Convert.ToDouble(maxWidth);
        else
            m_ads_txt.MaxWidth = 100;
        // Created here on the UI thread so it posts to that thread's dispatcher.
        sc = new System.Windows.Threading.DispatcherSynchronizationContext(); //运营位
            Singleton<AdRequester>.getInstance().AdCallBack += (obj =>
            {
                // Send is synchronous: the callback thread waits until SetData has run on the
                // dispatcher, so the list is never rebuilt off the UI thread.
                sc?.Send(Links =>
                {
                    SetData(Links);
                }, obj);
            });
       SetData(Singleton<AdRequester>.getInstance().GetLinks());

       
        // Runs the current ad's action first, then reports the click with the clicked TextBlock's
        // text as the label.
        m_ads_txt.MouseDown += (sender, e) =>
        {
            var text = (sender as TextBlock);
            on_click_ads_button(sender, e);
            WeldalioBratenor.Current.SendActionAnywhere(25055, PageNames.GlobalPage, BratenorInputDevice.Touch,
                BratenorUserInput.Click, BratenorBurying.Function, text.Text, "右下运营位");
        };

        // 180 * 1000 ms = 3 minutes; each tick rotates the ad and restarts visible quote feeds.
        _timer.Interval = 180 * 1000;
        _timer.Elapsed += _timer_elapsed;
        _timer.Start();

        // Registers SaveDataWithSecurities as the handler Passer calls, so the bar re-reads its
        // configuration when data is saved elsewhere.
        Passer.SaveData = new SaveDataHandler(SaveDataWithSecurities);
            }

        /// <summary>
        /// Rebuilds the ad list from a List&lt;Link&gt;, resets the rotation to the first entry and
        /// shows it; any other object, null or an empty list leaves a single built-in fallback
        /// link.
        /// </summary>
        public void SetData(object links)
        {
            // Reset before filling, so a callback always replaces the previous list rather than
            // appending to it.
            m_ad_info_arrary.Clear();
            m_cur_show_ads_index = 0;
            m_cur_show_ads_max = 1;

            List<Link> linkList = links as List<Link>;
            if (linkList != null && linkList.Any())
            {
                foreach (var link in linkList)
                {
                    // At most MAX_ADS_NUM (20) links are kept; with 25 incoming links, only the
                    // first 20 rotate.
                    if (m_ad_info_arrary.Count >= MAX_ADS_NUM)
                        break;
                    m_ad_info_arrary.Add(link);
                }
            }
            else
            {
                // Fallback entry with text, orange colour and an OPEN_URL action, so the ad slot
                // never stays empty.
                m_ad_info_arrary.Add(new Link { Text = "用户交流群",FontColor = "#FF6600", FuncName = action.OPEN_URL, Param = "http://community.example/group.shtml" });
            }
            // Sets the wrap point for rotation; with 3 links the index cycles 0, 1, 2, 0.
            m_cur_show_ads_max = m_ad_info_arrary.Count;

            update_text();
        }
        
        /// <summary>
        /// Replaces the widget's ContextMenu with a fresh one each call.
        /// </summary>
        public void InitIndexConfiggerMenu()
        {
            this.ContextMenu = MakeIndexConfiggerMenu();//创建右键菜单里面的内容
        }

                /// <summary>
                /// Marks the A-share group as selected and the HK, USA and self groups as not
                /// selected before the settings dialog opens.
                /// </summary>
                void SetXMLStateA()//打开之前先进行设置XML
        {
            Configger.SetConfigState(XMLPosition.IsSeletionedStockA, XMLPosition.Seletioned);
            Configger.SetConfigState(XMLPosition.IsSeletionedHK, XMLPosition.NotSeletioned);
            Configger.SetConfigState(XMLPosition.IsSeletionedUSA, XMLPosition.NotSeletioned);
            Configger.SetConfigState(XMLPosition.IsSeletionedSelf, XMLPosition.NotSeletioned);
        }


        /// <summary>
        /// Builds a 180-wide right-click menu with one item that opens the index display settings
        /// dialog; any exception while opening it is swallowed.
        /// </summary>
        public ContextMenu MakeIndexConfiggerMenu()
        {
            menu = new ContextMenu();

            MenuItem menuItemA = new MenuItem() { Header = "指数显示设置" };
            menuItemA.Click += (s, e) => 
            {
                try
                {
                    SetXMLStateA();//先进行XML设置
                    // A non-resizable modal dialog, centered on screen and owned by the main
                    // window, sized to its QuoteBarConfigBoard content.
                    WeldalioWindow dialog = new WeldalioWindow(false, false);
                    // Title and hidden caption buttons are set in Loaded because the title bar is
                    // not built before then.
                    dialog.Loaded += delegate (object s1, RoutedEventArgs e1)
                    {
                       dialog.SetTitleContent("底部指数显示设置");
                        // 在 lazy 的事件中设置属性, 否则标题栏还没 Ready
                        dialog.MaximizeButton.Visibility = Visibility.Hidden;
                        dialog.MinimizeButton.Visibility = Visibility.Hidden;
                        dialog.ResizeMode = System.Windows.ResizeMode.NoResize;
                       dialog.Title = "底部指数显示设置";

                    };
                    dialog.SizeToContent = SizeToContent.WidthAndHeight;
                    dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    dialog.ResizeMode = System.Windows.ResizeMode.NoResize;
                    dialog.Owner = Application.Current.MainWindow;
                    QuoteBarConfigBoard config = new QuoteBarConfigBoard("A") { Padding = new Thickness(8) };
                    dialog.Content = config;
                    // Set just before ShowDialog so the board starts from a reset state;
                    // ShowDialog blocks until the dialog closes.
                    QuoteBarConfigBoard.BeforeHand_ReSet = true;
                    dialog.ShowDialog();
                }
                catch (Exception)
                {
                }
               

            };

            menu.Items.Add(menuItemA);

            menu.Width = 180;
            return menu;

        }



        ///保存的时机万一get到了没有返回
        public void SaveDataWithSecurities()
        {
            // Re-reads the configuration; if that throws, IfCatch falls back to the three default
            // indices.
            try
            {
                ReadXMLSetState();
            }
            catch (Exception)
            {
                IfCatch();
                //如果沪指出错了，就取默认的显示
            }



            // After reloading, any visible arrow image is collapsed.
            qbm.Bars.ForEach(item => {
                gb(item.ArrowImage);

            });

            
        }

        /// <summary>
        /// 拥有了需要初始化的状态条
        /// </summary>
        private void InitItemRootDock(DockPanel dock,Widget brief, Label brief_label, Image imageDock, QuoteBar item, Security sec)
        {
            // The order of these Add calls sets left-to-right placement: label, brief quote, arrow
            // image docked left, then the controller dock.
            dock.Children.Add(brief_label);
            dock.Children.Add(brief);
            dock.Children.Add(imageDock);
            DockPanel.SetDock(imageDock, Dock.Left);
            setImageDockVisble(imageDock, sec);
            // 将分隔符放在ControllerForDock最左侧
            item.ControllerForDock.Children.Add(make_separator());
            // The controller dock, holding the separator at its far left, is added last so the
            // separator sits after the slot's content.
            dock.Children.Add(item.ControllerForDock);
        }

        /// <summary>
        /// A null bar is skipped; otherwise its inner dock is built and the bar is docked left
        /// within the quote area.
        /// </summary>
        private void InitItemDock(QuoteBar info_item)
        {
            if (info_item != null)
            {
                InitItemRootDock(info_item.ItemRootDock, info_item.brief, info_item.Brief_label, info_item.ArrowImage, info_item, info_item.ItemSecurity);

                DockPanel.SetDock(info_item, Dock.Left);
            }
        }

        /// <summary>
        /// Adds the given number of empty QuoteBar slots to qbm; the constructor passes 5, matching
        /// the five configuration entries read later.
        /// </summary>
        private void InitStatusBar(int init_item_count)
        {

            for (int i = 0; i < init_item_count; i++)
            {
                qbm.Add(new QuoteBar());
            }

        }


        //获取昨日数据的回调方法
        void makeImageDock(QuoteBar item)
        {
            // Acts only once the bar has a current value and at least one yesterday value;
            // otherwise it waits for a later call.
            if (item.CurrentValue != 0 && item.YesTodayValues.Count != 0)
            {
                if (!item.ArrowImage.IsVisible && item.IsVisible)
                {
                    setImageDockVisble(item.ArrowImage, item.ItemSecurity);
                }
                // Recomputes the bar's rise or fall display from its current and yesterday data.
                item.RefreshRiseFall();

            }

        }

        /// <summary>
        /// Awaits a trend request for transaction amount at data_time, then replaces the dictionary
        /// contents with the values keyed 1, 2, 3 in reply order.
        /// </summary>
        async void request_yestoday_data(string data_time, Dictionary<int, double> yestoday_results, Security _sec)
        {
            TrendReplyData yestoday_data = new TrendReplyData(await
     Weldalio.Core.DataCenterExtension.RequestTrendV2(NewProtocol.DataCenter,
                 _sec, data_time, new QuoteField[] { QuoteFields.transaction_amount }), null);

            // Cleared only after the await, so the previous values remain until the reply arrives.
            yestoday_results.Clear();

            int m = 0;

            foreach (var item in yestoday_data.data)
            {
                double val = item.field_values[QuoteFields.transaction_amount].ValueAsDouble();
                m++;
                yestoday_results.Add(m, val);
            }


            // Counts completed replies; with shouldShowCount 3, the third reply clears
            // IsFristGetYesToday, and later replies leave it false.
            FristShouldGetYesTodayCount++;
            if (IsFristGetYesToday)
            {
                if (FristShouldGetYesTodayCount == shouldShowCount)
                {
                    IsFristGetYesToday = false;
                }
            }

            // Every bar is rechecked, since this reply may be the one that lets a bar show its
            // rise or fall.
            qbm.Bars.ForEach(it => {

                makeImageDock(it);

            });
        }


        void GetYestodayDataBySecurity(Security _sec, Dictionary<int, double> yestoday_result)
        {
        }



        /// <summary>
        /// Replaces a long name with its short form only when the name is in ShortNameDic and the
        /// security is in a Shanghai or Shenzhen stock or index market; other markets keep the long
        /// name.
        /// </summary>
        public string FilterLongName(string longName, Security sec)
        {
            if ((ShortNameDic.ContainsKey(longName)) && (sec.Market == Markets.ShanghaiStockA || sec.Market == Markets.ShenzhenStockA || sec.Market == Markets.ShanghaiIndex || sec.Market == Markets.ShenzhenIndex))
            {
                longName = ShortNameDic[longName];
            }

            return longName;
        }

        /// <summary>
        /// Makes both the brief widget and its label visible.
        /// </summary>
        public void SetVisibleWithWidget(Widget widget, Label label)
        {
            widget.Visibility = Visibility.Visible;
            label.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Ends with the arrow image collapsed for any market.
        /// </summary>
        void setImageDockVisble(Image arrow_image, Security sec)
        {
            if (sec.Market == Markets.ShanghaiStockA || sec.Market == Markets.ShenzhenStockA || sec.Market == Markets.ShanghaiIndex || sec.Market == Markets.ShenzhenIndex)
            {
                arrow_image.Visibility = Visibility.Collapsed;
                return;
            }
            arrow_image.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shared root of the layout: the spacer, the quote area and the right dock are all added
        /// to this panel.
        /// </summary>
        private DockPanel root_panel = new DockPanel();
        /// <summary>
        /// Wraps root_panel in a ContentControl with the default font settings; the constructor
        /// assigns the result to Child.
        /// </summary>
        public ContentControl CreateDefaultLayout()
        {
            ContentControl cc = new ContentControl();
            cc.Content = root_panel;
            cc.SetDefaultFontConfig();
            return cc;
        }

        /// <summary>
        /// Reads the widget's current laid-out width into All_length for the size handler.
        /// </summary>
        void GetCurrentLength()
        {
            All_length = this.ActualWidth;
        }

        /// <summary>
        /// Limits the quote area to the width left after the right dock and, when the bar grows,
        /// re-shows slots before trimming back to the configured count.
        /// </summary>
        private void Status_bar_Widget_SizeChanged(Object sender, SizeChangedEventArgs e)//底部菜单改变事件（不仅仅是）
        {

            // Ignored while hidden, so layout changes of an invisible bar do not change slot
            // visibility.
            if (this.IsVisible)
            {
                //如果左侧总长度已经小于0则放弃该次状态栏事件

                GetCurrentLength();
               var _ = shouldShowCount;//得到底部菜单应该显示的总数
                // For a bar 1000 wide, the quote area may take 1000 - 280 - 24 + 1 = 697.
                var aimLenth = All_length - right_lenth - show_offset+1;//底部菜单能占据的最大长度


                // When the bar is narrower than the reserved right side, nothing is changed for
                // this event.
                if (aimLenth < 0)
                {
                    return;
                }

                // Caps the quote area; slots beyond this width get clipped, which its own
                // SizeChanged handler then detects.
                qbm.root_dock.MaxWidth = aimLenth;//只是限制了该图层最大的长度


                // Recorded for the quote area's handler, which uses it to compute its collapse
                // threshold.
                NowStateBarLength = e.NewSize.Width;//底部菜单的长度

                // Only growth is handled here; shrinking is left to the quote area's handler.
                if (e.NewSize.Width > e.PreviousSize.Width)
                {


                    // When the free space exceeds the quote area's last width, every slot and its
                    // inner dock are made visible again.
                    if (e.NewSize.Width - right_lenth > NowLeftDockLength)
                    {
                        foreach (var item in qbm.root_dock.Children)
                        {
                            var temp = item as QuoteBar;
                            if (temp != null)
                            {
                                if (temp.Visibility != Visibility.Visible || temp.ItemRootDock.Visibility != Visibility.Visible)
                                {
                                    temp.Visibility = Visibility.Visible;
                                    temp.ItemRootDock.Visibility = Visibility.Visible;

                                }
                            }

                        }
                        


                    }


                    //根据实际的count来决定显示哪一个
                    qbm.Bars.ForEach(it => {
                        // Runs after the re-show, so slots beyond shouldShowCount are collapsed
                        // again and only the configured number remains.
                        SetStatusBarItemVisiualCount(it, shouldShowCount);
                    });

                }
            }

        }



        /// <summary>
        /// Fallback when the configuration cannot be read: shows three index slots with fixed
        /// securities, collapses slots 3 and 4, and regenerates the default configuration document.
        /// </summary>
        void IfCatch()
        {
            //bug修改容错 和misc同步
            shouldShowCount = 3;
            // Labels are passed through the current language text, as in FromXMLGetDataItem.
            qbm.GetItem(0).Brief_label.Content = Weldalio.UI.Theme.GetCurrentLanguageText(" 沪指", false);
            ((qbm.GetItem(0).brief as ISecuritySettable).security) = new Security(Markets.ShanghaiIndex, "1A0001");

            qbm.GetItem(1).Brief_label.Content = Weldalio.UI.Theme.GetCurrentLanguageText("深指", false);
            (qbm.GetItem(1).brief as ISecuritySettable).security = new Security(Markets.ShenzhenIndex, "399001");

            qbm.GetItem(2).Brief_label.Content = Weldalio.UI.Theme.GetCurrentLanguageText("创指", false);
            ((qbm.GetItem(2).brief as ISecuritySettable).security) = new Security(Markets.ShenzhenIndex, "399006");

            // Arrows of the three default slots are set visible here, unlike the configured path,
            // which collapses them.
            qbm.GetItem(0).ArrowImage.Visibility = Visibility.Visible;
            qbm.GetItem(1).ArrowImage.Visibility = Visibility.Visible;
            qbm.GetItem(2).ArrowImage.Visibility = Visibility.Visible;

            GetYestodayDataBySecurity(new Security(Markets.ShanghaiIndex, "1A0001"), new Dictionary<int, double>());
            GetYestodayDataBySecurity(new Security(Markets.ShenzhenIndex, "399001"), new Dictionary<int, double>());
            GetYestodayDataBySecurity(new Security(Markets.ShenzhenIndex, "399006"), new Dictionary<int, double>());

            // Slots 3 and 4 are collapsed to match shouldShowCount = 3.
            if (qbm.GetItem(3) != null)
            {
                qbm.GetItem(3).ItemRootDock.Visibility = Visibility.Collapsed;
            }
            if (qbm.GetItem(4) != null)
            {
                qbm.GetItem(4).ItemRootDock.Visibility = Visibility.Collapsed;
            }

            // Rewrites the default document so the next ReadXMLSetState can succeed.
            Configger.Greate_Default_Doc();
        }

        /// <summary>
        /// Copies one configuration entry into a slot: the security goes to the bar and its brief
        /// widget, and the label shows the shortened, language-converted name.
        /// </summary>
        void FromXMLGetDataItem(QuoteBar item, SecurityInformation secInfor)//创建QuoteBar
        {
            item.ItemSecurity = secInfor.security;
            (item.brief as ISecuritySettable).security = secInfor.security;
            item.ItemSecurityName = FilterLongName(secInfor.sName, secInfor.security);

            item.Brief_label.Content = Weldalio.UI.Theme.GetCurrentLanguageText(item.ItemSecurityName, false);
            (item.brief as ISecuritySettable).security = item.ItemSecurity;
        }

        /// <summary>
        /// Reads the visible count and five securities from IndexConfig into slots 0 to 4, then
        /// shows the first count slots; any exception is left to the caller, which falls back to
        /// IfCatch.
        /// </summary>
        public void ReadXMLSetState()
        {
            // Convert.ToInt16 throws on a non-numeric or out-of-range value, which sends the
            // caller into IfCatch.
            int count = Convert.ToInt16(Configger.GetAGoupCount());
            shouldShowCount = count;
            FromXMLGetDataItem(qbm.Bars[0], Configger.GetA_One_SecurityInformation());
            FromXMLGetDataItem(qbm.Bars[1], Configger.GetA_Two_SecurityInformation());
            FromXMLGetDataItem(qbm.Bars[2], Configger.GetA_Three_SecurityInformation());
            FromXMLGetDataItem(qbm.Bars[3], Configger.GetA_Four_SecurityInformation());
            FromXMLGetDataItem(qbm.Bars[4], Configger.GetA_Five_SecurityInformation());

            qbm.Bars.ForEach(it => {

                SetStatusBarItemVisiualCount(it, count);
             
            });

        }

        /// <summary>
        /// Shows a slot when its 1-based position is within count; with count 3, slots 0 to 2 show
        /// and slots 3 and 4 have their inner docks collapsed.
        /// </summary>
        void SetStatusBarItemVisiualCount(QuoteBar it, int count)
        {
            // IndexOf finds the bar's position in Bars, so the check depends on Bars keeping the
            // order in which the slots were added.
            if ((qbm.Bars.IndexOf(it) + 1) <= count)
            {
                setImageDockVisble(it.ArrowImage, it.ItemSecurity);
                GetYestodayDataBySecurity(it.ItemSecurity, it.YesTodayValues);
                it.Visibility = Visibility.Visible;
                it.ItemRootDock.Visibility = Visibility.Visible;

            }
            else
            {
                // Only the inner dock is collapsed; the QuoteBar itself keeps its visibility.
                it.ItemRootDock.Visibility = Visibility.Collapsed;

            }
        }
        /// <summary>
        /// A 1-pixel vertical line drawn from the left border, with 20 before it and 16 after it,
        /// using the module brush.
        /// </summary>
        private Border make_separator()
        {
            // Margins put 20 before the line and 16 after it, with 3 above and below.
            Border b = new Border() { Margin = new Thickness(20, 3, 16, 3) };
            b.SetBorderBrushKey(BrushKeys.Module);
            b.BorderThickness = new Thickness(1, 0, 0, 0);
            return b;
        }

        public override void StartDataFeed() { }
        public override void StopDataFeed() {
        }
        /// <summary>
        /// Only the first shouldShowCount slots reset their market data; the rest keep their
        /// current state.
        /// </summary>
        public override void MarketChanged(string market)
        {
            qbm.Bars.ForEach(it =>
            {
                // Same 1-based position test as SetStatusBarItemVisiualCount, so hidden slots are
                // not refreshed.
                if ((qbm.Bars.IndexOf(it) + 1) <= shouldShowCount)
                {
                    it.ResetMarketData(market, GetYestodayDataBySecurity);
                }
            });
        }

        /// <summary>
        /// Restarts the data feed of every visible Widget found under root_panel.
        /// </summary>
        private void data_request()
        {
            // 刷新QuoteBar
            foreach (var brief in Helpers.find_visual_children<Widget>(root_panel))
            {
                if (brief.IsVisible) brief.RestartDataFeed();
            }
        }

        /// <summary>
        /// Ad rotation timer, started in the constructor at a 180-second interval.
        /// </summary>
        System.Timers.Timer _timer = new System.Timers.Timer();
        /// <summary>
        /// Ping throttle timer; its only effect is to set is_can_ping back to true.
        /// </summary>
        System.Timers.Timer ping_timer = new System.Timers.Timer();
        bool is_can_ping = true;
        /// <summary>
        /// Runs on a thread-pool thread and touches only the bool flag.
        /// </summary>
        private void ping_timer_elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            is_can_ping = true;
        }
        /// <summary>
        /// Kept alongside dic_popup_Widget, which maps a popup to the widget it belongs to.
        /// </summary>
        List<Widget> list_brief = new List<Widget>();
        Dictionary<Popup, Widget> dic_popup_Widget = new Dictionary<Popup, Widget>();

        #region Ads
        /// <summary>
        /// Raised on a timer thread every 180 seconds and run on the dispatcher, where SetData
        /// also rebuilds the ad list.
        /// </summary>
        private void _timer_elapsed(Object sender, EventArgs e)
        {
            // Elapsed arrives off the UI thread, so the method re-enters itself through
            // Dispatcher.Invoke at Send priority and returns, leaving the rest to run on the
            // dispatcher.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => _timer_elapsed(sender, e), System.Windows.Threading.DispatcherPriority.Send);
                return;
            }
            // 如果最小化运营位窗口不需要切换
            if (m_ads_txt.Visibility == Visibility.Visible)
            {
                if (m_ad_info_arrary != null && m_ad_info_arrary.Count > 0 && m_ad_info_arrary[0] != null)
                {
                    // When the requester has no links, a reload is started on the thread pool and
                    // this tick ends without rotating or refreshing quotes; the results come back
                    // through AdCallBack.
                    if (!Singleton<AdRequester>.getInstance().GetLinks().Any())
                    {
                        Task.Run(() => { Singleton<AdRequester>.getInstance().InitAdLink(); });
                        return;
                    }

                    // Advances to the next ad and wraps to 0; with 3 ads the shown index goes 1,
                    // 2, 0.
                    m_cur_show_ads_index++;
                    if (m_cur_show_ads_index >= m_cur_show_ads_max)
                    {
                        m_cur_show_ads_index = 0;
                    }

                    update_text();
                }
                else
                {
                    return;
                }
            }
            // Reached when the ad text was rotated or is not visible; an empty ad list returns
            // earlier and skips this.
            do_try_request();
        }

        /// <summary>
        /// Restarts the feeds of visible QuoteBar brief widgets, but only when a parent window
        /// exists and is not minimized.
        /// </summary>
        private void do_try_request()
        {
            var window = WeldalioWindow.GetParentWindow(this);
            // A minimized or detached widget skips the refresh, so no requests are sent while
            // nothing can be seen.
            if (window != null && window.WindowState != WindowState.Minimized)
            {
                var quote_bars = Helpers.find_visual_Wiget_children<QuoteBar>(this);
                foreach (var quote_bar in quote_bars)
                {
                    if (quote_bar.brief.IsVisible)
                        quote_bar.brief.RestartDataFeed();
                }
            }
        }

        /// <summary>
        /// Runs the current ad's action, passing its text as the entry name; an out-of-range index
        /// does nothing.
        /// </summary>
        private void on_click_ads_button(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The index can trail a list that SetData has just rebuilt, so it is checked against
            // the list bounds first.
            if (m_cur_show_ads_index < m_ad_info_arrary.Count && m_cur_show_ads_index >= 0)
            {
                var pass_data = new Weldalio.Sdk.PassToFunction
                {
                    function = Weldalio.Sdk.Function.COMMON_ACTION,
                    extra_data = new Dictionary<Weldalio.Sdk.ParamName, object>
                    {
                        { Weldalio.Sdk.ParamName.EntryName, m_ad_info_arrary[m_cur_show_ads_index].Text }
                    }
                };
                // The link's FuncName and Param choose what DoAction performs, such as OPEN_URL
                // with an address.
                var func = new Weldalio.Sdk.Func { Param = m_ad_info_arrary[m_cur_show_ads_index].Param, FuncName = m_ad_info_arrary[m_cur_show_ads_index].FuncName };
                func.DoAction(pass_data);
            }
        }

        /// <summary>
        /// Asks the shared AdRequester to load ad links; loaded links come back through AdCallBack
        /// to SetData.
        /// </summary>
        private void request_ad()
        {
            Singleton<Weldalio.Sdk.AdRequester>.getInstance().InitAdLink();
        }

        /// <summary>
        /// Shows the current ad's text in its FontColor; nothing changes when the list is empty or
        /// the index is past its end.
        /// </summary>
        private void update_text()
        {
            if (m_ad_info_arrary.Count <= 0) //m_ad_info_arrary 非线程安全
                return;

            // With 2 ads and an index of 2, this returns and the previous text stays.
            if (m_cur_show_ads_index > m_ad_info_arrary.Count - 1)
                return;

            m_ads_txt.Text = m_ad_info_arrary[m_cur_show_ads_index].Text;
            // FontColor is a colour string such as "#FF6600"; the brush is created frozen.
            var new_brush = Weldalio.UI.Factory.CreateFrozenSolidColorBrush((Color)ColorConverter.ConvertFromString(m_ad_info_arrary[m_cur_show_ads_index].FontColor));
            m_ads_txt.Foreground = new_brush;  


        }
        /// <summary>
        /// Upper bound on stored ads, also used as the list's initial capacity.
        /// </summary>
        const int MAX_ADS_NUM = 20;
        List<Link> m_ad_info_arrary = new List<Link>(MAX_ADS_NUM);
        #endregion

        #region IP Connection
        bool IsOnline = true;
        /// <summary>
        /// Reads the reply's address and round-trip time, shows them on the matching server labels,
        /// and signals the AutoResetEvent passed as UserState so a waiting caller can continue.
        /// </summary>
        private void PingCompletedCallback(object sender, PingCompletedEventArgs e)
        {
            PingReply reply = e.Reply;//获取对象
            string ip = reply?.Address?.ToString();
            string time = reply?.RoundtripTime.ToString();
            // A cancelled ping signals the waiting caller straight away.
            if (e.Cancelled)
            {
                ((AutoResetEvent)e.UserState).Set();
            }

            // On an error or timeout, labels whose server host equals the PingEx sender's ip show
            // the not-responding text.
            if (e.Error != null || reply?.Status == IPStatus.TimedOut)
            {

                foreach (var label in PingListLabel)
                {
                    if ((label.Tag is DataServerGroup) && (label.Tag as DataServerGroup).HostOrIp.Equals((sender as PingEx).ip))
                    {
                        label.Content = "未响应";
                    }
                }
                ((AutoResetEvent)e.UserState).Set();
            }

            // Labels are matched by comparing their DataServerGroup host with the reply address; a
            // reply of 35 ms shows as "(35ms)".
            foreach (var label in PingListLabel)
            {
                if (label.Tag is DataServerGroup && (label.Tag as DataServerGroup).HostOrIp.Equals(ip))
                {
                    label.Content = "(" + time + "ms)";
                }
            }

            ((AutoResetEvent)e.UserState).Set();
        }

        /// <summary>
        /// Server labels updated by PingCompletedCallback; each label's Tag holds its
        /// DataServerGroup.
        /// </summary>
        List<Label> PingListLabel = new List<Label>();
        #endregion

        bool IsFristGetYesToday = true;

        /// <summary>
        /// Collapses the arrow image only when it is currently visible.
        /// </summary>
        internal static void gb(Image arrow_image)
        {
            if (arrow_image.IsVisible)
            {
                        arrow_image.Visibility = Visibility.Collapsed;

            }
        }

        /// <summary>
        /// Weak-event entry point from IWeekEventListenerNode; only language changes are handled
        /// here.
        /// </summary>
        public bool ForwardWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // On a language change, each slot's label text is converted to the current language
            // text.
            if (managerType == typeof(ThemeLanguageEventManager))
            {
                foreach (var item in qbm.Bars)
                {
                    item.Brief_label.Content = Weldalio.UI.Theme.GetCurrentLanguageText(item.Brief_label.Content as string, false);
                }

            }

            return true; // 永远 true
        }

    }
}
