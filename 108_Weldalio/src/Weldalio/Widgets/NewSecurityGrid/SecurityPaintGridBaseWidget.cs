/*
 * A WPF widget that draws a scrollable grid of securities and quote columns, and handles its
 * layout, scrolling, selection, hot keys, header schemes and plug-in grid functions. Size,
 * visibility and scroll changes flow into UpdateLayoutRows or GetSecurities, which raise
 * PaintGridEvent_RequestSecurities to registered functions; assigning DisplayedSecurities then
 * starts the data request and push subscription defined in the other part of this partial class.
 * _dataProvider is shared with the drawing panel and every registered function. Many methods set
 * the flags _isNeedReDrawBackground, _isNeedReDrawGridLine and _isNeedCalcRequestList, which
 * ReplotDataGrid and GetDisplayFields consume. Bursts of requests, auto-selections, vertical
 * scrolls and scheme saves are collapsed with a CancellationTokenSource and Task.Delay, so each
 * new call cancels the one still waiting.
 */
#nullable enable
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Timers;
using Weldalio.Api.Quotes;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Sdk;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.CompositeControl;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Util;
using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Weldalio.Interface;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using FieldValueFormat = Weldalio.Sdk.ModuleModel.FieldValueFormat;
using Weldalio.Sdk.QuoteReplay;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using ScrollBar = System.Windows.Controls.Primitives.ScrollBar;

namespace Weldalio.Widgets.NewSecurityGrid
{
    public partial class SecurityPaintGridBaseWidget : Widget, ISecurityGrid, ISecuritySettable, ISecurityGridFunGettable, ISecurityGridSelectionInterface, ISecurityGridViewInterface, ISecurityGridScrollBar, ISecurityGridEventNotifier, IBoardTypeSettable, IDisposable, INewThemeColorChangedInterface, IHotKeyboardGlobal
    {
        #region Variable
        /// <summary>
        /// The constructor docks both bars around the grid; the vertical value is the first visible
        /// row (OrderBegin) and the horizontal value is the pixel offset of the scrollable columns.
        /// </summary>
        private readonly ScrollBar _verticalScrollBar = new ScrollBar();
        private readonly ScrollBar _horizontalScrollBar = new ScrollBar();
        /// <summary>
        /// Shared by reference with the drawing panel and every registered function; it holds
        /// cells, column definitions, sort state, row counts and offsets.
        /// </summary>
        protected GridDataProvider _dataProvider = new GridDataProvider();
        /// <summary>
        /// True from a press on the vertical bar until the first value change after it, so that
        /// first change requests data at once instead of being handled as a thumb drag.
        /// </summary>
        private bool _isScrollBarDownFirstChange = false;
        protected bool _isNeedReDrawGridLine = true;
        protected bool _isNeedReDrawBackground = true;
        /// <summary>
        /// Set while the vertical thumb is dragged: the request is deferred to mouse-up, and
        /// RequestAgaintimer_Request skips its run.
        /// </summary>
        private bool isNeedRequestAfterRepeatKeyDown = false;

        // cache sceurity keyvalue pair for fast displaying
        protected Dictionary<Security, Dictionary<Field, object>> _securityFieldDataCache = new Dictionary<Security, Dictionary<Field, object>>();
        /// <summary>
        /// Ticks every 500 ms while a push subscription is active (DoSubscribe starts it, PushStop
        /// stops it) and polls the latest-price flash handlers.
        /// </summary>
        private System.Timers.Timer _backgroundRefreshTimer { get; } = new System.Timers.Timer() { Interval = 500 };
        /// <summary>
        /// Replaced on each delayed GetSecurities call, so the newest call cancels any request
        /// still waiting.
        /// </summary>
        protected CancellationTokenSource _requestCancellationToken = new CancellationTokenSource();
        /// <summary>
        /// Replaced on each vertical scroll, so only the last scroll clears the drag flag 500 ms
        /// later.
        /// </summary>
        protected CancellationTokenSource _verticalScrollCancellationToken = new CancellationTokenSource();
        protected List<QuoteField> _subScribeFields = new List<QuoteField>();
        /// <summary>
        /// Filled by DoSubscribe and emptied by PushStop; PushStop holds _pushStopLocker while it
        /// unhooks the jobs.
        /// </summary>
        private List<DataPushJob> _pushJobs = new List<DataPushJob>();
        /// <summary>
        /// When true, GetDisplayFields and GetRequestList rebuild their lists instead of returning
        /// the cached ones; GetDisplayFields clears it after rebuilding.
        /// </summary>
        protected bool _isNeedCalcRequestList = true;
        /// <summary>
        /// Milliseconds GetSecurities waits before raising its request; it starts at 200, and
        /// UpdateSecurityGrid sets it to 0 after the first reply.
        /// </summary>
        protected int _delayTimeSpan = 200;
        private object _pushStopLocker = new object();
        protected DataGridDrawingPanel _dataGridPanel;
        /// <summary>
        /// Security.BadSecurity stands for no remembered selection; several methods test it with
        /// Security.IsNullOrBad.
        /// </summary>
        protected Security _selectedFirstSecurity = Security.BadSecurity;
        /// <summary>
        /// While false, the DisplayedSecurities setter skips auto-selection.
        /// RequestAgaintimer_Request clears it, and the setter sets it back to true after any
        /// non-empty list.
        /// </summary>
        protected bool _selectionEnable = true;
        protected CancellationTokenSource _saveCancellationToken = new CancellationTokenSource();
        protected CancellationTokenSource _selectionCancellationToken = new CancellationTokenSource();
        /// <summary>
        /// Keeps FrozenColumnCount while a column drag temporarily sets the frozen count to 0.
        /// </summary>
        private int _tempFrozenColumnNumber;
        /// <summary>
        /// Boards whose rise-amount and rise-percentage columns are switched when the rise/fall
        /// mode changes.
        /// </summary>
        private List<board_type> _needReplaceHeaderList = new List<board_type>() { board_type.board_type_percentageoften, board_type.board_type_plate_rise_descent_rate, board_type.board_type_industry, board_type.board_type_grade, board_type.board_type_choose_stock_input_high, board_type.board_type_black_lev, board_type.board_type_ceiling_down, board_type.board_type_ceiling_up, board_type.board_type_ceiling_down2, board_type.board_type_rise_down2, board_type.board_type_compactness };
        /// <summary>
        /// Semi-transparent red and green keys built in the constructor from Red6 and Green6 with
        /// OpacityKeys.Opacity2.
        /// </summary>
        private string _limitUpBrushKey;
        private string _limitDownBrushKey;
        /// <summary>
        /// Non-null only while a retry is pending; see DoRequestAgain and
        /// RequestAgaintimer_Request.
        /// </summary>
        protected System.Timers.Timer? _requestAgaintimer;
        /// <summary>
        /// Theme name when colours were last applied; IsVisibleChanged compares it with the current
        /// theme to catch a change made while hidden.
        /// </summary>
        private string _themeName;
        /// <summary>
        /// Row index of the selection within DisplayedSecurities; the up/down keys move from it.
        /// </summary>
        protected int _selectedIndex;
        /// <summary>
        /// Empty until Loaded reads it from the owner window; it is used for replay status and the
        /// replay subscription.
        /// </summary>
        private string _ownWindowId = string.Empty;
        private bool _gridHeaderIsHide;
        #endregion

        #region Properties

        #region Base

        #region Control Properties

        public bool IsLeftRightHotKeyEnable { get; set; } = true;
        /// <summary>
        /// When true, each new non-empty DisplayedSecurities list selects a row after 300 ms.
        /// </summary>
        public bool AutoSelectedFirstSecurity { get; set; } = true;
        /// <summary>
        /// StepCount starts from the system wheel length and is replaced by the visible row count
        /// once UpdateLayoutRows runs. The scrollbars are added to the DockPanel before the grid
        /// container, so the container, as last child, fills the remaining space. The scrollbars'
        /// Z-index of 99 keeps a floating horizontal bar drawn above the grid. Dispose removes the
        /// three global subscriptions.
        /// </summary>
        public SecurityPaintGridBaseWidget()
        {
            // Initialize Data Provider
            _dataProvider.StepCount = Helpers.GetSystemScrollWheelLength();

            // Initialize Drawing Panel and layout panels
            var gridContainer = new Grid();
            // The panel receives this same _dataProvider and reports user actions back through
            // OnNotifyHostEvent.
            _dataGridPanel = new DataGridDrawingPanel(_dataProvider, gridContainer, this);
            _dataGridPanel.DrawingPanelNotifyHostEvent += OnNotifyHostEvent;

            // support color setting
            _limitUpBrushKey = SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Red6, OpacityKeys.Opacity2);
            _limitDownBrushKey = SolidColorBrushes.MakeOpacityBrushKey(BrushKeys.Green6, OpacityKeys.Opacity2);

            var dockPanel = new DockPanel();
            gridContainer.Children.Add(_dataGridPanel);
            dockPanel.Children.Add(_horizontalScrollBar);
            dockPanel.Children.Add(_verticalScrollBar);
            dockPanel.Children.Add(gridContainer);

            DockPanel.SetDock(_horizontalScrollBar, Dock.Bottom);
            DockPanel.SetDock(_verticalScrollBar, Dock.Right);
            Panel.SetZIndex(_horizontalScrollBar, 99);
            Panel.SetZIndex(_verticalScrollBar, 99);
            Panel.SetZIndex(gridContainer, 1);

            Child = dockPanel;

            Focusable = true;
            // The vertical handlers are attached only if the vertical bar is enabled at this
            // point; otherwise the bar is collapsed.
            InitVerticalScrollBar();
            InitHorizontalScrollBar();

            SizeChanged += SecurityPaintGirdWidget_SizeChanged;
            Loaded += SecurityPaintGirdWidget_Loaded;
            IsVisibleChanged += SecurityPaintGirdWidget_IsVisibleChanged;
            PreviewKeyDownAction += PreviewKeyDownHandler;
            PreviewKeyDown += SecurityPaintGridBaseWidget_PreviewKeyDown;
            _dataGridPanel.MouseWheel += SecurityPaintGirdWidget_MouseWheel;
            MouseDown += SecurityPaintGridBaseWidget_MouseDown;
            MouseEnter += SecurityPaintGridBaseWidget_MouseEnter;
            MouseLeave += SecurityPaintGirdWidget_MouseLeave;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler reaches
            // the UI only through ReplotDataGrid's dispatcher call.
            _backgroundRefreshTimer.Elapsed += BackgroundRefreshTimer_Elapsed;

            ConsoleEvents.RiseTypeChanged += OnRiseTypeChangedAsync;
            NotifyCommands.Instance.SystemSettingsChanged += OnSystemSettingsChanged;
            NewProtocol.PositionStock.PositionChanged += OnPositionChanged;
            // Must run before any RegisterFunction call, because RegisterFunction binds handlers
            // only for event types already in the dictionary.
            InitializeEventDic();

            _themeName = ResourcesManager.Current.ThemeName;
        }

        public Action<HotkeyEnum, object, KeyEventArgs>? PreviewKeyDownAction { get; set; }
        public Action<HotkeyEnum, object, KeyEventArgs>? KeyDownAction { get; set; }

        #region SecurityGrid

        public event EventHandler? SecuritySelectionChanged;

        public event EventHandler? RequestAgaintimerRequest;

        public void GotoQuotationPage()
        {
            // Routed through OnNotifyHostEvent, which records the security and forwards
            // PaintGridEvent_ClickDoubleClick to registered functions.
            OnNotifyHostEvent(PaintGridEventType.PaintGridEvent_ClickDoubleClick, this, new QuotationPageSecurityArgs(this._selectedFirstSecurity));
        }

        #endregion

        protected int DelayTimeSpan
        {
            get
            {
                return _delayTimeSpan;
            }
            set
            {
                _delayTimeSpan = value;
            }
        }

        private double _drawingWidth
        {
            get
            {
                // Subtracts 12 for the vertical bar when more rows exist than fit and the bar is
                // enabled. For example, ActualWidth 800 with TotalCount 50 and RowCount 20 gives
                // 788; with TotalCount 15 it gives 800. Before layout, the panel's last width is
                // used.
                if (ActualWidth > 0)
                {
                    double width = _dataProvider.TotalCount <= _dataProvider.RowCount || !VerticalScrollbarIsVisible ? 0 : 12;
                    return ActualWidth - width;
                }
                else
                {
                    return _dataGridPanel.PreActualWidth;
                }

            }
        }

        private double _drawingHeight
        {
            get
            {
                // Subtracts 12 when the horizontal bar is enabled and docked rather than floating;
                // before layout, the panel's last height is used.
                if (ActualHeight > 0)
                {
                    double height = IsFloatHorizontalScrollbar || !HorizontalScrollbarIsVisible ? 0 : 12;
                    return ActualHeight - height;
                }
                else
                {
                    return _dataGridPanel.PreActualHeight;
                }
            }
        }

