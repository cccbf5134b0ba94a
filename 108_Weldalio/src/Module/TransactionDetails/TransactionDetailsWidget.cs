/*
 * Shows a security's trades one by one in a grid of reusable row panels. When big-trade mode is
 * on, a second tab groups runs of consecutive same-direction trades into outlined blocks on an
 * overlay canvas. Trade data enters TradeDetailCache through an initial range request and a push
 * subscription. The cache's events are queued onto the UI thread, where UpdateValueUI or
 * UpdatePushValueUI repaint from the cache. A size pass must set ViewCount (rows per screen)
 * before anything is painted, and paint paths return early while it is zero or preClose is NaN.
 * When another module links a time through SetCurTime, a background search locates the matching
 * trade; its result is dropped if the CurTime/price/volume/count snapshot kept under _Sync changed
 * in the meantime.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Cache;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Widgets;
using IDataPushJob = Weldalio.Core.Protocols.DataPushJob;
using Weldalio.Table;
using Weldalio.Core.Extension;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;

namespace Module.TransactionDetails {
    /// <summary>
    /// Outside input comes through the public and explicit interface members: security,
    /// ITradeInterface.CurTime, SetCurTime, IsBigTradeMode and the history flags. Each of them
    /// feeds either the shared cache, the _Sync-guarded time snapshot or the layout, and then ends
    /// in the same UpdateValueUI redraw path.
    /// </summary>
    internal class TransactionDetailsWidget : Widget, ISecuritySettable, ITradeTimeSettable, ISetBigTradeDetails, IDateTimeConfigurable, ITradeInterface, IWeekEventListenerNode, IFutureProductSetable {

        /// <summary>
        /// Vertical WrapPanel, so DetailPanel rows fill one column top to bottom and then wrap into
        /// the next column. ItemWidth and ItemHeight are set by OnSizeChange so the rows exactly
        /// fill the available area.
        /// </summary>
        private WrapPanel main_panel = new WrapPanel() { Orientation = Orientation.Vertical };

        /// <summary>
        /// Holds the title and then either main_panel (plain mode) or MainTab (big-trade mode),
        /// depending on which branch the IsBigTradeMode setter takes.
        /// </summary>
        private DockPanel MainDockPanel = new DockPanel();

 #region ScrollBarPanel
        /// <summary>
        /// Scroll bar for the first tab. Its Visibility, Value, ViewportSize and Maximum are bound
        /// in InitBigTradeMode to the same-named properties of T_Manger, so code changes the
        /// manager rather than the bar.
        /// </summary>
        private System.Windows.Controls.Primitives.ScrollBar T_ScrollBar = new System.Windows.Controls.Primitives.ScrollBar();
        private readonly ScrollBarManger T_Manger = new ScrollBarManger();

        /// <summary>
        /// Same arrangement as T_ScrollBar, but for the second (grouped) tab and bound to R_Manger.
        /// </summary>
        private System.Windows.Controls.Primitives.ScrollBar R_ScrollBar = new System.Windows.Controls.Primitives.ScrollBar();
        private readonly ScrollBarManger R_Manger = new ScrollBarManger();

        private TabControl MainTab = new TabControl() { BorderThickness = ThickNessHelper.zero };

        private TabItem DetailTabItem = new TabItem() { Header = "逐笔成交" };
        private TabItem RevertTabItem = new TabItem() { Header = "逐笔还原" };

        /// <summary>
        /// Grid of RevertPanel rows for the second tab. RevertTitlePanel above it holds one
        /// RevertTitle header per column, and the headers are rebuilt on every size pass.
        /// </summary>
        private WrapPanel main_RevertPanel = new WrapPanel() { Orientation = Orientation.Vertical };
        private WrapPanel RevertTitlePanel = new WrapPanel() { Orientation = Orientation.Horizontal };
        /// <summary>
        /// Overlay drawn above MainDockPanel because it is added to the grid after it. It holds one
        /// Border with a TextBlock per grouped block, and DrawData reuses these children by
        /// position instead of recreating them.
        /// </summary>
        private Canvas DrawCanva = new Canvas();
    #endregion

        /// <summary>
        /// Copied into the title only inside the security setter, so it must be set before security
        /// for the title to pick it up.
        /// </summary>
        private bool is_future = false;
        public bool IsFuture {
            get { return is_future; }
            set { is_future = value;}
        }

        /// <summary>
        /// Stays NaN until a realtime reply, SuperTradeCache or the history date supplies it. Every
        /// paint entry point returns while it is NaN, so no rows appear before the previous close
        /// is known.
        /// </summary>
        private double preClose = double.NaN;
        /// <summary>
        /// Starting value only. Loaded and theme font-size changes replace it with the measured
        /// height of TestStr plus 2.
        /// </summary>
        private double RowHeight = 21.5;
        private Security _security;
        /// <summary>
        /// True while SetCurTime's backward history request is in flight. While it is true, a
        /// further out-of-range request is parked in next_request_param instead of being sent.
        /// StopDataFeed clears it.
        /// </summary>
        private bool isDetailRequesting = false;

        /// <summary>
        /// Fields for range requests. The push subscription list below also carries date_time and
        /// full_code, and date_time is what the second tab uses to decide which rows belong to one
        /// block.
        /// </summary>
        private List<QuoteField> request_fileds = new List<QuoteField>() {QuoteFields.trade_time, QuoteFields.latest, QuoteFields.volclass, QuoteFields.transaction_volume};
        private List<QuoteField> SubscribeFileds = new List<QuoteField>() { QuoteFields.date_time, QuoteFields.full_code, QuoteFields.latest, QuoteFields.volclass, QuoteFields.transaction_volume, QuoteFields.trade_time };
        /// <summary>
        /// Push jobs of the current subscription. DoSubScribe stops and clears them before it
        /// subscribes again, so at most one live job is kept per subscribe call.
        /// </summary>
        private List<IDataPushJob> HistoryPushJob = new List<IDataPushJob>();


        /// <summary>
        /// Sample text whose rendered height sets RowHeight.
        /// </summary>
        private String TestStr = "国国国国";

        /// <summary>
        /// Grows only. Size passes add panels when ViewCount exceeds the count and collapse the
        /// surplus, so a shrink followed by a grow reuses the existing panels.
        /// </summary>
        private List<DetailPanel> DetailPanles = new List<DetailPanel>();
        private List<RevertPanel> RevertPaneles = new List<RevertPanel>();

        private DetailTitle title = new DetailTitle();

        /// <summary>
        /// Owns all trade rows, the begin/end time range, SpecialData for big-trade scrolling and
        /// RevertDataList for block totals. The handlers wired in the constructor queue its events
        /// onto the UI thread.
        /// </summary>
        private TradeDetailCache cache = new TradeDetailCache();


        /// <summary>
        /// Visible columns = floor(width / SigWidth), with a minimum of 1. For example, 724 px
        /// gives 3 columns, each stretched to about 241 px.
        /// </summary>
        private double SigWidth = 240.0; //单个信息条默认宽度
        /// <summary>
        /// Column width threshold for the second tab. Its rows carry an extra money figure, so they
        /// need more room.
        /// </summary>
        private double R_SigWidth = 420.0;

        private bool _IsBigTradeMode;
        /// <summary>
        /// Latest scroll position requested, read and written under _ScrollValue. Background scroll
        /// jobs compare their own value with it and give up as soon as a newer scroll has happened.
        /// </summary>
        private int NewValue;
        /// <summary>
        /// Curprice, CurTime, CurVolume and CurTimesCount together form the linked-trade query.
        /// They are written under _Sync, and IsCheckTime compares a saved copy against them to
        /// detect that a search is stale.
        /// </summary>
        private double Curprice = double.NaN;
        private object _Sync = new object();

        private DateTime _history_trend_date;

        private bool _is_history_trend;
        Security ISecuritySettable.Security { get => security; set => security = value; }
        public bool is_history_lastest_day { get; set; }

        private bool _IsDataFromSuperTradeCache;




        private object _ScrollValue = new object();
        private DateTime _curtime;
        /// <summary>
        /// A backward request that arrived while another one was in flight. After the next cache
        /// reply, HandleDoFirstHistoryTrendData clears it and replays SetCurTime with the current
        /// snapshot.
        /// </summary>
        private Tuple<Security, long, long> next_request_param = null;


        /// <summary>
        /// Trade rows per screen for whichever tab was sized last. In the second tab this excludes
        /// the header row. It is 0 until the first size pass with positive space.
        /// </summary>
        private int ViewCount;
        /// <summary>
        /// Trade rows per column in the second tab, which is one less than the visible rows.
        /// DrawData uses it to find where a block wraps into the next column.
        /// </summary>
        private int ViewRowCount;


        /// <summary>
        /// Linked time, compared against cache.begin/cache.end and the request bounds. Zero means
        /// follow the newest trades with no highlight, and ClearCurTime and UpdatePushValueUI reset
        /// it to that mode.
        /// </summary>
        private long CurTime;

        private int CurVolume = 0;
        private int CurTimesCount;
        /// <summary>
        /// The window last drawn, together with its highlighted Start/End rows. FindFromAllData
        /// compares a new match against it to decide between re-highlighting and repainting, and
        /// UpdatePushValueUI shifts it when pushed rows arrive.
        /// </summary>
        private Weldalio.Widgets.CurTimeDetailData PreSelectdata;

        public TransactionDetailsWidget(ViewableModule parent_module)
            : base(parent_module) {
            // The size handler routes to whichever tab is active, so every size change recomputes
            // ViewCount before anything repaints.
            SizeChanged += OnWidgetSizeChange;
            main_RevertPanel.SizeChanged += Main_RevertPanel_SizeChanged;
            // Cache events can be raised off the UI thread. BeginInvoke queues the repaint instead
            // of running it inline, and the push event passes the number of new rows along.
            cache.UpdateUIChanged += delegate { Dispatcher.BeginInvoke(new Action(() => UpdateValueUI())); };
            cache.UpdateUIPushChanged += (count) => { Dispatcher.BeginInvoke(new Action(() => UpdatePushValueUI(count))); };
            // Clicking the title's button only flips the cache's state. Any repaint comes through
            // the cache's own UI events.
            title.button.MouseDown += (sender, e) => {
                cache.ChangeState();
            };
            // Registers with the weak-event manager for theme font sizes, which is why
            // ForwardWeakEvent exists.
            ThemeFontSizeEventMananger.AddListener(Theme.current, this);
            // Each time the tab control becomes visible, a page action is sent through
            // WeldalioBratenor tagged with the header of the selected tab. Nothing is sent when it
            // becomes hidden.
            MainTab.IsVisibleChanged += (_, e) => {
                if ((bool)e.NewValue) {
                    if (DetailTabItem.IsSelected) {
                        WeldalioBratenor.Current.SendActionExactPage(0, PageNames.QuotationPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.page, new[] { "逐笔成交", "level2" });
                    }
                    else if (RevertTabItem.IsSelected) {
                        WeldalioBratenor.Current.SendActionExactPage(0, PageNames.QuotationPage, BratenorInputDevice.mouse, BratenorUserInput.click, BratenorBurying.page, new[] { "逐笔还原", "level2" });
                    }
                }
            };
            // Row height can only be measured once the element has its inherited font size, so
            // this is deferred to Loaded.
            Loaded += TransactionDetailsWidget_Loaded;
        }

        /// <summary>
        /// The getter returns true and the setter ignores its value.
        /// </summary>
        public override bool isLogicSealMember {
            get {
                return true;
            }
            set {
            }
        }

        void TransactionDetailsWidget_Loaded(object sender, RoutedEventArgs e) {
            // Measures the sample string at the widget's current font size. For example, a 19.5 px
            // text height gives RowHeight 21.5.
            var ftext = Weldalio.Sdk.Misc.OS.make_formatted_text(TestStr, Brushes.White, System.Windows.Documents.TextElement.GetFontSize(this));
            RowHeight = ftext.Height + 2.0;
        }

        public Security security {
            get { return _security; }
            set {
                // Assigning the same security again does nothing, so it does not restart the feed.
                if (_security == value) {
                    return;
                }
                _security = value;
                cache.security = value;
                // IsFuture is copied before reset() so the reset title uses the current product
                // kind. The title also receives the security and the parent module for its own
                // display.
                title.IsFuture = IsFuture;
                title.reset();
                title._security = value;
                title._ParentModule = ParentModule;
                // A hidden widget only stores the security. StartDataFeed returns for an invisible
                // widget anyway.
                if (IsVisible)
                    StartDataFeed();
            }
        }

        private void ClearCurTime() {
            // Returns to follow-latest mode. The four fields are cleared together under _Sync so
            // no search sees a half-cleared snapshot.
            lock (_Sync) {
                CurTime = 0;
                CurVolume = 0;
                CurTimesCount = 0;
            }
        }


        public bool ForwardWeakEvent(Type managerType, object sender, EventArgs e) {
            // Only theme font-size events are handled, and every event returns true as handled.
            if (managerType == typeof(ThemeFontSizeEventMananger)) {
                if (main_panel.IsVisible) { //此时才刷新，触发当前事件的widget才会更新高度行数，无需刷新两次，因为容器事件只会触发屏幕上显示的界面
                    // Measures with the new font size carried by the event, because the widget's
                    // own font may not have updated yet, then reruns the size pass so rows and
                    // ViewCount match the new height.
                    var ftext = Weldalio.Sdk.Misc.OS.make_formatted_text(TestStr, Brushes.White, (e as ThemeFontSizeEventArgs).FontSize);
                    RowHeight = ftext.Height + 2.0;
                    OnWidgetSizeChange(sender, null);
                }
            }
            return true;
        }

        public bool IsBigTradeMode {
            get {
                return _IsBigTradeMode;
            }
            set {
                // True builds the two-tab layout. False docks main_panel directly under the title
                // that CreateDefaultLayout placed in MainDockPanel.
                _IsBigTradeMode = value;
                if (value) {
                    InitBigTradeMode();
                } else {
                    DockPanel.SetDock(main_panel, Dock.Top);
                    MainDockPanel.Children.Add(main_panel);
                }
            }
        }

        public override WidgetLayout CreateDefaultLayout() {
            // Puts MainDockPanel and DrawCanva in one grid cell. DrawCanva is added second, so the
            // grouped-block labels render on top of the rows.
            var layout = new WidgetLayout();
            var grid = new Grid();
            DockPanel.SetDock(title, Dock.Top);
            DockPanel.SetDock(MainDockPanel, Dock.Top);
            MainDockPanel.Children.Add(title);
            grid.Children.Add(MainDockPanel);
            grid.Children.Add(DrawCanva);
            layout.Content = grid;
            return layout;
        }

        private void InitBigTradeMode() {
            // Big-trade mode adds a one-pixel border to the widget and the title, using the
            // container border brush.
            title.BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0);
            BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0);
            this.SetBorderBrushKey(BrushKeys.ContainerBorder);

            MainTab.SetBackgroundKey(BrushKeys.Module);

            var DetailTabDockPanel = new DockPanel() { Margin = new Thickness(0.0, 0.0, 0.0, 0.0) };
            // Both children are docked Right. DockPanel fills with its last child by default, so
            // the scroll bar keeps its own width at the right edge and main_panel takes the
            // remaining space.
            DockPanel.SetDock(main_panel, Dock.Right);
            DockPanel.SetDock(T_ScrollBar, Dock.Right);
            DetailTabDockPanel.Children.Add(T_ScrollBar);
            DetailTabDockPanel.Children.Add(main_panel);
            DetailTabItem.Content = DetailTabDockPanel;
            MainTab.Items.Add(DetailTabItem);

            
            var main_RevertDockPanel = new DockPanel();
            DockPanel.SetDock(RevertTitlePanel, Dock.Top);
            DockPanel.SetDock(main_RevertPanel, Dock.Top);
            main_RevertDockPanel.Children.Add(RevertTitlePanel);
            main_RevertDockPanel.Children.Add(main_RevertPanel);
            // The top margin of 1 here matches the extra 1 px subtracted in
            // OnSizeChangedWidthRevert's height calculation.
            var RevertTabDockPanel = new DockPanel() { Margin = new Thickness(0.0, 1, 0.0, 0.0) };
            DockPanel.SetDock(R_ScrollBar, Dock.Right);
            DockPanel.SetDock(main_RevertDockPanel, Dock.Right);
            RevertTabDockPanel.Children.Add(R_ScrollBar);
            RevertTabDockPanel.Children.Add(main_RevertDockPanel);
            
            RevertTabItem.Content = RevertTabDockPanel;
            MainTab.Items.Add(RevertTabItem);
            
            MainDockPanel.Children.Add(MainTab);

            // A tab switch discards the big-trade scroll data and drops any linked time. ViewCount
            // then has to be recomputed for the new tab, because the two tabs have different row
            // and column counts.
            MainTab.SelectionChanged += (sender, e) => {
                TabItem SelectedItem = MainTab.SelectedItem as TabItem;
                cache.SpecialData.valuelist.Clear();
                ClearCurTime();
                if (SelectedItem == DetailTabItem) {
                    // The overlay blocks belong to the second tab only, so they are removed when
                    // returning to the first tab.
                    DrawCanva.Children.Clear();
                    // The viewport is set to a large placeholder until OnSizeChange stores the
                    // real ViewCount.
                    T_Manger.viewport_size = 50000;
                    OnSizeChange(true);
                    WeldalioBratenor.Current.SendActionExactPage(0, PageNames.QuotationPage, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new[] { "逐笔成交", "level2" });
                }
                else {
                    R_Manger.viewport_size = 50000;
                    OnSizeChangedWidthRevert(true);
                    WeldalioBratenor.Current.SendActionExactPage(0, PageNames.QuotationPage, default(BratenorInputDevice), default(BratenorUserInput), default(BratenorBurying), new[] { "逐笔还原", "level2" });
                }
            };
            // The second tab's panel is only laid out on first display. Stale overlay blocks are
            // cleared, and the newest rows are drawn and kept as the reference window.
            main_RevertPanel.Loaded += (sender, e) => {
                DrawCanva.Children.Clear();
                if (main_RevertPanel.IsVisible) {
                    PreSelectdata = UpdatelatestUI();
                }
            };
            T_ScrollBar.DataContext = T_Manger;
            T_ScrollBar.Orientation = Orientation.Vertical;
            T_ScrollBar.SmallChange = 1;
            var visibilitybinding = new Binding("visibility");
            T_ScrollBar.SetBinding(UIElement.VisibilityProperty, visibilitybinding);
            // TwoWay, so dragging the thumb writes back to T_Manger.value and code that sets the
            // manager moves the thumb. The other bindings only flow from the manager to the bar.
            var valuebingding = new Binding("value") { Mode = BindingMode.TwoWay };
            T_ScrollBar.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, valuebingding);
            var viewbingding = new Binding("viewport_size");
            T_ScrollBar.SetBinding(System.Windows.Controls.Primitives.ScrollBar.ViewportSizeProperty, viewbingding);
            var maximumbingding = new Binding("maximum");
            T_ScrollBar.SetBinding(System.Windows.Controls.Primitives.RangeBase.MaximumProperty, maximumbingding);
            
            T_ScrollBar.ValueChanged += (sender, e) => {
                // Scrolling only pages through data when big-trade mode has SpecialData rows.
                // Otherwise the bar's value moves without a repaint.
                if (IsBigTradeMode && cache.SpecialData.valuelist.Count > 0) {
                    int value = (int)e.NewValue;
                    lock (_ScrollValue) {
                        // Recording NewValue before starting the job lets any job started for an
                        // earlier value see the mismatch and stop.
                        NewValue = value;
                    }
                    ScrollValueChangedHandler(value);
                }
            };
            T_ScrollBar.IsVisibleChanged += (sender, e) => {
                // A scroll bar appearing or disappearing changes the usable width by 14 px, so the
                // first tab is resized while it is showing.
                if (main_panel.IsVisible && MainTab.SelectedIndex == 0) {
                    OnSizeChange();
                }
            };
            

            R_ScrollBar.DataContext = R_Manger;
            R_ScrollBar.Orientation = Orientation.Vertical;
            R_ScrollBar.SmallChange = 1;
            var visibilitybinding2 = new Binding("visibility");
            R_ScrollBar.SetBinding(UIElement.VisibilityProperty, visibilitybinding2);
            var valuebingding2 = new Binding("value") { Mode = BindingMode.TwoWay };
            R_ScrollBar.SetBinding(System.Windows.Controls.Primitives.RangeBase.ValueProperty, valuebingding2);
            var viewbingding2 = new Binding("viewport_size");
            R_ScrollBar.SetBinding(System.Windows.Controls.Primitives.ScrollBar.ViewportSizeProperty, viewbingding2);
            var maximumbingding2 = new Binding("maximum");
            R_ScrollBar.SetBinding(System.Windows.Controls.Primitives.RangeBase.MaximumProperty, maximumbingding2);
            R_ScrollBar.ValueChanged += (sender, e) => {
                if (IsBigTradeMode && cache.SpecialData.valuelist.Count > 0) {
                    int value = (int)e.NewValue;
                    lock (_ScrollValue) {
                        NewValue = value;
                    }
                    ScrollValueChangedHandler(value);
                }
            };
            R_ScrollBar.IsVisibleChanged += (sender, e) => {
                if (main_RevertPanel.IsVisible && MainTab.SelectedIndex == 1) {
                    // Taken under _Sync, the same lock FindFromAllData holds when it changes
                    // R_Manger.maximum and value.
                    lock (_Sync) {
                        OnSizeChangedWidthRevert();
                    }
                }
            };
            PreviewMouseWheel += (sender, e) => {
                // The wheel only scrolls when one of the bars is visible. It moves the manager of
                // the selected tab by the system wheel length, up to decrease and down to increase
                // the value, and the bound bar follows.
                if (T_ScrollBar.IsVisible || R_ScrollBar.IsVisible)
                {
                    Key newValue = e.Delta < 0 ? Key.Down : Key.Up;
                    int delta = Helpers.system_scrollwheel_length;
                    if (newValue == Key.Up) {
                        if(MainTab.SelectedIndex == 0)
                            T_Manger.value -= delta;
                        else
                            R_Manger.value -= delta;
                    }
                    else {
                        if(MainTab.SelectedIndex == 0)
                            T_Manger.value += delta;
                        else
                            R_Manger.value += delta;
                    }
                }
            };
        }

        private bool CheckScrollvalue(int value) {
            lock (_ScrollValue) {
                // True only if no newer scroll position has been recorded since value was
                // captured.
                return NewValue == value;
            }
        }

        /// <summary>
        /// Runs on the thread pool and checks CheckScrollvalue at the start, inside the backward
        /// count, and again on the UI thread, so only the latest scroll position is drawn. The
        /// range is limited to the rows valuelist holds. Any exception is swallowed and the
        /// screen is left unchanged.
        /// </summary>
        private void ScrollValueChangedHandler(int value) {
            // Work runs on the thread pool. Only the final UpPanelUI call is queued back to the UI
            // thread through Dispatcher.
            Task.Factory.StartNew(() => {
                try {

                    if (!CheckScrollvalue(value)) {
                        return;
                    }
                    Weldalio.Widgets.CurTimeDetailData data = new Weldalio.Widgets.CurTimeDetailData();
                    int listCount = cache.SpecialData.valuelist.Count;
                    // Clamps the start so a full screen fits. With 500 rows and ViewCount 40, a
                    // value of 480 starts at 460. With 30 rows, min(value, -10) becomes 0 and all
                    // 30 rows are shown.
                    int startIndex = Math.Max(Math.Min(NewValue, listCount - ViewCount), 0);


                    //获得要显示一屏的数据
                    var ViewDatalist = cache.SpecialData.valuelist.GetRange(startIndex, Math.Min(ViewCount, listCount - startIndex));
                    // Copies the cache window indices so later push handling can compare
                    // positions.
                    data.CacheStartIndex = cache.SpecialData.CacheStartIndex;
                    data.CacheEndIndex = cache.SpecialData.CacheEndIndex;
                    data.CacheCount = cache.SpecialData.CacheCount;

                    data.valuelist = ViewDatalist;

                    data.End = ViewCount - 1;

                    //统计起始位置之前与其同一秒的数据个数
                    int index = startIndex;
                    // Counts the rows before startIndex that share its Item1 second, comparing
                    // each row with the one before it. UpPanelUI adds this count to the in-second
                    // counter, so a window that starts partway through a second keeps numbering
                    // its continuation rows correctly instead of restarting.
                    while (index - 1 >= 0 && cache.SpecialData.valuelist[index].Item1 == cache.SpecialData.valuelist[--index].Item1) {

                        if (!CheckScrollvalue(value)) {
                            return;
                        }
                        // For example, if rows 98 and 99 share a second with row 100, this runs
                        // twice before row 97 breaks the chain.
                        data.CurIndex++;
                    }
                    Dispatcher.BeginInvoke(new Action(() => {
                        if (!CheckScrollvalue(value)) {
                            return;
                        }
                        UpPanelUI(data);
                    }
                    ));

                } catch (Exception) {
                }
            });
        }

        /// <summary>
        /// Write-only. It is read by DoFirstDetailRequest and by UpdateValueUI's history preClose
        /// lookup.
        /// </summary>
        public DateTime history_trend_date {
            set {
                _history_trend_date = value;
            }
        }

        public bool is_history_trend {
            get {
                return _is_history_trend;
            }
            set {
                _is_history_trend = value;
            }
        }

        public bool IsDataFromSuperTradeCache {
            get {
                return _IsDataFromSuperTradeCache;
            }
            set {
                _IsDataFromSuperTradeCache = value;
            }
        }

        /// <summary>
        /// The setter stores the time and refreshes preClose from SuperTradeCache for that date;
        /// a NaN result keeps the previous value.
        /// </summary>
        DateTime ITradeInterface.CurTime {
            get {
                return _curtime;
            }
            set {
                _curtime = value;
                // SuperTradeCache is keyed by the date formatted as yyyyMMdd. The time of day in
                // value plays no part in the lookup.
                double preclose  = SuperTradeCache.instance.GetData(_security, value.ToString("yyyyMMdd"), QuoteFields.prev_close);
                if (!double.IsNaN(preclose)) {
                    this.preClose = preclose;
                }
            }
        }

        public override void MarketChanged(string market) {
            // Reacts only when the two-character market code appears starting at the second
            // character of the security's market text and the security is usable. It then empties
            // the cache, drops the linked time and restarts the feed.
            if (market.Length == 2 && !_security.IsBad && _security.Market.ToString().IndexOf(market) == 1) {
                cache.MarketChanged();
                ClearCurTime();
                RestartDataFeed();
            }
        }

        public override void StartDataFeed() {
            // Hidden widgets and unusable securities do nothing. StopDataFeed runs first so the
            // old subscription and cache contents are gone before new requests go out.
            if (!IsVisible || _security.IsBad) {
                return;
            }
            StopDataFeed();
            // The three calls start independently. The two async ones return at their first await,
            // so StartDataFeed returns before any reply arrives.
            DoRequestTransactionAsync();
            DoFirstDetailRequest();
            DoSubScribe();
        }

        private async void DoFirstDetailRequest() {

            // History mode needs a date set after 1970. The default DateTime has year 1, so an
            // unset date means no request at all.
            if (_is_history_trend) {
                if (_history_trend_date.Year > 1970) {
                    // The window runs from 555 to 900 minutes after the given date, and the
                    // request itself uses these DateTime values.
                    DateTime date_start = _history_trend_date.AddMinutes(555);
                    DateTime date_end = _history_trend_date.AddMinutes(900);

                    long begin_time = WeldalioHelper.DateTimeToUnixTimeStamp(date_start);
                    long end_time = WeldalioHelper.DateTimeToUnixTimeStamp(date_end);

                    Security code = this.security;
                    if (security.Market == Markets.BasicForeignExchange ||
                        security.Market == Markets.ReverseForeignExchange ||
                        security.Market == Markets.CrossForeignExchange) {
                        // For the three foreign-exchange markets, only the Unix bounds handed to
                        // the cache are shifted by eight hours. The request dates are not shifted.
                        end_time += 8 * 3600;
                        begin_time += 8 * 3600;
                    }

                    var reply_data = new TransactionDetailReplyData( await NewProtocol.DataCenter.RequestTransactionDetailV2(code, request_fileds, date_start, date_end));
                    reply_data.code = code;

                    HandleDoFirstHistoryTrendData(reply_data, begin_time, end_time);
                }
            }
            else {
                //请求最新的一段逐笔数据
                int max_one_time_response_num = ViewCount;
                // Before the first size pass ViewCount is 0, so a fixed 100 trades are asked for
                // instead.
                if (max_one_time_response_num <= 0) {
                    max_one_time_response_num = 100;
                }

                Security code = this.security;
                var reply_data = new TransactionDetailReplyData( await NewProtocol.DataCenter.RequestTransactionDetailV2(code, request_fileds, max_one_time_response_num, DateTime.MinValue));
                reply_data.code = code;
                // Live mode hands -ViewCount and 0 to the cache as bounds instead of a time
                // window.
                HandleDoFirstHistoryTrendData(reply_data, -ViewCount, 0);
            }
        }

        private void HandleDoFirstHistoryTrendData(TransactionDetailReplyData reply_data, long begin_time, long endtime) {
            // Merging into the cache happens off the UI thread. The cache's own events then
            // trigger the repaint.
            Task.Run(() => {
                cache.on_cache_reply(reply_data, begin_time, endtime);
                // A parked backward request is replayed only after this reply is merged, so the
                // cache's begin has already moved. CurTime is zeroed first because SetCurTime
                // ignores a time equal to the current CurTime.
                if (get_next_request_params() != null) {
                    set_next_request_params(null);
                    Dispatcher.BeginInvoke(new Action(() => {
                        Weldalio.Widgets.InqueryInfo info = GetInqueryInfo();
                        lock (_Sync) {
                            CurTime = 0;
                        }
                        SetCurTime(info.CurTime, info.Curprice, info.CurVolume, info.CurTimesCount);
                    }));
                }
            });
        }

        private void DoSubScribe() {
            // History mode has no live pushes, so nothing is subscribed.
            if (is_history_trend) {
                return;
            }

            //取消之前的订阅
            List<IDataPushJob> his_job = HistoryPushJob;
            if (his_job != null) {
                PushJobsExtension.Stop(his_job);
            }

            HistoryPushJob.Clear();

            // The old jobs are dropped even when the widget is hidden, but a new one is created
            // only while it is visible.
            if (IsVisible) {
                var job = NewProtocol.DataCenter.SubscribeTraderDetailV2(security, SubscribeFileds);
                job.Pushed += HistoryPushJobr_Pushed;
                HistoryPushJob.Add(job);
            }
        }

        private void HistoryPushJobr_Pushed(IDataPushJob push_job, IDataResponse data_response) {
            // Each push is wrapped and merged into the cache. The cache raises
            // UpdateUIPushChanged, which reaches UpdatePushValueUI on the UI thread.
            TransactionDetailReplyData reply_data = new TransactionDetailReplyData(data_response as DataResponseV2);
            cache.on_cache_push(reply_data);
        }

        private async void DoRequestTransactionAsync() {
            if (_is_history_trend) {
                return;
            }

            // Fetches only prev_close. History mode returns early because its previous close comes
            // from SuperTradeCache.
            var response = await NewProtocol.DataCenter.RequestRealtimeV2(security, new List<QuoteField> { QuoteFields.prev_close });
            RealtimeReplyData reply_data = new RealtimeReplyData(response);
            response.Reset();
            if (reply_data.data.Count <= 0) {
                return;
            }
            if (reply_data.data.ContainsKey(_security)) {
                var valus = reply_data.data[_security];
                if (valus.ContainsKey(QuoteFields.prev_close)) {
                    // TryValueAsDouble writes straight into preClose, and the repaint that follows
                    // can draw rows for the first time now that preClose is known.
                    valus[QuoteFields.prev_close].TryValueAsDouble(out preClose);
                    UpdateValueUI();
                }
            }
        }

        private void StopHandler() {
            // Clears the in-flight flag so the next out-of-range SetCurTime sends its own request
            // instead of parking it.
            isDetailRequesting = false;
        }

        public override void StopDataFeed() {
            // Stops the current push jobs but leaves the list as it is. DoSubScribe clears it
            // before subscribing again.
            List<IDataPushJob> his_job = HistoryPushJob;
            if (his_job != null) {
                PushJobsExtension.Stop(his_job);
            }
            ClearCurTime();
            cache.Clear();
            // With the cache cleared, the old reference window no longer matches any cache index,
            // so it is discarded.
            PreSelectdata = null;
            StopHandler();
        }

        private void OnSizeChange(bool IsSelectionChanged = false) {
            // 14 px is reserved for the scroll bar only while it is visible.
            double scrollWidth = 0.0;
            if (T_ScrollBar.IsVisible) {
                scrollWidth = 14.0;
            }
            // Worked example: ActualHeight 500, title 25, tab header 24 gives 500-25-24-4 = 447.
            // With RowHeight 21.5 that is 20 rows, each stretched to 22.35 px.
            double demarcateHeight = ActualHeight - title.ActualHeight - DetailTabItem.ActualHeight - 4.0;
            double demarcateWidth = ActualWidth - scrollWidth - 2;
            // A non-positive area returns early and keeps the previous ViewCount, so a collapsed
            // widget does not reset its screen size.
            if (demarcateHeight <= 0 || demarcateWidth <= 0) {
                return;
            }
            int visibleRows = (int)(demarcateHeight / RowHeight);
            visibleRows = visibleRows <= 0 ? 1 : visibleRows;
            int visibleColumns = (int)(demarcateWidth / SigWidth) == 0 ? 1 : (int)(demarcateWidth / SigWidth); //SigWidth为单个数据条宽度
            double colWidth = demarcateWidth / visibleColumns;
            double rowHeight = demarcateHeight / visibleRows;
            // Continuing the example: width 740 gives 724 px and 3 columns of about 241 px, so
            // ViewCount is 20 * 3 = 60.
            ViewCount = visibleRows * visibleColumns;
            main_panel.ItemWidth = colWidth;
            main_panel.ItemHeight = rowHeight;
            if (ViewCount >= 0) { //每屏显示逐笔数目
                //ScrollBar的viewport_size为显示一屏mask长度
                //ScrollBar的maximum减去viewport_size得到能对应的Value
                T_Manger.viewport_size = ViewCount;

                // Missing panels are created and appended so that the first ViewCount panels line
                // up with the grid cells.
                if (ViewCount > DetailPanles.Count) {
                    Helpers.LoopAction(ViewCount - DetailPanles.Count, () => {
                        var item = new DetailPanel();
                        DetailPanles.Add(item);
                        main_panel.Children.Add(item);
                    });
                }

                int count = 0;
                foreach (var item in DetailPanles) {
                    // Surplus panels are collapsed rather than removed, so growing again later
                    // reuses them.
                    item.Visibility = (count < ViewCount) ? Visibility.Visible : Visibility.Collapsed;
                    ++count;
                }

                // A tab switch redraws the newest rows directly. Otherwise, if the cache holds
                // fewer than a screen of rows, the whole feed is restarted to fetch a full screen,
                // and that restart empties the cache first.
                if (IsSelectionChanged) {
                    PreSelectdata = UpdatelatestUI();
                }
                else if (cache.on_get_last_data(ViewCount).valuelist.Count < ViewCount) {
                    StartDataFeed(); //为了保护该保证数据显示，这里可能会再请求一次最新的数据
                } else {
                    UpdateValueUI();
                }
            }
        }

        public void OnWidgetSizeChange(object obj, SizeChangedEventArgs args) {
            // Outside big-trade mode only the first layout exists, so OnSizeChange always handles
            // the size change.
            if (IsBigTradeMode) {
                if (MainTab.SelectedIndex == 0) {
                    OnSizeChange();
                } else if (MainTab.SelectedIndex == 1) {
                    OnSizeChangedWidthRevert();
                }
            }
            else {
                OnSizeChange();
            }
        }

        private void OnSizeChangedWidthRevert(bool IsSelectionChanged = false) {
            double scrollWidth = 0.0;
            if (R_ScrollBar.IsVisible) {
                scrollWidth = 14.0;
            }
            // Subtracts the same title and tab-header heights as the first tab, plus 3 and the 1
            // px top margin of the second tab's dock panel.
            double demarcateHeight = ActualHeight - title.ActualHeight - DetailTabItem.ActualHeight - 3.0 - 1.0;
            double demarcateWidth = ActualWidth - scrollWidth - 2;
            if (demarcateHeight <= 0 || demarcateWidth <= 0) {
                return;
            }
            int visibleRows = (int)(demarcateHeight / RowHeight);
            visibleRows = visibleRows <= 0 ? 1 : visibleRows;
            int visibleColumns = (int)(demarcateWidth / R_SigWidth) == 0 ? 1 : (int)(demarcateWidth / R_SigWidth); //SigWidth为单个数据条宽度
            // The top row is taken by the RevertTitle headers. With 20 rows, each column shows 19
            // trades.
            ViewRowCount = visibleRows - 1;
            double colWidth = demarcateWidth / visibleColumns;
            double rowHeight = demarcateHeight / visibleRows;
            // Equals (rows - 1) * columns. For example, width 900 leaves 884 px, which gives 2
            // columns of 442 px, so 19 * 2 = 38 trade rows.
            ViewCount = visibleRows * visibleColumns - visibleColumns;
            main_RevertPanel.ItemWidth = colWidth;
            main_RevertPanel.ItemHeight = rowHeight;
            RevertTitlePanel.ItemWidth = colWidth;
            RevertTitlePanel.ItemHeight = rowHeight;
            RevertTitlePanel.Children.Clear();
            // One header per column. The last header's margin is zeroed so it lines up with the
            // last column's rows, which also lose their right gap below.
            for (int i=0;i< visibleColumns;++i) {
                RevertTitle item = new RevertTitle();
                if(i == visibleColumns - 1) {
                    item.Margin = ThickNessHelper.zero;
                }
                RevertTitlePanel.Children.Add(item);
            }
            if (ViewCount >= 0) { //每屏显示逐笔数目
                //ScrollBar的viewport_size为显示一屏mask长度
                //ScrollBar的maximum减去viewport_size得到能对应的Value
                R_Manger.viewport_size = ViewCount;

                if (ViewCount > RevertPaneles.Count) {
                    Helpers.LoopAction(ViewCount - RevertPaneles.Count, () => {
                        var item = new RevertPanel();
                        RevertPaneles.Add(item);
                        main_RevertPanel.Children.Add(item);
                    });
                }

                int count = 0;
                foreach (var item in RevertPaneles) {
                    item.Visibility = (count < ViewCount) ? Visibility.Visible : Visibility.Collapsed;
                    // Every row gets a 10 px right gap between columns. Rows
                    // ViewCount-ViewRowCount to ViewCount-1 fill the last column, because the
                    // panel wraps vertically, so they get no gap; for ViewCount 38 and
                    // ViewRowCount 19 that is rows 19 to 37.
                    RevertPaneles[count].Margin = new Thickness(0.0, 0.0, 10, 0.0);

                    if (count >= ViewCount-ViewRowCount && count < ViewCount) {
                        RevertPaneles[count].Margin = ThickNessHelper.zero;
                    }
                    ++count;
                }

                if (IsSelectionChanged) {
                    PreSelectdata = UpdatelatestUI();
                }
                else if (cache.on_get_last_data(ViewCount).valuelist.Count < ViewCount) {
                    StartDataFeed(); //为了保护该保证数据显示，这里可能会再请求一次最新的数据
                } else {
                    UpdateValueUI();
                }
            }
        }

        private void Main_RevertPanel_SizeChanged(object sender, SizeChangedEventArgs e) {
            // Resizing the second tab's panel moves the rows, so blocks and highlights are redrawn
            // at the new positions.
            UpdateValueUI();
        }

        public async void SetCurTime(long time, double price, int volume, int times) {
            // Only a changed time does anything. The whole snapshot is replaced under _Sync before
            // any search, so searches started for the previous time see the mismatch and stop.
            if (time != CurTime) {
                lock (_Sync) {
                    CurTime = time;
                    Curprice = price;
                    CurVolume = volume;
                    CurTimesCount = times;
                }
                // A time inside the cache's range repaints through UpdateValueUI. Because CurTime
                // is now non-zero, that takes the search path.
                if (cache.IsInRange(time)) {
                    UpdateValueUI();
                } else {
                    // An out-of-range time has nothing to highlight yet, so any old highlight is
                    // removed first.
                    foreach (var item in DetailPanles) {
                        item.SetBackgroundKey(BrushKeys.Transparent);
                    }
                    long begin = cache.begin;
                    if (time < begin) {
                        if (isDetailRequesting) {
                            // A request is already running, so this one is parked. It covers
                            // begin-1 down to 120 seconds before the target time.
                            set_next_request_params(new Tuple<Security, long, long>(_security, begin - 1, time - 120));
                        }
                        else {
                            //向前请求历史
                            Security code = _security;
                            isDetailRequesting = true;
                            // Asks for the span from 120 seconds before the target up to just
                            // before the cached data, so the new rows join the existing range.
                            var reply_data = await NewProtocol.DataCenter.RequestTransactionDetailV2(code, request_fileds, time - 120, begin - 1);
                            // The security may have changed while awaiting. In that case the reply
                            // is dropped and not merged into the new security's cache.
                            if (code != _security) {
                                //如果发送请求后安全代码被修改则丢弃此次请求返回的数据
                                return;
                            }
                            var transactiondata = new TransactionDetailReplyData(reply_data);
                            transactiondata.code = code;
                            isDetailRequesting = false;
                            long param1 = time - 120;
                            long param2 = begin - 1;
                            HandleDoFirstHistoryTrendData(transactiondata, param1, param2);
                        }
                    } else {
                        // A time more than 3 seconds past the newest cached trade is pulled back
                        // to end+3, so the search below works on data that exists.
                        if(CurTime- cache.end > 3) {
                            CurTime = cache.end+3; //为了实现后买后卖暂时加3秒，（修改需注意DetailPanel颜色处理问题和cache里需要定位的时间）
                        }
                        UpdateValueUI();
                    }
                }
            }
        }

        private void set_next_request_params(Tuple<Security, long, long> next_param) {
            // The parked request is read from a thread-pool task and written from the UI thread,
            // so both sides use _Sync.
            lock (_Sync) {
                next_request_param = next_param;
            }
        }

        private Tuple<Security, long, long> get_next_request_params() {
            lock (_Sync) {
                return next_request_param;
            }
        }

        private bool IsCheckTime(Weldalio.Widgets.InqueryInfo info) {
            lock (_Sync) {
                // True while the saved query is still current. Every search step and the final UI
                // callback call this and abandon work when it is false.
                if (info.CurTime == CurTime && info.Curprice == Curprice && info.CurVolume == CurVolume && info.CurTimesCount == CurTimesCount) {
                    return true;
                }
                {
                    return false;
                }
            }
        }


        private void UpdatePushValueUI(int count) {
            ///如果是推送，并且Overlap的也存在缓存，那么只需要加上一个数字就能获得覆盖的详细数据，如果未覆盖，那么将会显示最新数据
            if (ViewCount <= 0 || DetailPanles.Count < 0 || double.IsNaN(preClose) || _IsDataFromSuperTradeCache == true) {
                return;
            }

            // A push returns the widget to follow-latest mode, so the newest rows replace any
            // linked view.
            CurTime = 0;
            //这里返回的CurTimeDetailData就是当前界面的prevData
            var data = UpdatelatestUI();

            //重置上一步获得的ViewCount个数据在当前缓存里的Start,End下标，重新和这ViewCount个数据比较，不一致则刷新界面
            if (PreSelectdata != null) {
                // If the reference window's end lies at least a screen of panels before the cache
                // end, only its rows are refreshed and Start/End stay as they were.
                if (PreSelectdata.CacheCount - PreSelectdata.CacheEndIndex >= DetailPanles.Count) {
                    if (data != null) {
                        //为了保证数据跟随高亮，直接刷新，这样保证Start,End可以直接作为PreSelectdata
                        PreSelectdata.valuelist = data.valuelist;
                    }
                    return;
                }
                // Otherwise Start/End move back by the number of pushed rows, so the highlight
                // stays on the same trades as the list scrolls.
                PreSelectdata.Start -= count;
                PreSelectdata.End -= count;
                if (data != null) {
                    //为了保证数据跟随高亮，直接刷新，这样保证Start,End可以直接作为PreSelectdata
                    PreSelectdata.valuelist = data.valuelist;
                }
            }
        }

        private Weldalio.Widgets.InqueryInfo GetInqueryInfo() {
            // Copies the four query fields under _Sync so a background search works on a
            // consistent set.
            lock (_Sync) {
                return new Weldalio.Widgets.InqueryInfo(CurTime, Curprice, CurVolume, CurTimesCount);
            }
        }

        private void UpdateCurTimeValueUI() {
            if (ViewCount <= 0 || DetailPanles.Count < 0 || double.IsNaN(preClose)) {
                return;
            }

            Weldalio.Widgets.InqueryInfo info = GetInqueryInfo();
            // The snapshot handed to the search is also the value IsCheckTime compares against
            // later.
            FindFromAllData(info);
        }

        private void FindFromAllData(Weldalio.Widgets.InqueryInfo info) {
            Task.Factory.StartNew(() => {

                // Search order: seconds CurTime down to CurTime-8, then CurTime+1 to +3, then both
                // passes again with an extra argument of 100 to get_selected_data. The first hit
                // ends the search, and each step first checks that the query is still current.
                Weldalio.Widgets.CurTimeDetailData pretimedata = null;

                //先搜索当前秒之前-9秒到当前秒完全匹配，没有的话当前秒之后1到4秒秒，都匹配
                for (int i = 0; i < 9; ++i) {
                    pretimedata = cache.get_selected_data(info.Curprice, info.CurVolume, info.CurTimesCount, info.CurTime - i, ViewCount);
                    if (!IsCheckTime(info)) {
                        return;
                    }
                    if (pretimedata.bFind) {
                        break;
                    }
                }

                if (!pretimedata.bFind) {
                    for (int i = 1; i < 4; ++i) {
                        pretimedata = cache.get_selected_data(info.Curprice, info.CurVolume, info.CurTimesCount, info.CurTime + i, ViewCount);
                        if (!IsCheckTime(info)) {
                            return;
                        }
                        if (pretimedata.bFind) {
                            break;
                        }
                    }
                }
                if (!pretimedata.bFind) {
                    for (int i = 0; i < 9; ++i) {
                        pretimedata = cache.get_selected_data(info.Curprice, info.CurVolume, info.CurTimesCount, info.CurTime - i, ViewCount, 100);
                        if (!IsCheckTime(info)) {
                            return;
                        }
                        if (pretimedata.bFind) {
                            break;
                        }
                    }
                    if (!pretimedata.bFind) {
                        for (int i = 1; i < 4; ++i) {
                            pretimedata = cache.get_selected_data(info.Curprice, info.CurVolume, info.CurTimesCount, info.CurTime + i, ViewCount, 100);
                            if (!IsCheckTime(info)) {
                                return;
                            }
                            if (pretimedata.bFind) {
                                break;
                            }
                        }
                    }
                }

                // Checked again before and after queuing, because SetCurTime may replace the query
                // while the UI call waits in the queue.
                if (!IsCheckTime(info)) {
                    return;
                }
                Dispatcher.BeginInvoke(new Action(() => {
                    if (!IsCheckTime(info)) {
                        return;
                    }
                    // No match in any pass clears every highlight and leaves the rows as they
                    // were.
                    if (pretimedata == null || !pretimedata.bFind) {
                        foreach (var item in DetailPanles) {
                            item.SetBackgroundKey(BrushKeys.Transparent);
                        }
                        //找不到直接返回
                        return;
                    }

                    //转为大单联动模式的处理方式
                    if (IsBigTradeMode && cache.SpecialData.valuelist.Count > 0 ) {
                        if (MainTab.SelectedIndex == 0) {
                            T_Manger.maximum = cache.SpecialData.valuelist.Count; //调整自身的Maximum，以适应联动模式的数据源
                            double oldValue = T_Manger.value;
                            T_Manger.value = cache.SpecialData.valuelist.Count;
                            // If the value was already at the end, ValueChanged does not fire, so
                            // the scroll handler is called directly.
                            if (T_Manger.value == oldValue) {
                                int value = (int)T_Manger.value;
                                lock (_ScrollValue) {
                                    NewValue = value;
                                }
                                ScrollValueChangedHandler(value);
                            }
                        }
                        else if (MainTab.SelectedIndex == 1) {
                            lock (_Sync) {
                                R_Manger.maximum = cache.SpecialData.valuelist.Count; //调整自身的Maximum，以适应联动模式的数据源
                                // If the second tab is already scrolled to the bottom, only blocks
                                // and highlights are redrawn. Otherwise setting the value scrolls
                                // it and triggers the repaint.
                                if (Math.Max(0.0, cache.SpecialData.valuelist.Count - R_Manger.viewport_size) == R_Manger.value)
                                {
                                    UpdatePreSelectdataUI(pretimedata);
                                } else
                                {
                                    R_Manger.value = cache.SpecialData.valuelist.Count;
                                }
                            }
                        }

                        PreSelectdata = pretimedata;
                        return;
                    }
                    // Outside big-trade mode the maximum matches the match's own window size.
                    if (MainTab.SelectedIndex == 0) {
                        T_Manger.maximum = pretimedata.valuelist.Count; //调整自身的Maximum，以适应联动模式的数据源
                    }else if(MainTab.SelectedIndex == 1) {
                        R_Manger.maximum = pretimedata.valuelist.Count; //调整自身的Maximum，以适应联动模式的数据源
                    }
                    //只对比PreSelectdata的包含部分，如果一致，将Start和End进行定位
                    if (PreSelectdata != null && PreSelectdata.valuelist.Contains(pretimedata.valuelist[pretimedata.Start]) && PreSelectdata.valuelist.Contains(pretimedata.valuelist[pretimedata.End]) && PreSelectdata.valuelist.Count >= ViewCount) {

                        int PreStart = PreSelectdata.Start;
                        int PreEnd = PreSelectdata.End;

                        int index = PreSelectdata.valuelist.IndexOf(pretimedata.valuelist[pretimedata.Start]);
                        int Lastindex = PreSelectdata.valuelist.IndexOf(pretimedata.valuelist[pretimedata.End]);

                        var pre_up = PreSelectdata.valuelist[index];

                        var now_up_start = pretimedata.valuelist[pretimedata.Start];

                        //解决bug:获得新数据后，有先卖后买的情况，判断条件只有Item1和Item2没发生改变，无法确定先卖后买的数据没变，界面没刷新
                        bool last_latest_Eq = pre_up.Item2[QuoteFields.latest].Equals(now_up_start.Item2[QuoteFields.latest]);
                        bool last_transaction_volume_Eq = pre_up.Item2[QuoteFields.transaction_volume].Equals(now_up_start.Item2[QuoteFields.transaction_volume]);
                        bool last_volclass_Eq = pre_up.Item2[QuoteFields.volclass].Equals(now_up_start.Item2[QuoteFields.volclass]);
                        // The match lies inside the rows already shown. If it moved wholly outside
                        // the old highlight, or its first row's price, volume and direction are
                        // unchanged, only Start/End and the backgrounds are updated and the rows
                        // are not repainted.
                        if (index > PreEnd || PreStart > Lastindex || (last_latest_Eq && last_transaction_volume_Eq && last_volclass_Eq) ) {
                            PreSelectdata.Start = index;
                            PreSelectdata.End = Lastindex;
                            UpdatePreSelectdataUI(PreSelectdata);
                            return;
                        }
                    }

                    //更新界面
                    PreSelectdata = pretimedata;
                    // Otherwise the match becomes the new reference window and all rows are
                    // repainted.
                    UpPanelUI(pretimedata);
                }));
            });
        }

        private void UpdatePreSelectdataUI(Weldalio.Widgets.CurTimeDetailData data) {
            int index = 0;
            int i = -1;
            // In the first tab, or outside big-trade mode, only row backgrounds change and the row
            // content is left as drawn.
            if (MainTab.SelectedIndex == 0 || !IsBigTradeMode) {
                foreach (var item in data.valuelist) {
                    i = index;
                    DetailPanel panel = DetailPanles[i];
                    panel.Visibility = Visibility.Visible;
                    string highlightkey = BrushKeys.Transparent;
                    if (i >= data.Start && i <= data.End) {
                        highlightkey = BrushKeys.HighLight;
                    }
                    panel.SetBackgroundKey(highlightkey);
                    ++index;
                }
            }
            else if (MainTab.SelectedIndex == 1) {
                // In the second tab, overlay labels are blanked but kept, so DrawData can reuse
                // them by position.
                for(int i1=0; i1 < DrawCanva.Children.Count; ++i1) {
                    (((DrawCanva.Children[i1] as Border).Child as TextBlock)).Text = "";
                }

                double LastTimeIndex = -1;
                int Start = -1;
                int End = -1;
                int LastVolClass = -1;
                int pos = 0;

                foreach (var item in data.valuelist) {
                    i = index;
                    // Stops at a full screen, so rows beyond ViewCount are neither styled nor
                    // grouped.
                    if (index>=ViewCount) {
                        return;
                    }
                    RevertPanel panel = RevertPaneles[i];
                    panel.Visibility = Visibility.Visible;
                    string highlightkey = BrushKeys.Transparent;
                    if (i >= data.Start && i <= data.End) {
                        highlightkey = BrushKeys.HighLight;
                    }
                    panel.SetBackgroundKey(highlightkey);
                    double latest = double.NaN;
                    item.Item2[QuoteFields.latest].TryValueAsDouble(out latest);

                    double vol = item.Item2[QuoteFields.transaction_volume].ValueAsDouble();

                    double volclass = item.Item2[QuoteFields.volclass].ValueAsDouble();

                    double _LastTimeIndex = item.Item2[QuoteFields.date_time].ValueAsDouble();
                    vol = Math.Round(vol, 0);
                    RevertPaneles[index].ShowBorder();
                    RevertPaneles[index].SetColorTransparent();
                    if (index == 0) {
                        Start = index;
                        LastTimeIndex = _LastTimeIndex;
                        LastVolClass = (int)volclass;
                    } else {
                        // A row joins the current run when its date_time is exactly 1 above the
                        // previous row's and its volclass is the same. For example, date_time 10,
                        // 11, 12 with equal volclass makes rows 0 to 2 one run.
                        if (LastTimeIndex + 1.0 == _LastTimeIndex && LastVolClass == volclass) {
                            End = index;
                        } else {
                            // When the run breaks, a run longer than one row is drawn with the
                            // totals of the RevertDataList entry whose time span covers the run's
                            // last date_time.
                            if (End > Start) {
                                var revertdata = cache.RevertDataList.Find(sun => sun.StartDateTime <= LastTimeIndex && LastTimeIndex <= sun.EndDateTime);
                                if (revertdata != null) {

                                    double totalvol = revertdata.TotalVol;
                                    string VolStr = String.Empty;
                                    // Label: total volume divided by ShareCountPerUnit and
                                    // rounded, then the money amount. For example, 350000 shares
                                    // at 100 per lot gives 3500 on the first line.
                                    VolStr = Math.Round(totalvol / security.Market.Info.ShareCountPerUnit, 0).ToString() + "手\n" + GetMoney(revertdata.TotalMoney);
                                    DrawData(Start, End, (int)revertdata.VolClass, VolStr, pos);
                                    pos++;
                                }
                            }
                            Start = index;
                        }
                        // On the last row of the screen, a run still open is drawn using this
                        // row's date_time for the lookup.
                        if (index == ViewCount - 1 && End > Start) {
                            var revertdata = cache.RevertDataList.Find(sun => sun.StartDateTime <= _LastTimeIndex && _LastTimeIndex <= sun.EndDateTime);
                            if (revertdata != null) {

                                double totalvol = revertdata.TotalVol;
                                string VolStr = String.Empty;
                                VolStr = Math.Round(totalvol / security.Market.Info.ShareCountPerUnit, 0).ToString() + "手\n" + GetMoney(revertdata.TotalMoney);
                                DrawData(Start, End, (int)revertdata.VolClass, VolStr, pos);
                                pos++;
                            }
                        }

                        LastTimeIndex = _LastTimeIndex;

                        LastVolClass = (int)volclass;
                    }


                    ++index;
                }
            }
        }

        private void UpPanelUI(Weldalio.Widgets.CurTimeDetailData data, bool islatest = false) {
            int index = 0;
            int i = -1;
            long prevTime = 0;
            int innerIndex = 1;
            // First tab, or plain mode, fills DetailPanel rows. The second tab fills RevertPanel
            // rows and draws blocks.
            if (!IsBigTradeMode || MainTab.SelectedIndex == 0) {
                foreach (var item in data.valuelist) {
                    i = index;
                    DetailPanel panel = DetailPanles[i];
                    panel.Visibility = Visibility.Visible;
                    string highlightkey = BrushKeys.Transparent;
                    // islatest suppresses highlighting, so a follow-latest repaint shows no
                    // selected trade.
                    if (!islatest && i >= data.Start && i <= data.End) {
                        highlightkey = BrushKeys.HighLight;
                    }
                    panel.SetBackgroundKey(highlightkey);
                    // The first row of each second shows the time with a border. Later rows in
                    // that second hide the border and show a right-aligned counter starting at 2,
                    // or at CurIndex+2 for the top row's second when the window starts partway
                    // into it.
                    if (prevTime == 0 || prevTime != item.Item1) {
                        if (prevTime == 0) {
                            innerIndex = data.CurIndex + 2;
                        }
                        else {
                            innerIndex = 2;
                        }

                        // The fixed -28800 offset given to the converter is applied the same way
                        // in both tabs.
                        DateTime newTime = Weldalio.Sdk.Misc.converter.to_datetime(item.Item1, -28800, false);
                        panel.SetTime(newTime.ToString("HH:mm:ss"), BrushKeys.Text, TextAlignment.Left);
                        panel.ShowBorder();
                        prevTime = item.Item1;
                    } else {

                        panel.HideBorder();
                        panel.SetTime(innerIndex.ToString(), BrushKeys.SecurityName, TextAlignment.Right);
                        innerIndex++;
                    }

                    //设置价格
                    double latest = double.NaN;
                    item.Item2[QuoteFields.latest].TryValueAsDouble(out latest);

                    string pricebackgroundkey = BrushKeys.DataPlain;
                    // A 0.0001 band around preClose counts as unchanged. For example, 10.00005
                    // against a close of 10.00 is painted plain, while 10.01 is painted rising.
                    if (latest > preClose + 0.0001) {
                        pricebackgroundkey = BrushKeys.DataRise;
                    } else if (latest < preClose - 0.0001) {
                        pricebackgroundkey = BrushKeys.DataFall;
                    }

                    // Decimals come from the market info, so DecimalDigits 2 gives "F2".
                    string LatestPriceStr = latest.ToString("F" + security.Market.Info.DecimalDigits);
                    panel.SetData(LatestPriceStr, pricebackgroundkey);

                    double vol = item.Item2[QuoteFields.transaction_volume].ValueAsDouble();
                    double volclass = item.Item2[QuoteFields.volclass].ValueAsDouble();
                    int volInt = (int)Math.Round(vol, 0);
                    // Shares are shown in lots, rounded in decimal. For example, 12345 shares at
                    // 100 per lot shows 123.
                    string volstr = Math.Round(volInt / (decimal)_security.Market.Info.ShareCountPerUnit, 0).ToString();
                    panel.SetMask(volstr, (int)volclass);

                    ++index;
                }

                //没有逐笔数据的，隐藏逐笔面板
                for (; index < DetailPanles.Count; ++index) {
                    DetailPanles[index].Visibility = Visibility.Collapsed;
                }
                return;
            }
            else if (MainTab.SelectedIndex == 1){
                for (int i1 = 0; i1 < DrawCanva.Children.Count; ++i1) {
                    (((DrawCanva.Children[i1] as Border).Child as TextBlock)).Text = "";
                }

                double LastTimeIndex = -1;
                int Start = -1;
                int End = -1;
                int LastVolClass = -1;
                int pos = 0;

                foreach (var item in data.valuelist) {
                    i = index;
                    RevertPanel panel = RevertPaneles[i];
                    panel.Visibility = Visibility.Visible;
                    string highlightkey = BrushKeys.Transparent;
                    if (!islatest && i >= data.Start && i <= data.End) {
                        highlightkey = BrushKeys.HighLight;
                    }
                    panel.SetBackgroundKey(highlightkey);
                    if (prevTime == 0 || prevTime != item.Item1) {
                        if (prevTime == 0) {
                            innerIndex = data.CurIndex + 2;
                        }
                        else {
                            innerIndex = 2;
                        }

                        DateTime newTime = Weldalio.Sdk.Misc.converter.to_datetime(item.Item1, -28800, false);
                        panel.SetTime(newTime.ToString("HH:mm:ss"), BrushKeys.Text);
                        prevTime = item.Item1;
                    }
                    else {
                        panel.SetTime(innerIndex.ToString(), BrushKeys.SecurityName);
                        innerIndex++;
                    }

                    //设置价格
                    double latest = double.NaN;
                    item.Item2[QuoteFields.latest].TryValueAsDouble(out latest);

                    double vol = item.Item2[QuoteFields.transaction_volume].ValueAsDouble();

                    double volclass = item.Item2[QuoteFields.volclass].ValueAsDouble();

                    double _LastTimeIndex = item.Item2[QuoteFields.date_time].ValueAsDouble();

                    string pricebackgroundkey = BrushKeys.DataPlain;
                    if (latest > preClose + 0.0001) {
                        pricebackgroundkey = BrushKeys.DataRise;
                    } else if (latest < preClose - 0.0001) {
                        pricebackgroundkey = BrushKeys.DataFall;
                    }

                    //计算volume
                    int vol_int = (int)Math.Round(vol, 0);
                    // The money column is volume times price, formatted without decimals. For
                    // example, 500 shares at 12.34 shows 6170.
                    double moneyvol = (double)(vol_int) * latest;
                    decimal vol_int_dec = (decimal)(vol_int);
                    string volstr = Math.Round(vol_int_dec / (decimal)security.Market.Info.ShareCountPerUnit, 0).ToString();
                    panel.SetMask(volstr, (int)volclass);

                    //设置价格和买卖背景
                    string LatestPriceStr = latest.ToString("F" + security.Market.Info.DecimalDigits);
                    panel.SetData(LatestPriceStr, moneyvol.ToString("F0"), pricebackgroundkey);

                    RevertPaneles[index].ShowBorder();
                    RevertPaneles[index].SetColorTransparent();
                    if (index == 0) {
                        Start = index;
                        LastTimeIndex = _LastTimeIndex;
                        LastVolClass = (int)volclass;
                    }
                    else {

                        if (LastTimeIndex + 1.0 == _LastTimeIndex && LastVolClass == volclass) {
                            End = index;
                        }
                        else {
                            if (End > Start) {
                                var revertdata = cache.RevertDataList.Find(sun => sun.StartDateTime <= LastTimeIndex && LastTimeIndex <= sun.EndDateTime);
                                if (revertdata != null) {

                                    double totalvol = revertdata.TotalVol;
                                    string VolStr = String.Empty;
                                    VolStr = Math.Round(totalvol / security.Market.Info.ShareCountPerUnit, 0).ToString() + "手\n" + GetMoney(revertdata.TotalMoney);
                                    DrawData(Start, End, (int)revertdata.VolClass, VolStr, pos);
                                    pos++;
                                }
                            }
                            Start = index;
                        }
                        // Here the open run at the end is closed at the last data row, not at
                        // ViewCount-1 as in UpdatePreSelectdataUI.
                        if (index == data.valuelist.Count - 1 && End > Start) {
                            var revertdata = cache.RevertDataList.Find(sun => sun.StartDateTime <= _LastTimeIndex && _LastTimeIndex <= sun.EndDateTime);
                            if (revertdata != null) {

                                double totalvol = revertdata.TotalVol;
                                string VolStr = String.Empty;
                                VolStr = Math.Round(totalvol / security.Market.Info.ShareCountPerUnit, 0).ToString() + "手\n" + GetMoney(revertdata.TotalMoney);
                                DrawData(Start, End, (int)revertdata.VolClass, VolStr, pos);
                                pos++;
                            }
                        }
                        LastTimeIndex = _LastTimeIndex;

                        LastVolClass = (int)volclass;
                    }

                    ++index;
                }

                //没有逐笔数据的，清空逐笔面板
                for (; index < RevertPaneles.Count; ++index) {
                    // Unused second-tab panels are cleared but stay visible, so the grid keeps its
                    // shape.
                    RevertPaneles[index].ClearAll();
                }
            }
        }

        private void DrawData(int StartIndex, int EndIndex, int LastVolClass, string str, int index) {
            Border bor = null;
            TextBlock tx = null;
            // Reuses the Border at position index when it exists, otherwise appends a new one. The
            // caller's pos counter keeps these indices dense from 0.
            if (index < DrawCanva.Children.Count) {
                bor = (DrawCanva.Children[index] as Border);
                tx = (bor.Child as TextBlock);
                tx.Text = str;
            }
            else {
                bor = new Border();
                tx = new TextBlock() {
                    TextAlignment = TextAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Padding = new Thickness(0, 0, 5, 0),
                    Text = str
                };
                bor.Child = tx;
                DrawCanva.Children.Add(bor);
            }

            int backHRetStart = StartIndex;
            int thisStart = StartIndex;
            int thisEnd = EndIndex + 1;
            double HRetMax = 0.0;
            // A run can wrap across columns. Rows where (i+1) % ViewRowCount == 0 end a column,
            // and the loop keeps the longest single-column piece. For example, with ViewRowCount
            // 19, run 15 to 25 splits into 15 to 18 and 19 to 25, and the label box covers rows 19
            // to 25.
            for (int i = StartIndex; i <= EndIndex; ++i) {
                if ((i + 1) % ViewRowCount == 0) {
                    int ret = i - thisStart;
                    if (ret >= HRetMax) {
                        HRetMax = ret;
                        backHRetStart = thisStart;
                        thisStart = i + 1;
                        thisEnd = i;
                    }
                } else {
                    if (i == EndIndex) {
                        int ret = i - thisStart;
                        if (ret >= HRetMax) {
                            HRetMax = ret;
                            thisEnd = i;
                            backHRetStart = thisStart;
                        }
                    }
                }
            }

            // volclass 1 styles the run on the sell side with the falling flash brush. Any other
            // value styles it on the buy side with the rising brush.
            if (LastVolClass == 1) {
                for (int i = StartIndex; i <= EndIndex; ++i) {
                    RevertPaneles[i].ClearMask("sell");
                    RevertPaneles[i].sellLab.SetBackgroundKey(BrushKeys.FlashFall);
                    RevertPaneles[i].buyLab.SetBackgroundKey(BrushKeys.FlashFall);
                    RevertPaneles[i].orientionLab.SetBackgroundKey(BrushKeys.FlashFall);
                    RevertPaneles[i].priceLab.SetBackgroundKey(BrushKeys.FlashFall);
                    RevertPaneles[i].moneyLab.SetBackgroundKey(BrushKeys.FlashFall);
                    // Rows at the top of a column get no right border here. The run's first row
                    // then gets a top border as well, which closes the outline.
                    if (i % ViewRowCount != 0) {
                        RevertPaneles[i].sellLab.BorderThickness = new Thickness(0, 0, 1, 0);
                    }
                }
                RevertPaneles[StartIndex].sellLab.BorderThickness = new Thickness(0, 1, 1, 0);
                // The label box is positioned in widget coordinates from the top of the longest
                // piece. Its height is that piece's row count times the row height, and the
                // position is shifted 1 px up and left, clamped at 0.
                Point pp = RevertPaneles[backHRetStart].sellLab.TranslatePoint(new Point(0, 0), this);
                
                bor.Width = RevertPaneles[StartIndex].sellLab.ActualWidth;
                bor.Height = (thisEnd - backHRetStart + 1) * RevertPaneles[StartIndex].ActualHeight ; 
                Canvas.SetLeft(bor, Math.Max(0.0, pp.X - 1));
                Canvas.SetTop(bor, Math.Max(0.0, pp.Y - 1));
            }
            else {
                for (int i = StartIndex; i <= EndIndex; ++i) {
                    RevertPaneles[i].ClearMask("buy");
                    RevertPaneles[i].buyLab.SetBackgroundKey(BrushKeys.FlashRise);
                    RevertPaneles[i].sellLab.SetBackgroundKey(BrushKeys.FlashRise);
                    RevertPaneles[i].orientionLab.SetBackgroundKey(BrushKeys.FlashRise);
                    RevertPaneles[i].priceLab.SetBackgroundKey(BrushKeys.FlashRise);
                    RevertPaneles[i].moneyLab.SetBackgroundKey(BrushKeys.FlashRise);
                    if (i % ViewRowCount != 0) {
                        RevertPaneles[i].buyLab.BorderThickness = new Thickness(0, 0, 1, 0);
                    }
                }
                RevertPaneles[StartIndex].buyLab.BorderThickness = new Thickness(0, 1, 1, 0);
                Point pp = RevertPaneles[backHRetStart].buyLab.TranslatePoint(new Point(0, 0), this);
                bor.Width = RevertPaneles[StartIndex].buyLab.ActualWidth;
                bor.Height = (thisEnd - backHRetStart + 1) * RevertPaneles[StartIndex].ActualHeight;
                Canvas.SetLeft(bor, Math.Max(0.0, pp.X - 1));
                Canvas.SetTop(bor, Math.Max(0.0, pp.Y - 1));
            }

            // Label text uses the macro-data brush for both directions.
            tx.SetForegroundKey(BrushKeys.DataMacro);
        }


        private void ClearDataArea() {
            int index = 0;
            foreach (var item in DetailPanles) {
                item.Visibility = Visibility.Collapsed;
                ++index;
            }
        }

        private long GetCurTime() {
            lock (_Sync) {
                return CurTime;
            }
        }

        private void UpdateValueUI() {
            // Once the first load is over, an empty cache collapses every row.
            if (!cache.isFirst && cache.Empty()) {
                ClearDataArea();
                return;
            }
            if(is_history_trend) {
                // History mode re-reads preClose for the history date on every repaint. A NaN
                // result then stops the repaint just below.
                preClose = SuperTradeCache.instance.GetData(security, _history_trend_date.ToString("yyyyMMdd"), QuoteFields.prev_close);
            }

            // Nothing is drawn before the first size pass, while preClose is unknown, or while the
            // cache reports its first load.
            if (ViewCount <= 0 || DetailPanles.Count < 0 || double.IsNaN(preClose) || cache.isFirst) {
                return;
            }

            long CurTimeLocal = GetCurTime();
            // CurTime 0 draws the newest rows. Any other value starts the background search for
            // the linked trade.
            if (CurTimeLocal == 0) {
                UpdatelatestUI();
            } else {
                UpdateCurTimeValueUI();
            }
        }

        private Weldalio.Widgets.CurTimeDetailData UpdatelatestUI() {
            if (ViewCount <= 0 || DetailPanles.Count < 0 || double.IsNaN(preClose)) {
                return null;
            }

            //直接获取缓存列表最后ViewCount个挨着的数据，不管是否是当前秒的数据
            var data = cache.on_get_last_data(ViewCount);
            if (MainTab.SelectedIndex == 0) {
                T_Manger.maximum = ViewCount; //调整自身的Maximum，以适应联动模式的数据源
            } else if (MainTab.SelectedIndex == 1) {
                R_Manger.maximum = ViewCount; //调整自身的Maximum，以适应联动模式的数据源
            }
            // Drawn with islatest true, so no row is highlighted. Callers keep the returned window
            // as PreSelectdata.
            UpPanelUI(data, true);

            //返回刷新后的数据，用于重置Start,End定位数据
            return data;
        }
        
        private string GetMoney(double data) {
            // Above 1E8 the amount is shown with the 亿 suffix: 250000000 gives 2.50, and 2E12
            // gives 20000 with no decimals.
            double money = ((double)data) / (1E8);
            if (money > 1) {
                string ret = String.Empty;
                if (money >= 10000) {
                    ret = money.ToString("F0");
                } else {
                    ret = money.ToString("F2");
                }
                ret += "亿";
                return ret;
            }
            // Above 10000 it switches to 万: 35000 gives 3.50. Smaller amounts, such as 5000, are
            // shown unscaled as 5000.00.
            money = ((double)data) / 10000;
            if (money > 1) {
                return Math.Round(money, 2).ToString("F2") + "万";
            }
            return data.ToString("F2");
        }
    }
}
