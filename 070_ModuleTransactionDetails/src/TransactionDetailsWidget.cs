/*
 * Shows the tick-by-tick trades of one security in a grid of reused row panels. In big-trade mode
 * a second tab groups consecutive trades of the same class into runs and draws a total for each
 * run. Setting security, or a matching market change, restarts the feed: a previous-close request,
 * a first detail request and a live subscription all fill the shared cache. The cache's events are
 * posted back to the UI thread to repaint. SetCurTime either highlights matching rows, found by a
 * background search, or first asks the server for older rows. The layout code sets ViewCount and
 * RowHeight, which every painting method reads, and the main update paths return early while
 * preClose is NaN.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Sdk.Misc;
using System.Collections.Generic;
using System.Windows.Input;
using Weldalio.Sdk.Controls;
using System.Windows.Data;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using System.Threading.Tasks;
using Weldalio.Core;

namespace Module.TransactionDetails {
    /// <summary>
    /// The selected time is held in CurTime, Curprice, CurVolume and CurTimesCount, guarded by
    /// _Sync. Background searches compare their snapshot against these fields and stop once they
    /// change, so only the newest selection reaches the screen.
    /// </summary>
    class TransactionDetailsWidget : Weldalio.Sdk.ModuleModel.Widget, ISecuritySettable, ITradeTimeSettable, ISetBigTradeDetails, IDateTimeConfigurable, ITradeInterface, IWeekEventListenerNode {
        #region Define
        private Security _security = null;
        /// <summary>
        /// Handle of the detail request in flight. SetCurTime reads its state to decide whether to
        /// store a range or send a new request at once.
        /// </summary>
        private Requestor DetailRequestor = null;
        /// <summary>
        /// StopHandler cancels and clears this handle, TraderSubScribe and DetailRequestor
        /// together.
        /// </summary>
        private Requestor PrecolseRequstor = null;
        private Subscriptor TraderSubScribe = null;
        /// <summary>
        /// Row panels are created on demand by OnSizeChange and are never removed. Panels beyond
        /// ViewCount are collapsed rather than deleted.
        /// </summary>
        private List<DetailPanel> DetailPanles = new List<DetailPanel>();
        /// <summary>
        /// Revert-tab panels follow the same rule, managed by OnSizeChangedWidthRevert.
        /// </summary>
        private List<RevertPanel> RevertPaneles = new List<RevertPanel>();
        private DetailTitle title = new DetailTitle();
        /// <summary>
        /// Shared store of received trades. Its UpdateUIChanged and UpdateUIPushChanged events
        /// drive the repaints wired in the constructor.
        /// </summary>
        private TradeDetailCache cache = new TradeDetailCache();
        /// <summary>
        /// Overlay that holds the run-total borders placed by DrawData. It shares a Grid cell with
        /// MainDockPanel, so it draws on top of the panels.
        /// </summary>
        private Canvas DrawCanva = new Canvas();
        /// <summary>
        /// Previous close used to colour prices rise, fall or plain. UpdateValueUI, UpdatelatestUI
        /// and the selection search do nothing while it is NaN.
        /// </summary>
        private double preClose = double.NaN;
        private WrapPanel main_panel = new WrapPanel() { Orientation = Orientation.Vertical };
        private DockPanel MainDockPanel = new DockPanel();
        private bool _IsBigTradeMode;
        /// <summary>
        /// Each scroll bar is bound to its manager in InitBigTradeMode. The manager's value,
        /// maximum and viewport_size drive the bar.
        /// </summary>
        private ScrollBar T_ScrollBar = new ScrollBar();
        private readonly ScrollBarManger T_Manger = new ScrollBarManger();
        private ScrollBar R_ScrollBar = new ScrollBar();
        private readonly ScrollBarManger R_Manger = new ScrollBarManger();
        /// <summary>
        /// Starting row height, replaced by a measured value once the widget is loaded or the font
        /// size changes.
        /// </summary>
        private double RowHeight = 21.5;
        /// <summary>
        /// Sample text measured to derive RowHeight from the current font size.
        /// </summary>
        private string TestStr = "国国国国";
        private TabControl MainTab = new TabControl() {
            BorderThickness = new Thickness(0)
        };
        private TabItem DetailTabItem = new TabItem() {
            Header = "逐笔成交"
        };
        private TabItem RevertTabItem = new TabItem() {
            Header = "逐笔还原"
        };
        private BigTradeAnlysisList BigTradeWidget;
        private WrapPanel main_RevertPanel = new WrapPanel() { Orientation = Orientation.Vertical };
        private WrapPanel RevertTitlePanel = new WrapPanel() { Orientation = Orientation.Horizontal };
        /// <summary>
        /// Latest scroll position, guarded by _ScrollValue. Scroll tasks compare against it to
        /// detect that they are outdated.
        /// </summary>
        private int NewValue = 0;
        private DateTime _history_trend_date = new DateTime();
        private bool _is_history_trend = false;
        private bool _IsDataFromSuperTradeCache = false;
        private DateTime _curtime;
        /// <summary>
        /// ViewCount is how many rows fit on screen across all columns. ViewRowCount is the number
        /// of data rows per column on the revert tab.
        /// </summary>
        private int ViewCount;
        private int ViewRowCount;
        /// <summary>
        /// Fields requested and subscribed for every detail row. Painting also reads date_time from
        /// the rows.
        /// </summary>
        private List<Field> request_fileds = new List<Field>() { QuoteField.trade_time, QuoteField.latest, QuoteField.volclass, QuoteField.transaction_volume };
        /// <summary>
        /// Minimum column widths of the detail and revert tabs. The column count is the usable
        /// width divided by these, and is at least 1.
        /// </summary>
        private double SigWidth = 240;
        private double R_SigWidth = 420;
        #endregion

        #region widget部分
        /// <summary>
        /// 创建页面实例,实例化成员
        /// </summary>
        public TransactionDetailsWidget(ViewableModule parent_module) : base(parent_module) {
            // Every resize redoes the layout. OnWidgetSizeChange picks which tab's layout to redo.
            this.SizeChanged += new SizeChangedEventHandler(OnWidgetSizeChange);

            // Cache events are raised off the UI thread, so each repaint is posted to the
            // dispatcher rather than run inline.
            cache.UpdateUIChanged += (() => {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                    UpdateValueUI();
                }));
            });
            // A push carries the number of new rows. UpdatePushValueUI uses that count to shift
            // the saved highlight.
            cache.UpdateUIPushChanged += ((int count) => {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                    UpdatePushValueUI(count);
                }));
            });
            // The title button only toggles the cache's state. The cache then raises its own
            // update events.
            title.button.MouseDown += ((sender, e) => {
                cache.ChangeState();
            });
            // Registers for font-size changes, which arrive through ForwardWeakEvent.
            ThemeFontSizeEventMananger.AddListener(Theme.current, this);
            // When the tab control becomes visible, it reports whichever tab is selected as a
            // tab-selection event.
            MainTab.IsVisibleChanged += ((_, e) => {
                if ((bool)e.NewValue) {
                    if (DetailTabItem.IsSelected) {
                        WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.LogicEvent, BratenorUserInput.TabSelectionChange, BratenorBurying.New, new string[] { "逐笔成交","level2" });
                    } else if (RevertTabItem.IsSelected) {
                        WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.LogicEvent, BratenorUserInput.TabSelectionChange, BratenorBurying.New, new string[] { "逐笔还原", "level2" });
                    }
                }
            });
            Loaded += new RoutedEventHandler(TransactionDetailsWidget_Loaded);
        }

        /// <summary>
        /// Row height is the measured height of the sample text plus 2. For example, a text height
        /// of 17.5 gives a RowHeight of 19.5.
        /// </summary>
        private void TransactionDetailsWidget_Loaded(object sender, RoutedEventArgs e) {
            var text = OS.make_formatted_text(TestStr, Brushes.White, this.FontSize);
            RowHeight = text.Height + 2;
        }

        /// <summary>
        /// 跟随证券变化
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        /// <summary>
        /// Assigning the same instance returns at once, so no restart happens. A new security
        /// resets the title and the selection, then passes the security and parent module on to the
        /// cache, title, analysis tools and BigTradeWidget (the last two only when they exist). The
        /// feed is restarted only while the widget is visible.
        /// </summary>
        public Security security {
            set {
                if (_security == value) {
                    return;
                }
                _security = value;
                cache.security = value;
                title.reset();
                ClearCurTime();
                if (title.big_trade_analysis_tools != null) {
                    title.big_trade_analysis_tools._ParentModule = this.ParentModule;
                    title.big_trade_analysis_tools.security = value;
                }
                if (BigTradeWidget != null) {
                    BigTradeWidget._ParentModule = this.ParentModule;
                    BigTradeWidget.security = value;
                }
                title._security = value;
                title._ParentModule = this.ParentModule;
                if (IsVisible) {
                    StartDataFeed();
                }
            }
            get {
                return _security;
            }
        }

        /// <summary>
        /// With CurTime at 0, UpdateValueUI shows the latest rows instead of searching for a
        /// selected time. Curprice is not reset here.
        /// </summary>
        private void ClearCurTime() {
            lock (_Sync) {
                CurTime = 0;
                CurVolume = 0;
                CurTimesCount = 0;
            }
        }

        /// <summary>
        /// Handled only while the detail panel is visible. Rows are remeasured at the new font size
        /// and the layout is redone. Every event returns true, handled or not.
        /// </summary>
        public bool ForwardWeakEvent(Type managerType, object sender, EventArgs e) {
            if (managerType == typeof(ThemeFontSizeEventMananger) && main_panel.IsVisible) {
                var text = OS.make_formatted_text(TestStr, Brushes.White, (e as ThemeFontSizeEventArgs).FontSize);
                RowHeight = text.Height + 2;
                OnWidgetSizeChange(sender, null);
            }
            return true;
        }

        /// <summary>
        /// True builds the tabbed big-trade layout. False docks main_panel directly under the
        /// title. Each assignment adds children, so the setter builds the layout as it runs.
        /// </summary>
        public bool IsBigTradeMode {
            get {
                return _IsBigTradeMode;
            }
            set {
                _IsBigTradeMode = value;
                if (value) {
                    InitBigTradeMode();
                } else {
                    DockPanel.SetDock(main_panel, Dock.Top);
                    MainDockPanel.Children.Add(main_panel);
                }
            }
        }

        /// <summary>
        /// 创建默认布局
        /// </summary>
        public override WidgetLayout CreateDefaultLayout() {
            // The Grid has no rows or columns, so DrawCanva, added after MainDockPanel, covers it
            // exactly. This lets DrawData place borders using points translated to the widget.
            var layout = new WidgetLayout();
            var panel = new Grid();
            DockPanel.SetDock(title, Dock.Top);
            DockPanel.SetDock(MainDockPanel, Dock.Top);
            MainDockPanel.Children.Add(title);
            panel.Children.Add(MainDockPanel);
            panel.Children.Add(DrawCanva);
            layout.Content = panel;
            return layout;
        }

        /// <summary>
        /// Builds two tabs. The detail tab holds main_panel beside T_ScrollBar. The revert tab
        /// holds a header row above main_RevertPanel, next to R_ScrollBar. The same method wires
        /// the tab switch, both scroll bars and the mouse wheel.
        /// </summary>
        private void InitBigTradeMode() {            
            title.BorderThickness = new Thickness(1, 1, 1, 1);
            BorderThickness = new Thickness(1, 1, 1, 1);
            ContentControlExtension.SetBorderBrushKey(this, "Brush.ContainerBorder");
            ControlExtension.SetBackgroundKey(MainTab, "Brush.Module");
            var orderdata_panel = new DockPanel() {
                Margin = new Thickness(0, 0, 0, 0)
            };
            DockPanel.SetDock(main_panel, Dock.Right);
            DockPanel.SetDock(T_ScrollBar, Dock.Right);
            orderdata_panel.Children.Add(T_ScrollBar);
            orderdata_panel.Children.Add(main_panel);
            DetailTabItem.Content = orderdata_panel;
            MainTab.Items.Add(DetailTabItem);

            var revertdata_panel = new DockPanel();
            DockPanel.SetDock(RevertTitlePanel, Dock.Top);
            DockPanel.SetDock(main_RevertPanel, Dock.Top);
            revertdata_panel.Children.Add(RevertTitlePanel);
            revertdata_panel.Children.Add(main_RevertPanel);
            var revertdata_panel_margin = new DockPanel() {
                Margin = new Thickness(0, 1, 0, 0)
            };
            DockPanel.SetDock(R_ScrollBar, Dock.Right);
            DockPanel.SetDock(revertdata_panel, Dock.Right);
            revertdata_panel_margin.Children.Add(R_ScrollBar);
            revertdata_panel_margin.Children.Add(revertdata_panel);
            RevertTabItem.Content = revertdata_panel_margin;
            MainTab.Items.Add(RevertTabItem);

            MainDockPanel.Children.Add(MainTab);

            // On a tab switch the special rows and the selection are cleared, the viewport is set
            // to 50000, and the new tab's layout is redone with IsSelectionChanged true. That
            // repaints the latest rows and saves them as PreSelectdata, and the layout sets the
            // viewport back to ViewCount.
            MainTab.SelectionChanged += ((sender, e) => {
                var tabitem = MainTab.SelectedItem as TabItem;
                lock (_ValueListSync) {
                    cache.SpecialData.valuelist.Clear();
                }
                ClearCurTime();
                if (tabitem == DetailTabItem) {
                    // Run-total borders belong only to the revert tab, so they are removed when
                    // the detail tab is shown.
                    DrawCanva.Children.Clear();
                    T_Manger.viewport_size = 50000;
                    OnSizeChange(true);
                    WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.OnLoad, BratenorBurying.Original, new string[] { "逐笔成交", "level2" });
                } else {
                    R_Manger.viewport_size = 50000;
                    OnSizeChangedWidthRevert(true);
                    WeldalioBratenor.Current.SendActionExtraPage(PageNames.QuotationPage, BratenorInputDevice.Mouse, BratenorUserInput.OnLoad, BratenorBurying.Original, new string[] { "逐笔还原", "level2" });
                }
            });

            // Once the revert panel has loaded, old run borders are removed and, if the panel is
            // visible, the latest rows are shown and remembered.
            main_RevertPanel.Loaded += ((sender, e) => {
                DrawCanva.Children.Clear();
                if (main_RevertPanel.IsVisible) {
                    PreSelectdata = UpdatelatestUI();
                }
            });

            // Bindings use the manager's property names. Setting value, maximum or viewport_size
            // on T_Manger moves the bar, and dragging the bar writes value back through the
            // two-way binding.
            T_ScrollBar.DataContext = T_Manger;
            T_ScrollBar.Orientation = Orientation.Vertical;
            T_ScrollBar.SmallChange = 1;
            var binding1 = new Binding("visibility");
            T_ScrollBar.SetBinding(VisibilityProperty, binding1);
            var binding2 = new Binding("value") { Mode = BindingMode.TwoWay };
            T_ScrollBar.SetBinding(RangeBase.ValueProperty, binding2);
            var binding3 = new Binding("viewport_size");
            T_ScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, binding3);
            var binding4 = new Binding("maximum");
            T_ScrollBar.SetBinding(RangeBase.MaximumProperty, binding4);
            // Scrolling only matters in big-trade mode with special rows. The position is stored
            // before the task starts, so an earlier task still running sees that it is outdated.
            T_ScrollBar.ValueChanged += ((sender, e) => {
                if (!IsBigTradeMode || cache.SpecialData.valuelist.Count <= 0) {
                    return;
                }
                var value = (int)e.NewValue;
                lock (_ScrollValue) {
                    NewValue = value;
                }
                ScrollValueChangedHandler(value);
            });
            // Showing or hiding the bar changes the usable width, which is reduced by 14 while the
            // bar is visible, so the detail layout is redone.
            T_ScrollBar.IsVisibleChanged += ((sender, e) => {
                if (main_panel.IsVisible && MainTab.SelectedIndex == 0) {
                    OnSizeChange();
                }
            });
            R_ScrollBar.DataContext = R_Manger;
            R_ScrollBar.Orientation = Orientation.Vertical;
            R_ScrollBar.SmallChange = 1;
            var rbinding1 = new Binding("visibility");
            R_ScrollBar.SetBinding(VisibilityProperty, rbinding1);
            var rbinding2 = new Binding("value") { Mode = BindingMode.TwoWay };
            R_ScrollBar.SetBinding(RangeBase.ValueProperty, rbinding2);
            var rbinding3 = new Binding("viewport_size");
            R_ScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, rbinding3);
            var rbinding4 = new Binding("maximum");
            R_ScrollBar.SetBinding(RangeBase.MaximumProperty, rbinding4);
            R_ScrollBar.ValueChanged += ((sender, e) => {
                if (!IsBigTradeMode || cache.SpecialData.valuelist.Count <= 0) {
                    return;
                }
                var value = (int)e.NewValue;
                lock (_ScrollValue) {
                    NewValue = value;
                }
                ScrollValueChangedHandler(value);
            });
            // The revert layout is redone under _Sync when the bar's visibility changes while the
            // revert tab is selected.
            R_ScrollBar.IsVisibleChanged += ((sender, e) => {
                if (main_RevertPanel.IsVisible && MainTab.SelectedIndex == 1) {
                    lock (_Sync) {
                        OnSizeChangedWidthRevert();
                    }
                }
            });
            // The wheel moves the selected tab's manager by the system wheel length. A negative
            // Delta maps to 26 and raises value, scrolling down; any other Delta maps to 24 and
            // lowers it. Nothing happens while neither bar is visible.
            PreviewMouseWheel += ((sender, e) => {
                if (!T_ScrollBar.IsVisible && !R_ScrollBar.IsVisible) {
                    return;
                }
                var delta = (e.Delta < 0) ? 26 : 24;
                var value = Helpers.system_scrollwheel_length;
                if (delta == 24) {
                    if (MainTab.SelectedIndex == 0) {
                        T_Manger.value -= value;
                    } else {
                        R_Manger.value -= value;
                    }
                } else {
                    if (MainTab.SelectedIndex == 0) {
                        T_Manger.value += value;
                    } else {
                        R_Manger.value += value;
                    }
                }
            });
        }

        /// <summary>
        /// _ScrollValue guards NewValue. _ValueListSync keeps the tab switch from clearing
        /// cache.SpecialData.valuelist while a scroll task is reading it.
        /// </summary>
        private object _ScrollValue = new object();
        private readonly object _ValueListSync = new object();
        /// <summary>
        /// True only while value is still the newest scroll position.
        /// </summary>
        private bool CheckScrollvalue(int value) {
            lock (_ScrollValue) {
                return NewValue == value;
            }
        }

        /// <summary>
        /// Builds one page of special rows on a worker task and posts it to UpPanelUI. A newer
        /// scroll changes NewValue, so the task checks CheckScrollvalue before, during and after
        /// its work and drops an outdated page. Exceptions inside the task are swallowed.
        /// </summary>
        private void ScrollValueChangedHandler(int value) {
            Task.Factory.StartNew(() => {
                try {
                    if (!CheckScrollvalue(value)) {
                        return;
                    }
                    lock (_ValueListSync) {
                    var valueData = new CurTimeDetailData();
                    int start = (NewValue >= 0) ? NewValue : 0;
                    // Takes up to ViewCount rows starting at the scroll position. Negative scroll
                    // values are clamped to 0.
                    List<Tuple<int, Dictionary<Field, FieldValue>>> list = cache.SpecialData.valuelist.GetRange(start, Math.Max(0, Math.Min(ViewCount, cache.SpecialData.valuelist.Count - start)));
                    // The cache indices and count are copied so the page carries the same metadata
                    // as the full special list.
                    valueData.CacheStartIndex = cache.SpecialData.CacheStartIndex;
                    valueData.CacheEndIndex = cache.SpecialData.CacheEndIndex;
                    valueData.CacheCount = cache.SpecialData.CacheCount;
                    valueData.valuelist = list;
                    // End marks the last row that fits the view, whether or not the page is full.
                    valueData.End = ViewCount - 1;
                    // Walks back from start while each row shares its time (Item1) with the row
                    // before, counting the rows. For example, with times 100,100,100 at indices 0
                    // to 2 and start 2, CurIndex goes up twice, and UpPanelUI numbers the next
                    // same-time row from that count.
                    while ((start - 1) >= 0 && cache.SpecialData.valuelist[start].Item1 == cache.SpecialData.valuelist[--start].Item1) {
                        if (!CheckScrollvalue(value)) {
                            return;
                        }
                        ++valueData.CurIndex;
                    }
                    // Painted with islatest false, so rows between data.Start and data.End are
                    // highlighted.
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                        if (!CheckScrollvalue(value)) {
                            return;
                        }
                        UpPanelUI(valueData, false);
                    }));
                    }
                } catch (Exception) {
                }
            });
        }

        /// <summary>
        /// Date used by history requests and by UpdateValueUI to look up the previous close.
        /// </summary>
        public DateTime history_trend_date { set { _history_trend_date = value; } }
        public bool is_history_trend { get { return _is_history_trend; } set { _is_history_trend = value; } }
        /// <summary>
        /// While true, UpdatePushValueUI ignores pushes.
        /// </summary>
        public bool IsDataFromSuperTradeCache { get { return _IsDataFromSuperTradeCache; } set { _IsDataFromSuperTradeCache = value; } }
        #region HistoryTrend
        /// <summary>
        /// 按所设日期从缓存取昨收价
        /// </summary>
        DateTime ITradeInterface.CurTime {
            get {
                return _curtime;
            }
            // Looks up the previous close stored for the given day, keyed as yyyyMMdd. A NaN
            // result keeps the current preClose.
            set {
                _curtime = value;
                double preclose;
                preclose = Weldalio.Sdk.Cache.SuperTradeCache.instance.GetData(this._security, value.ToString("yyyyMMdd"), QuoteField.prev_close);
                if (!double.IsNaN(preclose)) {
                    this.preClose = preclose;
                }
            }
        }

        public bool is_history_lastest_day { get; set; }
        #endregion

        #region 处理服务器返回数据
        /// <summary>
        /// 响应市场变化
        /// </summary>
        public override void MarketChanged(string market) {
            // Only two-character market codes are handled. The restart happens when the code is
            // found at index 1 of the security's market text; for example, code AB against market
            // text XAB restarts. The cache and selection are reset before the feed restarts.
            if (market.Length != 2 || _security.IsBad) {
                return;
            }
            if (_security.market.ToString().IndexOf(market) == 1) {
                cache.MarketChanged();
                ClearCurTime();
                RestartDataFeed();
            }
        }

        /// <summary>
        /// 开始请求数据
        /// </summary>
        public override void StartDataFeed() {
            // Stops the previous feed first, which also clears the cache, then sends in order the
            // previous-close request, the first detail request and the subscription. Nothing is
            // sent while hidden or for a bad security.
            if (!IsVisible || _security.IsBad) {
                return;
            }
            StopDataFeed();
            DoRequestTransaction();
            DoFirstDetailRequest();
            DoSubScribe();
        }

        /// <summary>
        /// 开始请求逐笔数据
        /// </summary>
        private void DoFirstDetailRequest() {
            // History mode asks for ViewCount rows ending at end_time, and only when a date after
            // 1970 is set; otherwise it sends nothing and returns. Live mode asks for the latest
            // ViewCount rows. Both replies go to OnHandleReply.
            if (_is_history_trend) {
                if (_history_trend_date.Year > 1970) {
                    _history_trend_date.AddMinutes(555);
                    DateTime end_time = _history_trend_date.AddMinutes(900);//最晚为15点 900分  
                    transaction_detail_RequestArgs args = new transaction_detail_RequestArgs(_security, end_time, ViewCount, request_fileds);
                    DetailRequestor = DataService.Current.Provider.SendRequest(args);
                    DetailRequestor.RequestReplied(OnHandleReply);
                }
                return;
            }
            var detailargs = new transaction_detail_RequestArgs(_security, ViewCount, request_fileds);
            DetailRequestor = DataService.Current.Provider.SendRequest(detailargs);
            DetailRequestor.RequestReplied(OnHandleReply);
        }

        private void DoSubScribe() {
            // History mode gets no live pushes. Each push goes straight to the cache, which then
            // raises UpdateUIPushChanged.
            if (is_history_trend) {
                return;
            }
            var subArgs = new TraderDetailSubscriptionArgs("TransactionDetailsWidget.sub", _security, request_fileds);
            TraderSubScribe = DataService.Current.Provider.SendSubscription(subArgs).SetPushHandler((sener, e) => {
                cache.on_cache_push(sener, e);
            });
        }

        /// <summary>
        /// Copies prev_close for the current security into preClose and then repaints. An empty
        /// reply, or one without this security or field, leaves preClose unchanged.
        /// </summary>
        private void HandleRequestTransaction(Requestor req, ReplyData e) {
            var re = e as RealtimeReplyData;
            if (re.data.Count <= 0) {
                return;
            }
            if (re.data.ContainsKey(_security)) {
                var refdata = re.data[_security];
                if (refdata.ContainsKey(QuoteField.prev_close)) {
                    refdata[QuoteField.prev_close].TryValueAs<double>(ref preClose);
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                        UpdateValueUI();
                    }));
                }
            }
        }

        /// <summary>
        /// 请求昨收价
        /// </summary>
        private void DoRequestTransaction() {
            if (_is_history_trend) {
                return;//历史走势不需要
            } else {
                // Live mode asks only for the prev_close field of the current security.
                var req = new RealtimeRequestArgs(_security, new List<Field>() { QuoteField.prev_close });
                PrecolseRequstor = DataService.Current.Provider.SendRequest(req);
                PrecolseRequstor.RequestReplied(HandleRequestTransaction);
            }
        }

        /// <summary>
        /// Range stored by SetCurTime while a detail request is still pending. Here only its
        /// presence is tested; its values are not read.
        /// </summary>
        private Tuple<Security, int, int> next_request_param;
        /// <summary>
        /// _Sync guards the selected-time fields and next_request_param, which are shared by the UI
        /// thread and worker tasks.
        /// </summary>
        private object _Sync = new object();
        /// <summary>
        /// Runs on a worker task. It stores the reply in the cache and hands the requestor to
        /// GC_Timer_Instance. If SetCurTime stored a range in the meantime, the range is cleared
        /// and the saved time is replayed on the UI thread. CurTime is zeroed first so that
        /// SetCurTime's time != CurTime test passes and the time is looked up again against the now
        /// larger cache.
        /// </summary>
        private void ThreadHandleReply(object obj) {
            Tuple<Requestor, ReplyData> d = obj as Tuple<Requestor, ReplyData>;
            cache.on_cache_reply(d.Item1, d.Item2);
            GC_Timer_Instance.GetInstance().AddNewRequest(d.Item1);
            if(get_next_request_params() != null) {
                set_next_request_params(null);
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                    int time;
                    lock (_Sync) {
                        time = CurTime;
                        CurTime = 0;
                    }
                    SetCurTime(time, Curprice, CurVolume, CurTimesCount);
                }));
            }
        }

        /// <summary>
        /// 数据接收需要用线程
        /// </summary>
        public void OnHandleReply(Weldalio.Sdk.Requestor requestor, Weldalio.Sdk.ReplyData data) {
            // Moves reply handling off the caller's thread, since storing rows in the cache can
            // take time.
            Task.Factory.StartNew(ThreadHandleReply, new Tuple<Requestor, ReplyData>(requestor, data));
        }

        /// <summary>
        /// 取消请求
        /// </summary>
        private void StopHandler() {
            // Each handle is cancelled and then set to null, so calling this twice is harmless.
            if (PrecolseRequstor != null) {
                PrecolseRequstor.Cancel();
                PrecolseRequstor = null;
            }

            if (DetailRequestor != null) {
                DetailRequestor.Cancel();
                DetailRequestor = null;
            }

            if (TraderSubScribe != null) {
                TraderSubScribe.Cancel();
                TraderSubScribe = null;
            }
        }

        /// <summary>
        /// The cache and saved page are cleared before the requests are cancelled, so a restart
        /// begins from an empty cache.
        /// </summary>
        public override void StopDataFeed() {
            cache.Clear();
            PreSelectdata = null;
            StopHandler();
        }
        #endregion

        #region UI
        /// <summary>
        /// Page last painted or selected. It lets a new selection move the highlight without a full
        /// repaint, and pushes shift its Start and End.
        /// </summary>
        CurTimeDetailData PreSelectdata = null;

        /// <summary>
        /// Detail layout, worked through: height 300 with a title of 30 and a tab header of 20
        /// gives h1 = 246 and, at RowHeight 21.5, 11 rows. Width 500 with the bar visible gives w1
        /// = 484 and 2 columns of 242, so ViewCount is 22.
        /// </summary>
        private void OnSizeChange(bool IsSelectionChanged = false) {
            double scroll = 0;
            if (T_ScrollBar.IsVisible) {
                scroll = 14;
            }
            double h1 = this.ActualHeight - title.ActualHeight - DetailTabItem.ActualHeight - 4;
            double w1 = this.ActualWidth - scroll - 2;
            if (h1 <= 0 || w1 <= 0) {
                return;
            }
            int rownum = (int)(h1 / RowHeight);
            // Narrower than SigWidth still yields one column, so the width division below never
            // divides by zero.
            int colnum = (int)(w1 / SigWidth) == 0 ? 1 : (int)(w1 / SigWidth);
            double width = w1 / colnum;
            double height = h1 / rownum;
            ViewCount = rownum * colnum;
            main_panel.ItemWidth = width;
            main_panel.ItemHeight = height;
            if (ViewCount >= 0) {
                T_Manger.viewport_size = ViewCount;
                if (ViewCount > DetailPanles.Count) {
                    // Adds just enough new panels to reach ViewCount; existing panels are reused.
                    Helpers.LoopAction(ViewCount - DetailPanles.Count, () => {
                        var item = new DetailPanel();
                        DetailPanles.Add(item);
                        main_panel.Children.Add(item);
                    });
                }
                int index = 0;
                // Shows the first ViewCount panels and collapses the rest, keeping panel order
                // equal to row order.
                foreach (var item in DetailPanles) {
                    item.Visibility = index < ViewCount ? Visibility.Visible : Visibility.Collapsed;
                    index++;
                }
                // A tab switch paints the latest rows and remembers them. A plain resize goes
                // through UpdateValueUI, which keeps any selected time.
                if (IsSelectionChanged) {
                    PreSelectdata = UpdatelatestUI();
                } else {
                    UpdateValueUI();
                }
            }
        }

        /// <summary>
        /// 响应控件大小变化
        /// </summary>
        public void OnWidgetSizeChange(object obj, SizeChangedEventArgs args) {
            // Only the selected tab's layout is redone in big-trade mode. Otherwise only the
            // detail layout exists.
            if (IsBigTradeMode) {
                if (MainTab.SelectedIndex == 0) {
                    OnSizeChange();
                } else if (MainTab.SelectedIndex == 1) {
                    OnSizeChangedWidthRevert();
                }
            } else {
                OnSizeChange();
            }
        }

        /// <summary>
        /// Revert layout. With h1 = 246 and RowHeight 21.5 there are 11 rows; w1 = 884 against
        /// R_SigWidth 420 gives 2 columns. The header takes one row per column, so ViewRowCount =
        /// 10 and ViewCount = 22 - 2 = 20.
        /// </summary>
        private void OnSizeChangedWidthRevert(bool IsSelectionChanged = false) {
            double scroll = 0;
            if (R_ScrollBar.IsVisible) {
                scroll = 14;
            }
            double h1 = this.ActualHeight - title.ActualHeight - DetailTabItem.ActualHeight - 3 - 1;
            double w1 = this.ActualWidth - scroll - 2;
            if (h1 <= 0 || w1 <= 0) {
                return;
            }
            int rownum = (int)(h1 / RowHeight);
            int colnum = (int)(w1 / R_SigWidth) == 0 ? 1 : (int)(w1 / R_SigWidth);
            ViewRowCount = rownum - 1;
            double width = w1 / colnum;
            double height = h1 / rownum;
            ViewCount = rownum * colnum - colnum;
            main_RevertPanel.ItemWidth = width;
            main_RevertPanel.ItemHeight = height;
            RevertTitlePanel.ItemWidth = width;
            RevertTitlePanel.ItemHeight = height;
            // Header cells are rebuilt on every layout, one per column. The last one has no margin
            // so the row ends flush.
            RevertTitlePanel.Children.Clear();
            for (int i = 0; i < colnum; i++) {
                var item = new RevertTitle();
                if (i == colnum - 1) {
                    item.Margin = new Thickness(0);
                }
                RevertTitlePanel.Children.Add(item);
            }
            if (ViewCount >= 0) {
                R_Manger.viewport_size = ViewCount;
                if (ViewCount > RevertPaneles.Count) {
                    Helpers.LoopAction(ViewCount - RevertPaneles.Count, () => {
                        var item = new RevertPanel();
                        RevertPaneles.Add(item);
                        main_RevertPanel.Children.Add(item);
                    });
                }
                // Every panel gets a right gap of 10 except the last ViewRowCount visible ones,
                // which form the last column.
                int index = 0;
                foreach (var item in RevertPaneles) {
                    item.Visibility = index < ViewCount ? Visibility.Visible : Visibility.Collapsed;
                    RevertPaneles[index].Margin = new Thickness(0, 0, 10, 0);
                    if(index >= (ViewCount - ViewRowCount) && index<ViewCount) {
                        RevertPaneles[index].Margin = new Thickness(0);
                    }
                    index++;
                }
                if (IsSelectionChanged) {
                    PreSelectdata = UpdatelatestUI();
                } else {
                    UpdateValueUI();
                }
            }
        }

        /// <summary>
        /// Selected time and trade. CurTime 0 means no selection, so the latest rows are shown.
        /// </summary>
        int CurTime = 0;
        int CurVolume = 0;
        int CurTimesCount = 0;
        double Curprice = double.NaN;

        /// <summary>
        /// DateTimePicker修改当前时间时调用的方法
        /// </summary>
        public void SetCurTime(int time, double price, int volume, int times) {
            if (time != CurTime) {           
                lock (_Sync) {
                    CurTime = time;
                    Curprice = price;
                    CurVolume = volume;
                    CurTimesCount = times;
                }
                if (cache.IsInRange(time)) {
                    UpdateValueUI();
                } else {
                    foreach (DetailPanel item in DetailPanles) {
                        UserControlExtension.SetBackgroundKey(item, "Brush.Transparent");
                    }
                    int cur = cache.begin;
                    // Only times before cache.begin need older data. Later times are clamped in
                    // the else branch below.
                    if (time < cur) {
                        if (DetailRequestor != null && DetailRequestor._state != RequestState.Completed) {
                            // While the current request is still pending, the range is stored and
                            // nothing is sent. ThreadHandleReply clears the stored range and calls
                            // SetCurTime again.
                            set_next_request_params(new Tuple<Security, int, int>(this._security, cur - 1, time - 120));
                            return;
                        }
                        if (DetailRequestor != null) {
                            DetailRequestor.Cancel();
                            DetailRequestor = null;
                        }
                        // Asks for rows from just before the cache's first time back to 120 before
                        // the chosen time, so the chosen time has rows on both sides.
                        var new_detail_arg = new transaction_detail_RequestArgs(_security, cur - 1, time - 120, request_fileds);
                        DetailRequestor = DataService.Current.Provider.SendRequest(new_detail_arg);
                        DetailRequestor.RequestReplied(OnHandleReply);
                    } else {
                        // A time past the cache end is pulled back to at most 3 beyond it. For
                        // example, with cache.end 1000, a time of 1010 becomes 1003.
                        if ((CurTime - cache.end) > 3) {
                            CurTime = cache.end + 3;
                        }
                        UpdateValueUI();
                    }
                }
            }
        }

        /// <summary>
        /// Both accessors take _Sync because ThreadHandleReply runs on a worker task.
        /// </summary>
        private void set_next_request_params(Tuple<Security, int, int> next_param) {
            lock (_Sync) {
                next_request_param = next_param;
            }
        }

        private Tuple<Security, int, int> get_next_request_params() {
            lock (_Sync) {
                return next_request_param;
            }
        }

        /// <summary>
        /// True while all four selection fields still equal those in info. Searches started for an
        /// older selection stop when it returns false.
        /// </summary>
        private bool IsCheckTime(InqueryInfo info) {
            lock (_Sync) {
                if (info.CurTime == CurTime && info.Curprice == Curprice && info.CurVolume == CurVolume && info.CurTimesCount == CurTimesCount) {
                    return true;
                } else {
                    return false;
                }
            }
        }

        /// <summary>
        /// A push clears the selection and repaints the latest rows. When the saved page lies
        /// within a panel count of the cache end, its Start and End shift back by count, so the
        /// highlight follows the rows it marked. Its rows are then replaced with the new page.
        /// </summary>
        private void UpdatePushValueUI(int count) {
            if (ViewCount <= 0 || DetailPanles.Count < 0 || double.IsNaN(preClose) || _IsDataFromSuperTradeCache) {
                return;
            }
            CurTime = 0;
            CurTimeDetailData data = UpdatelatestUI();
            if (PreSelectdata != null) {
                if ((PreSelectdata.CacheCount - PreSelectdata.CacheEndIndex) < DetailPanles.Count) {
                    PreSelectdata.Start = PreSelectdata.Start - count;
                    PreSelectdata.End = PreSelectdata.End - count;
                    if (data != null) {
                        PreSelectdata.valuelist = data.valuelist;
                    }
                } else {
                    if (data != null) {
                        PreSelectdata.valuelist = data.valuelist;
                    }
                }
            }
        }

        /// <summary>
        /// Snapshot taken under _Sync so all four fields come from the same selection.
        /// </summary>
        private InqueryInfo GetInqueryInfo() {
            lock (_Sync) {
                return new InqueryInfo(CurTime, Curprice, CurVolume, CurTimesCount);
            }
        }
        /// <summary>
        /// 交 易 时 间 内 点 击 或移动分时图小黄线调用的方法
        /// </summary>
        private void UpdateCurTimeValueUI() {
            // Takes a snapshot of the selection and searches for it on a worker task.
            if (ViewCount <= 0 || DetailPanles.Count < 0 || double.IsNaN(preClose)) {
                return;
            }
            var info = GetInqueryInfo();
            FindFromAllData(info);
        }

        /// <summary>
        /// Search order: the exact time and up to 8 seconds earlier, then 1 to 3 seconds later,
        /// each with a last argument of 0. The same two passes then repeat with 100. The first hit
        /// wins, and a changed selection abandons the search at any step.
        /// </summary>
        private void FindFromAllData(InqueryInfo info) {
            Task.Factory.StartNew(() => {
                CurTimeDetailData data = null;
                for (int i = 0; i < 9; i++) {
                    data = cache.get_selected_data(info.Curprice, info.CurVolume, info.CurTimesCount, info.CurTime - i, ViewCount, 0);
                    if (!IsCheckTime(info)) {
                        return;
                    }
                    if (data.bFind) {
                        break;
                    }
                }
                if (!data.bFind) {
                    for (int i = 1; i < 4; i++) {
                        data = cache.get_selected_data(info.Curprice, info.CurVolume, info.CurTimesCount, info.CurTime + i, ViewCount, 0);
                        if (!IsCheckTime(info)) {
                            return;
                        }
                        if (data.bFind) {
                            break;
                        }
                    }
                    if (!data.bFind) {
                        for (int i = 0; i < 9; i++) {
                            data = cache.get_selected_data(info.Curprice, info.CurVolume, info.CurTimesCount, info.CurTime - i, ViewCount, 100);
                            if (!IsCheckTime(info)) {
                                return;
                            }
                            if (data.bFind) {
                                break;
                            }
                        }
                        if (!data.bFind) {
                            for (int i = 1; i < 4; i++) {
                                data = cache.get_selected_data(info.Curprice, info.CurVolume, info.CurTimesCount, info.CurTime + i, ViewCount, 100);
                                if (!IsCheckTime(info)) {
                                    return;
                                }
                                if (data.bFind) {
                                    break;
                                }
                            }
                        }
                    }
                }
                if (!IsCheckTime(info)) {
                    return;
                }
                //ui更新
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                    if (!IsCheckTime(info)) {
                        return;
                    }
                    //data为null清颜色, 否则画大单区或逐笔
                    if (data == null || !data.bFind) {
                        //没查到清掉颜色，不查到的情况就是划过的地方没有cache
                        foreach (DetailPanel item in DetailPanles) {
                            UserControlExtension.SetBackgroundKey(item, "Brush.Transparent");
                        }
                        return; 
                    } else if (IsBigTradeMode && cache.SpecialData.valuelist.Count > 0) {
                        if (MainTab.SelectedIndex == 0) {
                            T_Manger.maximum = cache.SpecialData.valuelist.Count;
                            T_Manger.value = cache.SpecialData.valuelist.Count;
                        } else if (MainTab.SelectedIndex == 1) {
                            lock (_Sync) {
                                R_Manger.maximum = cache.SpecialData.valuelist.Count;
                                if (Math.Max(0, cache.SpecialData.valuelist.Count - R_Manger.viewport_size) == R_Manger.value) {
                                    UpdatePreSelectdataUI(data);
                                } else {
                                    R_Manger.value = cache.SpecialData.valuelist.Count;
                                }
                            }
                        }
                        PreSelectdata = data;
                        return;
                    } else {
                        // Normal mode: the bar's maximum becomes the size of the found page.
                        if (MainTab.SelectedIndex == 0) {
                            T_Manger.maximum = data.valuelist.Count;
                        } else if (MainTab.SelectedIndex == 1) {
                            R_Manger.maximum = data.valuelist.Count;
                        }
                        // The saved page is reused when it already contains the new first and last
                        // highlighted rows and fills the view. Only the highlight indices change,
                        // so the rows stay put.
                        if (PreSelectdata != null && PreSelectdata.valuelist.Contains(data.valuelist[data.Start]) && PreSelectdata.valuelist.Contains(data.valuelist[data.End]) && PreSelectdata.valuelist.Count >= ViewCount) {
                            int start = PreSelectdata.Start;
                            int end = PreSelectdata.End;
                            int startindex = PreSelectdata.valuelist.IndexOf(data.valuelist[data.Start]);
                            int endindex = PreSelectdata.valuelist.IndexOf(data.valuelist[data.End]);
                            var startdetail = PreSelectdata.valuelist[startindex];

                            var starttdata = data.valuelist[data.Start];

                            // Compares price, volume and class of the new first row with the same
                            // row in the saved page.
                            bool final = startdetail.Item2[QuoteField.latest].Equals(starttdata.Item2[QuoteField.latest]);
                            bool chengjiaoliang = startdetail.Item2[QuoteField.transaction_volume].Equals(starttdata.Item2[QuoteField.transaction_volume]);
                            bool type = startdetail.Item2[QuoteField.volclass].Equals(starttdata.Item2[QuoteField.volclass]);
                            // A highlight that does not overlap the old one, or an unchanged first
                            // row, only moves the highlight. Anything else replaces the page and
                            // repaints it.
                            if ((startindex > end || start > endindex) || (final && chengjiaoliang && type)) {
                                PreSelectdata.Start = startindex;
                                PreSelectdata.End = endindex;
                                UpdatePreSelectdataUI(PreSelectdata);
                            } else {
                                PreSelectdata = data;
                                UpPanelUI(data);
                            }
                        } else {
                            PreSelectdata = data;
                            UpPanelUI(data);
                        }
                    }

                }));
            });

        }

        /// <summary>
        /// Repaints the highlight for data's Start to End range. On the revert tab it also rewrites
        /// every row and redraws the run totals, because the border placement depends on the rows.
        /// </summary>
        private void UpdatePreSelectdataUI(CurTimeDetailData data) {
            int index = 0;
            int curselect = -1;
            // The detail tab only recolours backgrounds; the row text is kept from the last full
            // paint.
            if (MainTab.SelectedIndex == 0 || !IsBigTradeMode) {
                foreach (var item in data.valuelist) {
                    curselect = index;
                    DetailPanel panel = DetailPanles[curselect];
                    panel.Visibility = Visibility.Visible;
                    string colorkey = "Brush.Transparent";
                    if (curselect >= data.Start && curselect <= data.End) {
                        colorkey = "Brush.HighLight";
                    }
                    UserControlExtension.SetBackgroundKey(panel, colorkey);
                    index++;
                }
            } else if (MainTab.SelectedIndex == 1) {
                // Old run borders are kept and blanked, and DrawData fills them again in order
                // through drawindex.
                for (int i = 0; i < DrawCanva.Children.Count; i++) {
                    (((DrawCanva.Children[i] as Border).Child) as TextBlock).Text = "";
                }
                double LastTimeIndex = -1;
                int startpanelindex = -1;
                int endpanelindex = -1;
                int VolClass = -1;
                int drawindex = 0;
                // Consecutive rows form a run when date_time rises by exactly 1 and the class
                // stays the same. When a run of at least two rows ends, its total is looked up in
                // RevertDataList by the last time and drawn.
                foreach (var item in data.valuelist) {
                    curselect = index;
                    if (index >= ViewCount) {
                        return;
                    }
                    RevertPanel panel = RevertPaneles[curselect];
                    panel.Visibility = Visibility.Visible;
                    string colorkey = "Brush.Transparent";
                    if (curselect >= data.Start && curselect <= data.End) {
                        colorkey = "Brush.HighLight";
                    }
                    UserControlExtension.SetBackgroundKey(panel, colorkey);
                  

                    double PanelLatest = double.NaN;
                    item.Item2[QuoteField.latest].TryValueAs<double>(ref PanelLatest);
                    double PanelTransactionVolume = item.Item2[QuoteField.transaction_volume].ValueAs<double>();
                    double PanelVolClass = item.Item2[QuoteField.volclass].ValueAs<double>();
                    double _LastTimeIndex = item.Item2[QuoteField.date_time].ValueAs<double>();
                    double PanelQuotes = Math.Round(PanelTransactionVolume, 0);

                    string color_key = "Brush.Plain";
                    // Prices within 0.0001 of the previous close count as unchanged. For example,
                    // with preClose 10.00, a price of 10.00005 is plain and 10.01 is a rise.
                    if (PanelLatest > preClose + 0.0001) {
                        color_key = "Brush.Rise";
                    } else if (PanelLatest < preClose - 0.0001) {
                        color_key = "Brush.Fall";
                    }

                    string pricestr = "F" + security.profile.price_decimal.ToString();
                    double PanelFundflows = Math.Round(PanelQuotes * PanelLatest, 0);
                    // Lots equal the rounded volume divided by volume_unit, rounded half to even.
                    // For example, 1250 with a unit of 100 gives 12.5, which becomes 12.
                    string num = Math.Round((decimal)(int)Math.Round(PanelQuotes, 0) / (decimal)(security.profile.volume_unit), 0).ToString();


                    RevertPaneles[index].SetMask(num, (int)PanelVolClass);
                    RevertPaneles[index].SetData(PanelLatest.ToString(pricestr), PanelFundflows.ToString("F0"), color_key);

                    RevertPaneles[index].ShowBorder();
                    RevertPaneles[index].SetColorTransparent();
                    if (index == 0) {
                        startpanelindex = index;
                        LastTimeIndex = _LastTimeIndex;
                        VolClass = (int)PanelVolClass;
                    } else {
                        // endpanelindex only moves forward while the run continues. After a break,
                        // startpanelindex moves past it, so the check below needs at least two
                        // rows in the new run.
                        if (LastTimeIndex + 1 == _LastTimeIndex && VolClass == PanelVolClass) {
                            endpanelindex = index;
                        } else {
                            if(endpanelindex > startpanelindex) {
                                var find = cache.RevertDataList.Find(sun => sun.StartDateTime <= LastTimeIndex && LastTimeIndex <= sun.EndDateTime);
                                if(find != null) {
                                    string str = Math.Round(find.TotalVol / security.profile.volume_unit, 0).ToString() + "手" + "\n" + GetMoney(find.TotalMoney);
                                    DrawData(startpanelindex, endpanelindex, (int)find.VolClass, str, drawindex);
                                    drawindex++;
                                }
                            }
                            startpanelindex = index;
                        }
                        // The last visible row also closes an open run, since no later row exists
                        // to break it.
                        if(index == ViewCount - 1 && endpanelindex > startpanelindex) {
                            var find = cache.RevertDataList.Find(sun => sun.StartDateTime <= _LastTimeIndex && _LastTimeIndex <= sun.EndDateTime);
                            if (find != null) {
                                string str = Math.Round(find.TotalVol / security.profile.volume_unit, 0).ToString() + "手" + "\n" + GetMoney(find.TotalMoney);
                                DrawData(startpanelindex, endpanelindex, (int)find.VolClass, str, drawindex);
                                drawindex++;
                            }
                        }
                        LastTimeIndex = _LastTimeIndex;
                        VolClass = (int)PanelVolClass;
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Full repaint of one page. data.valuelist must not hold more rows than panels exist,
        /// because rows index panels directly. islatest true paints without highlight.
        /// </summary>
        private void UpPanelUI(CurTimeDetailData data, bool islatest = false) {
            int index = 0;
            int curselect = -1;
            int time = 0;
            int newstart = 1;
            if (!IsBigTradeMode || MainTab.SelectedIndex == 0) {
                foreach (var item in data.valuelist) {
                    curselect = index;
                    DetailPanel panel = DetailPanles[curselect];
                    panel.Visibility = Visibility.Visible;
                    string colorkey = "Brush.Transparent";
                    if (!islatest && curselect >= data.Start && curselect <= data.End) {
                        colorkey = "Brush.HighLight";
                    }
                    UserControlExtension.SetBackgroundKey(panel, colorkey);
                    // The first row of each time shows HH:mm:ss. Later rows with the same time
                    // show a running number from 2, or from CurIndex + 2 on the page's first time.
                    // For example, with CurIndex 2 the row after the first one shows 4.
                    if (time == 0 || time != item.Item1) {
                        if (time == 0) {
                            newstart = data.CurIndex + 2;
                        } else {
                            newstart = 2;
                        }
                        DateTime item1time = converter.to_datetime(item.Item1, -28800, false);
                        panel.SetTime(item1time.ToString("HH:mm:ss"), "Brush.Text", TextAlignment.Left);
                        panel.ShowBorder();
                        time = item.Item1;
                    } else {
                        panel.HideBorder();
                        panel.SetTime(newstart.ToString(), "Brush.SecurityName", TextAlignment.Right);
                        newstart++;
                    }
                    double PanelLatest = double.NaN;
                    item.Item2[QuoteField.latest].TryValueAs<double>(ref PanelLatest);
                    string color_key = "Brush.Plain";
                    if (PanelLatest > preClose + 0.0001) {
                        color_key = "Brush.Rise";
                    } else if (PanelLatest < preClose - 0.0001) {
                        color_key = "Brush.Fall";
                    }

                    string pricestr = "F" + security.profile.price_decimal.ToString();
                    panel.SetData(PanelLatest.ToString(pricestr), color_key);

                    double PanelTransactionVolume = item.Item2[QuoteField.transaction_volume].ValueAs<double>();
                    double PanelVolClass = item.Item2[QuoteField.volclass].ValueAs<double>();
                    int num_quote = (int)Math.Round(PanelTransactionVolume, 0);
                    string num = Math.Round((decimal)num_quote / (decimal)(_security.profile.volume_unit), 0).ToString();
                    panel.SetMask(num, (int)PanelVolClass);
                    
                    index++;
                }
                // Panels past the page are collapsed so a short page leaves no stale rows.
                for (; index < DetailPanles.Count; ++index) {
                    DetailPanles[index].Visibility = Visibility.Collapsed;
                }
            } else if (MainTab.SelectedIndex == 1) {
                // Run borders from the last paint are blanked before they are reused.
                for (int i = 0; i < DrawCanva.Children.Count; i++) {
                    (((DrawCanva.Children[i] as Border).Child) as TextBlock).Text = "";
                }
                double LastTimeIndex = -1;
                int startpanelindex = -1;
                int endpanelindex = -1;
                int VolClass = -1;
                int drawindex = 0;
                foreach (var item in data.valuelist) {
                    curselect = index;
                    RevertPanel panel = RevertPaneles[curselect];
                    panel.Visibility = Visibility.Visible;
                    string colorkey = "Brush.Transparent";
                    if (!islatest && curselect >= data.Start && curselect <= data.End) {
                        colorkey = "Brush.HighLight";
                    }
                    UserControlExtension.SetBackgroundKey(panel, colorkey);
                    if (time == 0 || time != item.Item1) {
                        if (time == 0) {
                            newstart = data.CurIndex + 2;
                        } else {
                            newstart = 2;
                        }
                        DateTime item1time = converter.to_datetime(item.Item1, -28800, false);
                        panel.SetTime(item1time.ToString("HH:mm:ss"), "Brush.Text");
                        time = item.Item1;
                    } else {
                        panel.SetTime(newstart.ToString(), "Brush.SecurityName");
                        newstart++;
                    }
                    double PanelLatest = double.NaN;
                    item.Item2[QuoteField.latest].TryValueAs<double>(ref PanelLatest);
                    double PanelTransactionVolume = item.Item2[QuoteField.transaction_volume].ValueAs<double>();
                    double PanelVolClass = item.Item2[QuoteField.volclass].ValueAs<double>();
                    double _LastTimeIndex = item.Item2[QuoteField.date_time].ValueAs<double>();
                    double PanelQuotes = Math.Round(PanelTransactionVolume, 0);

                    string color_key = "Brush.Plain";
                    if (PanelLatest > preClose + 0.0001) {
                        color_key = "Brush.Rise";
                    } else if (PanelLatest < preClose - 0.0001) {
                        color_key = "Brush.Fall";
                    }

                    string pricestr = "F" + security.profile.price_decimal.ToString();
                    // Amount is the rounded volume times the price, rounded to a whole number. For
                    // example, 1250 at 10.5 gives 13125.
                    double PanelFundflows = Math.Round(PanelQuotes * PanelLatest, 0);
                    string num = Math.Round((decimal)(int)Math.Round(PanelQuotes, 0) / (decimal)(security.profile.volume_unit), 0).ToString();

                    RevertPaneles[index].SetMask(num, (int)PanelVolClass);
                    RevertPaneles[index].SetData(PanelLatest.ToString(pricestr), PanelFundflows.ToString("F0"), color_key);

                    RevertPaneles[index].ShowBorder();
                    RevertPaneles[index].SetColorTransparent();
                    if (index == 0) {
                        startpanelindex = index;
                        LastTimeIndex = _LastTimeIndex;
                        VolClass = (int)PanelVolClass;
                    } else {
                        if (LastTimeIndex + 1 == _LastTimeIndex && VolClass == PanelVolClass) {
                            endpanelindex = index;
                        } else {
                            if (endpanelindex > startpanelindex) {
                                var find = cache.RevertDataList.Find(sun => sun.StartDateTime <= LastTimeIndex && LastTimeIndex <= sun.EndDateTime);
                                if (find != null) {
                                    string str = Math.Round(find.TotalVol / security.profile.volume_unit, 0).ToString() + "手" + "\n" + GetMoney(find.TotalMoney);
                                    DrawData(startpanelindex, endpanelindex, (int)find.VolClass, str, drawindex);
                                    drawindex++;
                                }
                            }
                            startpanelindex = index;
                        }
                        // The run is closed at the page's last row here, whereas
                        // UpdatePreSelectdataUI tests against ViewCount - 1.
                        if (index == data.valuelist.Count - 1 && endpanelindex > startpanelindex) {
                            var find = cache.RevertDataList.Find(sun => sun.StartDateTime <= _LastTimeIndex && _LastTimeIndex <= sun.EndDateTime);
                            if (find != null) {
                                string str = Math.Round(find.TotalVol / security.profile.volume_unit, 0).ToString() + "手" + "\n" + GetMoney(find.TotalMoney);
                                DrawData(startpanelindex, endpanelindex, (int)find.VolClass, str, drawindex);
                                drawindex++;
                            }
                        }
                        LastTimeIndex = _LastTimeIndex;
                        VolClass = (int)PanelVolClass;
                    }
                    index++;
                }
                // Leftover revert panels are cleared instead of collapsed.
                for(; index < RevertPaneles.Count; ++index) {
                    RevertPaneles[index].ClearAll();
                }
            }
        }

        /// <summary>
        /// Reuses the border at position index or adds a new one. The run's panels are coloured by
        /// class, and the total is placed over the run's longest stretch within one column.
        /// </summary>
        private void DrawData(int StartIndex, int EndIndex, int LastVolClass, string str, int index) {
            Border border = null;
            TextBlock textBlock = null;
            if (index < DrawCanva.Children.Count) {
                border = DrawCanva.Children[index] as Border;
                textBlock = border.Child as TextBlock;
                textBlock.Text = str;
            } else {
                border = new Border();
                textBlock = new TextBlock();
                textBlock.TextAlignment = TextAlignment.Right;
                textBlock.VerticalAlignment = VerticalAlignment.Center;
                textBlock.HorizontalAlignment = HorizontalAlignment.Right;
                textBlock.Padding = new Thickness(0, 0, 5, 0);
                textBlock.Text = str;
                border.Child = textBlock;
                DrawCanva.Children.Add(border);
            }
            // Splits the run at column boundaries, every ViewRowCount rows, and keeps the longest
            // piece. For example, with ViewRowCount 10 and rows 7 to 13, the pieces are 7–9 and
            // 10–13, so the border starts at row 10 and spans 4 rows.
            int minstartindex = StartIndex;
            int newstart = StartIndex;
            int newend = EndIndex+1;
            double max = 0;
            for (int i = StartIndex; i <= EndIndex; i++) {
                if ((1+i) % ViewRowCount == 0) {
                    int temp = i - newstart;
                    if (temp >= max) {
                        max = temp;
                        minstartindex = newstart;
                        newstart = i + 1;
                        newend = i;
                    }
                } else if (i == EndIndex) {
                    int temp = i - newstart;
                    if (temp >= max) {
                        max = temp;
                        newend = i;
                        minstartindex = newstart;
                    }
                }
            }
            // Class 1 uses the sell label and fall colours. Every other class uses the buy label
            // and rise colours.
            if(LastVolClass == 1) {
              
                for (int i = StartIndex; i <= EndIndex; i++) {
                    RevertPaneles[i].ClearMask("sell");
                    RevertPaneles[i].sellLab.SetBackgroundKey("Brush.FlashFall");
                    RevertPaneles[i].buyLab.SetBackgroundKey("Brush.FlashFall");
                    RevertPaneles[i].orientionLab.SetBackgroundKey("Brush.FlashFall");
                    RevertPaneles[i].priceLab.SetBackgroundKey("Brush.FlashFall");
                    RevertPaneles[i].moneyLab.SetBackgroundKey("Brush.FlashFall");
                    // Rows that are not at the top of a column get only a right border. The run's
                    // first row also gets a top border below.
                    if (i % ViewRowCount != 0) {
                        RevertPaneles[i].sellLab.BorderThickness = new Thickness(0, 0, 1, 0);
                    }
                }
                RevertPaneles[StartIndex].sellLab.BorderThickness = new Thickness(0, 1, 1, 0);
                // The position is relative to the widget, which the overlay canvas covers, so it
                // can be used as a canvas coordinate directly.
                Point point = RevertPaneles[minstartindex].sellLab.TranslatePoint(new Point(0, 0), this);
                border.Width = RevertPaneles[StartIndex].sellLab.ActualWidth;
                border.Height = (newend - minstartindex + 1) * RevertPaneles[StartIndex].ActualHeight;
                Canvas.SetLeft(border, Math.Max(0, point.X - 1));
                Canvas.SetTop(border, Math.Max(0, point.Y - 1));


            } else {
                for (int i = StartIndex; i <= EndIndex; i++) {
                    RevertPaneles[i].ClearMask("buy");
                    RevertPaneles[i].buyLab.SetBackgroundKey("Brush.FlashRise");
                    RevertPaneles[i].sellLab.SetBackgroundKey("Brush.FlashRise");
                    RevertPaneles[i].orientionLab.SetBackgroundKey("Brush.FlashRise");
                    RevertPaneles[i].priceLab.SetBackgroundKey("Brush.FlashRise");
                    RevertPaneles[i].moneyLab.SetBackgroundKey("Brush.FlashRise");
                    if (i % ViewRowCount != 0) {
                        RevertPaneles[i].buyLab.BorderThickness = new Thickness(0, 0, 1, 0);
                    }
                }
                RevertPaneles[StartIndex].buyLab.BorderThickness = new Thickness(0, 1, 1, 0);
                Point point = RevertPaneles[minstartindex].buyLab.TranslatePoint(new Point(0, 0), this);
                border.Width = RevertPaneles[StartIndex].buyLab.ActualWidth;
                border.Height = (newend - minstartindex + 1) * RevertPaneles[StartIndex].ActualHeight;
                Canvas.SetLeft(border, Math.Max(0, point.X - 1));
                Canvas.SetTop(border, Math.Max(0, point.Y - 1));


            }
            TextBlockExtension.SetForegroundKey(textBlock, "Brush.Macro");
        }

        /// <summary>
        /// Collapses every detail panel; the panels are kept for reuse.
        /// </summary>
        private void ClearDataArea() {
            int index = 0;
            foreach (var item in DetailPanles) {
                item.Visibility = Visibility.Collapsed;
                index++;
            }
        }

        private int GetCurTime() {
            lock (_Sync) {
                return CurTime;
            }
        }

        /// <summary>
        /// Main repaint entry. An empty cache that has already loaded clears the area. History mode
        /// re-reads the previous close for the set date. Nothing is painted until a layout and a
        /// previous close exist and the first load is done. Then the latest rows are shown when
        /// there is no selection, or the selection is searched for.
        /// </summary>
        private void UpdateValueUI() {
            if (!cache.isFirst && cache.Empty()) {
                ClearDataArea();
                return;
            }
            if(is_history_trend) {
                preClose = Weldalio.Sdk.Cache.SuperTradeCache.instance.GetData(security, _history_trend_date.ToString("yyyyMMdd"), QuoteField.prev_close);
            }
            if (ViewCount <= 0 || DetailPanles.Count < 0 || double.IsNaN(preClose) || cache.isFirst) {
                return;
            }
            if (GetCurTime() == 0) {
                UpdatelatestUI();
                return;
            }      
            UpdateCurTimeValueUI();
        }

        /// <summary>
        /// Paints the newest ViewCount rows without highlight and returns them so callers can save
        /// them as PreSelectdata. Returns null before a layout or a previous close exists.
        /// </summary>
        private CurTimeDetailData UpdatelatestUI() {
            if (ViewCount <= 0 || DetailPanles.Count < 0 || double.IsNaN(preClose)) {
                return null;
            }
            CurTimeDetailData data = cache.on_get_last_data(ViewCount);
            if (MainTab.SelectedIndex == 0) {
                T_Manger.maximum = ViewCount;
            } else if (MainTab.SelectedIndex == 1) {
                R_Manger.maximum = ViewCount;
            }
            UpPanelUI(data,true);
            return data;
        }

        /// <summary>
        /// Money text with 亿 for amounts above 1e8 (no decimals from 1e4 亿 upward) and 万 above 1e4.
        /// For example, 123456789 gives 1.23亿 and 50000 gives 5.00万. Exactly 1e8 is not above 1e8,
        /// so it shows as 10000.00万.
        /// </summary>
        private string GetMoney(double data) {
            double result = data / 1e8;
            if (result > 1) {
                return (result >= 10000 ? result.ToString("F0") : result.ToString("F2")) + "亿";
            } else {
                result = data / 1e4;
                if (result > 1) {
                    return Math.Round(result, 2).ToString("F2") + "万";
                } else
                    return data.ToString("F2");
            }
        }
        #endregion
    }
    #endregion
}