        #endregion

        #region HeaderGrid Area

        public bool IsSecurityRepeatable { get; set; }
        public string DisplayName { get; set; }
        public Block GridBlock { get; set; } = Block.BadBlock;
        public board_type MBoardType;

        public int FrozenColumnCount
        {
            get
            {
                return _frozenColumnCount;
            }
            set
            {
                // These setters mirror the value into _dataProvider, which the panel and functions
                // read; the backing field alone would not change drawing. FrozenColumnCount starts
                // at 5.
                _frozenColumnCount = value;
                _dataProvider.FrozenColumnCount = value;
            }
        }

        public bool IsFrozenFromLeft
        {
            get { return _dataProvider.IsFrozenFromLeft; }
            set { _dataProvider.IsFrozenFromLeft = value; }
        }

        public bool GridHeaderIsHide
        {
            get
            {
                return _gridHeaderIsHide;
            }
            set
            {
                _gridHeaderIsHide = value;
                _dataProvider.GridHeaderIsHide = value;
            }
        }

        public bool ColumnWidthChangeable
        {
            get
            {
                return _columnWidthChangable;
            }
            set
            {
                _columnWidthChangable = value;
                _dataProvider.ColumnWidthChangeable = value;
            }
        }

        public bool ColumnDraggable
        {
            get
            {
                return _columnDraggable;
            }
            set
            {
                _columnDraggable = value;
                _dataProvider.ColumnDraggable = value;
            }
        }

        #endregion

        #region Scroll Bar

        public bool VerticalScrollbarIsVisible
        {
            get
            {
                return _verticalScrollbarIsVisible;
            }
            set
            {
                // Visibility is applied at once with isShow equal to the new value;
                // SetScrollbarMaxValue can hide the bar again when every row fits.
                _verticalScrollbarIsVisible = value;
                SetScrollBarVisibility(value, false);
            }
        }

        // Float the horizontal scrolllbar on the bottom
        public bool IsFloatHorizontalScrollbar { get; set; }

        public bool HorizontalScrollbarIsVisible
        {
            get
            {
                return _horizontalScrollbarIsVisible;
            }
            set
            {
                // A floating horizontal bar stays collapsed here and is shown only while the mouse
                // is over the widget.
                _horizontalScrollbarIsVisible = value;
                SetScrollBarVisibility(value, true);
            }
        }

        #endregion

        #region Data Provider

        public bool AutoSelectedOnlyOnce { get; set; }

        public List<Security> SelectedSecurities
        {
            get { return _dataProvider.SelectedSecurities; }
        }
        public Security? security { get; set; }
        public List<Field> RequestFields
        {
            get
            {
                // genarate request fields when the widget have size
                if (_dataGridPanel.ActualWidth > 100)
                {
                    _requestFields = GetRequestList(_dataProvider.HorizontalOffset);
                }
                return _requestFields;
            }
        }

        /// <summary>
        /// Get and set displayed securities, after set, will raise securites request 
        /// </summary>
        public virtual List<Security> DisplayedSecurities
        {
            get
            {
                return this._displayedSecurities;
            }
            // Replacing the list stops pushes, clears the selection and row order, and unbinds the
            // flash handlers of current cells. A null or empty list clears every cell and redraws,
            // and _selectionEnable is not reset on that path. Otherwise the grid shows the list,
            // data is requested without awaiting, and a row may be auto-selected.
            set
            {
                PushStop();
                _displayedSecurities = value;
                _dataProvider.SelectedSecurities.Clear();
                _dataProvider.DisplayedDataOrder.Clear();
                ClearBindingEvent(_dataProvider.AllDisplayedData);
                if (value == null || value.Count == 0)
                {
                    EmptyGridData();
                    ReplotDataGrid(true);
                    _isNeedReDrawBackground = true;
                    _isNeedReDrawGridLine = true;
                    return;
                }
                else
                {
                    // The getter returns _displayedSecurities, so the provider's row order and
                    // this property share one list object.
                    _dataProvider.DisplayedDataOrder = DisplayedSecurities;
                    _ = RequestDisplayedDataAsync(value, RequestFields);

                    // intelligently select first secuirity(if need)
                    if (AutoSelectedFirstSecurity || this.AutoSelectedOnlyOnce)
                    {
                        if (_selectionEnable)
                        {
                            // Auto-selection waits 300 ms and cancels any pending one from a
                            // previous list. It reselects the remembered security if the list
                            // still has it; otherwise it selects the row at _selectedIndex,
                            // keeping the row position across lists.
                            _selectionCancellationToken.Cancel();
                            _selectionCancellationToken = new CancellationTokenSource();
                            CancellationToken selectionToken = _selectionCancellationToken.Token;
                            Task.Delay(300).ContinueWith(task =>
                            {
                                if (selectionToken.IsCancellationRequested)
                                    return;

                                // AutoSelectedOnlyOnce is cleared when the delayed selection runs,
                                // so a one-time request affects a single list.
                                AutoSelectedOnlyOnce = false;
                                bool bSelectSec = CheckSelectedSecurity();
                                if (bSelectSec == false && value.Count > 0)
                                {
                                    _dataGridPanel.SetSelectedRowIndex(_selectedIndex, true);
                                }
                            });
                        }
                    }
                }
                // Any non-empty assignment turns auto-selection back on for the next list.
                _selectionEnable = true;
            }
        }

        private List<Security> _displayedSecurities = new List<Security>();

        public List<Security> DefaultLocalSecurities
        {
            get
            {
                return _defaultLocalSecurities;
            }
            private set
            {
                // Also assigns LocalSecurities, with all of that setter's side effects.
                _defaultLocalSecurities = value;
                LocalSecurities = value;
            }
        }

        private List<Security> _defaultLocalSecurities = new List<Security>();
        private List<Security> _localSecurities = new List<Security>();
        public virtual List<Security> LocalSecurities
        {
            get
            {
                return _localSecurities;
            }
            private set
            {
                // Stops pushes and clears the selection and all cells. A non-empty list sets the
                // vertical range from its count and asks for the page through GetSecurities; an
                // empty list clears DisplayedSecurities instead.
                PushStop();
                _localSecurities = value;

                ClearSelection();
                EmptyGridData();
                if (value != null && value.Count > 0)
                {
                    _isNeedReDrawBackground = true;
                    _isNeedReDrawGridLine = true;
                    // The vertical range comes from the whole local list, e.g. 100 securities with
                    // 20 visible rows gives a maximum of 80.
                    SetScrollbarMaxValue(value.Count, false);
                    GetSecurities();
                }
                else
                {
                    DisplayedSecurities = new List<Security>();
                }
            }
        }

        /// <summary>
        /// 请求本地化行情数据时指定需要请求的本地化市场列表
        /// </summary>
        public List<Market> LocalMarkets { get; set; }

        protected WidgetGroup _SecondCastGroup = WidgetGroups.Standalone;
        public WidgetGroup SecondCastGroup
        {
            get => _SecondCastGroup;
            set => _SecondCastGroup = value;
        }

        /// <summary>
        /// Set by RequestDisplayedDataAsync from the markets of the last request; true until the
        /// first request.
        /// </summary>
        private bool _isSecurityPriceLimit = true;//合约是否带涨跌幅限制

        public bool IsFuturesSmallWindow
        {
            get
            {
                return _isFuturesSmallWindow;
            }
            set
            {
                _isFuturesSmallWindow = value;
            }
        }

        public bool IsDiyWidget { get; set; }

        public double ColumnPadding { get; set; }

        public override bool isLogicSealMember { get; set; }

        public bool isNeedCalcRequestRist { get; set; }

        #endregion

        #region Board Function

        private int _frozenColumnCount = 5;
        private bool _columnWidthChangable = true;
        private bool _columnDraggable = true;
        private bool _verticalScrollbarIsVisible = true;
        private bool _horizontalScrollbarIsVisible = true;
        /// <summary>
        /// Last computed request list, returned when no recompute is needed;
        /// RequestDisplayedDataAsync may append price-limit fields to it.
        /// </summary>
        protected List<Field> _requestFields = new List<Field>();
        /// <summary>
        /// Copy of the last GetDisplayFields result, returned while no recompute is flagged.
        /// </summary>
        protected List<Field> _displayFields = new List<Field>();
        private bool _isFuturesSmallWindow;

        // Cache the registered paint grid functions added by register function api
        // e.g history function and manage block
        public ConcurrentDictionary<PaintGridComponentType, IPaintGridFunction> PaintGridComponentDic { get; set; } = new ConcurrentDictionary<PaintGridComponentType, IPaintGridFunction>();
        /// <summary>
        /// Every registered function in registration order; PaintGridComponentDic keeps only the
        /// last one per component type.
        /// </summary>
        private List<IPaintGridFunction> _functionList = new List<IPaintGridFunction>();
        /// <summary>
        /// Dispatch table from event type to the combined handler of every function that asked for
        /// that type; InitializeEventDic fills the keys and RegisterFunction adds the handlers.
        /// </summary>
        private readonly Dictionary<PaintGridEventType, GridNotifyEventHandler> EventGridNotifyEventHandlerDic = new Dictionary<PaintGridEventType, GridNotifyEventHandler>();
        private Dictionary<PaintGridComponentType, bool> _functionContainedDic = new Dictionary<PaintGridComponentType, bool>();
        private event GridNotifyEventHandler RequestSecurititesEventHandler;
        private event GridNotifyEventHandler GoToQuatationPageEventHandler;
        private event GridNotifyEventHandler LocateSecurityEventHandler;
        private event GridNotifyEventHandler GoToMultiStockPageEventHandler;
        private event GridNotifyEventHandler SetBelongBlockEventHandler;
        private event GridNotifyEventHandler SetStickyWindowEventHandler;
        private event GridNotifyEventHandler SecuritiesSortEventHandler;
        private event GridNotifyEventHandler ShowToolTipEventHandler;
        private event GridNotifyEventHandler HideToolTipEventHandler;
        private event GridNotifyEventHandler IsVisibleChangedEventHandler;
        private event GridNotifyEventHandler RequestDataCacheedCompleteEventHandler;
        private event GridNotifyEventHandler ReplotDataCompleteEventHandler;
        private event GridNotifyEventHandler HoverTextLineEventHandler;
        private event GridNotifyEventHandler TradeSecurityManagerEventHandler;
        private event GridNotifyEventHandler RowClickEventHandler;
        private event GridNotifyEventHandler ColumnSortPressedEventHandler;
        public void RegisterFunction(IPaintGridFunction value)
        {
            // A function whose ComponentType is already registered replaces the earlier one in
            // PaintGridComponentDic, but both stay in _functionList and both keep their handlers.
            this._functionList.Add(value);
            PaintGridComponentDic[value.ComponentType] = value;
            if (value.NeededEvents != null)
            {
                foreach (var eventType in value.NeededEvents)
                {
                    // Event types that InitializeEventDic did not add are ignored silently, so
                    // such a function never receives them.
                    if (EventGridNotifyEventHandlerDic.ContainsKey(eventType))
                    {
                        EventGridNotifyEventHandlerDic[eventType] += value.OnNotifyCustomizedEvent;
                    }
                }
            }
            value.NotifyHostEvent += OnNotifyHostEvent;
            value.Containers = this._dataGridPanel;
            value.DataProvider = this._dataProvider;
            value.SecurityGrid = this;
            // Registering a hover-row function turns column sorting on in the provider.
            if (value.ComponentType == PaintGridComponentType.PaintGridComponentType_HoverRow)
            {
                _dataProvider.ColumnSortable = true;
            }
            // A function that exposes a supported-field list gives it to the panel under its
            // component type.
            if (value is IGridFunctionFieldSupportable iGridFunctionFieldSupportable)
            {
                _dataGridPanel.ComponentSupportFieldDic[value.ComponentType] = iGridFunctionFieldSupportable.SupportFieldList;
            }
        }

        public void RaiseNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
        {
            // Types missing from the dictionary, and types without any handler, are dropped
            // without error.
            if (EventGridNotifyEventHandlerDic.ContainsKey(type))
            {
                EventGridNotifyEventHandlerDic[type]?.Invoke(type, e);
            }
        }

