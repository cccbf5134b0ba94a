/*
 * Shows a quotation table as a WPF control: one TableMediator links the data object (TableData)
 * and the drawing view (TableView), which sit beside a vertical and a horizontal scroll bar. Keys,
 * wheel, scroll bars, size and block changes end in StartRequestAsync, which stops the timers and
 * relayouts, then has TableData fetch on a pool thread or redraws pool data at once. Events from
 * the view and the data come back through OnWeldalioTableEventChanged to one strategy per message
 * type. PlotTableData draws on the UI thread only for the current request id, and OnDataReturn
 * restarts the push and warn timers. DealLocationAsync fetches a block's ordered list and shows
 * the screen around one security.
 */
using Weldalio.DataModel.Business;
using Weldalio.Widgets.WeldalioTable;
using Weldalio.Widgets.WeldalioTable.InternalModule;
using Weldalio.Widgets.WeldalioTable.InternalModule.Base;
using System;
using Weldalio.Core;
using Weldalio.Table.InternalModule;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Weldalio.UI.Controls;
using Timer = System.Timers.Timer;
using System.Collections.Concurrent;
using Weldalio.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Table.BaseModel;

namespace Weldalio.Table
{
    public partial class QuotationTableControl : UserControl, ITablePropertyInterface, ITableStyleInterface, IWeldalioTableInjection, IWeldalioTableInterface, IAllTableInterface, IMenuFunctionHandler, Weldalio.Sdk.Plugin.ICustomBusinessCast, Weldalio.Sdk.ModuleModel.IFrozenColumnCountSettable, IWeekEventLanguage, IDisposable, Weldalio.Sdk.ModuleModel.ISecuritySettable, ICellDataHandler
    {        
        /// <summary>
        /// 是否已经完成初始化
        /// </summary>
        public bool IsInitComplete;

        /// <summary>
        /// 冻结列个数
        /// </summary>
        public int FrozenColumnCount { get; set; }
        /// <summary>
        /// Backs RowRules; starts at Normal and is compared before any change is passed on to the
        /// business object and the view.
        /// </summary>
        private RowRulesType _rowRules = RowRulesType.Normal;

        /// <summary>
        /// Signature of SecuritiesChanged, which InvokeSecuritiesChanged raises with a list of
        /// securities and the total count of the data set, which can be larger than the list.
        /// </summary>
        public delegate void SecuritiesChangedDelegate(ICollection<Security> securities, int totalCount);
        public event SecuritiesChangedDelegate SecuritiesChanged;

        /// <summary>
        /// The menu the business object built at the last opening; InitContextMenu assigns it to
        /// ContextMenu and replaces or clears it on each ContextMenuOpening.
        /// </summary>
        private ContextMenu _gridNormalMenu;
        /// <summary>
        /// Read once by CreateDeaultLayout: when true, the layout puts a red-bordered StackPanel
        /// labelled "自绘" at the top of the drawing canvas, 100 px from the left, and keeps it in
        /// PerformancePanel.
        /// </summary>
        private bool _isShowPerformancePanel;
        private StackPanel PerformancePanel;
        public WeldalioTableView TableView { get; set; }
        public InternalModule.WeldalioTableHScrollBar HScrollBar;//横向滚动条 
        public ScrollBar VScrollBar;//纵向滚动条
        public WeldalioTableData TableData { get; set; }
        /// <summary>
        /// One mediator is created in the constructor and handed to both TableData and TableView,
        /// so DoRedirectGetSecuritiesByDetails writes the located list and total count once, into
        /// the object both of them hold.
        /// </summary>
        public TableMediator TableMediator { get; set; }
        /// <summary>
        /// Set through SetBussiness. Several members below (block, Security, RefreshTable, the key
        /// handler) read it without a null check, so it has to be set before the table is shown or
        /// asked for data.
        /// </summary>
        public TableBusinessBase Bussiness { get; set; }
        public HeadSchemeManager HeadSchemeManager { get; set; }
        /// <summary>
        /// Set when a held key or a held scroll-bar button only redraws from the data pool; the
        /// next key-up or vertical-bar mouse-up clears it and makes the real data request then,
        /// once.
        /// </summary>
        private bool _isNeedRequestAfterScroll;

        /// <summary>
        /// Both delegates point at OnWeldalioTableEventChanged once BindingEvent runs and are
        /// handed to the view and the data object through SetEventHandler, so events from either
        /// side go through the same strategy table.
        /// </summary>
        public System.Action<WeldalioTableEventArgs> TableViewEventChanged;
        public System.Action<WeldalioTableEventArgs> TableDataEventChanged;

        /// <summary>
        /// Created with 8000 ms and stopped in InitTimer; on elapse it stops itself and requests
        /// data while keeping the data pool. SetAllTimers(false) stops it, but SetAllTimers(true)
        /// does not start it.
        /// </summary>
        public Timer ScheduledTimer;//数据请求定时器
        /// <summary>
        /// Every 200 ms, or every renderInterval when the constructor enables optimized rendering,
        /// it redraws the pushed columns; it runs from OnDataReturn until the next request or
        /// StopDataFeed stops it.
        /// </summary>
        private Timer _timerPush;  //推送数据定时器
        /// <summary>
        /// Every 800 ms it redraws the warning column, but only after TableData has set
        /// NeedUpdateBell, which the handler clears first.
        /// </summary>
        private Timer _timerWarn;  //警示符定时器
        /// <summary>
        /// Raised only when IsCustomBusiness is true: from Loaded with the first selected security,
        /// and from CastSecurityChange on the UI thread.
        /// </summary>
        public event Action<object, Security> CustomBusinessSecurityChanged;
        public bool IsCustomBusiness { get; set; }

        /// <summary>
        /// Takes the keys that OnPreviewKeyDown has no branch for, together with a
        /// TableFunctionParameter snapshot of selection, block, sort and rows.
        /// </summary>
        private KeyBoardManager KeysFactory;

        //如果是滚轮产生的滚动
        private bool IsMouseWheeling;
        //如果是窗口变化引起的变化
        private bool IsSizeChanging;

        //点击向上向下按钮，需要连续点击 
        private bool IsRepeatClickVScrollBar;
        /// <summary>
        /// Raised only around ScrollTable's own write to HScrollBar.Value, so
        /// HScrollBar_ValueChanged keeps the exact double offset already stored in
        /// TableView.ColumnBeginWidth instead of overwriting it with the int-truncated bar value.
        /// </summary>
        private bool IsSettingColumnBeginWidth;

        /// <summary>
        /// Filled once in the constructor, one strategy per message type; UpdateRequestData and
        /// UpdatePushData share the same strategy class. A message type with no entry is dropped by
        /// OnWeldalioTableEventChanged without any request.
        /// </summary>
        private IReadOnlyDictionary<WeldalioTableEventMessageType, IWeldalioTableEventStrategy> _dictionaryStrategies;
        public Dictionary<Field, Weldalio.Table.BaseModel.IDDtos> DictionaryFieldToIddtos = new Dictionary<Field, Weldalio.Table.BaseModel.IDDtos>();
        /// <summary>
        /// Set by ResetTable; the next OnDataReturn scrolls to the top, clears the selection,
        /// selects row 0, asks for focus and clears the flag. DoRedirectGetSecuritiesByDetails
        /// clears it so a located row is not pushed back to the top.
        /// </summary>
        public bool IsResetSelectOnDataReturn;
        /// <summary>
        /// Consumed in OnDataReturn: the view gets keyboard focus once, and only when
        /// IsDefaultGetFocus is also true; it is set on visibility changes with IsDefaultGetFocus
        /// and when the selection is reset.
        /// </summary>
        public bool IsNeedSetFocus;

        private bool _isDefaultGetFocus;
        /// <summary>
        /// Read only by GetBlockMarket for market blocks in DealLocationAsync. ShanghaiEngery maps
        /// to the same market as shang_futures; a block missing here yields null, and the location
        /// stops there.
        /// </summary>
        private static Dictionary<Block, Market> DicionaryBlockToMarket = new Dictionary<Block, Market>
        {
            {Blocks.shang_futures,Markets.ShangHaiFutures },
            {Blocks.da_shang_futures,Markets.DaLianFutures },
            {Blocks.zheng_shang_futures,Markets.ZhengZhouFutures },
            {Blocks.ShanghaiEngery,Markets.ShangHaiFutures },//上海能源
            {Blocks.HongKongFutures,Markets.HongKongFutures },
            {Blocks.HongKongFuturesIndex,Markets.HongKongFuturesIndex },//恒生指数期货
            {Blocks.HongKongFuturesInterestRate,Markets.HongKongFuturesInterestRate },//恒指利率
            {Blocks.HongKongFuturesStock,Markets.HongKongFuturesStock },//恒指正股
            {Blocks.HongKongFuturesOtherMarket,Markets.HongKongFuturesOtherMarket },//恒指其他市场
            {Blocks.GuangZhouFutures,Markets.GuangZhouFutures },//广州期货交易所
        };
        /// <summary>
        /// Switches the table to another block. ResetTable runs only when the value differs from
        /// the current one, and runs before the assignment, so the next data return starts at row 0
        /// with the columns scrolled fully left.
        /// </summary>
        public Block block
        {
            get => Bussiness.Block;
            set
            {
                if (Bussiness.Block != value)
                    ResetTable();
                Bussiness.Block = value;
                RefreshDividerLines();
                // For every block except industry_type and MarketView_ZTGG, the two rise-limit
                // fields are added to the business object's ListUnSupportClickHeaderFieldID; the
                // add happens on each set.
                if (value != Blocks.industry_type && value != Blocks.MarketView_ZTGG)
                {
                    Bussiness.ListUnSupportClickHeaderFieldID.Add(QuoteFields.RiseLimitState);
                    Bussiness.ListUnSupportClickHeaderFieldID.Add(QuoteFields.RiseLimitType);
                }

                // Favourite and self-stock blocks allow rows to be dragged and show serial
                // numbers.
                if (TableInternalInstance.Instance.SelfStockService.IsSelfBlock(value) || value.Equals(Blocks.my_favourite))
                {
                    EnableDragRow = true;
                    TableData.ShowSerialNumberAdd = true;
                }
                // A hidden table only stores the block and issues no request here.
                if (IsVisible)
                    StartRequestAsync();
            }
        }

        /// <summary>
        /// In the TShapeQuotationReverse style the horizontal scroll bar is mirrored; every other
        /// style sets IsMirror back to false.
        /// </summary>
        public WeldalioTableDisplayStyle TableDisplayStyle
        {//金融终端：行情表样式  镜像 
            get => TableView.TableDisplayStyle;
            set
            {
                TableView.TableDisplayStyle = value;
                HScrollBar.IsMirror = (TableView.TableDisplayStyle == WeldalioTableDisplayStyle.TShapeQuotationReverse);
            }
        }

        /// <summary>
        /// Reads the view's selection each time; Insert, Delete, double click and the shortcut keys
        /// act on it.
        /// </summary>
        public IReadOnlyCollection<Security> SelectedSecurities => TableView.SelectedSecurities;

        public void SetDefaultSelectedItem()
        { //设置默认被选中的Item
            TableView.SetDefaultSelectedItem();
        }

        /// <summary>
        /// Sets the highlighted row in the view and lets the view recompute its follow code from
        /// it.
        /// </summary>
        public void SetSelectIndex(SelectIndexModel selectIndex)
        {
            TableView.SelectRowIndex = selectIndex;
            TableView.ResetFollowCode();
        }

        /// <summary>
        /// 从哪一行开始展示数据,TableView的RowBeginIndex的意思
        /// </summary>
        public int RowBeginIndex
        {
            get => TableView.RowBeginIndex;
            set => TableView.RowBeginIndex = value;
        }

        private int TotalRowCount => TableView.RowCount;//表格能显示的实际的个数

        private int TotalDataRowCount => TableData.TotalDataRowCount;//数据总个数，比如BK1012有36个概念

        /// <summary>
        /// The last row the list can begin at: the rows beyond one screen, never below 0.
        /// </summary>
        public int GetMaxRowBeginIndex() => Math.Max(0, TotalDataRowCount - TotalRowCount);

        /// <summary>
        /// One page of the vertical scroll bar: the rows shown whole, at least one.
        /// </summary>
        public int GetPageScrollStep(int completeRowCount) => Math.Max(1, completeRowCount);

        /// <summary>
        /// Always stored on the business object; only a visible table whose block is industry_type
        /// reloads its data when it changes.
        /// </summary>
        public Security Security
        {
            get => Bussiness.Security;
            set
            {
                Bussiness.Security = value;
                if (!IsVisible)
                    return;
                if (block==Blocks.industry_type)
                {
                    StartRequestAsync();
                }
            }
        }
       
        /// <summary>
        /// Passes the row mode to the business object and the view only when it changes;
        /// SetCustomModels switches it to Rolling.
        /// </summary>
        public RowRulesType RowRules
        {
            get => _rowRules;
            set
            {
                if (_rowRules != value)
                {
                    Bussiness.RowsHighType = value;//计算行高
                    TableView.RowsHighType = value;
                    _rowRules = value;
                }
            }
        }

        /// <summary>
        /// Run at the start of every PlotTableData. With a non-empty custom model list from the
        /// business object the table switches to rolling rows; the view's models are replaced by
        /// clones and the layout redrawn only when the list differs by SequenceEqual, so an
        /// unchanged list costs no relayout.
        /// </summary>
        public void SetCustomModels()
        {
            var custom_models = Bussiness.GetCustomModels();
            if (custom_models != null && custom_models.Count != 0)
            {
                RowRules = RowRulesType.Rolling;
                if (!custom_models.SequenceEqual(TableView.CustomModels))
                {
                    TableView.CustomModels = custom_models.Select(it => it.Colone()).ToList();
                    TableView.CalRowHeight();
                    TableBaseArgs baseArgs = new TableBaseArgs
                    {
                        SortOrder = Bussiness.SortOrder,
                        SortField = Bussiness.SortField,
                        RowBeginIndex = RowBeginIndex
                    };
                    // Called directly rather than through RecalculateLayout because PlotTableData
                    // already runs this on the dispatcher.
                    RecalculateLayoutWithUI(baseArgs);
                }
            }
        }


        /// <summary>是否滚动整页</summary>
        public bool ScrollWholePage
        {
            // With a view model present its interaction setting wins, and the local field is the
            // value used without one; the setter writes the field always and the view model too
            // when there is one.
            get => _viewModel?.InteractionProperties.ScrollWholePage ?? _scrollWholePage;
            set { _scrollWholePage = value; if (_viewModel != null) _viewModel.InteractionProperties.ScrollWholePage = value; }
        }
        private bool _scrollWholePage;

        /// <summary>滚动是否循环</summary>
        public bool ScrollLoop
        {
            // Same pattern as ScrollWholePage; when true, PageUp, PageDown, the arrows and the
            // wheel wrap from one end of the list to the other.
            get => _viewModel?.InteractionProperties.ScrollLoop ?? _scrollLoop;
            set { _scrollLoop = value; if (_viewModel != null) _viewModel.InteractionProperties.ScrollLoop = value; }
        }
        private bool _scrollLoop;

        /// <summary>悬浮时是否显示分时图 (the trend tip over a name; the setting of the same name)</summary>
        public bool IsShowTrendWindow
        {
            // Same pattern; defaults to true when no view model is present.
            get => _viewModel?.InteractionProperties.IsShowTrendWindow ?? _isShowTrendWindow;
            set { _isShowTrendWindow = value; if (_viewModel != null) _viewModel.InteractionProperties.IsShowTrendWindow = value; }
        }
        private bool _isShowTrendWindow = true;


        /// <summary>
        /// Each opening asks the business object for a fresh menu built from the current first row
        /// and SotreBlock. With no menu the opening is marked handled, so nothing appears; with no
        /// selected row and the cursor below the header row, the stored menu is dropped as well.
        /// </summary>
        private void InitContextMenu()
        {
            ContextMenu = _gridNormalMenu;

            ContextMenuOpening += (sender, e) =>
            {
                ContextMenu menu = Bussiness.GerContextMenu(sender, e, RowBeginIndex, SotreBlock);
                if (menu == null)
                {
                    e.Handled = true;
                    return;
                }
                if (SelectedSecurities.Count == 0 && e.CursorTop > TableView.RowHeaderHeight)
                {
                    _gridNormalMenu = null;
                    ContextMenu = null;
                    return;
                }

                _gridNormalMenu = menu;
                ContextMenu = _gridNormalMenu;
            };
        }

        /// <summary>
        /// Default construction: the standard 200 ms push interval and no optimized renderer.
        /// </summary>
        public QuotationTableControl() : this(false, TimeSpan.Zero)
        {
        }

        /// <summary>
        /// Builds the table: its list (mediator), data, view and scroll bars, the handlers of its
        /// events, timers, menu and shortcuts. With optimizedRendering the pushed columns are gathered
        /// every renderInterval instead of every 200 ms and drawn by the view's optimized renderer
        /// (snapshots on the UI thread, drawings built off it, committed in batches).
        /// </summary>
        public QuotationTableControl(bool optimizedRendering, TimeSpan renderInterval)
        {
            // The host registers the table services (converters, schemes, favourites) at the first table.
            TableServiceProvider.Instance.EnsureInitialized();
            // The mediator has to exist before TableData and TableView, which both take it in
            // their constructors.
            TableMediator = new TableMediator();
            HeadSchemeManager = new HeadSchemeManager();
            // The control itself is the cell data handler of its data object.
            TableData = new WeldalioTableData(TableMediator) { CellDataHandler = this };
            TableView = new WeldalioTableView(TableMediator);
            HScrollBar = new InternalModule.WeldalioTableHScrollBar();
            VScrollBar = new ScrollBar { Orientation = Orientation.Vertical };
            _timerPush = new Timer();
            _timerWarn = new Timer();
            _dictionaryStrategies = new Dictionary<WeldalioTableEventMessageType, IWeldalioTableEventStrategy>
            {
                { WeldalioTableEventMessageType.SelectChanged, new SelectChangedStrategy() },
                { WeldalioTableEventMessageType.DoubleClick, new DoubleClickStrategy() },
                { WeldalioTableEventMessageType.ClickHeader, new ClickHeaderStrategy() },
                { WeldalioTableEventMessageType.ReplotHeader, new ReplotHeaderStrategy() },
                { WeldalioTableEventMessageType.OnDataReturn, new DataReturnStrategy() },
                { WeldalioTableEventMessageType.CleanColumnData, new CleanColumnDataStrategy() },
                { WeldalioTableEventMessageType.UpdateSelfAllData, new ReplotSecurityColumnStrategy() },
                { WeldalioTableEventMessageType.UpdateRequestData, new UpdateRequestDataStrategy() },
                { WeldalioTableEventMessageType.UpdatePushData, new UpdateRequestDataStrategy() },
                { WeldalioTableEventMessageType.SecurityChange, new SecurityChangeStrategy() },
                { WeldalioTableEventMessageType.ReSizeColumnWidth, new ReSizeColumnWidthStrategy() },
                { WeldalioTableEventMessageType.DragHeader, new DragHeaderStrategy() },
                { WeldalioTableEventMessageType.DragRow, new DragRowStrategy() },
                { WeldalioTableEventMessageType.UpdateColumnWidth, new UpdateColumnWidthStrategy() },
            };
            // Order matters: CreateDeaultLayout needs TableView and the scroll bars, and InitTimer
            // sets the push interval to 200 ms, which the optimized branch below then overrides
            // with renderInterval.
            CreateDeaultLayout();
            InitContextMenu();
            InitTimer();
            if (optimizedRendering)
            {
                _timerPush.Interval = renderInterval.TotalMilliseconds;
                TableView.OptimizedRenderer = new OptimizedQuotationRenderer(TableView, renderInterval);
            }
            InitKeyBoardManager();
            // Events are bound after layout, timers and menu exist, so no handler sees half-built
            // parts.
            BindingEvent();
            DataContextChanged += OnDataContextChanged;
            InitDividerLines();
        }