        /// <summary>
        /// Initialize Event Dictionary for future use
        /// </summary>
        private void InitializeEventDic()
        {
            // Each entry starts with the private event's value at construction, which is null.
            // Because delegates are immutable, later += on a dictionary entry does not touch the
            // event field. Fifteen types are added here.
            EventGridNotifyEventHandlerDic.Add(PaintGridEventType.PaintGridEvent_RequestSecurities, this.RequestSecurititesEventHandler);
            EventGridNotifyEventHandlerDic.Add(PaintGridEventType.PaintGridEvent_ClickDoubleClick, this.GoToQuatationPageEventHandler);
            EventGridNotifyEventHandlerDic.Add(PaintGridEventType.PaintGridEvent_LocateSecurity, this.LocateSecurityEventHandler);
            EventGridNotifyEventHandlerDic.Add(PaintGridEventType.PaintGridEvent_GroupMultipleOf, this.GoToMultiStockPageEventHandler);
            EventGridNotifyEventHandlerDic.Add(PaintGridEventType.PaintGridEvent_BelongBlockHotKey, this.SetBelongBlockEventHandler);
            EventGridNotifyEventHandlerDic.Add(PaintGridEventType.PaintGridEvent_SecurityNoteHotKey, this.SetStickyWindowEventHandler);
            EventGridNotifyEventHandlerDic.Add(PaintGridEventType.PaintGridEvent_SortSecurities, this.SecuritiesSortEventHandler);
            EventGridNotifyEventHandlerDic.Add(PaintGridEventType.PaintGridEvent_ShowToolTip, this.ShowToolTipEventHandler);
            EventGridNotifyEventHandlerDic.Add(PaintGridEventType.PaintGridEvent_HideToolTip, this.HideToolTipEventHandler);
            EventGridNotifyEventHandlerDic.Add(PaintGridEventType.PaintGridEvent_IsVisibleChanged, this.IsVisibleChangedEventHandler);
            EventGridNotifyEventHandlerDic.Add(PaintGridEventType.PaintGridEvent_RequestDataCacheCompleted, this.RequestDataCacheedCompleteEventHandler);
            EventGridNotifyEventHandlerDic.Add(PaintGridEventType.PaintGridEvent_ReplotDataComplete, this.ReplotDataCompleteEventHandler);
            EventGridNotifyEventHandlerDic.Add(PaintGridEventType.PaintGridEvent_TradeManager, this.TradeSecurityManagerEventHandler);
            EventGridNotifyEventHandlerDic.Add(PaintGridEventType.RowMouseMoved, this.RowClickEventHandler);
            EventGridNotifyEventHandlerDic.Add(PaintGridEventType.ColumnSortTextPressedNotify, this.ColumnSortPressedEventHandler);

        }