        private void CreateDeaultLayout()
        {
            // Outer 1 px border drawn with the L1 brush key; it holds the dock panel that holds
            // the table and both bars.
            var grid = new Border { BorderThickness = new Thickness(1) };
            grid.SetBorderBrushKey(BrushKeys.L1);

            // The bars docked right and bottom are added before the grid, because LastChildFill
            // gives the remaining space to the last child added.
            var dock = new DockPanel { LastChildFill = true };
            dock.Children.Add(VScrollBar);
            dock.Children.Add(HScrollBar);


            //------------------绘制的画布-------！------------------
            var dataGrid = new Grid();  //Grid一层一层添加内容时，内容挡住下面的内容

            // Handed to the view as DrawingCanvas; z-index 999 keeps it above TableView, which has
            // z-index 1 in the same grid.
            Canvas drawingCanvas = new Canvas();//ZIndex越大越在前
            dataGrid.Children.Add(TableView);
            dataGrid.Children.Add(drawingCanvas); //新增用于绘制橙黄色红字的画布
            Panel.SetZIndex(drawingCanvas, 999); //越大页面上的位置越靠前
            TableView.DrawingCanvas = drawingCanvas;

            if (_isShowPerformancePanel)
            {
                var performanceBorder = new Border() { BorderThickness = new Thickness(1), BorderBrush = Brushes.Red, Background = Brushes.Transparent };//这是性能演示测试的边框
                PerformancePanel = new StackPanel();
                performanceBorder.Child = PerformancePanel;
                drawingCanvas.Children.Add(performanceBorder);
                Canvas.SetTop(performanceBorder, 0);
                Canvas.SetLeft(performanceBorder, 100);
                PerformancePanel.Children.Add(new TextBlock { Text = "自绘", FontSize = Weldalio.UI.Theme.Fonts.Smaller, Foreground = Brushes.Red });
            }
            dock.Children.Add(dataGrid);

            DockPanel.SetDock(HScrollBar, Dock.Bottom);
            DockPanel.SetDock(VScrollBar, Dock.Right);
            Panel.SetZIndex(HScrollBar, 99);
            Panel.SetZIndex(VScrollBar, 99);
            Panel.SetZIndex(TableView, 1);
            grid.Child = dock;
            Content = grid;
        }

        /// <summary>
        /// Hiding collapses the horizontal bar, so the table takes its height.
        /// </summary>
        public bool IsHScrollBarShow
        {
            get => HScrollBar.Visibility == Visibility.Visible;
            set => HScrollBar.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Ends the repeat-click state of the vertical bar; a scroll that only redrew from the pool
        /// while the button was held gets its data request now.
        /// </summary>
        private void VScrollBar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            IsRepeatClickVScrollBar = false;

            if (_isNeedRequestAfterScroll)
            {
                _isNeedRequestAfterScroll = false;
                StartRequestAsync();
            }
        }

        /// <summary>
        /// Hooks size, visibility, keys, wheel, load and both scroll bars; view and data events go
        /// through the two delegates to the strategy table.
        /// </summary>
        private void BindingEvent()
        {
            SizeChanged += OnSizeChanged;
            IsVisibleChanged += OnIsVisibleChanged;
            TableViewEventChanged += OnWeldalioTableEventChanged;
            TableDataEventChanged += OnWeldalioTableEventChanged;
            TableView.SetEventHandler(TableViewEventChanged);
            TableData.SetEventHandler(TableDataEventChanged);

            HScrollBar.ValueChanged += HScrollBar_ValueChanged;
            VScrollBar.ValueChanged += VScrollBar_ValueChanged;

            VScrollBar.PreviewMouseUp += VScrollBar_PreviewMouseUp;

            VScrollBar.PreviewMouseRightButtonUp += VScrollBar_PreviewMouseRightButtonUp;
            PreviewKeyDown += OnPreviewKeyDown;
            PreviewKeyUp += OnPreviewKeyUp;
            Loaded += WeldalioTableWidget_Loaded;
            InitMouseEvent();
        }
        /// <summary>
        /// For a custom-business table that already has a selection when it is loaded and visible,
        /// broadcasts the first selected security.
        /// </summary>
        private void WeldalioTableWidget_Loaded(object sender, RoutedEventArgs e)
        {

            if (IsVisible && IsLoaded)
            {
                if (IsCustomBusiness && SelectedSecurities.Count > 0)
                {
                    CustomBusinessSecurityChanged?.Invoke(this, SelectedSecurities.First());
                }
            }
        }

        private void InitMouseEvent()
        {
            PreviewMouseWheel += OnPreviewMouseWheel;
        }

        /// <summary>
        /// A visible table registers itself in the provider's weak list of tables and a hidden one
        /// leaves it, through EnableBindSelfStockChangedHandle.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsDefaultGetFocus)
            {
                IsNeedSetFocus = true;
            }
            this.EnableBindSelfStockChangedHandle = (bool)e.NewValue;
        }

        /// <summary>
        /// Default interval of System.Timers.Timer (100 ms) with AutoReset on;
        /// HScrollBar_ValueChanged restarts it on each change, so it fires only after horizontal
        /// scrolling has paused that long.
        /// </summary>
        private Timer _delayRequestTimer { get; } = new Timer(); //第二次数据请求定时器
        /// <summary>
        /// 需要临时打开保障没有请求数据的时候显示数据
        /// </summary>
        private void InitTimer()
        {//第二次数据请求定时器
            _delayRequestTimer.Elapsed += HandleDelayRequestTimerElapsed;
            ScheduledTimer = new Timer(8000);
            ScheduledTimer.Stop();
            //定时器第一次请求数据
            ScheduledTimer.Elapsed += ScheduledTimerElapsed;
            //数据推送
            _timerPush.Interval = 200;
            _timerPush.Elapsed += PushTimerElapsed;
            _timerPush.Stop();
            //警示符
            _timerWarn.Interval = 800;
            _timerWarn.Elapsed += WarnTimerElapsed;
            _timerWarn.Stop();
        }

        /// <summary>
        /// Stops first so the timer fires once per start; the request keeps the data pool.
        /// </summary>
        private void ScheduledTimerElapsed(object sender, ElapsedEventArgs e)
        {
            ScheduledTimer.Stop();
            StartRequestAsync(requestData: true, clearDataPool: false);
        }

        /// <summary>
        /// Runs on a pool thread every push interval; the view draws the pushed columns from there.
        /// </summary>
        private void PushTimerElapsed(object sender, ElapsedEventArgs e)
        {
            TableView.DrawPushColumnDataByField();
        }