        /// <summary>
        /// The event will be sended by far away references
        /// current used by option watch 
        /// </summary>
        /// <param name="type">Event type</param>
        /// <param name="sender"></param>
        /// <param name="e">Event arguement</param>
        public void OnNotifyHostEvent(PaintGridEventType type, object? sender, DataGridBaseEventArgs e)
        {
            // cursor change event
            if (type.Equals(PaintGridEventType.PaintGridEvent_CursorChange))
            {
                // Cursor change: the cursor is assigned only when it differs from the current one.
                if (e is GridCursorArgs cursorArg)
                {
                    if (Cursor != cursorArg.Cursor)
                    {
                        Cursor = cursorArg.Cursor;
                    }
                }
            }
            // columns drag & drop event
            else if (type.Equals(PaintGridEventType.PaintGridEvent_ColumnDragDrop))
            {
                // Column drag: while dragging, the column is moved only when the grid is scrolled
                // horizontally. The finishing event always moves it, then saves the header scheme
                // after 500 ms.
                if (e is ColumnArgs columnDragDropArgs)
                {
                    if (_dataProvider.HorizontalOffset > 0 || columnDragDropArgs.DragFinished == true)
                    {
                        DragGridColumn(columnDragDropArgs);
                    }
                    if (columnDragDropArgs.DragFinished == true)
                    {
                        SaveScheme();
                    }
                }
            }

            // column width change drag
            else if (type.Equals(PaintGridEventType.PaintGridEvent_DragColumnWidth))
            {
                // Column width drag: the new width is applied and saved by SetGridColumnWidth.
                if (e is ColumnArgs dragColumnWidthArgs)
                {
                    SetGridColumnWidth(dragColumnWidthArgs);
                }

            }

            // selection changed event
            else if (type.Equals(PaintGridEventType.PaintGridEvent_SelectionChanged))
            {
                try
                {
                    // Selection change: the first selected security is remembered. With repeatable
                    // securities the row index comes from the event args, because IndexOf returns
                    // the first occurrence. SecuritySelectionChanged subscribers and functions are
                    // notified, and the security is cast to grouped widgets.
                    if (_dataProvider.SelectedSecurities != null && _dataProvider.SelectedSecurities.Count > 0)
                    {
                        var security = _dataProvider.SelectedSecurities.FirstOrDefault();
                        if (!Security.IsNullOrBad(security))
                        {
                            _selectedFirstSecurity = security;
                            if (IsSecurityRepeatable && e is SelectedSecuritiesArgs args)
                            {
                                _selectedIndex = args.SelectedBeginIndex;
                            }
                            else
                            {
                                _selectedIndex = DisplayedSecurities.IndexOf(security);
                            }
                            SecuritySelectionChanged?.Invoke(this, e);

                            RaiseNotifyCustomizedEvent(type, e);
                        }
                        CheckCastSecurity(_selectedFirstSecurity);
                    }
                }
                catch (Exception exception)
                {
                    APMLogger.AddQuoteExceptionAndLocal(exception, "Security paint grid security selection changed error:" + exception.ToString(), "");
                }
            }
            // request securities event
            else if (type.Equals(PaintGridEventType.PaintGridEvent_RequestSecurities))
            {
                // Request securities: a null or bad SelectedSecurity keeps the current selection,
                // or picks the first displayed row when there is none. GetSecurities then raises
                // the request through RaiseNotifyCustomizedEvent, not through this method, so it
                // does not loop back here.
                if (e is RequestSecuritiesArgs request)
                {
                    if (Security.IsNullOrBad(request.SelectedSecurity))
                    {
                        if (Security.IsNullOrBad(_selectedFirstSecurity) && _dataProvider.DisplayedDataOrder.Count > 0)
                        {
                            _selectedFirstSecurity = _dataProvider.DisplayedDataOrder[0];
                        }
                    }
                    else
                    {
                        _selectedFirstSecurity = request.SelectedSecurity;
                    }
                    _isNeedReDrawBackground = true;
                    GetSecurities();
                }
            }
            else if (type.Equals(PaintGridEventType.PaintGridEvent_ClickDoubleClick))
            {
                // Double click: the clicked security becomes the remembered selection before
                // functions are notified.
                if (e is QuotationPageSecurityArgs quoArgs)
                {
                    _selectedFirstSecurity = quoArgs.SelectedSecurity;
                    RaiseNotifyCustomizedEvent(type, e);
                }
            }

            // Columns sort event
            else if (type.Equals(PaintGridEventType.PaintGridEvent_SortSecurities))
            {
                if (e is ColumnSortArgs sortArgs)
                {
                    // Choosing the current sort field toggles the order only when
                    // IsChangeSortOrderType is set; a different field always starts descending.
                    // For example, ascending by latest with toggle becomes descending; choosing
                    // another column sorts it descending.
                    if (sortArgs.SortField.FieldID == _dataProvider.SortField.FieldID)
                    {
                        _dataProvider.SortField = sortArgs.SortField;
                        if (sortArgs.IsChangeSortOrderType)
                        {
                            if (_dataProvider.SortOrderType == SortOrder.Ascending)
                            {
                                _dataProvider.SortOrderType = SortOrder.Descending;
                            }
                            else
                            {
                                _dataProvider.SortOrderType = SortOrder.Ascending;
                            }
                        }
                    }
                    else
                    {
                        _dataProvider.SortField = sortArgs.SortField;
                        _dataProvider.SortOrderType = SortOrder.Descending;
                    }
                    if (sortArgs.IsResetOrderBegin)
                    {
                        _dataProvider.OrderBegin = 0;
                        // Dispatcher.Invoke runs the scroll to the first row synchronously on the
                        // UI thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            SetScrollbarValue(0, false);
                        });
                    }
                    // notify subscriber event
                    RaiseNotifyCustomizedEvent(type, e);
                    // a header pressed to sort (the sort-restore link shows)
                    RaiseNotifyCustomizedEvent(PaintGridEventType.ColumnSortTextPressedNotify, e);
                }
            }

            //tooltip event
            else if (type.Equals(PaintGridEventType.PaintGridEvent_ShowToolTip))
            {
                RaiseNotifyCustomizedEvent(type, e);
            }
            else if (type.Equals(PaintGridEventType.PaintGridEvent_HideToolTip))
            {
                RaiseNotifyCustomizedEvent(type, e);
            }
            else if (type.Equals(PaintGridEventType.PaintGridEvent_ReplotGrid))
            {
                ReplotDataGrid(true);
            }
            // a function asks the grid to choose another security (the replace menu: the contract that took the chosen one's place)
            else if (type.Equals(PaintGridEventType.ReqeustSwitchSelectedSecurity))
            {
                // Only the first security in the args is used.
                if (e is SelectedSecuritiesArgs switchArgs && switchArgs.SelectedSecurities?.Count > 0)
                {
                    SetSelectedSecurity(switchArgs.SelectedSecurities[0]);
                }
            }
            // the column-sort function asks for the list again in the new order, the sort-restore link in the default one
            else if (type.Equals(PaintGridEventType.LocalSecurityRefreshed) || type.Equals(PaintGridEventType.LoadData))
            {
                // Both events flag a background redraw and request the securities again.
                _isNeedReDrawBackground = true;
                GetSecurities();
            }
            else
            {
                // Every other type, including ones this method does not handle, is forwarded
                // unchanged to registered functions.
                RaiseNotifyCustomizedEvent(type, e);
            }
        }

        protected virtual async void OnRiseTypeChangedAsync()
        {
            // Runs only for boards in _needReplaceHeaderList. A current or default sort field that
            // is one of the three rise-percentage or three rise-amount variants is switched to the
            // field of the current mode. Headers are then rebuilt, pushes stop, data is
            // re-requested if loaded, and the scheme is saved. Being async void, it catches its
            // own exceptions.
            try
            {
                if (_needReplaceHeaderList.Contains(this.MBoardType))
                {
                    if (this._dataProvider.SortField.Equals(Weldalio.Core.QuoteFields.rise_percentage_byPreClose) || this._dataProvider.SortField.Equals(Weldalio.Core.QuoteFields.rise_percentage_byOpen) || this._dataProvider.SortField.Equals(Weldalio.Core.QuoteFields.futures_rise_percentage))
                    {
                        this._dataProvider.SortField = RiseFallModeHelper.GetRiseFallPercentField();
                    }
                    if (this._dataProvider.SortField.Equals(Weldalio.Core.QuoteFields.rise_amount_byPreClose) || this._dataProvider.SortField.Equals(Weldalio.Core.QuoteFields.rise_amount_byOpen) || this._dataProvider.SortField.Equals(Weldalio.Core.QuoteFields.futures_rise_amount))
                    {
                        this._dataProvider.SortField = RiseFallModeHelper.GetRiseFallField();
                    }
                    if (this._dataProvider.DefaultSortField.Equals(Weldalio.Core.QuoteFields.rise_percentage_byPreClose) || this._dataProvider.DefaultSortField.Equals(Weldalio.Core.QuoteFields.rise_percentage_byOpen) || this._dataProvider.DefaultSortField.Equals(Weldalio.Core.QuoteFields.futures_rise_percentage))
                    {
                        this._dataProvider.DefaultSortField = RiseFallModeHelper.GetRiseFallPercentField();
                    }
                    if (this._dataProvider.DefaultSortField.Equals(Weldalio.Core.QuoteFields.rise_amount_byPreClose) || this._dataProvider.DefaultSortField.Equals(Weldalio.Core.QuoteFields.rise_amount_byOpen) || this._dataProvider.DefaultSortField.Equals(Weldalio.Core.QuoteFields.futures_rise_amount))
                    {
                        this._dataProvider.DefaultSortField = RiseFallModeHelper.GetRiseFallField();
                    }

                    SetHeadList();
                    _isNeedCalcRequestList = true;
                    PushStop();
                    if (IsLoaded)
                    {
                        await RequestDisplayedDataAsync(DisplayedSecurities, RequestFields);
                    }
                    SaveScheme();
                }
            }
            catch (Exception exception)
            {
                APMLogger.AddQuoteExceptionAndLocal(exception, "Security Paint Grid OnRiseTypeChangedAsync error:" + exception.ToString(), "");
            }
        }

        private void OnSystemSettingsChanged(string key)
        {
            switch (key)
            {
                // The rise/down flag setting restarts the feed only when the last request held
                // price-limited securities; the four colour settings always restart it; other keys
                // are ignored.
                case "quotation_set/flag/rise_down_flag":
                    if (_isSecurityPriceLimit)
                    {
                        StartDataFeed();
                    }
                    break;
                case "quotation_set/flag/position_security_color_checked":
                case "quotation_set/flag/position_security_color":
                case "quotation_set/flag/favorite_security_color_checked":
                case "quotation_set/flag/favorite_security_color":
                    StartDataFeed();
                    break;
                default:
                    break;
            }
        }

        private void OnPositionChanged(object sender)
        {
            // Any position change restarts the data feed.
            StartDataFeed();
        }
        #endregion

        #endregion

        #endregion

        #region Event
        private void RequestAgaintimer_Request(object sender, ElapsedEventArgs e)
        {
            // Runs once per DoRequestAgain on a timer thread. The timer is stopped and the field
            // nulled first, so DoRequestAgain can schedule another retry. During a thumb drag the
            // retry is dropped. Otherwise auto-selection is suppressed, and either
            // RequestAgaintimerRequest subscribers or GetSecurities make the request.
            if (_requestAgaintimer == null)
                return;
            _requestAgaintimer.Stop();
            _requestAgaintimer = null;

            if (isNeedRequestAfterRepeatKeyDown)
            {
                return;
            }

            _selectionEnable = false;

            if (this.RequestAgaintimerRequest != null)
            {
                RequestAgaintimerRequest?.Invoke(sender, e);
            }
            else
            {
                //request securities
                GetSecurities();
            }

        }

        private void BackgroundRefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Each handler is called on its own through GetInvocationList, because invoking a
            // multicast Func<bool> directly returns only the last handler's result; one true from
            // any latest-price cell triggers a redraw.
            if (_backgroundTimerEvent != null)
            {
                bool isNeedReplot = false;
                foreach (Func<bool> backgroundTask in _backgroundTimerEvent.GetInvocationList())
                {
                    if (backgroundTask())
                    {
                        isNeedReplot = true;
                    }
                }
                if (isNeedReplot)
                {
                    // Only cell flash backgrounds change; background and grid lines are redrawn
                    // only when already flagged.
                    ReplotDataGrid(true);
                }
            }
        }

        /// <summary>
        /// One handler per latest-price cell; AddSingleSecurityData adds them and ClearBindingEvent
        /// removes them.
        /// </summary>
        private event Func<bool> _backgroundTimerEvent;

        private void SecurityPaintGirdWidget_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The flag makes StartDataFeed run a full layout pass; UpdateLayoutRows clears it only
            // when it gets past its size and visibility checks.
            _isSizeChanged = true;
            UpdateLayoutRows();
        }

        private bool _isSizeChanged;

        private void SecurityPaintGirdWidget_Loaded(object sender, RoutedEventArgs e)
        {
            // The window id read here is also used by Dispose to remove the replay subscription.
            UpdateLayoutRows();
            _ownWindowId = this.GetOwnerWindow().ID;
            QuoteReplayManager.SubscribeEnterReplayEvent(_ownWindowId, this.HandleQuoteReplayBehaviorEvent);
        }

        /// <summary>
        /// based on row and column did's change, just redraw
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SecurityPaintGirdWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When hidden, every cell is dropped. When shown, a theme changed meanwhile is
            // applied, the selection is cast again, layout is redone if no rows were computed yet
            // or the panel size is unknown, and functions are notified.
            if ((bool)e.NewValue)
            {
                //皮肤样式改变
                if (!ResourcesManager.Current.ThemeName.Equals(_themeName))
                {
                    HandleThemeColorChanged();
                }

                if (!Security.IsNullOrBad(_selectedFirstSecurity))
                {
                    CheckCastSecurity(_selectedFirstSecurity);
                }

                if (_dataProvider.RowCount == 0 && ActualHeight > 0)
                {
                    UpdateLayoutRows();
                }
                else if (_dataProvider.RowCount > 0 && (_dataGridPanel.PreActualWidth == 0 || _dataGridPanel.PreActualHeight == 0))
                {
                    UpdateLayoutRows();
                }
                RaiseNotifyCustomizedEvent(PaintGridEventType.PaintGridEvent_IsVisibleChanged, null);
            }
            else
            {
                EmptyGridData();
            }
        }

        // when horizental bar width change, recaculate needed fields
        private void HorizontalScrollBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A width change of the bar means the visible columns may differ, so the request list
            // is rebuilt next time.
            _isNeedCalcRequestList = true;
        }

        // logical for horizesontal scroll(need request, clac 
        private void HorizontalScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (DisplayedSecurities == null || DisplayedSecurities.Count == 0)
                return;

            // A new offset changes which columns are visible, so pushes stop and fields are
            // requested again; needRedrawFixedData is false because the frozen columns do not
            // move.
            var val = _horizontalScrollBar.Value;
            _dataProvider.HorizontalOffset = val;
            _isNeedReDrawGridLine = true;
            _isNeedCalcRequestList = true;
            PushStop();
            _isNeedCalcRequestList = true;
            _ = RequestDisplayedDataAsync(DisplayedSecurities, RequestFields, false);
        }


        private void VerticalScrollBar_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

            // Marks the next value change as the first of this press.
            _isScrollBarDownFirstChange = true;
        }

        //logical for verticel scroll(need request, clac
        private void VerticalScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Acts only when the value differs from OrderBegin and is not equal to TotalCount.
            // While the thumb is dragged with the left button, after the first change, rows are
            // blanked and data waits for mouse-up. Otherwise the page is requested now, and the
            // drag flag is cleared 500 ms later unless another change arrives first.
            if (_dataProvider.OrderBegin != (int)_verticalScrollBar.Value && _verticalScrollBar.Value != _dataProvider.TotalCount)
            {
                _dataProvider.OrderBegin = (int)_verticalScrollBar.Value;

                if (_verticalScrollBar.IsMouseCaptureWithin && System.Windows.Input.Mouse.LeftButton == MouseButtonState.Pressed
                    && !_isScrollBarDownFirstChange)
                {
                    isNeedRequestAfterRepeatKeyDown = true;
                    _dataProvider.DisplayedDataOrder.Clear();
                    ReplotDataGrid(true);
                }
                else
                {
                    PushStop();
                    _isScrollBarDownFirstChange = false;
                    GetSecurities(SecuritiesRequestSource.ScrollBarChanged);
                    _verticalScrollCancellationToken.Cancel();
                    _verticalScrollCancellationToken = new CancellationTokenSource();
                    Task.Delay(500).ContinueWith(t =>
                    {
                        if (!_verticalScrollCancellationToken.IsCancellationRequested)
                        {
                            isNeedRequestAfterRepeatKeyDown = false;
                        }
                    }, _verticalScrollCancellationToken.Token);
                }

            }
        }

        private void VerticalScrollBar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A drag that deferred its request fetches the final page here.
            if (isNeedRequestAfterRepeatKeyDown)
            {
                GetSecurities(SecuritiesRequestSource.ScrollBarChanged);
            }

            _isScrollBarDownFirstChange = false;
        }

        // to obtain logic focus
        private void SecurityPaintGridBaseWidget_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking takes keyboard focus so the preview key handlers receive arrows and paging
            // keys.
            Focus();
        }

        private void SecurityPaintGridBaseWidget_MouseEnter(object sender, MouseEventArgs e)
        {
            // A floating horizontal bar is shown while the mouse is over the widget and collapsed
            // again on leave.
            if (HorizontalScrollbarIsVisible && IsFloatHorizontalScrollbar)
            {
                _horizontalScrollBar.Visibility = Visibility.Visible;
            }
        }

        // get away from current grid, clear the hover effect
        private void SecurityPaintGirdWidget_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving clears the hover highlight.
            _dataGridPanel.ClearMouseOverColor();

            if (IsFloatHorizontalScrollbar)
            {

                _horizontalScrollBar.Visibility = Visibility.Collapsed;
            }
        }

        private void SecurityPaintGirdWidget_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!VerticalScrollbarIsVisible)
                return;
            // A negative Delta pages down. At the top, scrolling up wraps to the end when the
            // scroll_wheel setting is "true" and there is more than one page; SetScrollbarValue
            // clamps that to the last page, e.g. TotalCount 100 and StepCount 20 give 80. Paging
            // down is refused only when OrderBegin + StepCount exceeds TotalCount; at OrderBegin
            // 80 the call is made and is clamped back to 80.
            Key key = e.Delta < 0 ? Key.PageDown : Key.PageUp;

            if (key == Key.PageUp)
            {
                if (_dataProvider.OrderBegin <= 0)
                {
                    if (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true" && _dataProvider.TotalCount > _dataProvider.StepCount)
                    {
                        //向上滚动到底部
                        SetScrollbarValue(_dataProvider.TotalCount - 1, false);
                    }
                    else
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    SetScrollbarValue(Math.Max(0, _dataProvider.OrderBegin - _dataProvider.StepCount), false);
                }
            }

            if (key == Key.PageDown)
            {
                if (_dataProvider.OrderBegin + _dataProvider.StepCount > _dataProvider.TotalCount)
                {
                    e.Handled = true;
                    return;
                }
                else
                {
                    SetScrollbarValue(_dataProvider.OrderBegin + _dataProvider.StepCount, false);
                }
            }

            if (_dataProvider.OrderBegin < 0)
            {
                SetScrollbarValue(0, false);
            }
            e.Handled = true;
        }
        #endregion

        #region Hot key handle

        private void SecurityPaintGridBaseWidget_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The up/down checks and the left/right/page/enter checks are separate if chains; each
            // key matches at most one branch. Enter and F5 open the quote page only when a
            // selection exists, and otherwise stay unhandled.
            if (e.Key == Key.Up)
            {
                HandleKeyDownUpEvent(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                HandleKeyDownUpEvent(false);
                e.Handled = true;
            }
            if (e.Key == Key.Left)
            {
                HandleKeyLeftRightEvent(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                HandleKeyLeftRightEvent(false);
                e.Handled = true;
            }
            else if (e.Key == Key.PageUp)
            {
                HandlePageUpDown(true);
                e.Handled = true;
            }
            else if (e.Key == Key.PageDown)
            {
                HandlePageUpDown(false);
                e.Handled = true;
            }
            else if (e.Key == Key.Enter || e.Key == Key.F5)
            {
                if (!Security.IsNullOrBad(_selectedFirstSecurity))
                {
                    QuotationPageSecurityArgs args = new QuotationPageSecurityArgs(_selectedFirstSecurity);
                    RaiseNotifyCustomizedEvent(PaintGridEventType.PaintGridEvent_ClickDoubleClick, args);
                    e.Handled = true;
                }
            }
        }

        public void PreviewKeyDownHandler(HotkeyEnum hotkeyEnum, object obj, KeyEventArgs e)
        {
            // Move and page hotkeys mirror the preview key handler. The favourite, grouping, block
            // and note hotkeys also call HotKeyManager.SendAction after their own action.
            if (hotkeyEnum == Interface.HotkeyEnum.GridMoveUp)
            {
                HandleKeyDownUpEvent(true);
                e.Handled = true;
            }
            else if (hotkeyEnum == Interface.HotkeyEnum.GridMoveDown)
            {
                HandleKeyDownUpEvent(false);
                e.Handled = true;
            }
            if (hotkeyEnum == Interface.HotkeyEnum.GridMoveLeft)
            {
                HandleKeyLeftRightEvent(true);
                e.Handled = true;
            }
            else if (hotkeyEnum == Interface.HotkeyEnum.GridMoveRight)
            {
                HandleKeyLeftRightEvent(false);
                e.Handled = true;
            }
            else if (hotkeyEnum == Interface.HotkeyEnum.GridPageUp)
            {
                HandlePageUpDown(true);
                e.Handled = true;
            }
            else if (hotkeyEnum == Interface.HotkeyEnum.GridPageDown)
            {
                HandlePageUpDown(false);
                e.Handled = true;
            }
            else if (hotkeyEnum == Interface.HotkeyEnum.InsertFavourites)
            {
                InsertFavouritePageHotKey(obj, e);
                HotKeyManager.SendAction(hotkeyEnum);
            }
            else if (hotkeyEnum == Interface.HotkeyEnum.RemoveFavourites)
            {
                DeleteFavouritePageHotKey(obj, e);
                HotKeyManager.SendAction(hotkeyEnum);
            }
            else if (hotkeyEnum == Interface.HotkeyEnum.GroupBy4)
            {
                GroupMultipleOf4HotKey(obj, e);
                HotKeyManager.SendAction(hotkeyEnum);
            }
            else if (hotkeyEnum == Interface.HotkeyEnum.GroupBy9)
            {
                GroupMultipleOf9HotKey(obj, e);
                HotKeyManager.SendAction(hotkeyEnum);
            }
            else if (hotkeyEnum == Interface.HotkeyEnum.GroupBy16)
            {
                GroupMultipleOf16HotKey(obj, e);
                HotKeyManager.SendAction(hotkeyEnum);
            }
            else if (hotkeyEnum == Interface.HotkeyEnum.GroupBy25)
            {
                GroupMultipleOf25HotKey(obj, e);
                HotKeyManager.SendAction(hotkeyEnum);
            }
            else if (hotkeyEnum == Interface.HotkeyEnum.SecurityCrossWindow)
            {
                BelongBlockHotKey(obj, e);
                HotKeyManager.SendAction(hotkeyEnum);
            }
            else if (hotkeyEnum == Interface.HotkeyEnum.TxtNote)
            {
                SecurityNoteHotKey(obj, e);
                HotKeyManager.SendAction(hotkeyEnum);
            }
        }

        protected virtual void HandleKeyDownUpEvent(bool isUp)
        {
            // With no remembered security and an index below 1, the first displayed security is
            // selected. Otherwise the move starts from _selectedIndex and skips bad or unsupported
            // rows; for example, from index 3 with row 2 bad, up selects row 1. Option watch grids
            // pass the index explicitly, because one security can appear on several rows.
            if (DisplayedSecurities == null || DisplayedSecurities.Count == 0)
            {
                return;
            }

            if (Security.IsNullOrBad(_selectedFirstSecurity) && _selectedIndex < 1)
            {
                Security? sec = DisplayedSecurities.FirstOrDefault();
                if (sec != null)
                {
                    SetSelectedSecurity(sec);
                }
                return;
            }

            int i = _selectedIndex;
            if (isUp)
            {
                bool isSelected = false;
                if (i > 0)
                {
                    i--;
                    while (i >= 0 && (Security.IsNullOrBad(DisplayedSecurities[i]) || DisplayedSecurities[i].isUnsurpport))
                    {
                        i--;
                    }
                    if (i >= 0)
                    {
                        if (this is IOptionWatchGridInterface)
                        {
                            SetSelectedSecurity(DisplayedSecurities[i], i);
                        }
                        else
                        {
                            SetSelectedSecurity(DisplayedSecurities[i]);
                        }

                        isSelected = true;
                    }
                }

                //向上翻行
                if (!isSelected && _dataProvider.OrderBegin > 0)
                {
                    // No row above qualified: the grid scrolls up one row with the selection
                    // cleared and the index parked at 0, so auto-selection on the next list picks
                    // the top row.
                    _selectedFirstSecurity = Security.BadSecurity;
                    _selectedIndex = 0;
                    SetScrollbarValue(_dataProvider.OrderBegin - 1, false);
                }
            }
            else
            {
                i++;

                while (i < DisplayedSecurities.Count && (Security.IsNullOrBad(DisplayedSecurities[i]) || DisplayedSecurities[i].isUnsurpport))
                {
                    i++;
                }

                if (i < DisplayedSecurities.Count)
                {
                    if (this is IOptionWatchGridInterface)
                    {
                        SetSelectedSecurity(DisplayedSecurities[i], i);
                    }
                    else
                    {
                        SetSelectedSecurity(DisplayedSecurities[i]);
                    }

                    return;
                }

                //向下翻行
                if (_dataProvider.OrderBegin < _dataProvider.TotalCount - _dataProvider.StepCount)
                {
                    // Scrolls down only while OrderBegin is below TotalCount - StepCount (below 80
                    // for 100 rows at 20 per page); the index is parked at the last row of the
                    // page.
                    _selectedFirstSecurity = Security.BadSecurity;
                    _selectedIndex = _dataProvider.StepCount - 1;
                    SetScrollbarValue(_dataProvider.OrderBegin + 1, false);
                }
            }
        }

        private void HandlePageUpDown(bool isPageUp)
        {
            // Moves the bar by one page within its range; the ValueChanged handler then requests
            // the new page.
            if (isPageUp)
            {
                if (_dataProvider.StepCount > 0)
                    _verticalScrollBar.Value = Math.Max(0, _verticalScrollBar.Value - _dataProvider.StepCount);
            }
            else
            {
                if (_dataProvider.StepCount > 0)
                    _verticalScrollBar.Value = Math.Min(_verticalScrollBar.Maximum, _verticalScrollBar.Value + _dataProvider.StepCount);
            }
        }

        private void HandleKeyLeftRightEvent(bool isLeft)
        {
            // Moves by one viewport width, only when the viewport size is known and left/right
            // keys are enabled.
            if (_horizontalScrollBar.ViewportSize > 0 && IsLeftRightHotKeyEnable)
            {
                if (isLeft)
                {
                    _horizontalScrollBar.Value = Math.Max(0, _horizontalScrollBar.Value - _horizontalScrollBar.ViewportSize);
                }
                else
                {
                    _horizontalScrollBar.Value = Math.Min(_horizontalScrollBar.Maximum, _horizontalScrollBar.Value + _horizontalScrollBar.ViewportSize);
                }
            }
        }

        private void InsertFavouritePageHotKey(object o, KeyEventArgs e)
        {
            // When the setting "function_set/myfavourte/up" is "true", securities are added one at
            // a time; otherwise they are added together. The first one is then reselected and data
            // re-requested.
            List<Security> securities = _dataProvider.SelectedSecurities;
            if (securities.Count > 0)
            {
                if (personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
                {
                    foreach (var security in securities)
                    {
                        NewProtocol.SelfStock.Add(security, true);
                    }
                }
                else
                {
                    NewProtocol.SelfStock.AddRange(securities, true);
                }
                this.SetSelectedSecurity(securities.FirstOrDefault());
            }
            _ = RequestDisplayedDataAsync(DisplayedSecurities, RequestFields);
        }

        private void DeleteFavouritePageHotKey(object o, KeyEventArgs e)
        {
            // Removal target depends on the grid: its block when GridBlock is a block id, the
            // custom arbitrage list on the diy arbitrage board, otherwise the self-stock list.
            var securities = _dataProvider.SelectedSecurities;
            if (securities.Count > 0)
            {
                if (this.GridBlock.isBlockStockId)
                {
                    Weldalio.Sdk.BlockStockManager.current.DelSecurityToBlock(this.GridBlock.id, securities);
                    Weldalio.Sdk.BlockStockManager.current.NotifyUpdate();
                }
                else if (this.MBoardType == board_type.board_type_diy_arbitrage)
                {
                    DiyArbitrageContractManager.DeleteDiyArbitrageRange(securities);
                }
                else
                {
                    NewProtocol.SelfStock.RemoveRange(securities);
                }

                SetSelectedSecurity(securities.FirstOrDefault());

            }

            _ = RequestDisplayedDataAsync(DisplayedSecurities, RequestFields);
        }

        private void GroupMultipleOf4HotKey(object o, KeyEventArgs e)
        {
            // The grouping hotkeys differ only in the page size sent: 4, 9, 16 or 25.
            RaiseNotifyCustomizedEvent(PaintGridEventType.PaintGridEvent_GroupMultipleOf, new MultiStockPageArgs(4));
            e.Handled = true;
        }

        private void GroupMultipleOf9HotKey(object o, KeyEventArgs e)
        {
            RaiseNotifyCustomizedEvent(PaintGridEventType.PaintGridEvent_GroupMultipleOf, new MultiStockPageArgs(9));
            e.Handled = true;
        }

        private void GroupMultipleOf16HotKey(object o, KeyEventArgs e)
        {
            RaiseNotifyCustomizedEvent(PaintGridEventType.PaintGridEvent_GroupMultipleOf, new MultiStockPageArgs(16));
            e.Handled = true;
        }

        private void GroupMultipleOf25HotKey(object o, KeyEventArgs e)
        {
            RaiseNotifyCustomizedEvent(PaintGridEventType.PaintGridEvent_GroupMultipleOf, new MultiStockPageArgs(25));
            e.Handled = true;
        }

        private void BelongBlockHotKey(object o, KeyEventArgs e)
        {
            RaiseNotifyCustomizedEvent(PaintGridEventType.PaintGridEvent_BelongBlockHotKey, null);
            e.Handled = true;
        }

        private void SecurityNoteHotKey(object o, KeyEventArgs e)
        {
            RaiseNotifyCustomizedEvent(PaintGridEventType.PaintGridEvent_SecurityNoteHotKey, null);
            e.Handled = true;
        }
        #endregion

        #region Method
        protected bool CheckSelectedSecurity()
        {
            //选中旧合约
            if (!Security.IsNullOrBad(this._selectedFirstSecurity) && DisplayedSecurities.Contains(this._selectedFirstSecurity))
            {
                int index = DisplayedSecurities.IndexOf(this._selectedFirstSecurity);
                if (index >= 0)
                {
                    _dataGridPanel.SetSelectedRowIndex(index, true);
                    _isNeedReDrawBackground = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 输入比例换算功能（如上证指数(38)、指数量(40)换算成相应的万手），比例列头字段需替换
        /// </summary>
        /// <returns></returns>
        private void SetHeadList()
        {
            // Loads the saved header definitions for the board, adjusts the rise columns for the
            // current mode, and applies them to the panel.
            List<RelatedQuotationDefinition> list = list_head_scheme_manager.instance.GetItemsDefs(MBoardType).ToRelatedDefinitions();
            List<RelatedQuotationDefinition> replaceList = ReplacePercentageHead(list);
            if (replaceList == null)
            {
                return;
            }
            _dataGridPanel.SetColumnFieldDefintions(replaceList);
        }

        private List<RelatedQuotationDefinition> ReplacePercentageHead(List<RelatedQuotationDefinition> list)
        {
            // Changes the definitions in place for boards in _needReplaceHeaderList, following
            // RiseType.ShowRiseType: Quote gives futures_rise_*, Contract gives *_byPreClose, Open
            // gives *_byOpen. In each mode only the first matching source group is converted; in
            // Open mode, for example, byPreClose columns change only when no futures_rise column
            // exists. Other boards return the list unchanged.
            if (_needReplaceHeaderList.Contains(MBoardType))
            {

                //根据涨跌模式判断当前列头
                Weldalio.Api.Quotes.RiseType.RiseFallModeType curModeType = RiseType.ShowRiseType;
                switch (curModeType)
                {
                    case RiseType.RiseFallModeType.Quote:
                        {
                            if (list.Where(dr => dr.id == (long)Weldalio.Core.QuoteFields.rise_percentage_byPreClose.FieldID || dr.id == (long)Weldalio.Core.QuoteFields.rise_amount_byPreClose.FieldID).Count() > 0)
                            {
                                for (int i = 0; i < list.Count; i++)
                                {
                                    if (list[i].id == (long)Weldalio.Core.QuoteFields.rise_percentage_byPreClose.FieldID)
                                    {
                                        list[i].id = (int)Weldalio.Core.QuoteFields.futures_rise_percentage.FieldID;
                                        list[i].name = Weldalio.Core.QuoteFields.futures_rise_percentage.GetFieldDisplayName();
                                    }
                                    if (list[i].id == (long)Weldalio.Core.QuoteFields.rise_amount_byPreClose.FieldID)
                                    {
                                        list[i].id = (int)Weldalio.Core.QuoteFields.futures_rise_amount.FieldID;
                                        list[i].name = Weldalio.Core.QuoteFields.futures_rise_amount.GetFieldDisplayName();
                                    }
                                }
                            }
                            else if (list.Where(dr => dr.id == (long)Weldalio.Core.QuoteFields.rise_percentage_byOpen.FieldID || dr.id == (long)Weldalio.Core.QuoteFields.rise_amount_byOpen.FieldID).Count() > 0)
                            {
                                for (int i = 0; i < list.Count; i++)
                                {
                                    if (list[i].id == (long)Weldalio.Core.QuoteFields.rise_percentage_byOpen.FieldID)
                                    {
                                        list[i].id = (int)Weldalio.Core.QuoteFields.futures_rise_percentage.FieldID;
                                        list[i].name = Weldalio.Core.QuoteFields.futures_rise_percentage.GetFieldDisplayName();
                                    }
                                    if (list[i].id == (long)Weldalio.Core.QuoteFields.rise_amount_byOpen.FieldID)
                                    {
                                        list[i].id = (int)Weldalio.Core.QuoteFields.futures_rise_amount.FieldID;
                                        list[i].name = Weldalio.Core.QuoteFields.futures_rise_amount.GetFieldDisplayName();
                                    }
                                }
                            }
                            break;
                        }
                    case RiseType.RiseFallModeType.Contract:
                        {
                            if (list.Where(dr => dr.id == (long)Weldalio.Core.QuoteFields.futures_rise_percentage.FieldID || dr.id == (long)Weldalio.Core.QuoteFields.futures_rise_amount.FieldID).Count() > 0)
                            {
                                for (int i = 0; i < list.Count; i++)
                                {
                                    if (list[i].id == (long)Weldalio.Core.QuoteFields.futures_rise_percentage.FieldID)
                                    {
                                        list[i].id = (int)Weldalio.Core.QuoteFields.rise_percentage_byPreClose.FieldID;
                                        list[i].name = Weldalio.Core.QuoteFields.rise_percentage_byPreClose.GetFieldDisplayName();
                                    }
                                    if (list[i].id == (long)Weldalio.Core.QuoteFields.futures_rise_amount.FieldID)
                                    {
                                        list[i].id = (int)Weldalio.Core.QuoteFields.rise_amount_byPreClose.FieldID;
                                        list[i].name = Weldalio.Core.QuoteFields.rise_amount_byPreClose.GetFieldDisplayName();
                                    }
                                }
                            }
                            else if (list.Where(dr => dr.id == (long)Weldalio.Core.QuoteFields.rise_percentage_byOpen.FieldID || dr.id == (long)Weldalio.Core.QuoteFields.rise_amount_byOpen.FieldID).Count() > 0)
                            {
                                for (int i = 0; i < list.Count; i++)
                                {
                                    if (list[i].id == (long)Weldalio.Core.QuoteFields.rise_percentage_byOpen.FieldID)
                                    {
                                        list[i].id = (int)Weldalio.Core.QuoteFields.rise_percentage_byPreClose.FieldID;
                                        list[i].name = Weldalio.Core.QuoteFields.rise_percentage_byPreClose.GetFieldDisplayName();
                                    }
                                    if (list[i].id == (long)Weldalio.Core.QuoteFields.rise_amount_byOpen.FieldID)
                                    {
                                        list[i].id = (int)Weldalio.Core.QuoteFields.rise_amount_byPreClose.FieldID;
                                        list[i].name = Weldalio.Core.QuoteFields.rise_amount_byPreClose.GetFieldDisplayName();
                                    }
                                }
                            }
                            break;
                        }
                    case RiseType.RiseFallModeType.Open:
                        {
                            if (list.Where(dr => dr.id == (long)Weldalio.Core.QuoteFields.futures_rise_percentage.FieldID || dr.id == (long)Weldalio.Core.QuoteFields.futures_rise_amount.FieldID).Count() > 0)
                            {
                                for (int i = 0; i < list.Count; i++)
                                {
                                    if (list[i].id == (long)Weldalio.Core.QuoteFields.futures_rise_percentage.FieldID)
                                    {
                                        list[i].id = (int)Weldalio.Core.QuoteFields.rise_percentage_byOpen.FieldID;
                                        list[i].name = Weldalio.Core.QuoteFields.rise_percentage_byOpen.GetFieldDisplayName();
                                    }
                                    if (list[i].id == (long)Weldalio.Core.QuoteFields.futures_rise_amount.FieldID)
                                    {
                                        list[i].id = (int)Weldalio.Core.QuoteFields.rise_amount_byOpen.FieldID;
                                        list[i].name = Weldalio.Core.QuoteFields.rise_amount_byOpen.GetFieldDisplayName();
                                    }
                                }
                            }
                            else if (list.Where(dr => dr.id == (long)Weldalio.Core.QuoteFields.rise_percentage_byPreClose.FieldID || dr.id == (long)Weldalio.Core.QuoteFields.rise_amount_byPreClose.FieldID).Count() > 0)
                            {
                                for (int i = 0; i < list.Count; i++)
                                {
                                    if (list[i].id == (long)Weldalio.Core.QuoteFields.rise_percentage_byPreClose.FieldID)
                                    {
                                        list[i].id = (int)Weldalio.Core.QuoteFields.rise_percentage_byOpen.FieldID;
                                        list[i].name = Weldalio.Core.QuoteFields.rise_percentage_byOpen.GetFieldDisplayName();
                                    }
                                    if (list[i].id == (long)Weldalio.Core.QuoteFields.rise_amount_byPreClose.FieldID)
                                    {
                                        list[i].id = (int)Weldalio.Core.QuoteFields.rise_amount_byOpen.FieldID;
                                        list[i].name = Weldalio.Core.QuoteFields.rise_amount_byOpen.GetFieldDisplayName();
                                    }
                                }
                            }
                            break;
                        }
                }
            }

            return list;
        }

        public virtual void CheckCastSecurity(Security security)
        {
            // Skipped for multicast widgets, NoGroup, or when no security is remembered. The
            // selection is stored per owner window in Helpers.DicSecurity, then given to every
            // groupable ISecuritySettable under the module group that shares this CastGroup, and
            // to any SecurityGridWidget whose group is in CastGroups. A target is assigned only
            // when it holds a different security.
            if (CastGroupType == WidgetGroupType.Multicast || CastGroup == WidgetGroups.NoGroup || Security.IsNullOrBad(_selectedFirstSecurity))
                return;
            if (this.GetOwnerWindow() != null)
            {
                Helpers.DicSecurity[this.GetOwnerWindow().ID] = _selectedFirstSecurity;
            }
            foreach (var setable in Helpers.FindLogicChildren<ISecuritySettable>(this.ParentModuleGroupObject))
            {
                if (setable is IGroupable)
                {
                    IGroupable itemGroupable = setable as IGroupable;
                    if (itemGroupable.CastGroup == this.CastGroup && itemGroupable != this)
                    {
                        if (setable.Security == null || !setable.Security.Equals(security))
                        {
                            setable.Security = security;
                        }
                    }
                    if (this.CastGroups != null && this.CastGroups.IndexOf(itemGroupable.CastGroup) >= 0)
                    {
                        if (setable is SecurityGridWidget)
                        {
                            if (setable.Security == null || !setable.Security.Equals(security))
                            {
                                setable.Security = security;
                            }
                        }
                    }
                }
            }
        }

        private void InitVerticalScrollBar()
        {
            // Handlers are attached only when the bar is enabled at construction; otherwise the
            // bar is collapsed for good.
            if (VerticalScrollbarIsVisible)
            {
                _verticalScrollBar.Orientation = System.Windows.Controls.Orientation.Vertical;
                _verticalScrollBar.PreviewMouseDown += VerticalScrollBar_PreviewMouseDown;
                _verticalScrollBar.ValueChanged += VerticalScrollBar_ValueChanged;
                _verticalScrollBar.PreviewMouseUp += VerticalScrollBar_PreviewMouseUp;
            }
            else
            {
                _verticalScrollBar.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void InitHorizontalScrollBar()
        {
            _horizontalScrollBar.Orientation = System.Windows.Controls.Orientation.Horizontal;
            _horizontalScrollBar.SizeChanged += HorizontalScrollBar_SizeChanged;
            _horizontalScrollBar.ValueChanged += HorizontalScrollBar_ValueChanged;
        }

        private void SetScrollBarViewPortSize(int size, bool isHorizontal)
        {

            // A size of 0 or less is ignored. The vertical size also becomes StepCount, so paging,
            // wheel and key moves use the page height.
            if (size > 0)
            {
                // horizontal size
                if (isHorizontal)
                {
                    _horizontalScrollBar.ViewportSize = size;
                    _horizontalScrollBar.SmallChange = size;
                }
                else
                {
                    _verticalScrollBar.ViewportSize = size;
                    _verticalScrollBar.SmallChange = size;
                    _dataProvider.StepCount = size;
                }
            }
        }

        public void SetScrollbarMaxValue(int max, bool isHorizontalBar)
        {
            // Does nothing before the widget has a size, and runs synchronously on the UI
            // dispatcher. Horizontal: maximum = total column width - drawing width, e.g. 1200 -
            // 788 = 412; 0 or less hides the bar. Vertical: max is the row count. It also sets
            // TotalCount, refreshes the horizontal range and drawing area, and either resets to
            // the top and hides the bar when every row fits, or sets max - RowCount, e.g. 100 - 20
            // = 80.
            if (ActualWidth <= 0 || ActualHeight <= 0)
                return;
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (isHorizontalBar)
                {
                    double _horizontalMax = max - _drawingWidth;

                    if (_horizontalMax > 0)
                    {
                        _horizontalScrollBar.Maximum = _horizontalMax;
                        SetScrollBarVisibility(true, true);

                    }
                    else
                    {
                        _horizontalScrollBar.Maximum = 0;
                        SetScrollBarVisibility(false, true);
                    }

                }
                else
                {
                    _dataProvider.TotalCount = max;
                    SetScrollBarViewPortSize((int)_drawingWidth, true);
                    // The nested call runs Dispatcher.Invoke again; on the UI thread that executes
                    // inline.
                    SetScrollbarMaxValue(_dataGridPanel.TotalWidth, true);
                    SetDrawingArea();
                    int rCount = _dataProvider.RowCount;
                    if (max <= rCount)
                    {
                        _dataProvider.OrderBegin = 0;
                        SetScrollBarVisibility(false, false);
                        _verticalScrollBar.Value = 0;
                        _verticalScrollBar.Maximum = 0;
                    }
                    else
                    {
                        _verticalScrollBar.Maximum = Math.Max(0, max - rCount);
                        SetScrollBarVisibility(true, false);
                    }
                }
            });
        }

        public void SetScrollbarValue(int value, bool isHorizontalBar)
        {
            if (isHorizontalBar)
            {
                // The provider gets the requested offset before the bar value is clamped to the
                // range 0 to TotalWidth.
                _dataProvider.HorizontalOffset = value;
                value = Math.Min(value, _dataGridPanel.TotalWidth);
                value = Math.Max(value, 0);
                _horizontalScrollBar.Value = value;
            }
            else
            {
                // Clamped to the range 0 to TotalCount - StepCount, e.g. 95 with 100 rows and 20
                // per page becomes 80; the ValueChanged handler then does the scrolling work.
                value = Math.Min(value, _dataProvider.TotalCount - _dataProvider.StepCount);
                value = Math.Max(value, 0);
                _verticalScrollBar.Value = value;
            }
        }

        /// <summary>
        /// 报价版面遇到行情服务器标题与版面标题不一致情况
        /// 调用此接口屏蔽滚动条事件，避免重新请求行情数据
        /// </summary>
        public void SetHorizontalOffset(int value)
        {
            // Sets the provider's offset without moving the bar, so ValueChanged does not fire. It
            // then flags a recompute and requests once if loaded.
            _dataProvider.HorizontalOffset = value;
            _isNeedCalcRequestList = true;
            _isNeedReDrawBackground = true;
            _isNeedReDrawGridLine = true;
            if (IsLoaded)
            {
                _ = RequestDisplayedDataAsync(DisplayedSecurities, RequestFields);
            }
        }

        private void SetScrollBarVisibility(bool isShow, bool isHorizontal)
        {
            if (isHorizontal)
            {
                // A floating horizontal bar is collapsed here whatever isShow says; MouseEnter
                // shows it.
                if (isShow && HorizontalScrollbarIsVisible && !IsFloatHorizontalScrollbar)
                {
                    _horizontalScrollBar.Visibility = Visibility.Visible;
                }
                else
                {
                    _horizontalScrollBar.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                if (isShow && VerticalScrollbarIsVisible)
                {
                    _verticalScrollBar.Visibility = Visibility.Visible;
                }
                else
                {
                    _verticalScrollBar.Visibility = Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// calculate visible row count, set vertical scroll bar and chart pannel
        /// </summary>
        /// <returns></returns>
        protected virtual void UpdateLayoutRows()
        {
            try
            {
                // Returns early while hidden, unloaded, or under 10 px in either direction. Sizes
                // are compared with the panel's last ones within 0.1 px. A width-only change
                // refreshes the horizontal range and re-requests fields for the same rows; a
                // height change recomputes the visible row count and asks for securities for the
                // new page size.
                if (!this.IsVisible || !this.IsLoaded || ActualHeight < 10 || ActualWidth < 10)
                {
                    return;
                }
                _isSizeChanged = false;
                PushStop();
                SetDrawingArea();

                if (Math.Abs(_dataGridPanel.PreActualHeight - _dataGridPanel.ActualHeight) < 0.1) //row count dosesn't change
                {
                    if (Math.Abs(_dataGridPanel.PreActualWidth - _dataGridPanel.ActualWidth) < 0.1)//col count doesn't change
                    {
                    }
                    else//col count change
                    {
                        _dataGridPanel.PreActualWidth = _dataGridPanel.ActualWidth;

                        //set scrollbar
                        //horizontalScrollBar size
                        SetScrollBarViewPortSize((int)_drawingWidth, true);
                        SetScrollbarMaxValue(_dataGridPanel.TotalWidth, true);

                        ReplotDataGrid(true);
                        _isNeedReDrawGridLine = true;
                        _isNeedReDrawBackground = true;
                        _isNeedCalcRequestList = true;
                        _ = RequestDisplayedDataAsync(DisplayedSecurities, RequestFields);
                    }
                }
                else  //row count change
                {
                    // Both stored sizes are updated, so a later width-only change is measured
                    // against this layout.
                    _dataGridPanel.PreActualHeight = _dataGridPanel.ActualHeight;
                    _dataGridPanel.PreActualWidth = _dataGridPanel.ActualWidth;
                    if (VerticalScrollbarIsVisible)
                    {
                        // set scrollbar
                        //verticalScrollBar size
                        _dataGridPanel.CacluateCurrentVisibleRowCount(_drawingHeight);
                        SetScrollBarViewPortSize(_dataProvider.RowCount, false);

                        if (LocalSecurities != null && LocalSecurities.Count > 0)
                        {
                            SetScrollbarMaxValue(LocalSecurities.Count, false);
                        }
                    }
                    _isNeedReDrawGridLine = true;
                    _isNeedReDrawBackground = true;
                    _isNeedCalcRequestList = true;
                    GetSecurities();
                }
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "SecurityPaintWidget.UpdateLayoutRows", "SecurityPaintWidget.UpdateLayoutRows error:" + e.ToString());
            }
        }

        /// <summary>
        /// set panel draing row count and column
        /// </summary>
        protected void SetDrawingArea()
        {
            // Flags a full redraw and field recompute, then gives the panel the drawing size net
            // of the scrollbars.
            _isNeedReDrawGridLine = true;
            _isNeedReDrawBackground = true;
            _isNeedCalcRequestList = true;
            _dataGridPanel.SetDrawingArea(_drawingWidth, _drawingHeight);
        }

        /// <summary>
        /// replot background or gridline or fixel data if neccessary
        /// </summary>
        /// <param name="needDrawFixedData"></param>
        protected void ReplotDataGrid(bool needDrawFixedData)
        {
            try
            {
                // Only one draw is queued at a time. A call made while another is still pending
                // returns, and the pending draw covers it because it reads the flags when it runs;
                // the skipped call's needDrawFixedData is not used. Background and grid lines
                // redraw only when flagged, and clear their flags; the data always redraws.
                if (_pushUIOperation != null && _pushUIOperation.Status == DispatcherOperationStatus.Pending)
                {
                    return;
                }
                _pushUIOperation = Dispatcher.InvokeAsync(() =>
                {
                    if (_isNeedReDrawBackground)
                    {
                        _isNeedReDrawBackground = false;
                        _dataGridPanel.ReplotBackgroundVisual();
                    }

                    if (_isNeedReDrawGridLine)
                    {
                        _isNeedReDrawGridLine = false;
                        _dataGridPanel.ReplotGridLines(needDrawFixedData);
                    }
                    _dataGridPanel.ReplotDataVisual();
                });
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "SecurityPaintWidget.ReplotDataGrid", "SecurityPaintWidget.ReplotDataGrid error:" + e.ToString());
            }
        }

        /// <summary>
        /// The last queued draw, checked by ReplotDataGrid to collapse bursts.
        /// </summary>
        DispatcherOperation? _pushUIOperation;

        /// <summary>
        /// make sure arrange required display requeste, clear other. clear previous drag effect
        /// </summary>
        protected void DragGridColumn(ColumnArgs args)
        {
            // Every fixed flag is cleared first. During a drag, the frozen count is saved and set
            // to 0 so every column scrolls. On finish, the count is restored when the grid is
            // scrolled, and the column order, fixed flags and FixedWidth are rebuilt. Hidden
            // columns keep an order slot but get no fixed flag.
            foreach (KeyValuePair<Field, RelatedQuotationDefinition> definition in _dataProvider.ColumnDefinitions)
            {
                _dataProvider.ColumnBelongFixed[definition.Key.FieldID] = false;
            }
            PushStop();
            _isNeedCalcRequestList = true;
            _isNeedReDrawGridLine = true;
            if (args.DragFinished)
            {
                if (_dataProvider.HorizontalOffset > 0)
                {
                    FrozenColumnCount = _tempFrozenColumnNumber;
                }
                _dataGridPanel.FixedWidth = 0;
                _dataProvider.DisplayedColumnOrder.Clear();
                _dataProvider.ColumnBelongFixed.Clear();
                int orderPos = 0;
                int count = 0;
                int visibleCount = _dataProvider.HeaderOrderedColumns.Count(f => !_dataProvider.HiddenHeaderColumns.Contains(f.FieldID));
                foreach (Field itemField in _dataProvider.HeaderOrderedColumns)
                {
                    CellDataModel cellData = new CellDataModel(itemField, null)
                    {
                        DisplayText = itemField.DisplayName
                    };
                    _dataProvider.DisplayedColumnOrder.Add(orderPos, cellData);
                    if (!_dataProvider.HiddenHeaderColumns.Contains(itemField.FieldID))
                    {
                        // Frozen from the left means the first N visible columns; otherwise the
                        // last N visible columns.
                        if ((_dataProvider.IsFrozenFromLeft && count < _dataProvider.FrozenColumnCount) || (!_dataProvider.IsFrozenFromLeft && count >= visibleCount - _dataProvider.FrozenColumnCount))
                        {
                            _dataProvider.ColumnBelongFixed.Add(itemField.FieldID, true);
                            _dataGridPanel.FixedWidth += _dataProvider.ColumnDefinitions[itemField].width;
                        }
                        else
                        {
                            _dataProvider.ColumnBelongFixed.Add(itemField.FieldID, false);
                        }
                        count++;
                    }
                    orderPos++;
                }
            }
            else
            {
                _tempFrozenColumnNumber = FrozenColumnCount;
                FrozenColumnCount = 0;
                _dataGridPanel.FixedWidth = 0;
            }
            SetDrawingArea();
            _ = RequestDisplayedDataAsync(DisplayedSecurities, RequestFields);
        }

        /// <summary>
        /// apply a dragged column width, update scroll range and save the scheme
        /// </summary>
        protected void SetGridColumnWidth(ColumnArgs args)
        {
            // A pending retry is stopped so it does not reload while widths change.
            _requestAgaintimer?.Stop();
            // For example, 80 to 100 gives +20, added to TotalWidth and, for a frozen column, to
            // FixedWidth.
            int widthOffset = args.ColumnWidth - _dataProvider.ColumnDefinitions[args.Field].width;
            _dataProvider.ColumnDefinitions[args.Field].width = args.ColumnWidth;
            _dataGridPanel.TotalWidth += widthOffset;
            // Floating is switched off while the range is set, so SetScrollBarVisibility can show
            // a docked bar when needed; the old value is then restored.
            bool isFloatHorizontalScrollbar = IsFloatHorizontalScrollbar;
            IsFloatHorizontalScrollbar = false;
            SetScrollbarMaxValue(_dataGridPanel.TotalWidth, true);
            IsFloatHorizontalScrollbar = isFloatHorizontalScrollbar;
            _isNeedReDrawGridLine = true;
            if (_dataProvider.ColumnBelongFixed.TryGetValue(args.Field.FieldID, out bool isFixed))
            {
                if (isFixed)
                {
                    _dataGridPanel.FixedWidth += widthOffset;
                    SetDrawingArea();
                    ReplotDataGrid(true);
                }
                else
                {
                    ReplotDataGrid(false);
                }
            }
            // The zero column and boards that BoardTypeExtension marks to ignore are not saved.
            if (args.Field.Equals(QuoteFields.zero))
            {
                return;
            }
            if (_dataProvider.ColumnDefinitions.TryGetValue(args.Field, out RelatedQuotationDefinition definition) && !BoardTypeExtension.IsBoardIgnoreSave(MBoardType))
            {
                definition.width = args.ColumnWidth;
                SaveScheme();
            }
        }

        /// <summary>
        /// save current header order and widths after a short delay
        /// </summary>
        private void SaveScheme()
        {
            // Saves after 500 ms; a newer call cancels the waiting one. Headers are written in
            // display order with their definitions. A column without a definition is skipped, so
            // the unused slots at the end of the array stay null.
            _saveCancellationToken.Cancel();
            _saveCancellationToken = new CancellationTokenSource();
            Task.Delay(500).ContinueWith(task =>
            {
                if (_saveCancellationToken.IsCancellationRequested)
                    return;

                RelatedQuotationDefinition[] definitions = new RelatedQuotationDefinition[_dataProvider.HeaderOrderedColumns.Count];
                int index = 0;
                foreach (Field itemField in _dataProvider.HeaderOrderedColumns)
                {
                    if (_dataProvider.ColumnDefinitions.TryGetValue(itemField, out RelatedQuotationDefinition definition))
                    {
                        definitions[index] = definition;
                        index++;
                    }
                }
                list_head_scheme_manager.instance.InsertData(MBoardType, definitions, true);
            }, _saveCancellationToken.Token);
        }

        /// <summary>
        /// calculate the fields of frozen and currently visible columns
        /// </summary>
        public List<Field> GetDisplayFields(double value)
        {
            // Returns the cached _displayFields unless a recompute is flagged or fewer request
            // fields are cached than frozen columns. Frozen columns come first, each preceded by
            // its extra stop_brand field when one applies; then come scrollable columns inside the
            // visible area. Columns with FieldID 0 or below are not added.
            if (!_isNeedCalcRequestList && _requestFields.Count >= FrozenColumnCount)
            {
                return _displayFields;
            }

            List<Field> displayFields = new List<Field>();
            _isNeedCalcRequestList = false;
            double availableWidth = _dataGridPanel.ActualWidth;
            double totalWidth = 0;
            List<Field> orderedColumns = new List<Field>(_dataProvider.HeaderOrderedColumns);
            int frozenCount = Math.Min(FrozenColumnCount, orderedColumns.Count);
            // Freezing from the right moves the last frozenCount columns to the front in reverse:
            // [A,B,C,D] with 2 frozen becomes [D,C,A,B].
            if (!IsFrozenFromLeft)
            {
                for (int i = orderedColumns.Count - frozenCount; i < orderedColumns.Count; i++)
                {
                    Field frozenField = orderedColumns[i];
                    orderedColumns.Remove(frozenField);
                    orderedColumns.Insert(0, frozenField);
                }
            }

            // frozen columns
            for (int i = 0; i < frozenCount; i++)
            {
                Field frozenField = orderedColumns[i];
                if (!_dataProvider.HiddenHeaderColumns.Contains(frozenField.FieldID))
                {
                    RelatedQuotationDefinition definition = _dataProvider.ColumnDefinitions[frozenField];
                    totalWidth += definition.width;
                    if (frozenField.FieldID > 0)
                    {
                        Field extraField = GetExtraField(frozenField);
                        if (!extraField.Equals(QuoteFields.zero) && displayFields.IndexOf(extraField) < 0)
                        {
                            displayFields.Add(extraField);
                        }
                        displayFields.Add(frozenField);
                    }
                }
            }

            // scrollable columns inside the visible area
            availableWidth -= totalWidth;
            // The width of the frozen columns is taken from the available width, e.g. a 1000 px
            // panel with 300 px frozen leaves 700.
            totalWidth = 0;
            for (int i = FrozenColumnCount; i < orderedColumns.Count; i++)
            {
                Field itemField = orderedColumns[i];
                if (!_dataProvider.HiddenHeaderColumns.Contains(itemField.FieldID))
                {
                    RelatedQuotationDefinition definition = _dataProvider.ColumnDefinitions[itemField];
                    totalWidth += definition.width;
                    // Columns whose cumulative width is below the offset are scrolled out. With
                    // offset 100, 300 px available and 80 px columns: 80 is skipped, 160 to 480
                    // are kept, and 560 stops the loop because that column's left edge, at 380, is
                    // past 300.
                    if (totalWidth >= value)
                    {
                        if (totalWidth - value >= availableWidth && totalWidth - value - definition.width > availableWidth)
                        {
                            break;
                        }
                        if (itemField.FieldID > 0)
                        {
                            Field extraField = GetExtraField(itemField);
                            if (!extraField.Equals(QuoteFields.zero) && displayFields.IndexOf(extraField) < 0)
                            {
                                displayFields.Add(extraField);
                            }
                            displayFields.Add(itemField);
                        }
                    }
                }
            }
            _displayFields = new List<Field>(displayFields);
            return displayFields;
        }

        /// <summary>
        /// Adds prev_close when any display field exists. When any displayed security is a future,
        /// spot or option, it also adds pre_settlement and open if missing, even when there are no
        /// display fields.
        /// </summary>
        private List<Field> GetRequestList(double value)
        {
            if (!_isNeedCalcRequestList && _requestFields.Count >= FrozenColumnCount)
            {
                return _requestFields;
            }

            List<Field> requestFields = GetDisplayFields(value);
            if (requestFields.Count > 0)
            {
                requestFields.Add(QuoteFields.prev_close);
            }
            List<Security> securities = new List<Security>(DisplayedSecurities);
            if (securities != null)
            {
                if (securities.Any(item => item.Market.IsFutureOrSpot() || item.Market.IsOption()))
                {
                    if (!requestFields.Contains(QuoteFields.pre_settlement))
                    {
                        requestFields.Add(QuoteFields.pre_settlement);
                    }
                    if (!requestFields.Contains(QuoteFields.open))
                    {
                        requestFields.Add(QuoteFields.open);
                    }
                }
            }
            return requestFields;
        }

        /// <summary>
        /// Rise-percentage and latest columns using the StopBrand format also need stop_brand;
        /// QuoteFields.zero means no extra field.
        /// </summary>
        private Field GetExtraField(Field field)
        {
            if (field.Equals(QuoteFields.rise_percentage) || field.Equals(QuoteFields.latest))
            {
                if (_dataProvider.ColumnDefinitions.TryGetValue(field, out RelatedQuotationDefinition definition) && definition.m_format == FieldValueFormat.StopBrand)
                {
                    return QuoteFields.stop_brand;
                }
            }
            return QuoteFields.zero;
        }

        /// <summary>
        /// start a one-off timer to request the securities again
        /// </summary>
        protected void DoRequestAgain()
        {
            // A one-shot retry after 8000 ms, created only when none is pending;
            // RequestAgaintimer_Request stops it and clears the field.
            if (_requestAgaintimer == null)
            {
                _requestAgaintimer = new System.Timers.Timer();
                _requestAgaintimer.Elapsed += RequestAgaintimer_Request;
                _requestAgaintimer.Interval = 8000;
                _requestAgaintimer.Start();
            }
        }

        protected virtual void GetSecurities(SecuritiesRequestSource source = SecuritiesRequestSource.NotSpecified)
        {
            try
            {
                // Nothing happens while hidden. With a positive _delayTimeSpan the request waits
                // that long and a newer call cancels it; otherwise it is raised at once. Either
                // way, registered functions receive PaintGridEvent_RequestSecurities with empty
                // args.
                if (!IsVisible)
                {
                    return;
                }

                if (_delayTimeSpan > 0)
                {
                    _requestCancellationToken.Cancel();
                    _requestCancellationToken = new CancellationTokenSource();
                    Task.Delay(_delayTimeSpan).ContinueWith(task =>
                    {
                        if (!_requestCancellationToken.IsCancellationRequested)
                        {
                            RaiseNotifyCustomizedEvent(PaintGridEventType.PaintGridEvent_RequestSecurities, new RequestSecuritiesArgs());
                        }
                    }, _requestCancellationToken.Token);
                }
                else
                {
                    RaiseNotifyCustomizedEvent(PaintGridEventType.PaintGridEvent_RequestSecurities, new RequestSecuritiesArgs());
                }
            }
            catch (Exception e)
            {
                APMLogger.AddQuoteExceptionAndLocal(e, "SecurityGridWidget.GetSecurities", "");
            }
        }

        /// <summary>
        /// 颜色类更改时
        /// </summary>
        public void HandleThemeColorChanged()
        {
            // Records the theme so IsVisibleChanged can detect later changes. The redraw happens
            // now only when visible and loaded; otherwise the flags leave it for the next draw.
            _themeName = ResourcesManager.Current.ThemeName;
            _dataGridPanel.HandleThemeColorChanged();
            _isNeedReDrawBackground = true;
            _isNeedReDrawGridLine = true;
            if (this.IsVisible && this.IsLoaded)
            {
                ReplotDataGrid(true);
            }
        }
        #endregion

        #region Override Action
        #region Send Message

        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
            // A pending size change runs a full layout, which requests by itself. Otherwise pushes
            // stop and securities are requested again, except in option watch grids.
            if (_isSizeChanged)
            {
                UpdateLayoutRows();
            }
            else
            {
                PushStop();
                if (this is IOptionWatchGridInterface == false)
                {
                    GetSecurities();
                }
            }
        }

        public override void StopDataFeed()
        {
            // Stops pushes and disposes a pending retry timer.
            PushStop();
            DisposeRequestAgainTimer();
        }

        /// <summary>
        /// Unhooks, stops and disposes the request-again timer, if any, and drops it.
        /// </summary>
        private void DisposeRequestAgainTimer()
        {
            if (_requestAgaintimer != null)
            {
                _requestAgaintimer.Elapsed -= RequestAgaintimer_Request;
                _requestAgaintimer.Stop();
                _requestAgaintimer.Dispose();
                _requestAgaintimer = null;
            }
        }

        /// <summary>
        /// find target security then scroll
        /// </summary>
        public void DealLocation(KeyboardElfResultCastArgs e)
        {
            // Locating the already remembered security does nothing. Otherwise the feed stops,
            // both current and default sort become code ascending, and functions receive the
            // locate request.
            if (e.NewSecurity.Equals(this._selectedFirstSecurity))
            {
                return;
            }

            StopDataFeed();
            SetDefaultFields(QuoteFields.full_code, SortOrder.Ascending);
            RaiseNotifyCustomizedEvent(PaintGridEventType.PaintGridEvent_LocateSecurity, new LocateSecurityArgs(e));
        }

        /// <summary>
        /// set page need fields, query data required fields, cache history, set new contract option, start data flow
        /// </summary>
        public void SetGridColumnHeader(List<Field> headerFields, bool needSave, bool isUpdate)
        {
            // An empty or null header list changes nothing. Each field is matched by FieldID to
            // the board's system header definitions; fields without a match are dropped and the
            // rest keep the given order. Data is re-requested, and optionally saved, only when
            // isUpdate is true.
            if (headerFields == null || headerFields.Count == 0)
            {
                return;
            }

            PushStop();
            List<RelatedQuotationDefinition> systemHeadScheme = list_head_scheme_manager.instance.GetSystemItemsDefs(MBoardType.ToGridBoard()).ToRelatedDefinitions();
            List<RelatedQuotationDefinition> listHeadDef = new List<RelatedQuotationDefinition>();
            foreach (var field in headerFields)
            {
                var tempHead = systemHeadScheme.Find(x => x.id == (long)field.FieldID);
                if (tempHead != null)
                {
                    listHeadDef.Add(tempHead);
                }
            }
            _dataGridPanel.SetColumnFieldDefintions(listHeadDef);
            SetScrollbarMaxValue(_dataGridPanel.TotalWidth, true);

            if (isUpdate)
            {
                _isNeedCalcRequestList = true;
                _isNeedReDrawBackground = true;
                _isNeedReDrawGridLine = true;
                if (IsLoaded)
                {
                    _ = RequestDisplayedDataAsync(DisplayedSecurities, RequestFields);
                }

                if (needSave)
                {
                    SaveScheme();
                }
            }
        }

        public board_type GetBordType()
        {
            return MBoardType;
        }

        public void SetBoardType(board_type type, List<RelatedQuotationDefinition> headList)
        {
            // Uses the given header list as is; the other overload loads and adjusts the saved
            // one.
            MBoardType = type;
            _dataGridPanel.SetColumnFieldDefintions(headList);
        }

        public void SetBoardType(board_type type)
        {
            MBoardType = type;
            SetHeadList();
        }

        public void SetDefaultFields(Field field, SortOrder order)
        {
            // Sets the same field and order as both the current and the default sort.
            _dataProvider.SortField = field;
            _dataProvider.SortOrderType = order;
            _dataProvider.DefaultSortField = field;
            _dataProvider.DefaultSortOrderType = order;
        }

        /// <summary>
        /// show or hide columns, then recalculate fixed and total width
        /// </summary>
        public void SetColumnVisibility(Dictionary<Field, Visibility> fieldsVisibility)
        {
            // Updates the hidden set, then recomputes TotalWidth, FixedWidth and fixed flags with
            // the same freeze rule as DragGridColumn. Hidden columns add no width and keep their
            // previous fixed flag.
            foreach (KeyValuePair<Field, Visibility> fieldVisibility in fieldsVisibility)
            {
                if (fieldVisibility.Value == Visibility.Visible)
                {
                    if (_dataProvider.HiddenHeaderColumns.Contains(fieldVisibility.Key.FieldID))
                    {
                        _dataProvider.HiddenHeaderColumns.Remove(fieldVisibility.Key.FieldID);
                    }
                }
                else if (!_dataProvider.HiddenHeaderColumns.Contains(fieldVisibility.Key.FieldID))
                {
                    _dataProvider.HiddenHeaderColumns.Add(fieldVisibility.Key.FieldID);
                }
            }

            _dataGridPanel.TotalWidth = 0;
            _dataGridPanel.FixedWidth = 0;
            int count = 0;
            int visibleCount = _dataProvider.HeaderOrderedColumns.Count(f => !_dataProvider.HiddenHeaderColumns.Contains(f.FieldID));
            foreach (Field itemField in _dataProvider.HeaderOrderedColumns)
            {
                if (!_dataProvider.HiddenHeaderColumns.Contains(itemField.FieldID))
                {
                    if ((_dataProvider.IsFrozenFromLeft && count < _dataProvider.FrozenColumnCount) || (!_dataProvider.IsFrozenFromLeft && count >= visibleCount - _dataProvider.FrozenColumnCount))
                    {
                        _dataGridPanel.FixedWidth += _dataProvider.ColumnDefinitions[itemField].width;
                        _dataProvider.ColumnBelongFixed[itemField.FieldID] = true;
                    }
                    else
                    {
                        _dataProvider.ColumnBelongFixed[itemField.FieldID] = false;
                    }
                    _dataGridPanel.TotalWidth += _dataProvider.ColumnDefinitions[itemField].width;
                    count++;
                }
            }
            SetDrawingArea();
            if (IsLoaded)
            {
                _ = RequestDisplayedDataAsync(DisplayedSecurities, RequestFields);
            }
        }
        #endregion
        #region Selection
        public void SetSelectedSecurity(Security security, int index = -1)
        {
            // An index of -1 means look the security up. When the security is found, the panel
            // selects that row and _selectedIndex is updated. Otherwise the security is only
            // remembered, so CheckSelectedSecurity can select it once a list containing it
            // arrives; a null or bad argument is remembered as is.
            if (DisplayedSecurities != null && DisplayedSecurities.Count > 0 && !Security.IsNullOrBad(security))
            {
                index = index == -1 ? DisplayedSecurities.IndexOf(security) : index;
                if (index >= 0)
                {
                    _dataGridPanel.SetSelectedRowIndex(index, true);
                    _selectedIndex = index;
                    return;
                }
            }
            _selectedFirstSecurity = security;
        }

        public void ClearSelection()
        {
            // Forgets the selection, resets the index to the first row and clears the panel's
            // highlight.
            _selectedFirstSecurity = Security.BadSecurity;
            _selectedIndex = 0;
            _dataGridPanel.ClearSelectedColor();
        }

        /// <summary>
        /// Clears the choice; the next list chooses its first row once (a new sort starts from the top).
        /// </summary>
        public void NeedAutoSelectWhenDataLoaded()
        {
            ClearSelection();
            AutoSelectedOnlyOnce = true;
            _selectionEnable = true;
        }
        #endregion

        #region SecurityGrid NotifyEvent

        public void OutSetLocalSecurities(List<Security> securities)
        {
            // Goes through DefaultLocalSecurities, which sets both the default and the current
            // local list; InnerSetLocalSecurities sets only the current one.
            DefaultLocalSecurities = securities;
        }

        public void InnerSetLocalSecurities(List<Security> securities)
        {
            LocalSecurities = securities;
        }

        #endregion

        #endregion

        public override void Dispose()
        {
            // Stops pushes and drops cells before unhooking. An event source keeps its handlers'
            // targets reachable, so the global and replay subscriptions are removed. Context menu
            // items that are IDisposable are disposed, and the retry timer is released.
            PushStop();
            EmptyGridData();

            ConsoleEvents.RiseTypeChanged -= OnRiseTypeChangedAsync;
            NotifyCommands.Instance.SystemSettingsChanged -= OnSystemSettingsChanged;
            NewProtocol.PositionStock.PositionChanged -= OnPositionChanged;
            if (this.ContextMenu != null && this.ContextMenu.Items != null)
            {
                foreach (var Item in this.ContextMenu.Items)
                {
                    if (Item is System.IDisposable disposable)
                        disposable.Dispose();
                }
            }
            this.ContextMenu?.Items?.Clear();
            this.ContextMenu = null;
            DisposeRequestAgainTimer();
            QuoteReplayManager.UnsubscribeEnterReplayEvent(_ownWindowId, this.HandleQuoteReplayBehaviorEvent);

            base.Dispose();
        }
    }
}