        /// <summary>
        /// The flag is cleared before the draw, so a bell change arriving during the draw is drawn
        /// on the next tick.
        /// </summary>
        private void WarnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (TableData.NeedUpdateBell)
            {
                TableData.NeedUpdateBell = false;
                TableView.DrawWarnColumnDataByField();
            }
        }


        public void HandleDelayRequestTimerElapsed(object sender, EventArgs e)
        {
            // One-shot: the timer is stopped before the delayed request so it fires once per burst
            // of horizontal scrolling. The timer fires on a pool thread, so the request, which
            // reads the control's size and visibility, starts on the UI thread.
            _delayRequestTimer.Stop();//临时状态保持一次数据请求
            Dispatcher.Invoke(() => StartRequestAsync(requestSecurities: false, clearDataPool: false, drawFrozenColumn: false));
        }

        /// <summary>
        /// Starting covers the push and warn timers only; stopping also stops ScheduledTimer.
        /// </summary>
        private void SetAllTimers(bool isStart)
        {
            if (isStart)
            {
                _timerPush.Start();//自动请求数据   
                _timerWarn.Start();
            }
            else
            {
                ScheduledTimer.Stop();
                _timerPush.Stop();
                _timerWarn.Stop();
            }
        }

        /// <summary>
        /// After a held arrow or page key has only redrawn from the pool, the key-up clears the
        /// selection and requests data for the rows now shown, keeping the pool.
        /// </summary>
        private void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (_isNeedRequestAfterScroll)
            {
                _isNeedRequestAfterScroll = false;
                TableView.SelectedSecurities.Clear();
                StartRequestAsync(clearDataPool: false);
            }
        }

        /// <summary>
        /// Moves through rows with the keyboard. While it runs, IsMouseWheeling is true so
        /// SetVScrollbarValue's write to the vertical bar does not trigger VScrollBar_ValueChanged
        /// and a second request; each return path clears it again. A move inside the screen only
        /// changes the highlight; a scroll requests data, or for a held key only redraws from the
        /// pool.
        /// </summary>
        public async void OnPreviewKeyDown(object obj, KeyEventArgs e)
        {
            IsMouseWheeling = true;
            //能显示的行数
            var visibleRowCount = (short)TableView.RowCount;
            //数据总行数
            int totalDataRowCount = TotalDataRowCount;

            SelectIndexModel preSelect = TableView.SelectRowIndex;

            if (e.Key == Key.PageUp)//向上翻一页
            {
                if (RowBeginIndex <= 0)
                {//前面的数据够一页，直接跳到最后
                    // At the top, with ScrollLoop and more data than a screen, jump to the end:
                    // SetVScrollbarValue clamps total − 1 to total minus the bar's viewport, e.g.
                    // 50 rows and a 20-row viewport give row 30.
                    if (ScrollLoop && totalDataRowCount > visibleRowCount)
                        SetVScrollbarValue(totalDataRowCount - 1);
                    else
                    {
                        e.Handled = true;
                        IsMouseWheeling = false;
                        return;
                    }
                }
                else
                {
                    // One screen back, never below 0: begin 25 with 20 visible rows goes to 5,
                    // begin 10 goes to 0. Index -1 clears the highlighted row.
                    var begin_index = Math.Max(0, RowBeginIndex - visibleRowCount);
                    TableView.SelectRowIndex = new SelectIndexModel { Index = -1 };
                    SetVScrollbarValue(begin_index);
                    e.Handled = true;
                }

                e.Handled = true;
                // A held key only redraws pool data; the data request waits for key-up.
                if (e.IsRepeat && RowBeginIndex > 0)
                {
                    HandleRepeatScroll();
                    IsMouseWheeling = false;
                    return;
                }
                StartRequestAsync(clearDataPool: false);
            }
            else if (e.Key == Key.PageDown)//向下翻一页
            {
                // The last data row is already on screen, e.g. begin 30 + 20 visible rows = 50 >
                // 49 with 50 rows.
                if (RowBeginIndex + visibleRowCount > totalDataRowCount - 1)
                {
                    if (ScrollLoop && totalDataRowCount > visibleRowCount)
                        SetVScrollbarValue(0);
                    else
                    {
                        e.Handled = true;
                        IsMouseWheeling = false;
                        return;
                    }
                }
                else
                {
                    //刷新后，高亮与第一行对齐
                    TableView.SelectRowIndex = new SelectIndexModel { };
                    // May pass the last full screen; SetVScrollbarValue clamps it, e.g. begin 20 +
                    // 20 = 40 becomes 30 with 50 rows and a 20-row viewport.
                    var begin_index = RowBeginIndex + visibleRowCount;
                    SetVScrollbarValue(begin_index);
                    e.Handled = true;
                }
                //数据变化
                if (e.IsRepeat)
                {
                    HandleRepeatScroll();
                    IsMouseWheeling = false;
                    return;
                }
                StartRequestAsync(clearDataPool: false);
            }
            else if (e.Key == Key.Up)
            {//向上方向键
                // When all data fits on one screen, Up on the first row wraps the selection to the
                // last data row instead of scrolling.
                if (totalDataRowCount <= visibleRowCount && preSelect.Index == 0)
                {//数据够一页
                    if (ScrollLoop)
                    {
                        SetVScrollbarValue(0);
                        TableView.SelectRowIndex = new SelectIndexModel { Index = totalDataRowCount - 1, AreaKey = preSelect.AreaKey };
                    }
                    e.Handled = true;
                    IsMouseWheeling = false;
                    return;
                }

                // At the first row of the first screen: with ScrollLoop, jump to the last screen,
                // wait for its request, then highlight the bottom visible row; without ScrollLoop
                // nothing moves.
                if (preSelect.Index == 0 && RowBeginIndex == 0)//表头的列如果点击后超过了表格的区域就出错
                {//前面没有数据，跳到最后
                    if (ScrollLoop)
                    {
                        SetVScrollbarValue(totalDataRowCount - 1);
                        await StartRequestAsync();
                        TableView.SelectRowIndex = new SelectIndexModel { Index = visibleRowCount - 1, AreaKey = preSelect.AreaKey };
                    }
                }
                else
                {
                    // Moving within the screen only changes the highlight and needs no request.
                    if (preSelect.Index > 0)
                    {
                        TableView.SelectRowIndex = new SelectIndexModel { Index = preSelect.Index - 1, AreaKey = preSelect.AreaKey };
                        e.Handled = true;
                        IsMouseWheeling = false;
                        return;
                    }

                    // On the top screen row with rows above it: scroll up by one row, keeping the
                    // highlight on the top row.
                    SetVScrollbarValue(Math.Max(0, RowBeginIndex - 1));
                }

                TableView.ResetFollowCode();
                e.Handled = true;

                if (e.IsRepeat && RowBeginIndex > 0)
                {
                    HandleRepeatScroll();
                    IsMouseWheeling = false;
                    return;
                }
                StartRequestAsync(clearDataPool: false);
            }
            else if (e.Key == Key.Down)
            {//向下箭头键
                // When all data fits on one screen, Down on the last data row wraps the highlight
                // to row 0.
                if (totalDataRowCount <= visibleRowCount && preSelect.Index == totalDataRowCount - 1)
                {
                    if (ScrollLoop)
                    {
                        SetVScrollbarValue(0);
                        TableView.SelectRowIndex = new SelectIndexModel { Index = 0, AreaKey = preSelect.AreaKey };
                    }
                    e.Handled = true;
                    IsMouseWheeling = false;
                    return;
                }

                // Highlight on the last screen row with the last data row already shown: with
                // ScrollLoop, go back to row 0 after the first screen's request; otherwise nothing
                // moves.
                if (preSelect.Index == visibleRowCount - 1 && RowBeginIndex + visibleRowCount > totalDataRowCount - 1)
                {
                    if (ScrollLoop)
                    {//选中重新调整到第一项
                        SetVScrollbarValue(0);
                        await StartRequestAsync();
                        TableView.SelectRowIndex = new SelectIndexModel { Index = 0, AreaKey = preSelect.AreaKey };
                    }
                }
                else
                {
                    //如果选择的是当前屏幕之内的对象
                    if (preSelect.Index < visibleRowCount - 1)
                    {
                        TableView.SelectRowIndex = new SelectIndexModel { Index = preSelect.Index + 1, AreaKey = preSelect.AreaKey };
                        e.Handled = true;
                        IsMouseWheeling = false;
                        return;
                    }
                    // The end of the data is on screen: nothing more to scroll.
                    if (RowBeginIndex + visibleRowCount > totalDataRowCount - 1)
                    {
                        e.Handled = true;
                        IsMouseWheeling = false;
                        return;
                    }

                    // Otherwise scroll down one row, keeping the highlight on the bottom row.
                    SetVScrollbarValue(RowBeginIndex + 1);
                }

                TableView.ResetFollowCode();
                e.Handled = true;
                if (e.IsRepeat)
                {
                    HandleRepeatScroll();
                    IsMouseWheeling = false;
                    return;
                }

                StartRequestAsync(clearDataPool: false);
            }//向下按键
            else if (e.Key.IsOneOf(Key.Insert, Key.Delete))
            {//Insert 添加自选，Delete 删除自选
                // Insert adds and Delete removes all selected securities through the self-stock
                // service, then the default row is selected again and the list reloaded; with no
                // selection both keys do nothing.
                if (TableView.SelectedSecurities.Count > 0)
                {
                    if (e.Key.IsOneOf(Key.Insert))
                    {
                        TableInternalInstance.Instance.SelfStockService.AddRange(SelectedSecurities, true);
                    }
                    else
                    {
                        TableInternalInstance.Instance.SelfStockService.RemoveRange(SelectedSecurities);
                    }
                    //刷新重新居中 
                    this.SetDefaultSelectedItem();

                    StartRequestAsync();
                }
            }
            else if (e.Key == Key.Left)
            {//需考虑镜像

                // IsMouseWheeling is cleared before ScrollTable, so the horizontal bar's handler
                // runs and schedules the delayed data request.
                IsMouseWheeling = false;
                ScrollTable(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {//需考虑镜像
                IsMouseWheeling = false;
                ScrollTable(false);
                e.Handled = true;
            }
            else
            {
                // Other keys need a selection; with one, they go to KeysFactory with a snapshot of
                // selection, block, sort, rows and services, and this control as the menu function
                // handler.
                if (SelectedSecurities.Count == 0)
                {
                    IsMouseWheeling = false;
                    return;
                }

                TableFunctionParameter parm = new TableFunctionParameter
                {
                    SelectedSecurities = SelectedSecurities.ToList(),
                    Block = block,
                    SortField = Bussiness.SortField,
                    SortOrder = Bussiness.SortOrder,
                    RowBeginIndex = RowBeginIndex,
                    VisibleRowCount = visibleRowCount,
                    GetSecuritiesHandler = Bussiness.GetSecurities,
                    RequestService = TableData.RequestService,
                    LinkSecurity = Security,
                    MenuFunctionHandler = this,
                };
                KeysFactory.HandleKeyDown(e, parm);//点击快捷键刷新
            }
            IsMouseWheeling = false;
        }

        /// <summary>
        /// 臨時方案，解決按鍵之後的顯示異常
        /// </summary>
        private void HandleRepeatScroll()
        {
            _isNeedRequestAfterScroll = true;
            StopPush();
            SetAllTimers(false);
            this.PlotTableData(false, TableData.GetCurrentRequestID(), true, true, true);
        }

        /// <summary>
        /// 滚动表格
        /// </summary>
        /// <param name="IsLeft"></param>
        private void ScrollTable(bool IsLeft)
        {
            double offset = TableView.ColumnBeginWidth;//当前区域左侧的X坐标
            //当前的区域的列信息
            TableColumnInfo column_infos = TableView.CalTableRowAndColumnInfo(FrozenColumnCount);
            if (IsLeft)
            {
                // Already at the left edge: nothing to do.
                if (offset <= 0)
                    return;
            }
            else if (offset > HScrollBar.Maximum || column_infos.VisbleColumnWidth >= column_infos.TotalColumnWidth)
            {//右滚动条的能力设置太靠后了，采用加长右边表头的方式实现右滚动的效果
                // Right stops when the offset is past the bar's maximum or when all columns
                // already fit.
                return;
            }
            //当前区域左侧列
            var leftWeldalioColumn = TableView.LastColumn;
            double totalWidth = 0;
            bool isNext = false;

            // Walks the columns in header order; the loop breaks on the column after the one
            // matching LastColumn.
            foreach (var it in Bussiness.ListAllHeaderItems)  //这里遍历的顺序很重要
            {
                totalWidth += it.WeldalioWidth;
                if (isNext)
                {
                    isNext = false;
                    if (IsLeft)
                    {//当前列是从左边开始显示，就只能显示前面一列
                        totalWidth -= it.WeldalioWidth + leftWeldalioColumn.WeldalioWidth;
                        //这种情况下，显示的列就数字上等于当前列表中的所有列，展示效果不是想要的效果
                    }
                    break;
                }
                if (it.RealID == leftWeldalioColumn.RealID)
                {
                    isNext = true;
                }
            }

            // LastColumn was the final header, so the loop ended with no following column; Left
            // then steps back by its width as well.
            if (isNext && IsLeft)
            {//如果要显示的列和当前列需要左右滚动
                totalWidth -= leftWeldalioColumn.WeldalioWidth;
            }

            //每次滚动后的新的偏差值，新的偏差值一定大于现有的偏差值
            offset = totalWidth + 10 - column_infos.VisbleColumnWidth;//此处的目的是显示当前列的内容
            if (IsLeft)
            {
                // An offset equal to the bar's current value is also set to 0.
                if (offset < 0 || HScrollBar.Value == offset)
                    offset = 0;
            }
            else
            {
                if (offset > HScrollBar.Maximum)
                    offset = HScrollBar.Maximum;
            }

            TableView.ColumnBeginWidth = offset;

            // Right writes the bar only when moving forward. IsSettingColumnBeginWidth keeps the
            // handler from replacing the double offset with the truncated value, while it still
            // restarts the delayed data request.
            if (IsLeft || HScrollBar.Value < offset)  //打开向左滚动和向右滚动几乎一样
            {
                IsSettingColumnBeginWidth = true;
                HScrollBar.Value = offset;
                IsSettingColumnBeginWidth = false;
            }
        }

        private void InitKeyBoardManager()
        {
            KeysFactory = new KeyBoardManager();
        }

        public void SetFrozenColumnCount(int count)
        {
            // Stored only; the next CalTableRowAndColumnInfo in a layout or scroll uses it.
            FrozenColumnCount = count;
        }

        /// <summary>
        /// 鼠标滚轮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            IsMouseWheeling = true;
            //判断Delta 正负 来确定是 上移动 还是 下移动
            Key key = e.Delta < 0 ? Key.Down : Key.Up;
            //当前能显示的行数
            short visibleRowCount = (short)VScrollBar.ViewportSize;
            //数据总行数
            int totalDataRowCount = TotalDataRowCount;

            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                if (key == Key.Up || key == Key.Down)
                {
                    IsMouseWheeling = false;
                    ScrollTable(key == Key.Up);
                    e.Handled = true;
                    return;
                }
            }

            if (key == Key.Up)
            {//向上，表格下移一行
                if (RowBeginIndex <= 0)
                {
                    if (ScrollLoop && totalDataRowCount > visibleRowCount)
                        SetVScrollbarValue(totalDataRowCount - 1);
                    else
                    {
                        e.Handled = true;
                        IsMouseWheeling = false;
                        return;
                    }

                }
                else
                {
                    // E.g. begin 10 with 3-row steps goes to 7; begin 2 goes to 0.
                    int range = ScrollWholePage ? TotalRowCount : 3;
                    var begin_index = Math.Max(0, RowBeginIndex - range);
                    SetVScrollbarValue(begin_index);
                }
            }
            else if (key == Key.Down)
            {//向下，表格向上移动一行
                // Same end test as PageDown, e.g. begin 30 with 20 rows in view and 50 rows of
                // data.
                if (RowBeginIndex + visibleRowCount > totalDataRowCount - 1)
                {
                    if (ScrollLoop && totalDataRowCount > visibleRowCount)
                        SetVScrollbarValue(0);
                    else
                    {
                        e.Handled = true;
                        IsMouseWheeling = false;
                        return;
                    }

                }
                else
                {
                    int range = ScrollWholePage ? TotalRowCount : 3;
                    var begin_index = RowBeginIndex + range;
                    SetVScrollbarValue(begin_index);
                }
            }

            e.Handled = true;
            IsMouseWheeling = false;

            // The request keeps the data pool, so rows already fetched can be drawn at once.
            StartRequestAsync(clearDataPool: false);
        }

        /// <summary>
        /// Usable from any thread: the clamp and writes run on the dispatcher. With data, the value
        /// is clamped to 0..total − viewport, e.g. 49 with 50 rows and a 20-row viewport becomes
        /// 30; with no data it is taken as given. RowBeginIndex is written before the bar.
        /// </summary>
        public void SetVScrollbarValue(int value)
        {
            Dispatcher.Invoke(() =>
            {
                short visibleRowCount = (short)VScrollBar.ViewportSize;
                if (TotalDataRowCount > 0)
                    value = Math.Max(0, Math.Min(value, TotalDataRowCount - visibleRowCount < 0 ? 0 : TotalDataRowCount - visibleRowCount));
                RowBeginIndex = value;
                VScrollBar.Value = value;
            });
        }

        /// <summary>
        /// 因为ScrollBar的特性
        /// value必须是比max和min都要小或者相等
        /// </summary>
        /// <param name="scrollBar"></param>
        /// <param name="maxNum"></param>
        public void SetScrollbarMaxMin(ScrollBar scrollBar, double maxNum, double minNum, double viewportSize)
        {
            // Widens the range to include the bar's current Value so that setting Maximum or
            // Minimum does not make the range coerce Value and raise ValueChanged; IsMouseWheeling
            // blocks the vertical handler meanwhile.
            IsMouseWheeling = true;

            scrollBar.Maximum = Math.Max(maxNum, scrollBar.Value);

            scrollBar.Minimum = Math.Min(minNum, scrollBar.Value);

            scrollBar.ViewportSize = viewportSize;
            IsMouseWheeling = false;
        }

        /// <summary>
        /// User scrolling of the vertical bar. Skipped while keyboard or wheel code sets the bar,
        /// except during a resize. The first change requests data; further changes while the mouse
        /// is captured in the control with the left button held draw empty rows and leave the
        /// request to mouse-up.
        /// </summary>
        private void VScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsMouseWheeling && !IsSizeChanging)
            {
                return;
            }

            RowBeginIndex = (int)e.NewValue;

            //点击向上向下按钮，需要连续点击
            if (IsRepeatClickVScrollBar && IsMouseCaptureWithin && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                _isNeedRequestAfterScroll = true;
                this.PlotTableData(true, TableData.GetCurrentRequestID(), true, true, true);
                return;
            }

            if (!IsRepeatClickVScrollBar)
                IsRepeatClickVScrollBar = true;

            StartRequestAsync();//滚动条滚动请求数据的
        }

        /// <summary>
        /// Dragging the horizontal bar relayouts and redraws pool data at once (request id −1, so
        /// the draw is always accepted) and restarts the delay timer, whose tick later requests
        /// data for the new columns without a new security list.
        /// </summary>
        private void HScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsMouseWheeling) //如果是滚轮产生的滚动
                return;

            if (!IsSettingColumnBeginWidth)
            {
                TableView.ColumnBeginWidth = (int)e.NewValue;
            }

            _delayRequestTimer.Stop();//执行一次就关闭定时器
            _delayRequestTimer.Start();//开始请求数据
            SetAllTimers(false);
            StartRequestAsync(requestSecurities: false, requestData: false, clearDataPool: false, drawFrozenColumn: false);
        }

        private void HScrollBar_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;//这里是为了禁止滑块移动到此处
        }
        private void VScrollBar_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;//这里是为了禁止滑块移动到此处
        }
        /// <summary>
        /// Ignores sizes with zero width or height, where the table cannot draw.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {

            if (e.NewSize.Width > 0 && e.NewSize.Height > 0)
                OnSizeChangedAsync();
        }

        /// <summary>
        /// Recomputes columns and rows for the new size first, so TotalRowCount reflects the new
        /// height. A first row now too far down is pulled back, e.g. begin 40 with 50 rows and 20
        /// rows now fitting becomes 30; RecalculateBeginWidth does the same for the column offset.
        /// IsSizeChanging lets vertical bar changes through while the request runs.
        /// </summary>
        private async Task OnSizeChangedAsync()
        {
            IsSizeChanging = true;
            if (IsInitComplete)
            {
                var beginWidth = TableView.ColumnBeginWidth;
                //这一次执行非常关键，这一次可以重新调整表头列的位置（总表的尺寸可以显示多少列）
                TableView.CalTableRowAndColumnInfo(FrozenColumnCount);

                if (RowBeginIndex + TotalRowCount > TotalDataRowCount)
                {
                    RowBeginIndex = Math.Max(0, TotalDataRowCount - TotalRowCount);
                }
                RecalculateBeginWidth(beginWidth);
            }
            await StartRequestAsync();

            TableView.ResetTableState();
            IsSizeChanging = false;
        }

        public void HandleThemeColorChanged()
        {
            TableView.HandleThemeColorChanged();
        }

        /// <summary>
        /// A strategy returning true has handled the event; false means the table reloads with a
        /// full request. A null argument or a type without a strategy does nothing.
        /// </summary>
        public void OnWeldalioTableEventChanged(WeldalioTableEventArgs args)
        {
            if (args != null && _dictionaryStrategies.TryGetValue(args.MessageType, out var strategy))
            {
                if (strategy.HandleEvent(args, this))
                    return;
            }
            else
            {
                return;
            }
            StartRequestAsync();
        }

        /// <summary>
        /// The request named by one set of flags, as the table commands give it; the layout flags
        /// are the five-flag form's.
        /// </summary>
        public Task StartRequestAsync(TableRequestInfos requestInfos, bool reLayout = true, bool drawFrozenColumn = true)
        {
            return StartRequestAsync(requestInfos.RequestSecurities, requestInfos.RequestData, requestInfos.ClearDataPool, reLayout, drawFrozenColumn);
        }

        /// <summary>
        /// Hidden or zero-sized tables stop their timers and request nothing. A data request stops
        /// them too; OnDataReturn starts the push and warn timers again after drawing.
        /// </summary>
        public async Task StartRequestAsync(bool requestSecurities = true, bool requestData = true, bool clearDataPool = true, bool reLayout = true, bool drawFrozenColumn = true)
        {
            if (!IsVisible || ActualWidth == 0 || ActualHeight == 0)
            {
                SetAllTimers(false);
                return;
            }

            if (requestData)
                SetAllTimers(false);
            if (_isFirstCollection)
                _isFirstCollection = false;
            // Partial refreshes get request id -1, which PlotTableData treats as "always draw";
            // only full requests take the next id, which later replies are matched against, so a
            // partial refresh leaves a pending full reply current.
            var requestId = requestSecurities && requestData ? TableData.GetNextRequestID() : -1;
            await RefreshTable(requestId, requestSecurities, requestData, reLayout, drawFrozenColumn, clearDataPool);
        }

        /// <summary>
        /// Push subscriptions end first, then the layout runs on the dispatcher. A data request
        /// runs TableData.StartRequestAsync on a pool thread; a request without data draws pool
        /// data at once through OnDataReturn with empty columns cleaned.
        /// </summary>
        private async Task RefreshTable(int requestId, bool requestSecurities, bool requestData, bool reLayout = true, bool drawFrozenColumn = true, bool clearDataPool = true)
        {
            try
            {
                this.StopPush();
                TableBaseArgs baseArgs = new TableBaseArgs
                {
                    SortOrder = Bussiness.SortOrder,
                    SortField = Bussiness.SortField,
                    RowBeginIndex = RowBeginIndex,
                };
                if (reLayout)
                {//重新布局
                    RecalculateLayout(baseArgs);
                }
                if (!IsInitComplete)
                    IsInitComplete = true;

                // A location made while hidden installs its stored window now, and
                // requestSecurities is turned off so only data is requested for that window.
                if (_pendingRedirectDetails != null)
                {
                    var beginIndex = _pendingRedirectDetails.RowBeginIndex;
                    DoRedirectGetSecuritiesByDetails(_pendingRedirectDetails.ListSecurities,
                    _pendingRedirectDetails.FindIndex, beginIndex);
                    requestSecurities = false;
                }

                if (requestData)
                {
                    await Task.Run(async () =>
                    {
                        await TableData.StartRequestAsync(TableView.ListCurrentDisplayHeaderItems, baseArgs, Bussiness, requestSecurities, requestData, requestId, clearDataPool);
                    });
                }
                else
                    OnDataReturn(requestId, true, drawFrozenColumn, true);
            }
            catch (Exception ex)
            {
            }
        }

        public void RecalculateLayout(TableBaseArgs baseArgs)
        {
            Dispatcher.Invoke(() => RecalculateLayoutWithUI(baseArgs));
        }

        /// <summary>
        /// Column info for the current frozen count feeds the layout, and the horizontal bar's
        /// range is the hidden width, total column width − visible width, with the visible width as
        /// viewport; e.g. 1200 px of columns in 800 px gives 0..400.
        /// </summary>
        private void RecalculateLayoutWithUI(TableBaseArgs baseArgs)
        {
            TableColumnInfo column_infos = new TableColumnInfo();
            column_infos = TableView.CalTableRowAndColumnInfo(FrozenColumnCount);
            baseArgs.ScreenRowCount = TotalRowCount;
            baseArgs.tableColumnInfo = column_infos;

            TableView.DrawTableLayout(baseArgs, true, true);

            HScrollBar.SetScrollbarMaxMin(column_infos.TotalColumnWidth - column_infos.VisbleColumnWidth, 0,
                column_infos.VisbleColumnWidth, ref this.IsMouseWheeling, column_infos);
        }

        /// <summary>
        /// Mirrored into the view.
        /// </summary>
        public bool IsDefaultGetFocus
        {
            get => _isDefaultGetFocus;
            set
            {
                _isDefaultGetFocus = value;
                TableView.IsDefaultGetFocus = value;
            }
        }

        /// <summary>
        /// Stock pool data kept by AddDataToDataPool is merged again before drawing. A pending
        /// reset scrolls to the top and selects row 0; a pending focus request focuses the view on
        /// the UI thread. Push and warn timers start again, and a stored location is cleared since
        /// its window has now been drawn.
        /// </summary>
        public void OnDataReturn(int requestId, bool cleanEmptyColumn, bool drawFrozenColumn, bool drawWencaiData)
        {
            if (this.Bussiness.StockPoolData != null)
                this.TableData.AddDataToDataPool(this.Bussiness.StockPoolData);

            PlotTableData(false, requestId, cleanEmptyColumn, drawFrozenColumn, drawWencaiData);
            if (IsResetSelectOnDataReturn)
            {
                IsNeedSetFocus = true;
                IsResetSelectOnDataReturn = false;

                SetVScrollbarValue(0);
                TableView.SelectedSecurities.Clear();
                SetSelectIndex(new SelectIndexModel { Index = 0 });
            }

            TableView.SetFollowCode();

            if (IsNeedSetFocus && IsDefaultGetFocus)
            {
                Dispatcher.Invoke(() =>
                    TableView.Focus()
                );
                IsNeedSetFocus = false;
            }

            SetAllTimers(true);

            //行情表绘制完成
            if (_pendingRedirectDetails != null)
            {
                _pendingRedirectDetails = null;
            }
        }

        /// <summary>
        /// Runs on the UI thread. A reply with a non-negative id other than the current one is
        /// dropped: after requests 5 and 6, reply 5 is not drawn. Id −1 always draws. EmptyData
        /// fills the shown rows with blank cells and forces empty columns to be cleaned; otherwise
        /// the rows come from the data pool.
        /// </summary>
        public void PlotTableData(bool EmptyData, int requestId, bool cleanEmptyColumn = false, bool drawFrozenColumn = true, bool drawWencaiData = true)
        {
            Dispatcher.Invoke(() => {
                try
                {
                    if (requestId >= 0 && requestId != TableData.GetCurrentRequestID())
                        return;

                    SetCustomModels();
                    if (EmptyData)
                    {
                        TableData.EmptyData(RowBeginIndex, TotalRowCount, TableView.ListCurrentDisplayHeaderItems);
                        cleanEmptyColumn = true;
                    }
                    else
                    {
                        TableData.GetDataFromDataPoolAsync(TotalRowCount, RowBeginIndex,
                        TableView.ListCurrentDisplayHeaderItems, false);
                    }

                    //-------------开始绘制------------    绘制单元格的数据
                    TableView.DrawAllTableData(TableData, RowBeginIndex, cleanEmptyColumn, drawFrozenColumn, drawWencaiData);
                }
                catch (Exception ex)
                {

                }
            });
        }

        /// <summary>
        /// Back to row 0, column offset 0 and the view's initial state; the selection reset waits
        /// for the next data return.
        /// </summary>
        private void ResetTable()
        {
            TableView.ResetTableState();
            RowBeginIndex = 0;
            TableView.ColumnBeginWidth = 0;
            HScrollBar.Value = 0;
            IsResetSelectOnDataReturn = true;
        }

        /// <summary>
        /// Ends push subscriptions; refreshes, held-key scrolling and StopDataFeed each begin with
        /// it.
        /// </summary>
        private void StopPush()
        {
            TableData.UnSubSubscribe();
        }

        /// <summary>
        /// Assigns the business object, gives its columns to the view and the header scheme
        /// manager, then lets it build its order panel and menu on this control; a resulting order
        /// panel goes to the view, followed by the finished callback.
        /// </summary>
        public void SetBussiness(TableBusinessBase bussiness)
        {
            Bussiness = bussiness;
            TableView.SetColumnsInfo(bussiness.ListAllHeaderItems);
            HeadSchemeManager.InitDicitionary(bussiness.ListAllHeaderItems);
            Bussiness?.SetOrderPanelAndMenu(this);
            if (bussiness.OrderPanel != null)
            {
                TableView.SetOrderPanel(bussiness.OrderPanel);
                Bussiness?.SetOrderPanelAndMenuFinished(this);
            }
            TableView.EnableHeaderEdit = bussiness.HeaderSupportsSetting;
        }

        /// <summary>
        /// Theme colours are applied before the first request.
        /// </summary>
        public void StartDataFeed()
        {
            HandleThemeColorChanged();
            StartRequestAsync();
        }

        public void StopDataFeed()
        {
            SetAllTimers(false);
            StopPush();
        }

        /// <summary>
        /// Restarts the feed when, for some listed security, the first occurrence of the given text
        /// in its market name is at the second character; a match at position 0 or later does not
        /// count.
        /// </summary>
        public void MarketChanged(string market)
        {
            var codes = TableMediator.GetListSecurities();

            if (codes != null && codes.Any(code => code.Market.ToString().IndexOf(market) == 1))
            {
                RestartDataFeed();
            }
        }

        public void RestartDataFeed()
        {
            StopDataFeed();
            StartDataFeed();
        }

        public void InvokeSecuritiesChanged(List<Security> listSecurities, int totalCount)
        {
            SecuritiesChanged?.Invoke(listSecurities, totalCount);
        }

        /// <summary>
        /// Acts only when type equals this table's grid identity. "reset" keeps columns with a
        /// field name and an id the head scheme service does not list as unsupported, rebuilds the
        /// header dictionaries and the view's columns, keeps the column offset in range and
        /// reloads. "strategy" goes through ChangeStrategyColumn; any other action is ignored.
        /// </summary>
        public void ReloadedType(TableGridIdentity type, Weldalio.Table.BaseModel.IDDtos[] column_array, string action)
        {//重置类型：重置/策略/开关  除非添加、删除列otherwise不需要重排布局
            if (type == Bussiness.GridIdentity)
            {
                if (action == "reset")
                { //重排布局
                    double beginWidth = TableView.ColumnBeginWidth;

                    var unsupportedIds = TableInternalInstance.Instance.HeadSchemeService?.UnSurportIds ?? new List<uint>();
                    Bussiness.ListAllHeaderItems = column_array.Where(item => !string.IsNullOrEmpty(item.FieldName) && !unsupportedIds.Contains((uint)item.ID)).ToList();
                    HeadSchemeManager.InitDicitionary(Bussiness.ListAllHeaderItems);
                    TableView.SetColumnsInfo(Bussiness.ListAllHeaderItems);
                    RecalculateBeginWidth(beginWidth);
                    TableView.ResetTableState();
                    StartRequestAsync();
                }
                else if (action == "strategy")
                {//数据无排布局，重绘即可
                    ChangeStrategyColumn(column_array, type);
                }
            }
        }

        /// <summary>
        /// The business object rebuilds its columns from the identity's board name and type; the
        /// table then resets its view state and reloads.
        /// </summary>
        public void ReloadedType(TableGridIdentity type, bool IsGetSystem = false)
        {
            Bussiness.SetGridIdentity(type.BoardTypeName, type.BoardType);
            HeadSchemeManager.InitDicitionary(Bussiness.ListAllHeaderItems);
            TableView.SetColumnsInfo(Bussiness.ListAllHeaderItems);
            TableView.ResetTableState();
            StartRequestAsync();
        }

        /// <summary>
        /// Builds an identity from name and type with an empty third argument; the column array and
        /// action are not used.
        /// </summary>
        public void ReloadedType(int type, string name, Weldalio.Table.BaseModel.IDDtos[] column_array, string action)
        {
            TableGridIdentity tgi = TableGridIdentity.CreateGridIdentity(name, type, "");
            ReloadedType(tgi);
        }

        //模拟重置表头请求，用于重置/策略表头时，刷新表头
        private void ChangeStrategyColumn(Weldalio.Table.BaseModel.IDDtos[] column_array, TableGridIdentity type, bool force = false)
        {
            // A valid SotreBlock with stored columns replaces the given columns. When the current
            // sort field is null, bad or not among the columns, sorting falls back to rise
            // percentage descending if that column exists, else to QuoteFields.zero descending.
            // The reset path already starts a request and the one at the end takes a newer id, so
            // PlotTableData drops the first reply.
            try
            {//选择策略股池时，股池内容与策略无关时，检查是否需要调整默认列以修改排序
                Field fd = Bussiness.SortField;
                if (SotreBlock != null && !SotreBlock.IsBad)
                {
                    List<IDDtos> store_column = TableInternalInstance.Instance.HeadSchemeService.GetBlockItems(SotreBlock.id);
                    if (store_column != null && store_column.Any())
                    {
                        column_array = store_column.ToArray();
                    }
                }
                if (fd == null || fd.IsBad || column_array.Any(def => def.RealID == (long)fd.FieldID) == false)
                {
                    if (column_array.Any(def => def.RealID == (long)QuoteFields.rise_percentage.FieldID))
                    {
                        Bussiness.SortField = QuoteFields.rise_percentage;
                        Bussiness.SortOrder = SortOrder.Decrease;
                    }
                    else
                    {
                        Bussiness.SortField = QuoteFields.zero;
                        Bussiness.SortOrder = SortOrder.Decrease;
                    }
                }
                ReloadedType(type, column_array, "reset");
            }
            catch (Exception ex)
            {
                ReloadedType(type, column_array, "reset");
            }
            StartRequestAsync();
        }

        /// <summary>
        /// 判断BeginWidth是否还可以使用
        /// </summary>
        private void RecalculateBeginWidth(double oldBeginWidth)
        {
            // Keeps the column offset within the columns' total width. E.g. 1000 px of columns, a
            // 600 px control and an old offset of 500: 500 + 600 + 25 > 1000, so the offset
            // becomes 1000 − 600 + 25 = 425. A control wider than all columns gets 0, and a
            // negative result becomes 0.
            double totalColumnWidth = Bussiness.ListAllHeaderItems.Sum(item => item.WeldalioWidth);
            var rowHeaderWidth = 25; //RowHeaderWidth默认值25
            if (oldBeginWidth + ActualWidth + rowHeaderWidth > totalColumnWidth) //Conc列不展示
            {//包括了RowHeaderWidth的宽度
                oldBeginWidth = totalColumnWidth - ActualWidth + rowHeaderWidth;
            }
            if (ActualWidth > totalColumnWidth)//Conc列不展示
            {
                oldBeginWidth = 0;
            }
            if (oldBeginWidth < 0)
            {
                oldBeginWidth = 0;
            }
            TableView.ColumnBeginWidth = oldBeginWidth;
            HScrollBar.Value = oldBeginWidth;
        }

        public TableGridIdentity GetBordType()
        {
            // Null when no business object has been set.
            if (Bussiness == null)
                return null;
            return Bussiness.GridIdentity;
        }

        ~QuotationTableControl()
        {
            TableServiceProvider.Instance.WeakReferencesListTable.Remove(new WeakReference<QuotationTableControl>(this));
        }

        public bool EnableBindSelfStockChangedHandle
        {
            get => _EnableBindSelfStockChangedHandle;
            set
            {
                // Adds or removes this table's weak reference in the provider's list only when the
                // value changes, so repeated visibility events with the same value do nothing.
                if (_EnableBindSelfStockChangedHandle != value)
                {
                    _EnableBindSelfStockChangedHandle = value;

                    if (_EnableBindSelfStockChangedHandle)
                    {
                        TableServiceProvider.Instance.WeakReferencesListTable.Add(new WeakReference<QuotationTableControl>(this));
                    }
                    else
                    {
                        TableServiceProvider.Instance.WeakReferencesListTable.Remove(new WeakReference<QuotationTableControl>(this));
                    }
                }
            }
        }

        protected virtual void OnRelease()
        {

            Console.WriteLine("WeldalioTableControl is being released.");
        }


        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        {
            // Always reports the language change as handled and does nothing else.
            return true;
        }

        	/// <summary>
        /// 添加数据到数据池
        /// </summary>
        /// <param name="replyData"></param>
		public void AddDataToDataPool(RealtimeReplyData replyData)
        {
            // The reply is also kept as the business object's StockPoolData, which OnDataReturn
            // merges into the pool again after each draw request.
            this.TableData.AddDataToDataPool(replyData);
            this.Bussiness.StockPoolData = replyData;
        }
        public bool is_sort_default_header { get; set; }

        private bool _EnableBindSelfStockChangedHandle;
        public DependencyObject ParentModuleGroupObject { get; set; }
        private bool _isFirstCollection;

        public void CastSecurityChange(Security security)
        {
            // Null is ignored. On the UI thread the security goes in turn to custom-business
            // listeners, the view model, the business object and the shared table instance, which
            // also gets the current selection.
            if (security != null)
            {
                Dispatcher.Invoke(() =>
                {   
                    //广播
                    if (IsCustomBusiness)
                    {
                        CustomBusinessSecurityChanged?.Invoke(this, security);
                    }
                    _viewModel?.OnFocusSecurityChanged(this, security);
                    Bussiness?.OnFocusSecurityChanged(this, security);
                    TableInternalInstance.Instance.OnCastSecurity(security,this.IsCustomBusiness, SelectedSecurities);
                });
            }
        }
        public IRequestService RequestService
        {
            // Write-only. The service is set on the data object and on the shared
            // TableInternalInstance, where the last table to set it wins.
            set
            { 
                this.TableData.RequestService = value;
                TableInternalInstance.Instance.RequestService = value;
            }
        }
        public IStockWarnInterface StockWarnService
        {
            set
            { 
                TableInternalInstance.Instance.StockWarnService = value;
            }
        }
        public IHeadSchemeInterface HeadSchemeService
        {
            set
            { 
                TableInternalInstance.Instance.HeadSchemeService = value;
            }
        }
        public void HandleDoubleClick()
        {//双击处理，双击股票后打开个股详情
            // Needs a selection and a business function in the shared instance. Unlike the
            // shortcut-key path, the visible row count comes from the business object.
            if (SelectedSecurities.Count == 0)//双击空白页
                return;

            if (TableInternalInstance.Instance.TableBussinessFunction != null)
            {
                TableFunctionParameter parm = new TableFunctionParameter
                {
                    SelectedSecurities = SelectedSecurities.ToList(),
                    Block = block,
                    SortField = Bussiness.SortField,
                    SortOrder = Bussiness.SortOrder,
                    RowBeginIndex = RowBeginIndex,
                    VisibleRowCount = Bussiness.VisibleRowCount,
                    GetSecuritiesHandler = Bussiness.GetSecurities,
                    RequestService = TableData.RequestService,
                    LinkSecurity = Security,
                };
                TableInternalInstance.Instance.TableBussinessFunction.GoToQuotationPage(parm);
            }    
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // Managed disposal stops and releases the push and warn timers and disposes the view's
            // optimized renderer.
            if (disposing)
            {
                _timerPush.Stop();
                _timerPush = null;
                _timerWarn.Stop();
                _timerWarn = null;
                TableView.OptimizedRenderer?.Dispose();
                TableView.OptimizedRenderer = null;
            }
        }

        public void FilterSpecialStocks(ExcludeOption excludeOption, IEnumerable<Security> excludeCodes, ExcludeBlockIds excludeBlockIds)
        {
            // New exclusions change the list, so the table goes back to its top before reloading.
            Bussiness.SetSortFilter(excludeOption, excludeCodes, excludeBlockIds);
            ResetTable();
            StartRequestAsync();
        }
        public List<Field> NotSupportSortFields { get; set; }
        public void DealLocation(Security newSecurity, Block block, bool locationByBlock)
        {
            // Starts the location without waiting for it.
            DealLocationAsync(newSecurity, block, locationByBlock);
        }

        public async Task DealLocationAsync(Security newSecurity, Block block, bool locationByBlock)
        {
            // Moves the table to a block and puts a given security on screen. The feed stops
            // first, and the block is set on the business object directly rather than through the
            // block property, so no ResetTable runs. The ordered list comes from a server sort of
            // the block with locationByBlock, the favourites, the market's list for market blocks,
            // the requests' cached list for the block, or all securities of the block by id.
            if (Security.IsNullOrBad(newSecurity))
                return;

            StopDataFeed();

            Bussiness.Block = block;

            TableView.FollowCode = newSecurity;

            if (locationByBlock)
            {
                var result = await TableData.RequestService.RequestInterface.BlockSortedAsync(block.id,
               new SortArgs(0, 0, Bussiness.SortOrder, Bussiness.SortField));

                await HandleDealLocation(newSecurity, block, result.Securities);
            }
            else
            {
                if (block == Blocks.my_favourite)
                {
                    var securities = await TableInternalInstance.Instance.SelfStockService.GetFavoriteSecuritiesWhenQuoteFieldIsZeroAsync();
                    // With the zero sort field the favourite order is used as it is; any other
                    // sort field gets the mediator's current list sorted by the server.
                    if (Bussiness.SortField.FieldID == QuoteFields.zero.FieldID)
                    {
                        await LocateBySercurities(securities, newSecurity, block, true);
                    }
                    else
                    {
                        var result = await TableData.RequestService.RequestInterface.SecuriteisSortedAsync(TableMediator.ListSecurities, new SortArgs(0, 0, Bussiness.SortOrder, Bussiness.SortField), false);
                        if (result != null)
                        {
                            await LocateBySercurities(result.Securities, newSecurity, block, true);
                        }
                    }
                }
                else if (block.isMarketBlock())
                {
                    var market = GetBlockMarket(block);
                    if (market == null)
                        return;
                    var marketList = await TableData.RequestService.RequestInterface.
                                RequestMarketSecurityListAsync(market, 0, 0, Bussiness.SortField, Bussiness.SortOrder);
                    var securities = marketList?.securities?.ToList() ?? new List<Security>();
                    if (block == Blocks.ShanghaiEngery && !NotSupportSortFields.Contains(QuoteFields.unusual_type))
                    {
                        // The block's own exchange: the securities whose unusual_type names it, at most 1024.
                        var exchange = block.GetExchangeIdByBlock();
                        var unusual = await TableData.RequestService.RequestInterface
                                        .RequestQuoteFieldData(securities, new List<QuoteField> { QuoteFields.unusual_type });
                        securities = securities.Where(it => unusual?.Data != null && unusual.Data.TryGetValue(it, out var values)
                                        && values.TryGetValue(QuoteFields.unusual_type, out var value)
                                        && string.Equals(value?.ToString(), exchange, StringComparison.OrdinalIgnoreCase)).Take(1024).ToList();
                    }
                    await LocateBySercurities(securities, newSecurity, block, false);
                }
                else
                {
                    // The blocks whose securities the requests already hold.
                    List<int> ids = TableData.RequestService.RequestInterface.DicBlockIdToCacheSecurities.Keys.Select(it => it.id).ToList();
                    foreach (var id in ids)
                    {
                        // Bussiness.Block is the block set above, so the cached list of the target
                        // block is used and the method ends here.
                        if (id == Bussiness.Block.id)
                        {
                            var securities = TableData.RequestService.RequestInterface.DicBlockIdToCacheSecurities[Bussiness.Block];

                            if (Bussiness.SortField.FieldID == QuoteFields.zero.FieldID)
                            {
                                await LocateBySercurities(securities, newSecurity, block, false);
                            }
                            else
                            {
                                var seoucriteisSortedResult = await TableData.RequestService.RequestInterface.SecuriteisSortedAsync(TableMediator.ListSecurities, new SortArgs(0, 0, Bussiness.SortOrder, Bussiness.SortField), false);
                                await HandleDealLocation(newSecurity, block, seoucriteisSortedResult.Securities);
                            }
                            return;
                        }
                    }

                    // No cached list: ask for the block's securities by id, with Blocks.bad as the
                    // first argument.
                    var ge = await TableData.RequestService.RequestInterface.GetSecurityByBlockId(Blocks.bad,
                        block.id.ToString());//所有标的 
                    await LocateBySercurities(ge.ToList(), newSecurity, block, false);

                }
            }
        }
        private Market GetBlockMarket(Block block)
        {
            // Null for any block not in DicionaryBlockToMarket.
            if (DicionaryBlockToMarket.TryGetValue(block, out Market retValue))
            {
                return retValue;
            }
            return null;
        }
        public async Task HandleDealLocation(Security newSecurity, Block block, List<Security> securities)
        {
            await LocateBySercurities(securities, newSecurity, block, false);
        }
        private async Task LocateBySercurities(List<Security> listSecurities, Security newSecurity, Block block, bool isfavorite)
        {//联动单股信息到行情表   
            // An empty list does nothing. The security is broadcast before it is searched for by
            // code, so listeners hear of it even when it is not in the list. Self blocks count as
            // favourites. Except for favourites and the five blocks listed, the table is sorted by
            // full code ascending. A visible table installs the window around the match and
            // reloads data without a new security list; a hidden one stores the window for the
            // next refresh.
            if (listSecurities == null || listSecurities.Count == 0)
                return;

            CastSecurityChange(newSecurity);

            int findIndex = listSecurities.FindIndex(it => it.Code.Equals(newSecurity.Code));
            if (findIndex < 0)
                return;
            if (TableInternalInstance.Instance.SelfStockService.IsSelfBlock(block))
                isfavorite = true;
            //概念 行业 地域等板块采用指数排序显示 其余采用代码排序显示
            if (!isfavorite && block != Blocks.jalsavan_hs_bk && !block.Equals(Blocks.gn_index_bk) && !block.Equals(Blocks.dp_fx_bk) && !block.Equals(Blocks.hy_index_bk)
                    && !block.Equals(Blocks.dy_index_bk))
            {
                Bussiness.SortOrder = SortOrder.Increase;
                Bussiness.SortField = QuoteFields.full_code;
            }

            TableView.FollowCode = newSecurity;

            int beginIndex = RowBeginIndex;
            
            if (IsVisible)
            {
                var requestId = TableData.GetNextRequestID();
                DoRedirectGetSecuritiesByDetails(listSecurities, findIndex, beginIndex);
                await RefreshTable(requestId, false, true, true, true);
            }
            else
            {
                _pendingRedirectDetails = new PendingRedirectDetails
                {
                    RowBeginIndex = beginIndex,
                    ListSecurities = listSecurities,
                    FindIndex = findIndex,
                };
            }
        }
        private ListSecuritiesAndTotalCount GetLocalListSecurities(List<Security> listSecurities, int index, ref int visibleBegin)
        {
            // Picks one screen of securities around index and writes its start to visibleBegin;
            // every branch replaces the incoming value. With 100 securities and 20 rows, index 90
            // leaves 10 rows, so begin 80 and rows 80–99; index 30 gives 30–49. A list of 15 gives
            // begin 0 and all 15. TotalCount is the full list size.
            ListSecuritiesAndTotalCount retValue = new ListSecuritiesAndTotalCount();
            if (listSecurities.Count <= TotalRowCount)//数据总数小一屏， 直接取前 Math.Min(listSecurities.Count, TotalRowCount 个
            {
                visibleBegin = 0;
                retValue.ListSecurities = listSecurities.GetRange(0,
                    Math.Max(0, Math.Min(listSecurities.Count - visibleBegin, TotalRowCount)));
            }
            else
            {
                if (listSecurities.Count - index < TotalRowCount) //剩余数据不足一屏， 取最后的 TotalRowCount 个
                {
                    visibleBegin = listSecurities.Count - TotalRowCount;
                    retValue.ListSecurities = listSecurities.GetRange(visibleBegin, TotalRowCount);
                }
                else
                {
                    visibleBegin = index; //取从当前位置开始的数据
                    retValue.ListSecurities = listSecurities.GetRange(visibleBegin, Math.Min(listSecurities.Count - visibleBegin, TotalRowCount));
                }
            }
            retValue.TotalCount = listSecurities.Count;

            return retValue;
        }

        #region 用于定位功能的线程处理
        /// <summary>
        /// Set only by LocateBySercurities while the table is hidden; RefreshTable applies it and
        /// OnDataReturn clears it.
        /// </summary>
        private PendingRedirectDetails _pendingRedirectDetails { get; set; }
        private class PendingRedirectDetails
        {
            public int RowBeginIndex;
            public int FindIndex;
            public List<Security> ListSecurities;
        }

        private void DoRedirectGetSecuritiesByDetails(List<Security> listSecurities, int index, int visibleBegin)
        {
            // Installs the screen window: the first row index, only the window's securities in the
            // mediator, and the full list's count as the total, which the scroll clamps read
            // through TotalDataRowCount.
            var retValue = GetLocalListSecurities(listSecurities, index, ref visibleBegin);
            RowBeginIndex = visibleBegin;

            TableMediator.SetListSecurities(retValue.ListSecurities);
            TableMediator.TotalDataRowCount = retValue.TotalCount;
            IsResetSelectOnDataReturn = false;
        }
        #endregion

        public ICollection<Security> LocalSecurities
        {
            get => Bussiness.LocalSecurities;
            set
            {
                // Each set reloads the table.
                Bussiness.LocalSecurities = value;
                StartRequestAsync();
            }
        }

        public int weldalio_func
        {
            get => Bussiness.TableFunction;
            set => Bussiness.TableFunction = value;
        }

        public bool IsNeedCollectData { get; set; }

        public void OnlySetSecurities(ICollection<Security> securities)
        {
            // Goes through LocalSecurities, so it also starts a request.
            LocalSecurities = securities;
        }

        public bool EnableDragRow
        {
            set => TableView.EnableDragRow = value;
        }

        public bool EnableDragColumn
        {
            set => TableView.EnableDragColumn = value;
        }

        public void UpdateAverage(double percentage)
        {
        }

        public void ShowSerialNumberAdd()
        {
            TableData.ShowSerialNumberAdd = true;
        }

        public bool IsHasCheckTable { get; set; }
        public Block SotreBlock { get; set; }
        public int Index { get; set; }

        public bool IsCanClickHeader { get; set; }
        
		public List<Field> ListUnSupprotPushField
        {
            // Needs RequestService set first, since it writes into that service.
            set => TableData.RequestService.ListUnSupprotPushField = value;
        }
		#region 配置CellData
        /// <summary>
        /// Hides the control's inherited FontSize: setting it changes only the cell text size in
        /// TableData's CellDataStyle.
        /// </summary>
        public double FontSize
        {
            set => TableData.CellDataStyle.FontSize = value;
        }
        public bool ShowMark
        {
            set => TableData.CellDataStyle.ShowMark = value;
        }
        public bool ShowBell
        {
            set => TableData.CellDataStyle.ShowBell = value;
        }
        #endregion

    }
}
