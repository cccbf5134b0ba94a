/*
 * Shows a list of securities in a custom-drawn grid and keeps its cells filled with live quote
 * data. The widget raises RequestDisplayedSecurityEvent to its registered function components to
 * ask for the visible slice of securities. Setting DisplayedSecurities then makes
 * RequestDisplayedDataAsync fetch realtime, wencai and industry data in parallel, merge it, write
 * it into the cell models of the shared GridDataProvider, redraw the grid and open push
 * subscriptions whose replies redraw only the rows that changed. Scroll bars, the mouse wheel and
 * hot keys move OrderBegin or HorizontalOffset in the provider and then ask for the slice again
 * through short cancellable delays. Redraws are queued on the dispatcher and tracked as one
 * pending operation. PushStop has to run before the list or the columns change, so that push jobs
 * and subscriptions still in flight for the old state are dropped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Flight.API;
using Flight.Base;
using Weldalio.Api.Quotes;
using Weldalio.CompositeControl;
using Weldalio.CompositeControl.OptionControl;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Interface;
using Weldalio.Interface.Rpc;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.QuoteReplay;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Util;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Timer = System.Timers.Timer;

namespace Weldalio.DataVisualization
{
	/// <summary>
	/// 支持获取行情的证券列表面板
	/// </summary>
	public class SecurityPaintGridBaseWidget : Widget, ISecurityGrid, ISecuritySettable, ISecurityGridSelectionInterface,
		ISecurityGridViewInterface, ISecurityGridScrollBar, ISecurityGridEventNotifier, IBoardTypeSettable, IDisposable,
		INewThemeColorChangedInterface, IHotKeyboardGlobal, ISecondCastGroup, IPaintGridBusinessConfig, IChangeCodeNotify
	{
		#region 事件&属性

		/// <summary>
		///  使用PreviewKeyDown的快捷键
		/// </summary>
		public Action<HotkeyEnum, object, KeyEventArgs> PreviewKeyDownAction { get; set; }

		public Action<HotkeyEnum, object, KeyEventArgs> KeyDownAction { get; set; }

		/// <summary>
		/// Raised from the SelectedSecuritiesEvent branch of OnNotifyHostEvent, and only when
		/// CurrentSecurityGridConfig is set and the chosen security is valid.
		/// </summary>
		public event System.EventHandler SecuritySelectionChanged;
		/// <summary>
		/// When this event has subscribers, the request-again timer invokes it in place of the
		/// default RaiseComponentRequestSecurities call.
		/// </summary>
		public event EventHandler RequestAgaintimerRequest;
		/// <summary>
		/// Invoked with the selected security when the selection moves to a different security, and
		/// on every mouse press inside the widget.
		/// </summary>
		public event SendSecurityInfoMessage SendProcessMessage;

		public PaintGridConfig CurrentSecurityGridConfig { get; set; }

		public string DisplayName { get; set; }

		/// <summary>
		/// Kept locally and copied to the provider on every set. DragGridColumn sets it to 0 while
		/// a column is dragged and saves the old value in _tempFrozenColumnNumber.
		/// </summary>
		public int FrozenColumnCount
		{
			get => _frozenColumnCount;
			set
			{
				_frozenColumnCount = value;
				_dataProvider.FrozenColumnCount = value;
			}
		}

		public bool GridHeaderIsHide
		{
			get { return _gridHeaderIsHide; }
			set
			{
				_gridHeaderIsHide = value;
				_dataProvider.GridHeaderIsHide = value;
			}
		}

		public int GridHeaderHeight
		{
			get { return _gridHeaderHeight; }
			set
			{
				_gridHeaderHeight = value;
				_dataProvider.SetGridHeaderHeight(value);
			}
		}

		public double RowHeight
		{
			get { return _rowHeight; }
			set
			{
				_rowHeight = value;
				_dataProvider.CustomRowHeight = value;
			}
		}

		// 全量的数据数量 用于信息拉取
		public int AllRowsCount
		{
			// Returns 0 while the displayed list is empty, even if the provider still holds the
			// count of an earlier list. Otherwise it returns TotalCount, which the vertical branch
			// of SetScrollbarMaxValue sets to the size of the local list.
			get { return DisplayedSecurities.Count == 0 ? 0 : _dataProvider.TotalCount; }
		}

		public bool ColumnWidthChangeable
		{
			get { return _columnWidthChangable; }
			set
			{
				_columnWidthChangable = value;
				_dataProvider.ColumnWidthChangeable = value;
			}
		}

		public bool ColumnDraggable
		{
			get { return _columnDraggable; }
			set
			{
				_columnDraggable = value;
				_dataProvider.ColumnDraggable = value;
			}
		}

		public bool RowDraggable
		{
			get { return _isRowDraggable; }
			set
			{
				_isRowDraggable = value;
				_dataProvider.RowDraggable = value;
			}
		}

		public bool ColumnSortable
		{
			get { return _columnSortable; }
			set
			{
				_columnSortable = value;
				_dataProvider.ColumnSortable = value;
			}
		}

		/// <summary>
		/// Besides showing or hiding the bar, this also turns mouse wheel handling on or off and
		/// decides whether _drawingWidth reserves 12 pixels for the bar.
		/// </summary>
		public bool VerticalScrollbarIsVisible
		{
			get => _verticalScrollbarIsVisible;
			set
			{
				_verticalScrollbarIsVisible = value;
				SetScrollBarVisibility(value, false);
			}
		}

		/// <summary>
		/// When true, the horizontal bar is shown only while the mouse is over the widget, and
		/// _drawingHeight keeps no room for it.
		/// </summary>
		public bool IsFloatHorizontalScrollbar { get; set; }

		public bool HorizontalScrollbarIsVisible
		{
			get => _horizontalScrollbarIsVisible;
			set
			{
				_horizontalScrollbarIsVisible = value;
				SetScrollBarVisibility(value, true);
			}
		}

		public bool IsDrawGridHeaderLines { get; set; } = true;

		public bool IsDrawGridDataLines { get; set; } = true;

		public bool IsLeftRightHotKeyEnable { get; set; } = true;

		/// <summary>
		/// StartDataFeed and RequestBlockSecurities copy this into _needAutoSelectWhenDataLoaded,
		/// so it takes effect on the next completed data load.
		/// </summary>
		public bool AutoSelectedFirstSecurity { get; set; } = true;

		/// <summary>
		/// Reset to false by ResetAutoSelectFlags after an auto-selection has run.
		/// </summary>
		public bool AutoSelectedOnlyOnce { get; set; } = false;

		/// <summary>
		/// Stays BadBlock until RequestBlockSecurities assigns a block, which it does only when the
		/// config allows modifying the block. Row dragging, the delete hot key, the cast to
		/// Hotnametext and the count label all branch on this value.
		/// </summary>
		public Block GridBlock { get; set; } = Block.BadBlock;
		protected WidgetGroup _secondCastGroup = WidgetGroups.Standalone;

		public List<Security> SelectedSecurities => _dataProvider.SelectedSecurities;

		public Security security { get; set; }

		public HashSet<int> CurrentFilterTagIndexSet { get; set; } = [0];
		private List<Field> _requestFields = [];
		/// <summary>
		/// When the drawing panel is wider than 100 pixels, the list is rebuilt from the columns
		/// visible at the current horizontal offset; GetRequestList returns its cached list unless
		/// _isNeedCalcRequestList is set. A narrow panel that is also hidden, with
		/// ShouldRequestWhenInvisible on, falls back to the latest price only. In every other case
		/// the last list is returned, and that list is empty before the first layout, so
		/// RequestDisplayedDataAsync then returns without a request.
		/// </summary>
		protected List<Field> RequestFields
		{
			get
			{
				if (this._dataGridPanel.ActualWidth > 100)
				{
					this._requestFields = this.GetRequestList(this._dataProvider.HorizontalOffset);
				}
				else
				{
					if (!this.IsVisible)
					{
						if (this.CurrentSecurityGridConfig?.ShouldRequestWhenInvisible ?? false)
						{
							this._requestFields = _optionAnalyseReqFeild;
						}
					}
				}
				return this._requestFields;
			}
		}

		private List<Field> _displayFields = [];

		private List<Security> _displayedSecurities = [];

		/// <summary>
		/// The setter stops pushes and clears the selection and row order. It then either clears
		/// the grid, for a null or empty list, or points DisplayedDataOrder at the same list
		/// instance. Because of that shared instance, DisplayedDataOrder.IndexOf in the push and
		/// option paths gives the same row index as DisplayedSecurities.IndexOf.
		/// </summary>
		public virtual List<Security> DisplayedSecurities
		{
			get => this._displayedSecurities;
			set
			{
				// PushStop bumps the subscription version, so a DoSubscribe still waiting for the
				// old list throws its jobs away instead of attaching them.
				PushStop();
				this._displayedSecurities = value;

				_dataProvider.SelectedSecurities.Clear();
				_dataProvider.DisplayedDataOrder.Clear();

				if (value == null || value.Count == 0)
				{
					// 清空数据显示
					this.EmptyGridData();
					RecycleAllVisuals();
					return;
				}

				// 同时设置UI显示和数据排序顺序
				_dataProvider.DisplayedDataOrder = DisplayedSecurities;

				// The request is not awaited. The setter returns at once, and the grid is redrawn
				// only when RequestDisplayedDataAsync finishes with the data.
				this.RequestDisplayedDataAsync(value, this.RequestFields);
			}
		}

		private List<Security> _localSecurities = [];

		/// <summary>
		/// Set only through OutSetLocalSecurities. The setter clears all cached cell data, sizes
		/// the vertical scroll range to the full count, and then asks the function components for
		/// the visible slice. A null or empty list is turned into an empty DisplayedSecurities,
		/// which also recycles the visuals.
		/// </summary>
		public virtual List<Security> LocalSecurities
		{
			get => this._localSecurities;
			private set
			{
				PushStop();
				this._localSecurities = value;
				EmptyGridData();
				if (value == null || value.Count <= 0)
				{
					this.DisplayedSecurities = new List<Security>();
					return;
				}

				// UpdateLayoutRows does nothing while the widget is hidden, so a hidden grid that
				// still requests data takes its row count from the whole list.
				if (!this.IsVisible)
				{
					if (this.CurrentSecurityGridConfig?.ShouldRequestWhenInvisible ?? false)
					{
						this._dataProvider.RowCount = value.Count;
					}
				}

				this.SetScrollbarMaxValue(value.Count, false);
				this.RaiseComponentRequestSecurities();
			}
		}

		public List<Market> LocalMarkets { get; set; }

		public WidgetGroup SecondCastGroup { get => _secondCastGroup; set => _secondCastGroup = value; }

		public override bool isLogicSealMember { get; set; }

		public bool isNeedCalcRequestRist { get; set; }
		protected DataGridDrawingPanel _dataGridPanel;
		private ScrollBar _verticalScrollBar = new ScrollBar();
		private ScrollBar _horizontalScrollBar = new ScrollBar();

		protected GridDataProvider _dataProvider = new GridDataProvider();

		public string WindowId { get; set; }

		public Field SortField { get => _dataProvider.SortField; }

		public RealtimeReplyData ExtraRealtimeData { get; set; }

		public HashSet<Field> ForbidSortFields
		{
			get => _forbidSortFields;
			set
			{
				_forbidSortFields = value;
				_dataProvider.ForbidSortFields = _forbidSortFields;
			}
		}

		private static readonly Debouncer _debouncer = new();
		/// <summary>
		/// Set on mouse down so that the first ValueChanged after a press takes the full request
		/// path. Later changes during the same drag only repaint the data columns.
		/// </summary>
		private bool _isScrollBarDownFirstChange = false;
		private bool _isHorizontalScrollBarDownFirstChange = false;
		private bool _isVerticalScrollDragging = false;

		// 是否纯数据字段
		private bool _isSecurityPriceLimit = true;
		/// <summary>
		/// Grid lines are redrawn on the next full or row redraw when lines were never drawn or a
		/// change has set _isNeedReplotGridLine. Layout, column, header and theme changes set it to
		/// true, and the background refresh sets it to false before it redraws the highlights.
		/// </summary>
		private bool _isPlotedGridLine = false;
		private bool _isNeedReplotGridLine = true;
		/// <summary>
		/// Keeps the frozen column count while a column drag sets FrozenColumnCount to 0, so it can
		/// be restored when the drag ends.
		/// </summary>
		private int _tempFrozenColumnNumber = 0;

		protected Dictionary<Security, Dictionary<Field, object>> _securityFieldDataCache = new();
		/// <summary>
		/// Ticks every 300 ms to fade the price-change highlights. DoSubscribe starts it and
		/// PushStop stops it, so it runs only while a push subscription is active.
		/// </summary>
		private Timer _backgroundRefreshTimer { get; } = new()
		{
			Interval = 300
		};

		/// <summary>
		/// DoRequestAgain creates it lazily with an 8-second interval. It acts once, because
		/// RequestAgaintimer_Request stops it and sets it to null on the first tick.
		/// </summary>
		protected Timer? _requestAgaintimer; //再次请求行情的定时器

		/// <summary>
		/// Re-requests the option sensitivity fields every 30 seconds, because GetPushFields leaves
		/// them out of the push subscription. It starts and stops together with the subscription.
		/// </summary>
		private Timer _requestOptionArgTimer = new()
		{
			Interval = 30000
		};

		/// <summary>
		/// Each call to RaiseComponentRequestSecurities cancels the previous source and makes a new
		/// one. Only the last call within DelayTimeSpan therefore reaches the function components.
		/// </summary>
		protected CancellationTokenSource _requestCancellationToken = new(); //为了防止来回切换快速请求多次行情

		/// <summary>
		/// Holds the most recently queued dispatcher redraw, so that a newer redraw of the same
		/// kind can abort it before it runs.
		/// </summary>
		private DispatcherOperation? _pushUIOperation;

		/// <summary>
		/// UpdateSecurityFieldValue can run on request continuations that use
		/// ConfigureAwait(false), on timer threads and in push callbacks. Writes to the cell models
		/// are therefore taken under this write lock.
		/// </summary>
		private readonly ReaderWriterLockSlim _dataUpdateLock = new();
		/// <summary>
		/// The fields of the last accepted subscription. Push replies are parsed against them, and
		/// UpdateFuturesBasisData checks them to see whether the basis column was subscribed.
		/// </summary>
		protected HashSet<QuoteField> _subscribeFieldSets = new();
		/// <summary>
		/// Shared by the mouse wheel handler and RaiseComponentRequestSecuritiesWithThrottle, so a
		/// new scroll of either kind cancels a delayed request still waiting from the other.
		/// </summary>
		private CancellationTokenSource _scrollThrottleCancellationToken = new CancellationTokenSource();

		/// <summary>
		/// Maps each security to the time its latest price last changed. It is locked on itself
		/// because UpdateCellData writes to it and the 300 ms timer thread reads and prunes it.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<Security, DateTime> _backgroundCheckList = [];
		private List<DataPushJob> _pushJobs = [];
		/// <summary>
		/// PushStop increments this. DoSubscribe reads it before awaiting the subscription and
		/// compares it afterwards to find out whether a stop happened in between.
		/// </summary>
		private int _pushSubscribeVersion;

		/// <summary>
		/// 对某些特殊市场不需要重新请求行情列表
		/// </summary>
		protected bool _isNeedCalcRequestList = true;
		
		private readonly object _pushStopLocker = new();
		/// <summary>
		/// Becomes 0 after the first successful data load. From then on
		/// RaiseComponentRequestSecurities raises the request at once instead of waiting.
		/// </summary>
		protected int DelayTimeSpan { get; set; } = 200; //主要用于点击行情页跳转后，快速切换tag或市场，延迟200ms在发起行情请求

		/// <summary>
		/// The security the user last selected or located. RestorePreviousSelection and
		/// CheckSelectedSecurity select it again when it reappears in a later page of data.
		/// </summary>
		protected Security _selectedFirstSecurity = Security.BadSecurity;
		private bool _selectionEnable = true;

		/// <summary>
		/// Records which kind of redraw _pushUIOperation holds. AbortPushUIOperation aborts only a
		/// pending operation of the same kind; one of another kind stays queued and runs, and only
		/// the tracked reference is replaced.
		/// </summary>
		private enum PendingReplotType { None, DataGrid, SpecificRows, Background }
		private PendingReplotType _pendingReplotType = PendingReplotType.None;
		/// <summary>
		/// Row indexes collected from several calls to ReplotSpecificRows are drawn together by the
		/// single queued row redraw. Access is locked because callers run on different threads.
		/// </summary>
		private readonly HashSet<int> _pendingReplotRows = new();

		/// <summary>
		/// One multicast handler per event type. RaiseNotifyCustomizedEvent invokes it, and
		/// RegisterFunction and UnregisterFunction add and remove each function's callback.
		/// </summary>
		private readonly Dictionary<PaintGridEventType, GridNotifyEventHandler> _eventHandlerDic = new Dictionary<PaintGridEventType, GridNotifyEventHandler>();
		/// <summary>
		/// Remembers which events each function was hooked to, so that UnregisterFunction can
		/// remove exactly those handlers.
		/// </summary>
		private readonly Dictionary<IPaintGridFunction, HashSet<PaintGridEventType>> _functionEventMap = new Dictionary<IPaintGridFunction, HashSet<PaintGridEventType>>();
		private HashSet<Field> _forbidSortFields;

		private bool _gridFocused;
		private bool _gridHeaderIsHide;
		private int _gridHeaderHeight = 23;
		private double _rowHeight;
		private bool _isRowDraggable;
		private int _frozenColumnCount = 5;
		private bool _columnWidthChangable = true;
		private bool _columnDraggable = true;                       // 是否可以拖曳列来排序
		private bool _columnSortable = true;                        // 是否可以按表头排序
		private bool _verticalScrollbarIsVisible = true;
		private bool _horizontalScrollbarIsVisible = true;
		private string _themeName;

		private bool _isSizeChanged = false;
		// 通过板块资金流向界面打开的行情列表
		private board_type _mBoardType = 0;
		/// <summary>
		/// An index into DisplayedSecurities, the current page, not into the full list. -1 means no
		/// selection.
		/// </summary>
		protected int _selectedIndex;
		/// <summary>
		/// When set, the next completed data load runs ExecuteAutoSelection instead of
		/// RestorePreviousSelection, and then the flag is cleared.
		/// </summary>
		private bool _needAutoSelectWhenDataLoaded;

		private const string SAVE_SCHEME_KEY = "SecurityPaintGridBaseWidget_SaveScheme";
		protected string _ownWindowId;

		/// <summary>
		/// Builds the visual tree: a DockPanel with the horizontal bar at the bottom, the vertical
		/// bar on the right and the drawing container filling the rest. It hooks the input and
		/// timer handlers and subscribes to application services. Dispose removes each of these
		/// service subscriptions, so any subscription added here needs a matching removal there.
		/// </summary>
		public SecurityPaintGridBaseWidget()
		{
			// Without the one-screen scroll setting, one wheel step moves the page by the system's
			// wheel line count.
			_dataProvider.StepCount = Helpers.GetSystemScrollWheelLength();
			Grid container = new Grid();
			this._dataGridPanel = new DataGridDrawingPanel(this._dataProvider, container);
			this._dataGridPanel.DrawingPanelNotifyHostEvent += OnNotifyHostEvent;

			DockPanel dpContent = new DockPanel();
			container.Children.Add(this._dataGridPanel);
			dpContent.Children.Add(this._horizontalScrollBar);
			dpContent.Children.Add(this._verticalScrollBar);
			// The container is added last because a DockPanel gives its last child the remaining
			// space. The Z-index values below keep both scroll bars drawn above the grid.
			dpContent.Children.Add(container);
			DockPanel.SetDock(this._horizontalScrollBar, Dock.Bottom);
			DockPanel.SetDock(this._verticalScrollBar, Dock.Right);
			Panel.SetZIndex(this._horizontalScrollBar, 99);
			Panel.SetZIndex(this._verticalScrollBar, 99);
			Panel.SetZIndex(container, 1);
			this.Child = dpContent;
			this.Focusable = true;

			this.InitVerticalScrollBar();
			this.InitHorizontalScrollBar();

			this.SizeChanged += SecurityPaintGirdWidget_SizeChanged;
			this.Loaded += SecurityPaintGirdWidget_Loaded;
			this.IsVisibleChanged += SecurityPaintGirdWidget_IsVisibleChanged;
			this.PreviewKeyDownAction += PreviewKeyDownHandler;
			this.PreviewKeyDown += SecurityPaintGridBaseWidget_PreviewKeyDown;
			this._dataGridPanel.MouseWheel += SecurityPaintGirdWidget_MouseWheel;
			this.MouseDown += SecurityPaintGridBaseWidget_MouseDown;
			this.MouseEnter += SecurityPaintGridBaseWidget_MouseEnter;
			this.MouseLeave += SecurityPaintGirdWidget_MouseLeave;
			this.IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;
			_backgroundRefreshTimer.Elapsed += BackgroundRefreshTimer_Elapsed;
			this._requestOptionArgTimer.Elapsed += RequestOptionArgTimer_Elapsed;

			_themeName = ResourcesManager.Current.ThemeName;

			// Replay checks use _ownWindowId, which the Loaded handler sets once the widget is in
			// its window.
			WindowId = WidgetExtension.GetOwnerWindow(this).ID;
			AppService.ConfigAccessor.Subscribe<ChartShowConfig, int>(x => x.RiseAndFallMode, OnRiseTypeChangedAsync);
			AppService.GetService<IConsoleEventService>().GridHeaderUpdateEvent += OnUpdateGridHeaderAsync;
			AppService.GetService<IConsoleEventService>().SettingsApplied += OnSystemSettingApplied;
			AppService.GetService<ITradeCallerManagerService>().TraderChanged += TradeCallerManager_TraderChanged;
			AppService.GetService<IConsoleEventService>().SystemSettingsChanged += OnSystemSettingsChanged;
			AppService.GetService<IPositionStock>().PositionChanged += OnPositionChanged;
			AppService.GetService<ISelfStockFun>().SelfStockChanged += SelfStockChanged;
			AppService.GetService<ISelfStockFun>().MarkChanged += MarkChanged;
		}
		#endregion

		#region Public Method

		/// <summary>
		/// Routed through OnNotifyHostEvent, so the selection is recorded before the event reaches
		/// the function components.
		/// </summary>
		public void GotoQuotationPage()
		{
			OnNotifyHostEvent(PaintGridEventType.EnterQuotationPageEvent, this, new QuotationPageSecurityArgs(_selectedFirstSecurity));
		}

		public board_type GetBordType()
		{
			return _mBoardType;
		}

		private List<RelatedQuotationDefinition> _outDefineHeaderList;

		/// <summary>
		/// A non-empty outside list replaces the board's saved scheme in SetHeaderList. It takes
		/// effect only on the next SetHeaderList call, for example from StartDataFeed.
		/// </summary>
		public void SetBoardType(board_type type, List<RelatedQuotationDefinition> headerList)
		{
			this.SetBoardType(type);
			this._outDefineHeaderList = headerList;
		}

		public void SetBoardType(board_type type)
		{
			this._mBoardType = type;
		}

		/// <summary>
		/// Sets both the current sort and the default sort. OnRiseTypeChangedAsync later adjusts
		/// both of them to the rise and fall mode.
		/// </summary>
		public void SetDefaultFields(Field field, SortOrder order)
		{
			this._dataProvider.SortField = field;
			this._dataProvider.SortOrderType = order;
			this._dataProvider.DefaultSortField = field;
			this._dataProvider.DefaultSortOrderType = order;
		}
		#endregion

		#region ThemeChange Handle

		/// <summary>
		/// IsVisibleChanged also calls this when the theme name has changed while the grid was
		/// hidden, so a hidden grid catches up when it is shown again.
		/// </summary>
		public void HandleThemeColorChanged()
		{
			this._themeName = ResourcesManager.Current.ThemeName;
			this._dataGridPanel.HandleThemeColorChanged();

			this._isNeedReplotGridLine = true;
			if (this.IsVisible && this.IsLoaded)
			{
				this.ReplotDataGrid();
			}
		}

		#endregion

		#region ModuleModel.Widget

		public override void MarketChanged(string market)
		{

		}

		/// <summary>
		/// After a resize, UpdateLayoutRows recalculates rows and requests data itself, so the
		/// plain stop-and-request path runs only when the size has not changed.
		/// </summary>
		public override void StartDataFeed()
		{
			this.SetHeaderList();
			this._needAutoSelectWhenDataLoaded = this.AutoSelectedFirstSecurity;
			if (this._isSizeChanged)
			{
				this.UpdateLayoutRows();
				return;
			}
			PushStop();
			this.RaiseComponentRequestSecurities();
		}

		/// <summary>
		/// Stops pushes and their timers and drops any pending request-again timer, so a stopped
		/// grid does not request data again by itself.
		/// </summary>
		public override void StopDataFeed()
		{
			this.PushStop();
			this.DisposeRequestAgainTimer();
		}

		/// <summary>
		/// Unhooks, stops and disposes the request-again timer, if any, and drops it.
		/// </summary>
		private void DisposeRequestAgainTimer()
		{
			if (this._requestAgaintimer != null)
			{
				this._requestAgaintimer.Elapsed -= this.RequestAgaintimer_Request;
				this._requestAgaintimer.Stop();
				this._requestAgaintimer.Dispose();
				this._requestAgaintimer = null;
			}
		}
		#endregion

		#region ISecurityGridViewInterface
		/// <summary>
		/// 对所有冲击关联
		/// </summary>
		/// <param name="e"></param>
		public void DealLocation(KeyboardElfResultCastArgs e)
		{
			// 如果是自己发的信息 则只用更新特征信息
			if (e.FromType == WhereFromType.SecurityPaintGrid)
			{
				// Messages this grid cast itself only update the remembered selection. A location
				// request for the security already selected is ignored. Any other one stops the
				// feed, resets the sort to code order without sorting, and asks the function
				// components to find the security.
				this._selectedFirstSecurity = e.NewSecurity;
				return;
			}
			if (e.NewSecurity.Equals(this._selectedFirstSecurity))
			{
				return;
			}
			this.StopDataFeed();
			this.SetDefaultFields(QuoteFields.full_code, SortOrder.NoSort);
			this.RaiseNotifyCustomizedEvent(PaintGridEventType.LocateSecurityEvent, new LocateSecurityArgs(e));
		}

		#endregion

		#region ISecurityGridView interface

		/// <summary>
		/// Each given field is matched by id to the system definitions of the current board type,
		/// and fields with no match are dropped. The mapped list replaces the outside header list
		/// only if one was already set; otherwise SetHeaderList keeps reading the board's saved
		/// scheme. With isUpdate false the headers are applied without reloading data or saving.
		/// </summary>
		public void SetGridColumnHeader(List<Field> headerFields, bool needSave, bool isUpdate)
		{
			if (headerFields == null || headerFields.Count == 0)
			{
				return; //非空情况下，不支持设置空表头
			}
			this.PushStop();
			var systemHeaders = GridHeaderSchemeManager.Instance.GetSystemItemsDefs(_mBoardType);
			var items = new List<RelatedQuotationDefinition>();
			foreach (var header in headerFields)
			{
				var item = systemHeaders.Find(x => x.id == header.FieldID);
				if (item != null)
				{
					items.Add(item);
				}
			}
			if (_outDefineHeaderList != null)
			{
				_outDefineHeaderList = items;
			}
			this.SetHeaderList();
			if (!isUpdate)
				return;

			this._isNeedCalcRequestList = true;
			this._isNeedReplotGridLine = true;
			if (this.IsLoaded)
			{
				this.RequestDisplayedDataAsync(this.DisplayedSecurities, RequestFields);
			}
			if (needSave)
			{
				this.SaveScheme();
			}
		}

		/// <summary>
		/// An index of -1 means the security is looked up in the current page. If it is found, the
		/// panel row is selected. If not, the security is only remembered, and
		/// CheckSelectedSecurity selects it after a later load brings it into DisplayedSecurities,
		/// for example after a scroll.
		/// </summary>
		public void SetSelectedSecurity(Security security, int index = -1)
		{
			if (this.DisplayedSecurities != null && this.DisplayedSecurities.Count > 0 && !Security.IsNullOrBad(security))
			{
				index = index == -1 ? this.DisplayedSecurities.IndexOf(security) : index;
				if (index >= 0)
				{
					this._dataGridPanel.SetSelectedRowIndex(index, true);
					return;
				}
			}
			this._selectedFirstSecurity = security;
		}

		/// <summary>
		/// Clears the remembered security, the index and the panel highlight. After this,
		/// RestorePreviousSelection falls back to the first row on the next load.
		/// </summary>
		public void ClearSelection()
		{
			this._selectedFirstSecurity = Security.BadSecurity;
			this._selectedIndex = -1;
			this._dataGridPanel.ClearSelectedColor();
		}

		/// <summary>
		/// Makes the next completed load select the first row, or keep an existing selection that
		/// is still on the page.
		/// </summary>
		public void NeedAutoSelectWhenDataLoaded()
		{
			this.ClearSelection();
			this._needAutoSelectWhenDataLoaded = true;
			this._selectionEnable = true;
		}

		/// <summary>
		/// The flag makes the visible column list be rebuilt before the new list asks for its data.
		/// </summary>
		public void OutSetLocalSecurities(List<Security> securities)
		{
			this._isNeedCalcRequestList = true;
			this.LocalSecurities = securities;
		}

		/// <summary>
		/// A bad block is ignored. For a user-defined block, the block must still exist in the
		/// block manager, and the change handler is removed before it is added so it is registered
		/// only once. The page goes back to the top, and a fresh slice is requested.
		/// </summary>
		public void RequestBlockSecurities(Block block)
		{
			if (block.IsBad) { return; }

			this._needAutoSelectWhenDataLoaded = AutoSelectedFirstSecurity;
			this._selectionEnable = true;

			if (CurrentSecurityGridConfig.IsSupportModifyBlock)
				GridBlock = block;

			if (Weldalio.Sdk.BlockExtension.isBlockStockId(block))
			{
				if (BlockStockManager.current.GetBlockList().FirstOrDefault(a => a.id.Equals(block.id)) == null)
				{
					return;
				}
				DistributedEventBus.Instance.Unsubscribe<BlockStockSubItemChangedArg>(BloclStockChangeds);
				DistributedEventBus.Instance.Subscribe<BlockStockSubItemChangedArg>(BloclStockChangeds);
			}
			this.ResetScrollViewState();
			if (AutoSelectedFirstSecurity)
				ClearSelection();
			RaiseComponentRequestSecurities();
		}

		public void SetSmallWindowMiniPattern(bool isEnableMini)
		{
			RaiseNotifyCustomizedEvent(PaintGridEventType.SmallWindowMouseWheelEvent, new GridMouseWheelArgs(null, isEnableMini));
		}

		#endregion

		#region IPaintGridFunctionEventRegister interface
		/// <summary>
		/// Null and already registered functions are ignored. For each event the function needs,
		/// its callback is added to that event's multicast handler and recorded for later removal.
		/// Functions that report back are hooked to OnNotifyHostEvent. The function then gets the
		/// drawing panel, the shared data provider and this grid.
		/// </summary>
		public void RegisterFunction(IPaintGridFunction value)
		{
			if (value is null)
				return;

			if (_functionEventMap.ContainsKey(value))
				return;

			var events = new HashSet<PaintGridEventType>();
			if (value.NeededEvents != null)
			{
				foreach (var e in value.NeededEvents)
				{
					// `+=` on a dictionary indexer reads the key first, so a key that does not
					// exist would throw. The null entry creates the key before the handler is
					// added.
					if (!_eventHandlerDic.ContainsKey(e))
						_eventHandlerDic[e] = null;

					_eventHandlerDic[e] += value.OnNotifyCustomizedEvent;
					events.Add(e);
				}
			}
			_functionEventMap[value] = events;

			if (value.IsNeedReverseNotify)
				value.NotifyHostEvent += OnNotifyHostEvent;

			value.Containers = this._dataGridPanel;
			value.DataProvider = this._dataProvider;
			value.SecurityGrid = this;
		}

		/// <summary>
		/// Keys left with no handlers are removed, so RaiseNotifyCustomizedEvent finds no entry for
		/// them. The function's references to the panel, the provider and the grid are cleared
		/// after its RemoveComponent call.
		/// </summary>
		private void UnregisterFunction(IPaintGridFunction value)
		{
			if (value is null || !_functionEventMap.ContainsKey(value))
				return;

			foreach (var e in _functionEventMap[value])
			{
				if (_eventHandlerDic.ContainsKey(e))
				{
					_eventHandlerDic[e] -= value.OnNotifyCustomizedEvent;
					if (_eventHandlerDic[e] is null)
						_eventHandlerDic.Remove(e);
				}
			}
			_functionEventMap.Remove(value);

			value.NotifyHostEvent -= OnNotifyHostEvent;
			value.RemoveComponent();
			value.Containers = null;
			value.DataProvider = null;
			value.SecurityGrid = null;
		}


		/// <summary>
		/// The handlers run at once on the calling thread. A type with no registered function does
		/// nothing.
		/// </summary>
		public void RaiseNotifyCustomizedEvent(PaintGridEventType type, DataGridBaseEventArgs e)
		{
			if (_eventHandlerDic.ContainsKey(type))
				_eventHandlerDic[type]?.Invoke(type, e);
		}

		private void UnregisterAllFunctions()
		{
			// The keys are copied first because UnregisterFunction removes entries from the map
			// during the loop.
			foreach (var function in _functionEventMap.Keys.ToList())
			{
				UnregisterFunction(function);
			}
		}
		#endregion

		#region Control Method

		/// <summary>
		/// With the one-screen setting turned off, a wheel step goes back to the system line count.
		/// Otherwise a step becomes one full page of visible rows, and it stays unchanged while the
		/// row count is still 0.
		/// </summary>
		private void OnSystemSettingApplied()
		{
			// 滚动到边界时更新到设置项
			if (personal_center.instance.GetValue("basic_set/scroll/one_screem").Equals("false"))
			{
				_dataProvider.StepCount = Helpers.GetSystemScrollWheelLength();
				return;
			}
			if (_dataProvider.RowCount > 0)
				_dataProvider.StepCount = _dataProvider.RowCount;
		}

		/// <summary>
		/// The central handler for events from the drawing panel and from functions registered for
		/// reverse notification. Cursor, save-scheme, request, replot, cell-name and row-drag
		/// events are handled here only. Drag, resize, selection, quotation-page and sort events
		/// are handled and then forwarded, and any other type is forwarded unchanged.
		/// </summary>
		protected void OnNotifyHostEvent(PaintGridEventType type, object sender, DataGridBaseEventArgs e)
		{
			if (type.Equals(PaintGridEventType.CursorChanged))
			{
				if (e is GridCursorArgs cursorArgs)
				{
					if (this.Cursor != cursorArgs.Cursor)
					{
						this.Cursor = cursorArgs.Cursor;
					}
				}
			}
			else if (type.Equals(PaintGridEventType.DragColumnEvent))
			{
				if (e is ColumnArgs args)
				{
					// While the columns are not scrolled, a drag in progress is left to the panel.
					// The grid redraws and reloads only when it is scrolled horizontally or the
					// drag has finished, and only a finished drag saves the scheme.
					if (this._dataProvider.HorizontalOffset > 0 || args.DragFinished)
					{
						// 立刻调用一次画 把窗口已经重新画一次 不等数据返回再画 防止拖某些列会有残影
						InvalidateRowColumnCache();
						this.DragGridColumn(args);
					}

					if (args.DragFinished)
					{
						SaveScheme();
					}
					this.RaiseNotifyCustomizedEvent(type, e);
				}
			}
			else if (type.Equals(PaintGridEventType.ResizeColumnEvent))
			{
				if (e is ColumnArgs args)
				{
					this.SetGridColumnWidth(args);
					this.RaiseNotifyCustomizedEvent(type, e);
				}
			}
			else if (type.Equals(PaintGridEventType.SaveGridColumnSchemeEvent))
			{
				this.SaveScheme();
			}
			else if (type.Equals(PaintGridEventType.SelectedSecuritiesEvent))
			{
				// The first selected security in the provider is the default, and non-empty event
				// args replace it. When the config allows the same security to appear more than
				// once, the index comes from the args, because IndexOf would return the first
				// duplicate. CheckCastSecurity runs even when no valid selection came out of this.
				try
				{
					Security security = null;
					if (this._dataProvider.SelectedSecurities != null && this._dataProvider.SelectedSecurities.Count > 0)
					{
						security = this._dataProvider.SelectedSecurities.FirstOrDefault();
					}
					SelectedSecuritiesArgs eventArgs = null;
					if (e is SelectedSecuritiesArgs args)
					{
						if (args.SelectedSecurities != null && args.SelectedSecurities.Count > 0)
						{
							security = args.SelectedSecurities.FirstOrDefault();
							eventArgs = args;
						}
					}
					if (this.CurrentSecurityGridConfig != null && !Security.IsNullOrBad(security))
					{
						var isSecurityChanged = this._selectedFirstSecurity != security;
						this._selectedFirstSecurity = security;
						if (this.CurrentSecurityGridConfig.IsSupportSecurityRepeatable && eventArgs != null)
						{
							this._selectedIndex = eventArgs.SelectedBeginIndex;
						}
						else
						{
							this._selectedIndex = this.DisplayedSecurities.IndexOf(security);
						}
						//判断这是一个切换品种的事件 则该发送事件了
						if (isSecurityChanged)
						{
							SendProcessMessage?.Invoke(security, null);
						}
						SecuritySelectionChanged?.Invoke(this, e);
						this.RaiseNotifyCustomizedEvent(type, e);
					}
					this.CheckCastSecurity(security);
				}
				catch (Exception ex)
				{
					APMLogger.AddQuoteExceptionAndLocal(ex, "Security paint grid security selection changed error:" + ex.ToString(), "");
				}
			}
			else if (type.Equals(PaintGridEventType.RequestDisplayedSecurityEvent))
			{
				this.RaiseComponentRequestSecurities();
			}
			else if (type.Equals(PaintGridEventType.EnterQuotationPageEvent))
			{
				if (e is QuotationPageSecurityArgs args)
				{
					this._selectedFirstSecurity = args.SelectedSecurity;
					this.RaiseNotifyCustomizedEvent(type, e);
				}
			}
			else if (type.Equals(PaintGridEventType.SortFieldEvent))
			{
				// Clicking the current sort field again, with IsChangeSortOrderType set, switches
				// between ascending and no sort; this code never sets a descending order. A
				// different field always starts ascending. For example, clicking the latest price
				// column twice gives ascending, then no sort.
				if (e is ColumnSortArgs args)
				{
					if (args.SortField.FieldID == this._dataProvider.SortField.FieldID)
					{
						this._dataProvider.SortField = args.SortField;
						if (args.IsChangeSortOrderType)
						{
							if (this._dataProvider.SortOrderType == SortOrder.NoSort)
							{
								this._dataProvider.SortOrderType = SortOrder.Assending;
							}
							else
							{
								this._dataProvider.SortOrderType = SortOrder.NoSort;
							}
						}
					}
					else
					{
						this._dataProvider.SortField = args.SortField;
						this._dataProvider.SortOrderType = SortOrder.Assending;
					}

					if (args.IsResetOrderBegin)
					{
						this._dataProvider.OrderBegin = 0;
						// Dispatcher.Invoke blocks the caller until the UI thread has moved the
						// vertical bar back to the top.
						Application.Current.Dispatcher.Invoke(() =>
						{
							this.SetScrollbarValue(0, false);
						});
					}
					this.RaiseNotifyCustomizedEvent(type, e);
				}
			}
			else if (type.Equals(PaintGridEventType.SmallWindowMouseWheelEvent))
			{
				if (e is GridMouseWheelArgs args)
				{
					// A null sender makes the wheel handler use a full page of rows as its step
					// and wrap around, when the config allows small-window grid scrolling.
					this.SecurityPaintGirdWidget_MouseWheel(null, args.CastArgs);
				}
			}
			else if (type.Equals(PaintGridEventType.ReplotDataGridEvent))
			{
				ReplotDataGrid();
			}
			else if (type.Equals(PaintGridEventType.UpdateCellNameEvent))
			{
				this.UpdateCellName(e);
			}
			else if (type.Equals(PaintGridEventType.RowDragEvent))
			{
				// In the favourites block, a drop before the target moves the security in front of
				// it, while a drop after it removes the security and inserts it behind the target.
				// Any other block is reordered through the block manager and then saved.
				if (e is RowDragArgs args)
				{
					if (GridBlock.Equals(Blocks.my_favourite))
					{
						if (args.IsMoveBefore)
						{
							AppService.GetService<ISelfStockFun>().MoveSecuritiesBefore(args.TargetSecurity, new[] { args.DraggingSecurity });
						}
						else
						{
							AppService.GetService<ISelfStockFun>().Remove(args.DraggingSecurity);
							AppService.GetService<ISelfStockFun>().MoveSecuritiesAfter(args.TargetSecurity, new[] { args.DraggingSecurity });
						}
					}
					else
					{
						if (args.IsMoveBefore)
						{
							BlockStockManager.current.MoveSecurityBefore(GridBlock.id, args.TargetSecurity, args.DraggingSecurity);
						}
						else
						{
							BlockStockManager.current.MoveSecurityAfter(GridBlock.id, args.TargetSecurity, args.DraggingSecurity);
						}
						AppService.GetService<IBlockStockFun>().SaveDoc();
					}
				}
			}
			else
			{
				this.RaiseNotifyCustomizedEvent(type, e);
			}
		}

		/// <summary>
		/// Recomputes only the name cell's foreground brush for the first selected security and
		/// redraws its row. The event is dropped when that security has no cached row, name cell or
		/// name column definition.
		/// </summary>
		private void UpdateCellName(DataGridBaseEventArgs e)
		{
			if (e is SelectedSecuritiesArgs args)
			{
				Security security = null;
				if (args.SelectedSecurities == null || args.SelectedSecurities.Count == 0)
				{
					return;
				}

				security = args.SelectedSecurities[0];
				if (Security.IsNullOrBad(security))
				{
					return;
				}
				List<int> rowIndexs = new List<int>();
				foreach (Security security1 in args.SelectedSecurities)
				{
					int rowIndex = this.DisplayedSecurities.IndexOf(security1);
					if (rowIndex >= 0)
					{
						rowIndexs.Add(rowIndex);
						break;
					}
				}
				if (rowIndexs.Count == 0)
				{
					return;
				}


				if (!_dataProvider.AllDisplayedData.TryGetValue(security, out var cellDataDict))
				{
					return;
				}
				if (!cellDataDict.TryGetValue(QuoteFields.security_name.FieldID, out var cellData))
				{
					return;
				}

				if (!_dataProvider.ColumnDefinitions.TryGetValue(QuoteFields.security_name, out var def))
				{
					return;
				}

				var foregroundBrushKey = cellData.ForegroundBrushKey;
				if (def.m_color != FieldValueColor.byValue)
				{
					foregroundBrushKey = FieldColorKeyCoverter.Convert(security, QuoteFields.security_name, [], def.m_color);
				}
				else
				{
					//使用专门机制生成string类型的brush,提高效率
					foregroundBrushKey = security_color_converter.GetSecurityColorKey(security);
				}

				// When the color rule gives no key, the name uses the favourite or plain name
				// brush, depending on whether the security is in the user's favourites.
				if (string.IsNullOrEmpty(foregroundBrushKey))
				{
					foregroundBrushKey = AppService.GetService<ISelfStockFun>().Contains(security)
						? BrushKeys.SelfSecurityName
						: BrushKeys.SecurityName;
				}

				if (!string.IsNullOrEmpty(foregroundBrushKey))
				{
					cellData.ForegroundBrushKey = foregroundBrushKey;
				}

				this.RaiseNotifyCustomizedEvent(PaintGridEventType.UpdateSecurityNameEvent, e);
				this.ReplotSpecificRows(rowIndexs);

			}
		}
		#endregion

		#region Event Handle

		/// <summary>
		/// Runs when the rise and fall mode setting changes, and only for board types whose headers
		/// are replaced by mode. A sort or default sort on any variant of rise percentage or rise
		/// amount is switched to the field for the current mode. The headers are then rebuilt, the
		/// data reloaded and the scheme saved.
		/// </summary>
		protected virtual async void OnRiseTypeChangedAsync()
		{
			try
			{
				if (!GridHeaderSchemeManager.Instance.IsNeedReplaceHeader(_mBoardType))
				{
					return;
				}
				if (_dataProvider.SortField.Equals(QuoteFields.rise_percentage_byPreClose) || _dataProvider.SortField.Equals(QuoteFields.rise_percentage_byOpen) || _dataProvider.SortField.Equals(QuoteFields.futures_rise_percentage))
				{
					_dataProvider.SortField = RiseFallModeHelper.GetRiseFallPercentField();
				}
				if (_dataProvider.SortField.Equals(QuoteFields.rise_amount_byPreClose) || _dataProvider.SortField.Equals(QuoteFields.rise_amount_byOpen) || _dataProvider.SortField.Equals(QuoteFields.futures_rise_amount))
				{
					_dataProvider.SortField = RiseFallModeHelper.GetRiseFallField();
				}
				if (_dataProvider.DefaultSortField.Equals(QuoteFields.rise_percentage_byPreClose) || _dataProvider.DefaultSortField.Equals(QuoteFields.rise_percentage_byOpen) || _dataProvider.DefaultSortField.Equals(QuoteFields.futures_rise_percentage))
				{
					_dataProvider.DefaultSortField = RiseFallModeHelper.GetRiseFallPercentField();
				}
				if (_dataProvider.DefaultSortField.Equals(QuoteFields.rise_amount_byPreClose) || _dataProvider.DefaultSortField.Equals(QuoteFields.rise_amount_byOpen) || _dataProvider.DefaultSortField.Equals(QuoteFields.futures_rise_amount))
				{
					_dataProvider.DefaultSortField = RiseFallModeHelper.GetRiseFallField();
				}
				_isNeedCalcRequestList = true;
				await UpdateHeaderAsync();
				SaveScheme();
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "Security Paint Grid OnRiseTypeChangedAsync error:" + ex.ToString(), "");
			}
		}

		/// <summary>
		/// These settings change how cells are drawn, so the data feed is restarted. The rise-down
		/// flag also forces the request list to be rebuilt, which adds or drops the upper and lower
		/// limit fields in GetRequestList.
		/// </summary>
		private void OnSystemSettingsChanged(string key)
		{
			switch (key)
			{
				case "quotation_set/flag/rise_down_flag":
					_isNeedCalcRequestList = true;
					if (_isSecurityPriceLimit)
						StartDataFeed();
					else
						StartDataFeed();
					break;
				case "quotation_set/flag/position_security_color_checked":
				case "quotation_set/flag/position_security_color":
				case "quotation_set/flag/favorite_security_color_checked":
				case "quotation_set/flag/favorite_security_color":
					StartDataFeed();
					break;
				default: break;
			}
		}

		private void OnPositionChanged()
		{
			StartDataFeed();
		}

		private void SelfStockChanged(object sender, SelfStockChangedEventArgs args)
		{
			RaiseComponentRequestSecurities();
		}

		private void MarkChanged()
		{
			RaiseComponentRequestSecurities();

		}

		/// <summary>
		/// Reloads the list only while the grid's block still exists in the block manager's list.
		/// </summary>
		private void BloclStockChangeds(BlockStockSubItemChangedArg args)
		{
			var hoyuk = BlockStockManager.current.GetBlockList().FirstOrDefault(a => a.id.Equals(GridBlock.id));
			if (hoyuk == null)
				return;
			if (GridBlock.id.Equals(hoyuk.id))
				RaiseComponentRequestSecurities();
		}

		/// <summary>
		/// Header broadcasts arrive on the caller's thread and are handled on the UI thread. Hidden
		/// grids ignore them. An empty board type with -1 applies to every grid, and the frozen
		/// count is read back from the scheme manager. Otherwise only grids with the matching board
		/// type take the given frozen count.
		/// </summary>
		private void OnUpdateGridHeaderAsync(string boardTypeStr, int frozenColumnCount)
		{
			Dispatcher.InvokeAsync(async () =>
			{
				try
				{
					if (!this.IsVisible)
					{
						return;
					}
					// 排除那些没有注册这条消息的单元格
					if (string.IsNullOrEmpty(boardTypeStr) && frozenColumnCount == -1)
					{
						this._isNeedCalcRequestList = true;
						this._isNeedReplotGridLine = true;
						GridHeaderSchemeManager.Instance.TryGetBoardFrozonCount(this._mBoardType, true, out int newCount);
						FrozenColumnCount = newCount;
						await UpdateHeaderAsync();
						return;
					}

					// 发现该类型消息 判断是不是自己的 则更新请求数量
					if (boardTypeStr != this._mBoardType.ToString())
					{
						return;
					}

					FrozenColumnCount = frozenColumnCount;
					this._isNeedCalcRequestList = true;
					this._isNeedReplotGridLine = true;
					await UpdateHeaderAsync();
				}
				catch (Exception ex)
				{
					APMLogger.AddQuoteExceptionAndLocal(ex, "Security Paint Grid OnUpdateColumnEventAsync error:" + ex.ToString(), "");
				}
			});
		}

		/// <summary>
		/// Stops pushes, reapplies the header columns and reloads the current page. A page that is
		/// empty after the reload has its visuals recycled so no old rows remain.
		/// </summary>
		private async Task UpdateHeaderAsync()
		{
			PushStop();
			this.SetHeaderList();
			if (this.IsLoaded)
			{
				await RequestDisplayedDataAsync(DisplayedSecurities, RequestFields);
				if (DisplayedSecurities.Count == 0)
				{
					RecycleAllVisuals();
				}
			}
		}

		/// <summary>
		/// Runs on a timer thread, and only the first tick does anything, because the timer is
		/// stopped and set to null here. _selectionEnable is cleared so the reload this triggers
		/// does not run auto-selection and jump back to the first row.
		/// </summary>
		private void RequestAgaintimer_Request(object sender, ElapsedEventArgs e)
		{
			if (this._requestAgaintimer == null)
			{
				return;
			}
			this._requestAgaintimer.Stop();
			this._requestAgaintimer = null;
			this._selectionEnable = false;
			if (this.RequestAgaintimerRequest != null)
			{
				this.RequestAgaintimerRequest?.Invoke(sender, e);
				return;
			}
			this.RaiseComponentRequestSecurities();
		}

		/// <summary>
		/// Runs every 300 ms on a timer thread. Entries at least 3 seconds old have the background
		/// of their latest-price cell cleared and are removed from the list. Younger entries are
		/// only redrawn. For example, a price change at t=0 is redrawn on each tick and cleared on
		/// the first tick at or after 3.0 s.
		/// </summary>
		private void BackgroundRefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			var replotSecurities = new List<Security>();
			var expiredSecurities = new List<Security>();
			lock (_backgroundCheckList)
			{
				if (_backgroundCheckList.Count == 0)
				{
					return;
				}
				foreach (var item in _backgroundCheckList)
				{
					// 价格变动的背景色保持3秒后清除
					if ((DateTime.Now - item.Value).TotalMilliseconds >= 3000)
					{
						if (_dataProvider.AllDisplayedData.TryGetValue(item.Key, out var cellDataDict)
							&& cellDataDict.TryGetValue(QuoteFields.latest.FieldID, out var cellData)
							&& !string.IsNullOrEmpty(cellData.BackgroundBrushKey))
						{
							cellData.BackgroundBrushKey = string.Empty;
							replotSecurities.Add(item.Key);
						}
						expiredSecurities.Add(item.Key);
					}
					else
					{
						replotSecurities.Add(item.Key);
					}
				}
				foreach (var expired in expiredSecurities)
				{
					_backgroundCheckList.Remove(expired);
				}
			}
			if (replotSecurities.Count > 0)
			{
				_isNeedReplotGridLine = false;
				_dataGridPanel.UpdateBackgroundSecList(replotSecurities);
				ReplotBackground();
			}
		}

		/// <summary>
		/// async void, so the try block is the only place an exception can be handled; the timer
		/// would not see one.
		/// </summary>
		private async void RequestOptionArgTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				await RequestOptionSenseDataAsync(DisplayedSecurities).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "RequestOptionArgTimer_Elapsed error:" + ex.ToString(), "");
			}
		}

		/// <summary>
		/// Only a change of the main broker account reloads the page.
		/// </summary>
		private void TradeCallerManager_TraderChanged(BrokerAccount arg1, bool arg2)
		{
			if (arg1 == AppService.GetService<ITradeCallerManagerService>().GetMainBrokerAccount())
			{
				this.RequestDisplayedDataAsync(DisplayedSecurities, RequestFields);
			}
		}

		/// <summary>
		/// On a timeout, a re-request is scheduled 8 seconds later through DoRequestAgain, and the
		/// response is still wrapped and returned so the caller can use whatever arrived.
		/// </summary>
		protected async Task<RealtimeReplyData> GetRealtimeReplyDataAsync(IEnumerable<Security> securities, ICollection<QuoteField> quoteFields)
		{
			var responses = await DataCenterWrap.RequestRealtimeV2(securities, quoteFields).ConfigureAwait(false);
			if (responses.IsTimeOutResponse())
			{
				LogHelper.Quote.LogError("SecurityPaintBaseGridWidget RequestRealtimeV2 Delay Timeout Response!");
				DoRequestAgain();
			}

			return new RealtimeReplyData(responses, securities, quoteFields);
		}

		/// <summary>
		/// Returns true when any cell's text or colors changed. Derived fields are computed first
		/// so that the cell update sees them.
		/// </summary>
		protected bool CacheRealtimeReplyData(Dictionary<Security, Dictionary<Field, object>> replyData, bool isPush)
		{
			bool hasChanged = false;
			if (replyData == null)
			{
				return hasChanged;
			}
			// 将每个证券的数据插入到界面中
			foreach (var item in replyData)
			{
				//计算字段独立计算 剥离实时请求结果
				UpdateCalculateData(item.Key, item.Value);
				hasChanged |= UpdateSecurityFieldValue(item.Key, item.Value, isPush);
			}
			return hasChanged;
		}
		#endregion

		#region Data
		/// <summary>
		/// 根据当前需要证券列表从新请求数据
		/// </summary>
		protected virtual async Task RequestDisplayedDataAsync(List<Security> securitesForRequest, List<Field> reqFields)
		{
			// Drops bad and unsupported securities, requests realtime, wencai and industry fields
			// in parallel, merges the results, writes them into the cell models, then redraws,
			// subscribes and restores or auto-selects the selection. Any exception is logged and
			// schedules one re-request after 8 seconds.
			try
			{
				if (!this.IsVisible)
				{
					if (CurrentSecurityGridConfig?.ShouldRequestWhenInvisible == false)
					{
						return;
					}
				}

				// An empty field list ends the call, for example before the first layout has
				// worked out the visible columns.
				if (securitesForRequest == null || securitesForRequest.Count == 0 || reqFields == null || reqFields.Count == 0)
				{
					return;
				}

				// Working on a copy keeps the loop below unaffected if the caller's list changes
				// during the awaits.
				List<Security> securities = new List<Security>(securitesForRequest);

				List<Security> requestSecuritie = new List<Security>();
				foreach (Security security in securities)
				{
					if (Security.IsNullOrBad(security) || security.isUnsurpport)
					{
						continue;
					}
					requestSecuritie.Add(security);
				}
				if (requestSecuritie.Count == 0)
				{
					this.EmptyGridData();
					return;
				}

				var isNeedRequestIndustryField = reqFields.Contains(QuoteFields.industry);
				var unsupportedIds = GridHeaderSchemeManager.GetUnSupportIds();
				var validQuoteFields = GetNeedRequestFields(reqFields);

				var iwencaiFields = reqFields.OfType<IwencaiField>().Where(field => !field.IsBad && !unsupportedIds.Contains(field.FieldID)).ToList();

				// During replay only code and name are requested, and RequestWenCaiDataAsync
				// returns nothing.
				if (QuoteReplayManager.GetCurrentWindowReplayStatus(_ownWindowId))
				{
					validQuoteFields = _validQuoteFields;
				}

				// Nothing is requested when no quote field remains after filtering, even if wencai
				// or industry columns are shown.
				if (validQuoteFields.Count > 0)
				{
					// Basis data is loaded before the realtime request because UpdateCellData
					// reads spot prices from SpotDataManager for the futures spot and price
					// difference columns.
					await this.RequestHttpFieldDataAsync(validQuoteFields).ConfigureAwait(false);
					var realtimeTask = this.RequestRealtimeDataAsync(requestSecuritie, validQuoteFields);
					var wencaiTask = this.RequestWenCaiDataAsync(requestSecuritie, iwencaiFields);
					var industryTask = this.RequestIndustryFieldData(isNeedRequestIndustryField, requestSecuritie);
					// The wencai and industry requests catch their own errors and return empty
					// maps. A failed realtime request ends up in the catch block below.
					await Task.WhenAll(realtimeTask, wencaiTask, industryTask).ConfigureAwait(false);

					// Sources are merged in the order realtime, wencai, industry. For the same
					// security and field, the later source overwrites the earlier one.
					var allData = new Dictionary<Security, Dictionary<Field, object>>();

					// 合并结果
					var realtimeData = await realtimeTask;
					if (realtimeData != null)
					{
						foreach (var item in realtimeData)
						{
							if (allData.ContainsKey(item.Key))
							{
								// 如果证券已存在，合并字段
								foreach (var field in item.Value)
								{
									allData[item.Key][field.Key] = field.Value;
								}
							}
							else
							{
								allData[item.Key] = new Dictionary<Field, object>(item.Value);
							}
						}
					}

					var wencaiData = await wencaiTask;
					if (wencaiData != null)
					{
						foreach (var item in wencaiData)
						{
							if (allData.ContainsKey(item.Key))
							{
								// 如果证券已存在，合并字段
								foreach (var field in item.Value)
								{
									allData[item.Key][field.Key] = field.Value;
								}
							}
							else
							{
								allData[item.Key] = new Dictionary<Field, object>(item.Value);
							}
						}
					}

					var industryData = await industryTask;
					if (industryData != null)
					{
						foreach (var item in industryData)
						{
							if (allData.ContainsKey(item.Key))
							{
								// 如果证券已存在，合并字段
								foreach (var field in item.Value)
								{
									allData[item.Key][field.Key] = field.Value;
								}
							}
							else
							{
								allData[item.Key] = new Dictionary<Field, object>(item.Value);
							}
						}
					}

					// 将所有数据插入到界面中
					foreach (var item in allData)
					{
						//计算字段独立计算 剥离实时请求结果
						UpdateCalculateData(item.Key, item.Value);
						UpdateSecurityFieldValue(item.Key, item.Value, false);
					}

					// Not awaited. The option sensitivity fields arrive later through
					// CacheOptionSenseData and redraw only the rows that changed.
					this.RequestOptionSenseDataAsync(this.DisplayedSecurities);
					RaiseNotifyCustomizedEvent(PaintGridEventType.ReceivedAllRealtimeDataEVent, null);
					this.DelayTimeSpan = 0;
					// The subscription starts after the first full load, so pushes update existing
					// cells and never have to create them.
					this.DoSubscribe();
					ReplotDataGrid();

					// auto selection logic
					if (_needAutoSelectWhenDataLoaded && _selectionEnable)
					{
						ExecuteAutoSelection();
						_needAutoSelectWhenDataLoaded = false;
						ResetAutoSelectFlags();
						return;
					}
					RestorePreviousSelection();
				}
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "SecurityPaintWidget.RequestDisplayedDataAsync", "SecurityPaintWidget.RequestDisplayedDataAsync error:" + ex.ToString());
				DoRequestAgain();
			}
		}

		/// <summary>
		/// An existing selection that is still on the page is kept. If there is none, the first row
		/// is selected, remembered and scrolled to the top.
		/// </summary>
		private void ExecuteAutoSelection()
		{
			if (!CheckSelectedSecurity() && DisplayedSecurities.Count > 0)
			{
				_dataGridPanel.SetSelectedRowIndex(0, true);
				_selectedIndex = 0;
				_selectedFirstSecurity = DisplayedSecurities[0];
				Dispatcher.InvokeAsync(() =>
				{
					this.SetScrollbarValue(0, false);
				});
			}
		}

		private void ResetAutoSelectFlags()
		{
			AutoSelectedOnlyOnce = false;
			_selectionEnable = true;
		}

		/// <summary>
		/// With no remembered security and the grid not on a multiple-grid page, the selection goes
		/// to the saved index if it is still within the page, otherwise to row 0. With a remembered
		/// security and at most one selected row, the security is selected again if it is on the
		/// page.
		/// </summary>
		private void RestorePreviousSelection()
		{
			if (Security.IsNullOrBad(_selectedFirstSecurity) && !this.CurrentSecurityGridConfig.IsFromMultipleGridPage)
			{
				if (_selectedIndex >= 0 && _selectedIndex < DisplayedSecurities.Count)
				{
					_dataGridPanel.SetSelectedRowIndex(_selectedIndex, true);
					return;
				}
				if (DisplayedSecurities.Count > 0)
				{
					_dataGridPanel.SetSelectedRowIndex(0, true);
					_selectedIndex = 0;
					return;
				}
			}
			else if (_dataProvider.SelectedRowIndexes.Count <= 1)
			{
				CheckSelectedSecurity();
			}
		}

		/// <summary>
		/// Fields in ExtraRealtimeData are laid over the reply, replacing values for the same
		/// security and field and adding securities the reply did not contain.
		/// </summary>
		private async Task<Dictionary<Security, Dictionary<Field, object>>> RequestRealtimeDataAsync(IEnumerable<Security> securities, ICollection<QuoteField> quoteFields)
		{
			var replyData = await GetRealtimeReplyDataAsync(securities, quoteFields).ConfigureAwait(false);
			var allData = new Dictionary<Security, Dictionary<Field, object>>();
			if (replyData?.data != null)
			{
				foreach (var item in replyData.data)
				{
					allData[item.Key] = item.Value;
				}
			}
			// 合并额外的实时数据
			if (ExtraRealtimeData?.data != null)
			{
				foreach (var item in ExtraRealtimeData.data)
				{
					if (allData.ContainsKey(item.Key))
					{
						// 如果证券已存在，合并字段
						foreach (var field in item.Value)
						{
							allData[item.Key][field.Key] = field.Value;
						}
					}
					else
					{
						// 如果证券不存在，直接添加
						allData[item.Key] = item.Value;
					}
				}
			}

			return allData;
		}

		/// <summary>
		/// 获取请求的所有字段：排除一些特殊的字段
		/// </summary>
		/// <param name="reqFields"></param>
		/// <returns></returns>
		protected virtual List<QuoteField> GetNeedRequestFields(List<Field> reqFields)
		{
			// Removes the fields served by other requests or computed locally: option sensitivity
			// fields, industry, and three special quote fields. Only QuoteField entries that are
			// neither bad nor unsupported are kept, so wencai fields drop out here as well.
			List<Field> requestFields = new List<Field>(reqFields);
			var validFields = new List<QuoteField>();
			if (requestFields?.Count > 0)
			{
				var senseFields = requestFields
					.Where(item => OptionCommon.OptionRequestFields.Contains(item));
				if (senseFields != null)
				{
					requestFields.RemoveAll(item => senseFields.Contains(item));
				}

				var industryField = requestFields.Find(item => item.Equals(QuoteFields.industry));
				if (industryField != null)
					requestFields.Remove(industryField);

				var fieldBigBuy = requestFields.Find(item => item.Equals(QuoteFields.BIGBUY1));
				if (fieldBigBuy != null)
					requestFields.Remove(fieldBigBuy);

				var fieldRiseLimitState = requestFields.Find(item => item.Equals(QuoteFields.RiseLimitState));
				if (fieldRiseLimitState != null)
					requestFields.Remove(fieldRiseLimitState);

				var fieldRiseLimitType = requestFields.Find(item => item.Equals(QuoteFields.RiseLimitType));
				if (fieldRiseLimitType != null)
					requestFields.Remove(fieldRiseLimitType);

				var unsupportedIds = GridHeaderSchemeManager.GetUnSupportIds();
				validFields = requestFields.OfType<QuoteField>().Where(field => !field.IsBad && !unsupportedIds.Contains(field.FieldID)).ToList();
			}

			return validFields;
		}

		/// <summary>
		/// Loads basis data only when the futures spot price or price difference column is shown.
		/// </summary>
		private async Task RequestHttpFieldDataAsync(ICollection<QuoteField> quoteFields)
		{
			if (!quoteFields.Contains(QuoteFields.futures_price_diff) && !quoteFields.Contains(QuoteFields.futures_spot_price))
			{
				return;
			}
			await SpotDataManager.Instance.RequestBasisDataAsync();
		}

		/// <summary>
		/// Returns an empty map when industry is not shown or the reply cannot be parsed. The await
		/// itself is outside the try block.
		/// </summary>
		private async Task<Dictionary<Security, Dictionary<Field, object>>> RequestIndustryFieldData(bool isNeedRequest, IEnumerable<Security> securities)
		{
			if (!isNeedRequest)
				return new Dictionary<Security, Dictionary<Field, object>>();

			var industryRsp = await DataCenterWrap.RequestBelongIndustryNameV2(securities);
			try
			{
				var industryReplyData = new RealtimeReplyData(industryRsp);
				var industryData = new Dictionary<Security, Dictionary<Field, object>>();
				foreach (var item in industryReplyData.data)
				{
					industryData[item.Key] = item.Value.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
				}
				return industryData;
			}
			catch (Exception ex)
			{
				LogHelper.Quote.LogError(ex.ToString());
				return new Dictionary<Security, Dictionary<Field, object>>();
			}
		}

		/// <summary>
		/// The field labels, indexes and timestamps are passed as three parallel sequences in the
		/// same order.
		/// </summary>
		private async Task<Dictionary<Security, Dictionary<Field, object>>> RequestWenCaiDataAsync(IEnumerable<Security> securities, ICollection<IwencaiField> quoteFields)
		{
			try
			{
				if (QuoteReplayManager.GetCurrentWindowReplayStatus(_ownWindowId))
				{
					return new Dictionary<Security, Dictionary<Field, object>>();
				}

				if (quoteFields.Count == 0)
				{
					return new Dictionary<Security, Dictionary<Field, object>>();
				}

				var response = await DataCenterWrap.RequestWencaiRealtime(securities, quoteFields.Select(item => item.ui_text), quoteFields.Select(item => item.index.ToString()), quoteFields.Select(item => item.timestamp));
				var replyData = new WencaiRealtimeReplyData(response);

				var allData = new Dictionary<Security, Dictionary<Field, object>>();
				foreach (var item in replyData.data)
				{
					allData[item.Key] = item.Value.ToDictionary(kvp => kvp.Key, kvp => (object)kvp.Value);
				}
				return allData;
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "SecurityPaintWidget.RequestIWencaiDataAsync", "SecurityPaintWidget.RequestIWencaiDataAsync error:" + ex.ToString());
				return new Dictionary<Security, Dictionary<Field, object>>();
			}
		}

		/// <summary>
		/// Returns true when the field is a wencai field with a FieldValue, so that UpdateCellData
		/// is skipped for it. Formats with a percent sign add "%", and plus-or-minus columns are
		/// colored by the sign of the value. A column whose display name contains the marker text
		/// shows "R" when the value also contains it, and is blank otherwise.
		/// </summary>
		private bool UpdateWenCaiFieldData(Field field, KeyValuePair<Field, object> item, CellDataModel cellDataModel, RelatedQuotationDefinition def)
		{
			if (field is IwencaiField)
			{
				FieldValue fieldValue = null;
				if (item.Value is FieldValue)
				{
					fieldValue = (FieldValue)item.Value;
					var displayTxt = FieldTextConverter.Convert(fieldValue.datatype, fieldValue.value);
					var color = BrushKeys.DataFieldValue;
					if (def.m_format == FieldValueFormat.percentage2 && !fieldValue.IsBad)
					{
						displayTxt += "%";
					}
					if (def.m_color == FieldValueColor.plusOrMinus && !fieldValue.IsBad)
					{
						color = FieldColorKeyCoverter.ConvertWhenByZero(fieldValue.ValueAsDouble());
					}
					cellDataModel.DisplayText = displayTxt;
					cellDataModel.ForegroundBrushKey = color;

					if (field.DisplayName.Contains("融资融券"))
					{
						fieldValue.TryValueAsString(out string wencaiResult);
						string showText = "";
						if (wencaiResult.Contains("融资融券"))
						{
							showText = "R";
						}

						cellDataModel.DisplayText = showText;
						cellDataModel.ForegroundBrushKey = BrushKeys.SecurityName;
					}

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 更新屏幕上每个格子显示的信息
		/// </summary> 
		private void UpdateCalculateData(Security security, Dictionary<Field, object> fieldsDic)
		{
			// Runs before each cell update on every path, so derived fields are present in the
			// field map that UpdateSecurityFieldValue goes through.
			this.UpdateOptionLeftDayData(security, fieldsDic);
			this.UpdateFuturesBasisData(security, fieldsDic);
		}

		/// <summary>
		/// Only works out the days left when that field is already in the map and the exercise day
		/// parses as yyyyMMdd. The count is whole days from today and never goes below 0. For
		/// example, an exercise date 10 days ahead gives 10, and a past date gives 0.
		/// </summary>
		protected void UpdateOptionLeftDayData(Security security, Dictionary<Field, object> fieldsDic)
		{
			if (!security.Market.IsOption())
			{
				return;
			}
			bool result = fieldsDic.TryGetValue(QuoteFields.option_exercise_day, out object dateObj);
			bool shouldCacul = fieldsDic.ContainsKey(OptionCommon.OptionExpireLeftDays);
			if (result && shouldCacul && dateObj != null && DateTime.TryParseExact(dateObj.ToString(), "yyyyMMdd", null, DateTimeStyles.None, out DateTime exerciseDate))
			{
				int diffDays = (exerciseDate - DateTime.Today).Days;
				diffDays = diffDays < 0 ? 0 : diffDays;
				fieldsDic[OptionCommon.OptionExpireLeftDays] = diffDays;
			}
		}

		/// <summary>
		/// A push of the latest price may not carry the price difference field. Without the key,
		/// the price difference cell would be skipped during this update, so the key is added with
		/// the current display text, and UpdateCellData then recomputes it from the new latest
		/// price.
		/// </summary>
		private void UpdateFuturesBasisData(Security sec, Dictionary<Field, object> fieldsDic)
		{
			if (Security.IsNullOrBad(sec) || !sec.Market.IsOnlyChinaFutures()) { return; }

			if (_subscribeFieldSets.Contains(QuoteFields.futures_price_diff) && !fieldsDic.ContainsKey(QuoteFields.futures_price_diff))
			{
				if (_dataProvider.AllDisplayedData.TryGetValue(sec, out var cellDataModels) && cellDataModels.TryGetValue(QuoteFields.futures_price_diff.FieldID, out var cellDataModel))
				{
					fieldsDic[QuoteFields.futures_price_diff] = cellDataModel.DisplayText;
				}
			}
		}

		/// <summary>
		/// Works on a copy of the field map under the write lock. A push never creates entries: a
		/// security or cell that was not loaded before is skipped, so pushes cannot add rows or
		/// columns. Fields without a column definition are ignored, and wencai columns are keyed by
		/// their IwcId instead of the field id.
		/// </summary>
		protected virtual bool UpdateSecurityFieldValue(Security repliedSecurity, Dictionary<Field, object> fieldsDic, bool isPush)
		{
			bool hasChanged = false;
			if (Security.IsNullOrBad(repliedSecurity) || repliedSecurity.isUnsurpport)
			{
				return hasChanged;
			}

			_dataUpdateLock.EnterWriteLock();
			try
			{
				var tempDic = new Dictionary<Field, object>(fieldsDic);
				if (!_dataProvider.AllDisplayedData.TryGetValue(repliedSecurity, out var cellDataDict))
				{
					if (isPush)
						return false;
					cellDataDict = new();
					_dataProvider.AllDisplayedData[repliedSecurity] = cellDataDict;
				}

				foreach (var item in tempDic)
				{

					if (!_dataProvider.ColumnDefinitions.TryGetValue(item.Key, out var def))
					{
						continue;
					}

					if (def is null) continue;

					var index = item.Key.FieldID;
					if (def.related_obj is not null)
					{
						if (def.related_obj is IwencaiField wencaiField)
						{
							index = (uint)wencaiField.IwcId;
						}
					}

					if (!cellDataDict.TryGetValue(index, out var cellDataModel))
					{
						//推送刷新的时候不增加新值
						if (isPush)
							continue;
						cellDataModel = new CellDataModel(item.Key, repliedSecurity);
						cellDataDict[index] = cellDataModel;
					}
					if (this.UpdateWenCaiFieldData(item.Key, item, cellDataModel, def))
					{
						hasChanged = true;
					}
					else
					{
						hasChanged |= this.UpdateCellData(repliedSecurity, cellDataModel, item.Key, tempDic, def);
					}
				}
			}
			finally
			{
				_dataUpdateLock.ExitWriteLock();

			}
			return hasChanged;
		}

		/// <summary>
		/// 1字符串或者格式化到cellDataModel;
		/// 2 单元格颜色处理 如果不设置 则判断字段是否需要与上次数据对比计算
		/// </summary>
		/// <param name="repliedSecurity"></param>
		/// <param name="cellDataModel"></param>
		/// <param name="field"></param>
		/// <param name="fieldsDic"></param>
		/// <param name="foregroundBrushKey"></param>
		/// <returns></returns>
		protected bool UpdateCellData(Security repliedSecurity, CellDataModel cellDataModel, Field field, Dictionary<Field, object> fieldsDic, RelatedQuotationDefinition def, string foregroundBrushKey = null)
		{
			// Builds the text, the foreground key and the highlight key for one cell by field
			// kind, and compares them with the previous values before overwriting them. The local
			// bgColorKey becomes the foreground brush unless foregroundBrushKey is given.
			// backGroundColorKey is empty except for a latest-price change.
			bool hasChanged = false;
			string textContent;
			string bgColorKey, cellFgColorKey;
			string backGroundColorKey = string.Empty;
			// For OTC funds, options and arbitrage markets the code column shows the display code.
			// A DIY arbitrage contract shows its fixed tip, or the bad-value text when there is
			// none.
			if (field.Equals(QuoteFields.full_code))
			{
				string tempCode = repliedSecurity.Code.ToString();
				if (SecurityExtension.IsOtcFund(repliedSecurity) ||
					Weldalio.Core.MarketTypeExtension.IsOption(repliedSecurity.Market) ||
					Weldalio.Core.MarketTypeExtension.IsArbitrageMarket(repliedSecurity.Market)
				)
				{
					tempCode = CodeDBHelper.GetOptionDisplayCode(repliedSecurity);
				}
				else if (Weldalio.Core.MarketTypeExtension.IsDiyArbitrageMarket(repliedSecurity.Market))
				{
					string showTip = DiyArbitrageContractManager.TryGetInFixShowTip(repliedSecurity);
					tempCode = string.IsNullOrEmpty(showTip) ? ChartHelpers.BadValue : showTip;
				}

				textContent = tempCode;
				bgColorKey = Helpers.GetSecurityCodeBrushColorKey(repliedSecurity);
				cellDataModel.CellFormat = CellValueFormat.String;
			}
			else if (field.Equals(QuoteFields.security_name))
			{
				if (def.m_color != FieldValueColor.byValue)
				{
					bgColorKey = FieldColorKeyCoverter.Convert(repliedSecurity, field, fieldsDic, def.m_color);
				}
				else
				{
					//使用专门机制生成string类型的brush,提高效率
					bgColorKey = security_color_converter.GetSecurityColorKey(repliedSecurity);
				}
				if (string.IsNullOrEmpty(bgColorKey))
				{
					bgColorKey = Helpers.GetSecurityNameBrushColorKey(repliedSecurity);
				}
				textContent = FieldTextConverter.Convert(repliedSecurity, field, fieldsDic, def.m_format);
				if (repliedSecurity.Market.IsDiyArbitrageMarket())
				{
					textContent = DiyArbitrageContractManager.TryGetDiyArbitrageContract(repliedSecurity).Name;
				}
				cellDataModel.IsShowMainContractBorder = MainContractClass.Getinstance().IsMainContract(repliedSecurity) && !CurrentSecurityGridConfig.IsFromMainContractPage && !CurrentSecurityGridConfig.IsFromFuturesSmallWindow;
				cellDataModel.CellFormat = CellValueFormat.String;
			}
			else if (field.Equals(QuoteFields.latest))
			{
				var tempDisplayText = FieldTextConverter.Convert(repliedSecurity, field, fieldsDic, def.m_format);
				bgColorKey = FieldColorKeyCoverter.Convert(repliedSecurity, field, fieldsDic, def.m_color);
				var curText = cellDataModel.DisplayText;
				bool preD_Success = Double.TryParse(tempDisplayText, out double tempD);
				if (preD_Success && Double.TryParse(curText, out double curD))
				{
					if (!MathHelper.ApproximatelyEqualTo(tempD, curD, 1e-05))
					{
						if (tempD > curD)
						{
							backGroundColorKey = BrushKeys.Red3;
						}
						else
						{
							backGroundColorKey = BrushKeys.Green3;
						}
						lock (_backgroundCheckList)
						{
							_backgroundCheckList[repliedSecurity] = DateTime.Now;
						}
					}
					cellDataModel.SourceData = tempD;
				}
				// The latest price is underlined at the limit only when the rise-down setting is
				// on. GetRequestList adds the upper and lower limit fields under the same setting.
				if (personal_center.instance.GetValue("quotation_set/flag/rise_down_flag") == "true" && preD_Success)
				{
					double upperLimitValue = Helpers.getValue(fieldsDic, QuoteFields.upperlim);
					double lowerLimitValue = Helpers.getValue(fieldsDic, QuoteFields.lowerlim);
					cellDataModel.IsUnderLine = Helpers.IsLimitUpOrLimitDown(tempD, upperLimitValue, lowerLimitValue);
				}
				else
				{
					cellDataModel.IsUnderLine = false;
				}
				textContent = tempDisplayText;
				cellDataModel.CellFormat = CellValueFormat.Number;
			}
			else if (field.Equals(QuoteFields.ArbitrageExp))
			{
				textContent = DiyArbitrageContractManager.TryGetInFixShowTip(repliedSecurity);
				bgColorKey = FieldColorKeyCoverter.Convert(repliedSecurity, QuoteFields.ArbitrageExp, fieldsDic, def.m_color);
			}
			else if (field.Equals(QuoteFields.futures_spot_price))
			{
				if (repliedSecurity.Market.IsOnlyChinaFutures())
				{
					fieldsDic[QuoteFields.futures_spot_price] = SpotDataManager.Instance.GetFuturesConvertPrice(repliedSecurity.Code.ToString());
					textContent = FieldTextConverter.Convert(repliedSecurity, QuoteFields.futures_spot_price, fieldsDic, def.m_format);
				}
				else
				{
					textContent = "--";
				}
				bgColorKey = FieldColorKeyCoverter.Convert(repliedSecurity, QuoteFields.futures_spot_price, fieldsDic, def.m_color);
			}
			else if (field.Equals(QuoteFields.futures_price_diff))
			{
				// The difference is spot minus latest, for example 3500 - 3480 = 20. Without a
				// latest price in this update, the cell keeps its current text, or "--" when it
				// has none.
				if (repliedSecurity.Market.IsOnlyChinaFutures() && fieldsDic.TryGetValue(QuoteFields.latest, out var latestVaue))
				{
					var spotPrice = SpotDataManager.Instance.GetFuturesConvertPrice(repliedSecurity.Code.ToString());
					fieldsDic[QuoteFields.futures_price_diff] = spotPrice - latestVaue.ValueAsDouble();
					textContent = FieldTextConverter.Convert(repliedSecurity, QuoteFields.futures_price_diff, fieldsDic, def.m_format);
				}
				else if (string.IsNullOrEmpty(cellDataModel.DisplayText))
				{
					textContent = "--";
				}
				else
				{
					textContent = cellDataModel.DisplayText;
				}
				bgColorKey = FieldColorKeyCoverter.Convert(repliedSecurity, QuoteFields.futures_price_diff, fieldsDic, def.m_color);
			}
			else if (field.Equals(QuoteFields.MiniTrend))
			{
				textContent = string.Empty;
				bgColorKey = BrushKeys.Transparent;
			}
			else if (field.Equals(QuoteFields.option_exercise_day))
			{
				// Option and option-strategy rows show the formatted exercise day, or "--" with
				// string format when the value is bad or empty. All other markets show "--".
				if (repliedSecurity.Market.IsOption() || repliedSecurity.Market == Markets.OptionStrategy)
				{
					textContent = FieldTextConverter.Convert(repliedSecurity, field, fieldsDic, def.m_format);
					if (fieldsDic.TryGetValue(field, out object tempValue) && tempValue != DBNull.Value)
					{
						if (tempValue.IsBad() || tempValue.ValueAsString() == "--" || tempValue.ValueAsString() == "")
						{
							cellDataModel.CellFormat = CellValueFormat.String;
							if (field.Equals(QuoteFields.option_exercise_day))
								textContent = "--";
						}
					}
				}
				else
				{
					textContent = "--";
				}
				bgColorKey = FieldColorKeyCoverter.Convert(repliedSecurity, field, fieldsDic, def.m_color);
			}
			else
			{
				textContent = FieldTextConverter.Convert(repliedSecurity, field, fieldsDic, def.m_format);
				bgColorKey = FieldColorKeyCoverter.Convert(repliedSecurity, field, fieldsDic, def.m_color);
				if (fieldsDic.TryGetValue(field, out object tempV1) && DBNull.Value != tempV1)
				{
					//拉回的数据为nan 或者当前格式为string型的 都不按照double型解析
					if (tempV1.IsBad() || tempV1.ValueAsString() == "--" || tempV1.ValueAsString() == "")
					{
						cellDataModel.CellFormat = CellValueFormat.String;
						if (field.Equals(QuoteFields.option_exercise_day))
							textContent = "--";
					}
					else if (def.m_format == FieldValueFormat.plain ||
							def.m_format == FieldValueFormat.original ||
							def.m_format == FieldValueFormat.decimal5 ||
							def.m_format == FieldValueFormat.integer
							)
					{
						cellDataModel.CellFormat = CellValueFormat.String;
					}
					else
					{
						var temp = tempV1.ValueAsDouble();
						cellDataModel.SourceData = temp;
						if (double.IsNaN(temp))
						{
							textContent = "--";
						}
					}
				}
				else
				{
					cellDataModel.CellFormat = CellValueFormat.String;
				}
			}
			// Checks the text first, then the foreground key, then the highlight, and stops at the
			// first difference. The result decides whether the push and option paths redraw the
			// row.
			if (textContent != cellDataModel.DisplayText)
			{
				hasChanged = true;
			}

			if (!hasChanged && !bgColorKey.Equals(cellDataModel.ForegroundBrushKey))
			{
				hasChanged = true;
			}

			if (!hasChanged && !backGroundColorKey.Equals(cellDataModel.BackgroundBrushKey))
			{
				hasChanged = true;
			}

			// The subclass hook runs before the values are assigned, so it can replace the
			// highlight key that is stored.
			AdjustCellData(cellDataModel, field, ref backGroundColorKey);
			cellDataModel.DisplayText = textContent;
			cellDataModel.ForegroundBrushKey = string.IsNullOrEmpty(foregroundBrushKey) ? bgColorKey : foregroundBrushKey;
			cellDataModel.BackgroundBrushKey = backGroundColorKey;
			return hasChanged;
		}

		protected virtual void AdjustCellData(CellDataModel cellData, Field field, ref string backGroundColorKey)
		{

		}

		/// <summary>
		/// Clears the cached cells and the selection and forces the grid lines to be redrawn.
		/// DisplayedSecurities and its row order are left unchanged.
		/// </summary>
		protected virtual void EmptyGridData()
		{
			this._isNeedReplotGridLine = true;
			this._dataProvider.AllDisplayedData.Clear();
			this._dataProvider.SelectedSecurities.Clear();
			this._dataGridPanel.SetSelectedRowIndex(-1, false);
		}
		#endregion

		#region Data push
		/// <summary>
		/// Bumps the version, unhooks and stops all push jobs and stops both data timers. The lock
		/// makes this exclusive with DoSubscribe's check-and-attach step, so jobs from an older
		/// subscription are never attached after a stop.
		/// </summary>
		public virtual void PushStop()
		{
			if (this._pushJobs == null)
				return;
			lock (_pushStopLocker)
			{
				_pushSubscribeVersion++;
				foreach (var job in this._pushJobs)
				{
					if (job != null)
						job.Pushed -= DoSubScribeReply;
				}
				this._pushJobs?.Stop();
				this._pushJobs?.Clear();
			}
			this._backgroundRefreshTimer?.Stop();
			this._requestOptionArgTimer?.Stop();
		}

		/// <summary>
		/// Each pushed row is looked up by its full_code value, updated, and redrawn when a cell
		/// changed and the security is on the page. Unless the list is sorted by code, original
		/// code or the zero field (apart from one board type), a re-request is scheduled.
		/// DoRequestAgain keeps one pending timer, so many pushes lead to at most one reload per 8
		/// seconds.
		/// </summary>
		protected virtual void DoSubScribeReply(DataPushJob pushJob, DataResponse rspV2)
		{
			try
			{
				var pushData = new GenericSubscribePushData(rspV2 as DataResponseV2, _subscribeFieldSets);
				var isNeedReplotRows = new List<int>();
				foreach (Dictionary<Field, object> dic in pushData.data)
				{
					var security = (Security)dic[QuoteFields.full_code];

					if (Security.IsNullOrBad(security))
					{
						continue;
					}
					UpdateCalculateData(security, dic);
					var isDataChanged = UpdateSecurityFieldValue(security, dic, true);
					var rowIndex = this._dataProvider.DisplayedDataOrder?.IndexOf(security) ?? -1;
					if (isDataChanged && rowIndex != -1)
					{
						isNeedReplotRows.Add(rowIndex);
					}
				}

				if (isNeedReplotRows.Count > 0)
				{
					ReplotSpecificRows(isNeedReplotRows);
				}
				if (this._dataProvider.SortField.Equals(QuoteFields.full_code) || this._dataProvider.SortField.Equals(QuoteFields.original_code) || this._dataProvider.SortField.Equals(QuoteFields.zero))
				{
					if (_mBoardType != board_type.账户持仓合约类型行情列表)
						return;
				}
				this.DoRequestAgain();
			}
			catch (Exception e)
			{
				APMLogger.AddQuoteExceptionAndLocal(e, "DoSubScribeReply", "");
			}
		}

		//全量订阅当前列表的所有证券
		protected virtual async void DoSubscribe(IEnumerable<Security> securities = null)
		{
			// Stops the old subscription, then subscribes the given securities, or the current
			// page, to the push fields. If PushStop ran while the subscription was being awaited,
			// the new jobs are stopped instead of attached.
			try
			{
				this.PushStop();

				int oldVersion;
				lock (_pushStopLocker)
				{
					oldVersion = _pushSubscribeVersion;
				}

				if (QuoteReplayManager.GetCurrentWindowReplayStatus(this._ownWindowId))
				{
					return;
				}
				var requestFields = this.GetPushFields();
				if (requestFields == null || !this.IsVisible)
				{
					return;
				}

				IEnumerable<Security> targetSecurities;
				//推送消息中发起全量订阅
				if (securities != null)
				{
					targetSecurities = securities.Where(sec => !Security.IsNullOrBad(sec));
				}
				else
				{
					targetSecurities = this.DisplayedSecurities.Where(item => !Security.IsNullOrBad(item));
				}

				var pushJobs = await DataCenterWrap.SubscribeRealtimeV2(targetSecurities, requestFields);
				bool staleVersion = false;
				lock (_pushStopLocker)
				{
					if (oldVersion != _pushSubscribeVersion)
					{
						staleVersion = true;
					}
					else
					{
						foreach (var job in pushJobs)
							job.Pushed += DoSubScribeReply;
						this._subscribeFieldSets = [.. requestFields];
						this._pushJobs.AddRange(pushJobs);
						this._backgroundRefreshTimer.Start();
						this._requestOptionArgTimer?.Start();
					}
				}

				if (staleVersion)
				{
					LogHelper.Quote.LogDebug("[SecurityPaintGridBaseWidget] DoSubscribe discarded due to version mismatch");
					pushJobs.Stop();
				}
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "SecurityPaintGridBaseWidget.DoSubscribe", "");
			}
		}
		#endregion

		#region Option

		private static readonly List<QuoteField> _optionImpliedVolatilityFields = [QuoteFields.implied_volatility];

		private static readonly List<Field> _optionAnalyseReqFeild = new List<Field>()
		{
			QuoteFields.latest
		};

		//针对详情期权持仓（期权策略）不是一次全部拉取所有，需要特殊处理
		private List<QuoteField> GetPushFields()
		{
			// Option sensitivity fields are left out because the 30-second timer polls them. Two
			// flag fields are removed as well. The result is null when the widget is hidden or
			// there is nothing to subscribe, and DoSubscribe then returns.
			List<Field> requestFields = new List<Field>(RequestFields);
			if (!this.IsVisible || requestFields.Count == 0 || this.DisplayedSecurities.Count == 0)
			{
				return null;
			}
			requestFields = requestFields.Where(x => !OptionCommon.OptionRequestFields.Contains(x)).ToList();
			var quoteFields = new List<QuoteField>();
			foreach (var field in requestFields)
			{
				if (field is QuoteField quoteField)
				{
					quoteFields.Add(quoteField);
				}
			}

			//订阅字段调整，增加昨结算用于触发器的推送机制(防止推送为空)
			if (!quoteFields.Contains(QuoteFields.pre_settlement))
			{
				quoteFields.Add(QuoteFields.pre_settlement);
			}
			quoteFields.Remove(QuoteFields.IsEarningCYB);
			quoteFields.Remove(QuoteFields.stock_type);

			return quoteFields;
		}


		/// <summary>
		/// Requests only the option fields that are also among the current request fields. An
		/// OptionWatchSecurityGridWidget asks for implied volatility only. Nothing is requested
		/// during replay or while the widget is hidden.
		/// </summary>
		protected virtual async Task RequestOptionSenseDataAsync(IEnumerable<Security> requestSecurities)
		{
			if (QuoteReplayManager.GetCurrentWindowReplayStatus(_ownWindowId))
			{
				return;
			}

			if (!this.IsVisible || requestSecurities == null || requestSecurities.Count() == 0)
			{
				return;
			}

			try
			{
				List<QuoteField> requestAllFields = OptionCommon.OptionRequestFields;
				if (this is OptionWatchSecurityGridWidget watchSecurityWidget)
				{
					requestAllFields = _optionImpliedVolatilityFields;
				}

				HashSet<Field> showFieldsSet = new(RequestFields); // 在列表上的字段
				var requestFields = requestAllFields.Where(item => showFieldsSet.Contains(item)).ToList();

				if (requestFields == null || requestFields.Count == 0)
				{
					return;
				}

				List<Security> requestSecList = new List<Security>();
				foreach (Security security in requestSecurities)
				{
					if (Security.IsNullOrBad(security) || security.isUnsurpport)
					{
						continue;
					}
					requestSecList.Add(security);
				}

				if (requestSecList.Count == 0) { return; }

				var rsp = await OptionCommon.RequestOptionArgFieldsAsync(requestSecList, requestFields);
				var replyData = new SensitiveParameterReplyData(rsp, requestSecList, requestFields);

				this.CacheOptionSenseData(replyData, requestFields);
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "RequestOptionsDataAsync", "");
			}
		}


		/// <summary>
		/// Rows are found through DisplayedDataOrder, because the selected securities list holds
		/// only the selection, not every row.
		/// </summary>
		protected virtual void CacheOptionSenseData(SensitiveParameterReplyData replyData, List<QuoteField> reqFields)
		{
			var isNeedReplotRows = new List<int>();
			foreach (var replyItem in replyData.data)
			{
				var replySecurity = replyItem.Key;
				var result = UpdateSecurityFieldValue(replySecurity, replyItem.Value, false);
				var rowIndex = this._dataProvider.DisplayedDataOrder?.IndexOf(replySecurity) ?? -1;
				//不能从_dataProvider.SelectedSecurities获取rowindex
				if (result && rowIndex != -1)
				{
					isNeedReplotRows.Add(rowIndex);
				}
			}

			if (isNeedReplotRows.Count > 0)
			{
				ReplotSpecificRows(isNeedReplotRows);
			}
		}
		#endregion

		#region Quote Replay

		/// <summary>
		/// Emptying or restoring the room blanks the code and name cells and redraws them.
		/// Restoring the data starts the feed again. Both run later on the UI thread.
		/// </summary>
		private void HandleQuoteReplayBehaviorEvent(int replayBehavior)
		{
			if (replayBehavior == (int)QuoteReplayBehavior.empty || replayBehavior == (int)QuoteReplayBehavior.restore_room)
			{
				Application.Current.Dispatcher.BeginInvoke(new Action(() =>
				{
					SetBadValueDisplay();
					ReplotDataGrid();
				}));
			}
			else if (replayBehavior == (int)QuoteReplayBehavior.restore)
			{
				Application.Current.Dispatcher.BeginInvoke(new Action(() =>
				{
					StartDataFeed();
				}));
			}

		}

		private static readonly List<QuoteField> _validQuoteFields = new List<QuoteField>()
		{
			QuoteFields.full_code, QuoteFields.security_name
		};
		/// <summary>
		/// Writes null code and name values for every local security, so those cells show their
		/// bad-value text until new data arrives.
		/// </summary>
		private void SetBadValueDisplay()
		{
			if (!this.IsVisible) { return; }
			var fieldsDic = new Dictionary<Field, object>();
			foreach (var item in _validQuoteFields)
			{
				fieldsDic[item] = null;
			}

			//设置图钉 回放模板 当触发事件的时候 进行判断 如果是收到的排序改变的事件 那么清空所有的表格内容 ，等待接受新的推送信息
			foreach (var security in this.LocalSecurities)
			{
				this.UpdateCalculateData(security, fieldsDic);
				this.UpdateSecurityFieldValue(security, fieldsDic, false);
			}
		}
		#endregion

		#region Visual Recycle
		/// <summary>
		/// Aborts a pending full redraw and queues a new one on the dispatcher, so it can be called
		/// from any thread. Grid lines are redrawn first when needed, then all data visuals.
		/// </summary>
		protected void ReplotDataGrid()
		{
			try
			{
				AbortPushUIOperation(PendingReplotType.DataGrid);
				_pendingReplotType = PendingReplotType.DataGrid;
				_pushUIOperation = Dispatcher.InvokeAsync(() =>
				{
					_pendingReplotType = PendingReplotType.None;
					if (this._isNeedReplotGridLine || !this._isPlotedGridLine)
					{
						this._isPlotedGridLine = true;
						this._dataGridPanel.ReplotGridLines(this.IsDrawGridHeaderLines, this.IsDrawGridDataLines);
					}
					this._dataGridPanel.ReplotDataVisual(null);
				});
			}
			catch (Exception e)
			{
				APMLogger.AddQuoteExceptionAndLocal(e, "SecurityPaintWidget.ReplotDataGrid", "SecurityPaintWidget.ReplotDataGrid error:" + e.ToString());
			}
		}

		/// <summary>
		/// Repaints only the highlight backgrounds that UpdateBackgroundSecList marked, replacing
		/// any pending background redraw.
		/// </summary>
		private void ReplotBackground()
		{
			try
			{
				AbortPushUIOperation(PendingReplotType.Background);
				_pendingReplotType = PendingReplotType.Background;
				_pushUIOperation = Dispatcher.InvokeAsync(() =>
				{
					_pendingReplotType = PendingReplotType.None;
					this._dataGridPanel.ReplotBackgroundVisual();
				});
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "SecurityPaintWidget.ReplotBackground", $"SecurityPaintWidget.ReplotBackground error:{ex}");
			}
		}

		private void ReplotPartialColumns()
		{
			_dataGridPanel.ReplotPartialColumns();
		}

		/// <summary>
		/// With no type given, any pending operation is aborted. With a type, only a pending
		/// operation of that kind is aborted. An InvalidOperationException from Abort is ignored.
		/// </summary>
		private void AbortPushUIOperation(PendingReplotType? type = null)
		{
			try
			{
				if (type is not null && type != _pendingReplotType)
				{
					return;
				}
				_pushUIOperation?.Abort();
				_pendingReplotType = PendingReplotType.None;

			}
			catch (InvalidOperationException)
			{
				return;
			}
		}

		private void InvalidateRowColumnCache()
		{
			_dataGridPanel.InvalidateRowColumnCache();
		}

		/// <summary>
		/// Rows from calls made before the queued delegate runs are merged, so one redraw covers
		/// them. For example, pushes marking rows 2 and 5 and then 5 and 7 leave one queued redraw
		/// of {2, 5, 7}.
		/// </summary>
		protected void ReplotSpecificRows(List<int> rowIndexs)
		{
			try
			{
				lock (_pendingReplotRows)
				{
					_pendingReplotRows.UnionWith(rowIndexs);
				}
				AbortPushUIOperation(PendingReplotType.SpecificRows);
				_pendingReplotType = PendingReplotType.SpecificRows;
				_pushUIOperation = Dispatcher.InvokeAsync(() =>
				{
					_pendingReplotType = PendingReplotType.None;
					if (this._isNeedReplotGridLine || !this._isPlotedGridLine)
					{
						this._isPlotedGridLine = true;
						this._dataGridPanel.ReplotGridLines(this.IsDrawGridHeaderLines, this.IsDrawGridDataLines);
					}
					// Rows gathered since the last row redraw are taken when the queued delegate runs on the UI thread.
					int[] ary;
					lock (_pendingReplotRows)
					{
						ary = _pendingReplotRows.ToArray();
						_pendingReplotRows.Clear();
					}
					_dataGridPanel.ReplotSpecificRows(ary);
				});
			}
			catch (Exception e)
			{
				APMLogger.AddQuoteExceptionAndLocal(e, "SecurityPaintWidget.ReplotSpecificRows", "SecurityPaintWidget.ReplotSpecificRows error:" + e.ToString());
			}
		}

		/// <summary>
		/// Aborts whatever redraw is pending, of any kind, and queues the release of all row
		/// visuals.
		/// </summary>
		protected void RecycleAllVisuals()
		{
			try
			{
				AbortPushUIOperation();
				_pushUIOperation = Dispatcher.InvokeAsync(() =>
				{
					_dataGridPanel.RecycleAllVisuals();
				});
			}
			catch (Exception e)
			{
				APMLogger.AddQuoteExceptionAndLocal(e, "RecycleAllVisuals", "");
			}
		}

		/// <summary>
		/// While a drag is in progress, every column is unfrozen so all of them scroll. When it
		/// ends, the column order and the frozen flags are rebuilt from the header order, and the
		/// zero column does not count toward the frozen count. For example, with 2 frozen and
		/// headers [zero, code, name, latest], zero, code and name are frozen and their widths add
		/// up to the frozen width.
		/// </summary>
		private void DragGridColumn(ColumnArgs args)
		{
			if (!args.DragFinished)
			{
				foreach (var item in this._dataProvider.ColumnDefinitions)
				{

					var tempId = item.Key is IwencaiField ? (uint)(item.Key as IwencaiField).IwcId : item.Key.FieldID;
					this._dataProvider.ColumnBelongFixed[tempId] = false;
				}
			}
			this.PushStop();
			this._isNeedCalcRequestList = true;
			this._isNeedReplotGridLine = true;

			if (args.DragFinished)
			{
				if (this._dataProvider.HorizontalOffset > 0)
				{
					// The saved frozen count is restored only when the grid is scrolled
					// horizontally; otherwise FrozenColumnCount stays as it was during the drag.
					this.FrozenColumnCount = this._tempFrozenColumnNumber;
				}
				this._dataGridPanel.FrozonColumnWidth = 0;
				this._dataProvider.DisplayedColumnOrder.Clear();
				this._dataProvider.ColumnBelongFixed.Clear();
				int counter = 0;
				int rowIndex = 0;
				foreach (var field in this._dataProvider.HeaderOrderedColumns)
				{
					CellDataModel cellDataModel = new CellDataModel(field, null);
					cellDataModel.DisplayText = field.DisplayName;
					this._dataProvider.DisplayedColumnOrder.Add(counter, cellDataModel);

					uint tempColumnId = field is IwencaiField ? (uint)(field as IwencaiField).IwcId : field.FieldID;

					if (tempColumnId == QuoteFields.zero.FieldID)
					{
						rowIndex--;
					}
					if (rowIndex < this._dataProvider.FrozenColumnCount)
					{
						this._dataProvider.ColumnBelongFixed.Add(tempColumnId, true);
						this._dataGridPanel.FrozonColumnWidth += this._dataProvider.ColumnDefinitions[field].width;
					}
					else
					{
						this._dataProvider.ColumnBelongFixed.Add(tempColumnId, false);
					}
					rowIndex++;
					counter++;
				}

			}
			else
			{
				if (FrozenColumnCount != 0)
				{
					_tempFrozenColumnNumber = FrozenColumnCount;
				}
				this.FrozenColumnCount = 0;
				this._dataGridPanel.FrozonColumnWidth = 0;
			}

			this.SetDrawingArea();
			this.RequestDisplayedDataAsync(this.DisplayedSecurities, this.RequestFields);
		}

		/// <summary>
		/// Stops any pending re-request first. The total width changes by the difference between
		/// the new and old width; for example, 80 to 100 adds 20. If the column is frozen, the
		/// frozen width grows by the same amount and the drawing area is reset, and any known
		/// column triggers a full redraw.
		/// </summary>
		private void SetGridColumnWidth(ColumnArgs args)
		{
			// 为了避免列宽调整的时候由于滚动条的大小改变还会触发请求
			this._requestAgaintimer?.Stop();
			int widthDistance = args.ColumnWidth - this._dataProvider.ColumnDefinitions[args.Field].width;
			this._dataProvider.ColumnDefinitions[args.Field].width = args.ColumnWidth;
			this._dataGridPanel.TotalWidth += widthDistance;

			bool tempFlagForFloatHorizonBar = IsFloatHorizontalScrollbar;
			IsFloatHorizontalScrollbar = false;
			this.SetScrollbarMaxValue(this._dataGridPanel.TotalWidth, true);
			IsFloatHorizontalScrollbar = tempFlagForFloatHorizonBar;

			this._isNeedReplotGridLine = true;

			var tempColumnId = args.Field is IwencaiField ? (uint)(args.Field as IwencaiField).IwcId : args.Field.FieldID;

			if (this._dataProvider.ColumnBelongFixed.TryGetValue(tempColumnId, out var flag))
			{
				if (flag)
				{
					this._dataGridPanel.FrozonColumnWidth += widthDistance;
					SetDrawingArea();
				}
				this.ReplotDataGrid();
			}
			if (this._dataProvider.ColumnDefinitions.TryGetValue(args.Field, out var def) && this._mBoardType != board_type.持仓合约行情列表)
			{
				def.width = args.ColumnWidth;
			}
		}

		/// <summary>
		/// 保存表头设置
		/// </summary>
		private void SaveScheme()
		{
			// Saves within 500 ms of each other collapse into one; the debouncer is static and
			// uses one key per board type, so saves from grids of the same board type share it.
			_debouncer.Debounce(
			    key: SAVE_SCHEME_KEY + "_" + this._mBoardType.ToString(),
			    action: () => ExecuteSaveSchemeAsync(),
			    delay: TimeSpan.FromMilliseconds(500)); // 500ms防抖延迟
		}

		/// <summary>
		/// 用于执行保存操作的核心方法
		/// </summary>
		private async Task ExecuteSaveSchemeAsync()
		{
			// Collects the definitions in header order, carrying their current widths, and saves
			// them for the board type through the scheme manager.
			List<RelatedQuotationDefinition> items = new List<RelatedQuotationDefinition>();
			foreach (var field in this._dataProvider.HeaderOrderedColumns)
			{
				if (this._dataProvider.ColumnDefinitions.TryGetValue(field, out RelatedQuotationDefinition item))
				{
					items.Add(item);
				}
			}
			GridHeaderSchemeManager.Instance.InsertData(this._mBoardType, items);
			await Task.CompletedTask; // 为保持异步签名
		}

		/// <summary>
		/// The outside header list, when non-empty, replaces the scheme's list. Percentage headers
		/// are swapped for the current rise and fall mode before the columns are set. A null result
		/// leaves the columns unchanged.
		/// </summary>
		private void SetHeaderList()
		{
			InvalidateRowColumnCache();
			var headerDefinitions = GridHeaderSchemeManager.Instance.GetHeaderDefinitionListByType(_mBoardType);
			if (_outDefineHeaderList != null && _outDefineHeaderList.Count > 0)
			{
				headerDefinitions = _outDefineHeaderList;
			}
			var replacedDefinitions = GridHeaderSchemeManager.Instance.ReplacePercentageHeaders(headerDefinitions, _mBoardType);
			if (replacedDefinitions == null)
			{
				return;
			}
			_dataGridPanel.SetColumnFieldDefintions(replacedDefinitions);
			SetScrollbarMaxValue(_dataGridPanel.TotalWidth, true);
		}

		/// <summary>
		/// Publishes the selection to linked widgets. Nothing is done when this grid only
		/// subscribes, has no cast group, or has no valid selection. Publisher widgets are skipped.
		/// An ungrouped widget shown an option gets the option's target security. Grids in one of
		/// this grid's cast groups get the security and reload their block. Widgets in the same
		/// cast group simply get the security.
		/// </summary>
		public virtual async void CheckCastSecurity(Security security)
		{
			try
			{
				if (CastGroupType == WidgetGroupType.Subscriber || ReferenceEquals(CastGroup, WidgetGroups.NoGroup) || Security.IsNullOrBad(_selectedFirstSecurity))
					return;

				if (WidgetExtension.GetOwnerWindow(this) != null)
				{
					Helpers.DicSecurity[WidgetExtension.GetOwnerWindow(this).ID] = _selectedFirstSecurity;
				}

				IEnumerable<ISecuritySettable> allSS = Helpers.FindLogicChildren<ISecuritySettable>(ParentModuleGroupObject);
				foreach (ISecuritySettable ss in allSS)
				{
					if (ss is Widget w && w.CastGroupType == WidgetGroupType.Publisher)
					{
						continue;
					}

					if (ss is IGroupable g)
					{
						if (ReferenceEquals(g.CastGroup, WidgetGroups.NoGroup) && !ReferenceEquals(g, this) && !Security.IsNullOrBad(security) && security.Market.IsOption())
						{
							var connectedSecurity = await OptionCommon.GetTargetSecurityAsync(security);
							if (!Security.IsNullOrBad(connectedSecurity))
							{
								if (Security.IsNullOrBad(ss.security) || (ss.security != null && !ss.security.Equals(connectedSecurity)))
								{
									ss.security = connectedSecurity;
								}
							}
						}

						// 关联标志
						if (ss is Hotnametext)
						{
							if (GridBlock == Blocks.jalsavan_hs_bk
								|| GridBlock == Blocks.dp_fx_bk
								|| GridBlock == Blocks.hy_index_bk
								|| GridBlock == Blocks.gn_index_bk
								|| GridBlock == Blocks.dy_index_bk)
							{
								if (ss is ISecondCastGroup castGroup && ReferenceEquals(castGroup.SecondCastGroup, SecondCastGroup))
								{
									ss.security = security;
									continue;
								}
							}
						}

						if (this.CastGroups != null && this.CastGroups.IndexOf(g.CastGroup) >= 0)
						{
							if (ss.security == null || !ss.security.Equals(security))
							{
								if (ss is ISecurityGrid selections)
								{
									ss.security = security;
									selections.RequestBlockSecurities(selections.GridBlock);
									(ss as ISecurityGridSelectionInterface).ClearSelection();
								}
							}
						}
						else if (ReferenceEquals(g.CastGroup, CastGroup) && !ReferenceEquals(g, this))
						{
							ss.security = security;
						}
					}
				}
			}
			catch (Exception e)
			{
				APMLogger.AddQuoteExceptionAndLocal(e, "Security Paint Grid CheckCastSecurity error:" + e.ToString(), "");
			}
		}

		#endregion
		#region Scroll Handle

		//scrollbar with quotationg pourpose
		private void InitVerticalScrollBar()
		{
			// This runs in the constructor while the property still has its default of true, so
			// the mouse handlers are always attached.
			if (this.VerticalScrollbarIsVisible)
			{
				this._verticalScrollBar.Orientation = Orientation.Vertical;
				this._verticalScrollBar.PreviewMouseDown += VerticalScrollBar_PreviewMouseDown;
				this._verticalScrollBar.ValueChanged += this.VerticalScrollBar_ValueChanged;
				this._verticalScrollBar.PreviewMouseUp += VerticalScrollBar_PreviewMouseUp;
			}
			else
			{
				this._verticalScrollBar.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// The horizontal bar's handlers are always attached. Its visibility is managed later by
		/// SetScrollBarVisibility.
		/// </summary>
		private void InitHorizontalScrollBar()
		{
			this._horizontalScrollBar.Orientation = Orientation.Horizontal;
			this._horizontalScrollBar.SizeChanged += this.HorizontalScrollBar_SizeChanged;
			this._horizontalScrollBar.ValueChanged += this.HorizontalScrollBar_ValueChanged;
			this._horizontalScrollBar.PreviewMouseDown += HorizontalScrollBar_PreviewMouseDown;
			this._horizontalScrollBar.PreviewMouseUp += HorizontalScrollBar_PreviewMouseUp;
		}


		/// <summary>
		///  窗口尺寸放缩函数
		/// </summary>
		/// <param name="size"></param>
		/// <param name="isHorizontal"></param>
		private void SetScrollBarViewPortSize(int size, bool isHorizontal)
		{
			// Sizes of 0 or less are ignored. For the vertical bar with the one-screen setting on,
			// a wheel step becomes this many rows.
			if (size > 0)
			{
				if (isHorizontal)
				{
					this._horizontalScrollBar.ViewportSize = size;
					this._horizontalScrollBar.SmallChange = size;
				}
				else
				{
					this._verticalScrollBar.ViewportSize = size;
					this._verticalScrollBar.SmallChange = size;
					if (personal_center.instance.GetValue("basic_set/scroll/one_screem").Equals("true"))
					{
						_dataProvider.StepCount = size;
					}
				}
			}
		}

		/// <summary>
		/// 水平和垂直方向的滚动条上下限( 依赖于数据请求状态和数量)
		/// </summary>
		/// <param name="value"></param>
		public void SetScrollbarMaxValue(int max, bool isHorizontalBar)
		{
			// Nothing is done before the widget has a size. Horizontally, max is the total column
			// width, and the range is that minus the drawing width: 1200 - 800 gives 400 and shows
			// the bar, while 700 hides it. Vertically, max is the number of securities: 100 with
			// 20 visible rows gives 80, and 20 or fewer resets the page to the top and hides the
			// bar.
			if (this.ActualWidth <= 0 || this.ActualHeight <= 0)
			{
				return;
			}
			if (isHorizontalBar)
			{
				double scrollableWidth = max - this._drawingWidth;
				Dispatcher.InvokeAsync(() =>
				{
					if (scrollableWidth > 0)
					{
						this._horizontalScrollBar.Maximum = scrollableWidth;
						this.SetScrollBarVisibility(true, true);
					}
					else
					{
						this._horizontalScrollBar.Maximum = 0;
						this.SetScrollBarVisibility(false, true);
					}
				});
			}
			else
			{
				this._dataProvider.TotalCount = max;
				Dispatcher.InvokeAsync(() =>
				{
					// 当滚动条大小发生变化了 则需要请求新的数据
					this.SetScrollBarViewPortSize((int)this._drawingWidth, true);
					// 只关心水平盘的大小 不关心纵向的 因为纵向会自动调整
					// 垂直的数据一次性拉取
					// 水平的分次 优化 因为会有自适应调整 用户体验会好些
					this.SetScrollbarMaxValue(this._dataGridPanel.TotalWidth, true);
					this.SetDrawingArea();
					// 默认行情二次显示要从第一行开始
					int drawingCount = this._dataProvider.RowCount;
					this.UpdateRelateBlockCount(this._dataProvider.TotalCount.ToString());
					if (max <= drawingCount)
					{
						this._dataProvider.OrderBegin = 0;
						this.SetScrollBarVisibility(false, false);
						this._verticalScrollBar.Value = 0;
						this._verticalScrollBar.Maximum = 0;
					}
					else
					{
						this._verticalScrollBar.Maximum = Math.Max(0, max - drawingCount);
						this.SetScrollBarVisibility(true, false);
					}
				});
			}
		}

		/// <summary>
		/// Shows the total count in a count label under the parent, and only when the grid holds
		/// the industry type block.
		/// </summary>
		private void UpdateRelateBlockCount(string countStr)
		{
			HotCountText countTextBlock = Helpers.GetFirstVisualChild<HotCountText>(Parent);
			if (countTextBlock is not null && GridBlock == Blocks.industry_type)
				countTextBlock.Text = countStr;
		}

		/// <summary>
		///  1. 当设置动作导致值发生改变后 会导致事件的触发
		/// </summary>
		/// <param name="value"></param>
		/// <param name="isHorizontalBar"></param>
		public void SetScrollbarValue(int value, bool isHorizontalBar)
		{
			// Setting Value raises ValueChanged, which moves OrderBegin or the horizontal offset
			// and requests data. The vertical value is limited to TotalCount - StepCount; for
			// example, 100 rows with a step of 20 turns 99 into 80. The horizontal offset is
			// stored before clamping.
			if (isHorizontalBar)
			{
				this._dataProvider.HorizontalOffset = value;
				value = Math.Min(value, this._dataGridPanel.TotalWidth);
				value = Math.Max(value, 0);
				this._horizontalScrollBar.Value = value;
			}
			else
			{
				value = Math.Min(value, this._dataProvider.TotalCount - this._dataProvider.StepCount);
				value = Math.Max(value, 0); // handle negative scroll value
				this._verticalScrollBar.Value = value;
			}
		}

		/// <summary>
		/// Moves the columns without the scroll bar and reloads the page for the newly visible
		/// columns.
		/// </summary>
		public void SetHorizontalOffset(int value) //滚动到固定窗口外最左边
		{
			this._dataProvider.HorizontalOffset = value;
			this._isNeedCalcRequestList = true;
			this._isNeedReplotGridLine = true;
			//请求数据
			if (this.IsLoaded)
			{
				this.RequestDisplayedDataAsync(this.DisplayedSecurities, this.RequestFields);
			}
		}

		/// <summary>
		/// A bar is shown only when both the caller and the matching visibility property allow it.
		/// </summary>
		private void SetScrollBarVisibility(bool isShow, bool isHorizontal)
		{
			if (isHorizontal)
			{
				if (isShow && this.HorizontalScrollbarIsVisible)
				{
					this._horizontalScrollBar.Visibility = Visibility.Visible;
				}
				else
				{
					this._horizontalScrollBar.Visibility = Visibility.Collapsed;
				}
			}
			else
			{
				if (isShow && this.VerticalScrollbarIsVisible)
				{
					this._verticalScrollBar.Visibility = Visibility.Visible;
				}
				else
				{
					this._verticalScrollBar.Visibility = Visibility.Collapsed;
				}
			}
		}


		/// <summary>
		/// Runs only when visible, loaded and at least 10 pixels in each direction. If the height
		/// is unchanged within 0.1, only a width change is handled: the horizontal range is
		/// recomputed and the same securities reloaded. A height change recounts the visible rows
		/// and asks the function components for a new slice.
		/// </summary>
		protected virtual void UpdateLayoutRows()
		{
			try
			{
				if (IsVisible && this.IsLoaded && this.ActualHeight >= 10 && this.ActualWidth >= 10)
				{
					this._isSizeChanged = false;
					PushStop();
					this.SetDrawingArea();
					//容器中的滚动条会导致相邻两次放缩的像素不同
					if (this._dataGridPanel.PreActualHeight < this._dataGridPanel.ActualHeight + 0.1 &&
						this._dataGridPanel.PreActualHeight > this._dataGridPanel.ActualHeight - 0.1)
					{
						// 对比上次的宽度 如果宽度变小 列表会显示不全 需要将水平滚动条往左移动一点
						// 对比上次的宽度 如果宽度变大 列表会显示不全 此时不需要将水平滚动条往左移动一点 因为可以显示的更多了
						// 上次的宽度 大体等于这次的宽度 直接返回
						if (this._dataGridPanel.PreActualWidth < this._dataGridPanel.ActualWidth + 0.1 && this._dataGridPanel.PreActualWidth > this._dataGridPanel.ActualWidth - 0.1)
						{
							return;
						}
						// 保存上一次的宽度变化
						this._dataGridPanel.PreActualWidth = this._dataGridPanel.ActualWidth;
						this.SetScrollBarViewPortSize((int)this._drawingWidth, true);
						this.SetScrollbarMaxValue(this._dataGridPanel.TotalWidth, true);
						// 放缩需要强制重绘网格线
						this._isNeedReplotGridLine = true;
						this.ReplotDataGrid();
						// 放缩需要读取的行列数都有可能发生变化
						this._isNeedCalcRequestList = true;

						this.RequestDisplayedDataAsync(this.DisplayedSecurities, this.RequestFields);
					}
					else
					{
						// 保存上一次的高度和宽度变化
						this._dataGridPanel.PreActualHeight = this._dataGridPanel.ActualHeight;
						this._dataGridPanel.PreActualWidth = this._dataGridPanel.ActualWidth;
						// 计算行列数目
						this._dataGridPanel.CacluateCurrentVisibleRowCount(this._drawingHeight);
						// 设置滚动条
						this.SetScrollBarViewPortSize(this._dataProvider.RowCount, false);
						if (this.LocalSecurities != null && this.LocalSecurities.Count > 0)
						{
							this.SetScrollbarMaxValue(this.LocalSecurities.Count, false);
						}

						// 放缩需要强制重绘网格线
						this._isNeedReplotGridLine = true;
						// 放缩需要读取的行列数都有可能发生变化
						this._isNeedCalcRequestList = true;
						// 窗口动态改变大小 请求数据有可能会一直回调 最终变得不"智能"
						this.RaiseComponentRequestSecurities();
					}
				}
			}
			catch (Exception e)
			{
				APMLogger.AddQuoteExceptionAndLocal(e, "SecurityPaintWidget.UpdateLayoutRows", "SecurityPaintWidget.UpdateLayoutRows error:" + e.ToString());
			}
		}

		/// <summary>
		/// A new drawing area changes the visible rows and columns, so grid lines and the request
		/// list are both marked for rebuilding.
		/// </summary>
		protected void SetDrawingArea()
		{
			// 放缩需要强制重绘网格线
			this._isNeedReplotGridLine = true;
			this._dataGridPanel.SetDrawingArea(this._drawingWidth, this._drawingHeight);
			// 放缩需要读取的行列数都有可能发生变化
			this._isNeedCalcRequestList = true;
		}

		private void ResetScrollViewState()
		{
			if (_dataProvider != null)
			{
				_dataProvider.OrderBegin = 0;
			}
		}
		#endregion

		#region Key&MouseEvent

		/// <summary>
		/// Starts one 8-second re-request. Calls made while one is pending do nothing, so a burst
		/// of timeouts or pushes leads to a single reload.
		/// </summary>
		protected void DoRequestAgain()
		{
			if (this._requestAgaintimer == null)
			{
				this._requestAgaintimer = new Timer();
				this._requestAgaintimer.Elapsed += this.RequestAgaintimer_Request;
				this._requestAgaintimer.Interval = 8000;
				this._requestAgaintimer.Start();
			}
		}

		/// <summary>
		/// With a delay set, each call cancels the previous one, and only the last call within the
		/// delay raises the request. For example, with 200 ms, calls at 0 and 150 ms give one
		/// request at about 350 ms. The raise then runs in a task continuation.
		/// </summary>
		protected virtual void RaiseComponentRequestSecurities(SecuritiesRequestSource source = SecuritiesRequestSource.NotSpecified)
		{
			try
			{
				if (!this.IsVisible)
				{
					if (this.CurrentSecurityGridConfig?.ShouldRequestWhenInvisible == false)
					{
						return;
					}
				}

				if (this.DelayTimeSpan > 0)
				{
					this._requestCancellationToken?.Cancel();
					this._requestCancellationToken = new System.Threading.CancellationTokenSource();
					Task.Delay(this.DelayTimeSpan, this._requestCancellationToken.Token).ContinueWith(task =>
					{
						if (!this._requestCancellationToken.IsCancellationRequested)
						{
							RaiseNotifyCustomizedEvent(PaintGridEventType.RequestDisplayedSecurityEvent, null);
						}
					}, TaskContinuationOptions.OnlyOnRanToCompletion);
				}
				else
				{
					RaiseNotifyCustomizedEvent(PaintGridEventType.RequestDisplayedSecurityEvent, null);
				}
			}
			catch (Exception ex)
			{
				APMLogger.AddQuoteExceptionAndLocal(ex, "SecurityPaintGridBaseWidget.RaiseComponentRequestSecurities", "");
			}
		}

		/// <summary>
		/// The same cancel-and-delay pattern, with a default of 300 ms. It shares its token with
		/// the mouse wheel handler.
		/// </summary>
		protected void RaiseComponentRequestSecuritiesWithThrottle(SecuritiesRequestSource source = SecuritiesRequestSource.NotSpecified, int delayMs = 300)
		{
			_scrollThrottleCancellationToken?.Cancel();
			_scrollThrottleCancellationToken = new CancellationTokenSource();

			Task.Delay(delayMs, _scrollThrottleCancellationToken.Token).ContinueWith(task =>
			{
				if (!_scrollThrottleCancellationToken.IsCancellationRequested)
				{
					RaiseComponentRequestSecurities(source);
				}
			}, TaskContinuationOptions.OnlyOnRanToCompletion);
		}

		private void SecurityPaintGirdWidget_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			this._isSizeChanged = true;
			this.UpdateLayoutRows();
		}

		/// <summary>
		/// The replay subscription is keyed by the owner window's id. Dispose removes it with the
		/// same id.
		/// </summary>
		private void SecurityPaintGirdWidget_Loaded(object sender, RoutedEventArgs e)
		{
			this.UpdateLayoutRows();
			_ownWindowId = WidgetExtension.GetOwnerWindow(this).ID;
			QuoteReplayManager.SubscribeEnterReplayEvent(_ownWindowId, HandleQuoteReplayBehaviorEvent);
		}

		/// <summary>
		/// On showing, the grid catches up with a theme change, publishes its selection again, and
		/// lays out again if it has no rows or no recorded size. On hiding, it drops its cached
		/// cells.
		/// </summary>
		private void SecurityPaintGirdWidget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				if (!_themeName.Equals(ResourcesManager.Current.ThemeName))
				{
					this.HandleThemeColorChanged();
				}

				if (!Security.IsNullOrBad(_selectedFirstSecurity))
				{
					CheckCastSecurity(_selectedFirstSecurity);
				}

				// 如果列表为空且窗口尺寸有效，需要重新计算和请求数据
				if (_dataProvider.RowCount == 0 && this.ActualHeight > 0)
				{
					this.UpdateLayoutRows();
				}
				// 如果窗口尺寸为0，可能是在ChartTabSwitchMiniState中被设置的，需要重新计算
				else if (_dataProvider.RowCount > 0 && (_dataGridPanel.PreActualWidth == 0 || _dataGridPanel.PreActualHeight == 0))
				{
					this.UpdateLayoutRows();
				}
			}
			else
			{
				EmptyGridData();
			}
		}

		/// <summary>
		/// A new bar size can change how many columns fit, so the request list is rebuilt on the
		/// next read.
		/// </summary>
		private void HorizontalScrollBar_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			this._isNeedCalcRequestList = true;
		}

		/// <summary>
		/// Ignored while the page is empty. Otherwise the offset moves, pushes stop, and the
		/// column-dependent data is requested after 100 ms, so a drag produces one request after it
		/// pauses.
		/// </summary>
		private void HorizontalScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (DisplayedSecurities is null || DisplayedSecurities.Count == 0)
				return;

			double value = this._horizontalScrollBar.Value;
			this._dataProvider.HorizontalOffset = value;
			this._isNeedReplotGridLine = true;
			this._isNeedCalcRequestList = true;
			PushStop();
			// 数据列表重画 理论上水平方向滚动不需要重新请求数据 延迟sessionservice的刷新
			if (this._horizontalScrollBar.IsMouseCaptureWithin && Mouse.LeftButton == MouseButtonState.Pressed && !this._isHorizontalScrollBarDownFirstChange)
			{
				// 水平滚动时，规避鼠标拖拽引起的频繁计算，单次触发计算方案
				RaiseComponentRequestSecuritiesWithThrottle(source: SecuritiesRequestSource.ScrollBarChanged, delayMs: 100);
			}
			else
			{
				this._isHorizontalScrollBarDownFirstChange = false;
				// 水平滚动时，减少计算次数
				RaiseComponentRequestSecuritiesWithThrottle(source: SecuritiesRequestSource.ScrollBarChanged, delayMs: 100);
			}

		}

		private void VerticalScrollBar_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			this._isScrollBarDownFirstChange = true;
			_isVerticalScrollDragging = true;
		}

		/// <summary>
		/// A value equal to TotalCount is ignored. While the thumb is dragged after its first
		/// change, only the data columns are repainted. The first change after a press, and changes
		/// not made by dragging, stop pushes and request the new page after 300 ms.
		/// </summary>
		private void VerticalScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (_dataProvider.OrderBegin != (int)_verticalScrollBar.Value && _verticalScrollBar.Value != _dataProvider.TotalCount)
			{
				this._dataProvider.OrderBegin = (int)this._verticalScrollBar.Value;

				// 鼠标按下拖拽时只刷新数据部分
				if (this._verticalScrollBar.IsMouseCaptureWithin && Mouse.LeftButton == MouseButtonState.Pressed && !this._isScrollBarDownFirstChange)
				{
					ReplotPartialColumns();
				}
				else
				{
					// 鼠标拖拽后续刷新（松开时）
					PushStop();
					this._isScrollBarDownFirstChange = false;
					RaiseComponentRequestSecuritiesWithThrottle(source: SecuritiesRequestSource.ScrollBarChanged);
				}
			}
		}

		/// <summary>
		/// Releasing the thumb always requests the page where it stopped.
		/// </summary>
		private void VerticalScrollBar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			this._isScrollBarDownFirstChange = false;
			this._isVerticalScrollDragging = false;
			RaiseComponentRequestSecurities(source: SecuritiesRequestSource.ScrollBarChanged);
		}

		private void HorizontalScrollBar_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			this._isHorizontalScrollBarDownFirstChange = true;
		}

		/// <summary>
		/// Ends the drag and requests data for the columns now visible.
		/// </summary>
		private void HorizontalScrollBar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			this._isHorizontalScrollBarDownFirstChange = false;
			RaiseComponentRequestSecurities(source: SecuritiesRequestSource.ScrollBarChanged);
		}

		/// <summary>
		/// Takes focus so that keys go to this grid, and sends the selected security again so
		/// linked components refresh.
		/// </summary>
		private void SecurityPaintGridBaseWidget_MouseDown(object sender, MouseButtonEventArgs e)
		{
			this.Focus();

			// 获取组件 触发组件获取最新消息
			SendProcessMessage?.Invoke(_selectedFirstSecurity, null);
		}

		/// <summary>
		/// Shows a floating horizontal bar while the mouse is over the widget. The leave handler
		/// hides it again.
		/// </summary>
		private void SecurityPaintGridBaseWidget_MouseEnter(object sender, MouseEventArgs e)
		{
			if (HorizontalScrollbarIsVisible && IsFloatHorizontalScrollbar)
			{
				_horizontalScrollBar.Visibility = Visibility.Visible;
			}
		}

		private void SecurityPaintGirdWidget_MouseLeave(object sender, MouseEventArgs e)
		{
			_dataGridPanel.ClearMouseOverColor();
			if (IsFloatHorizontalScrollbar)
			{
				_horizontalScrollBar.Visibility = Visibility.Collapsed;
			}
		}


		/// <summary>
		/// 键盘焦点变化时更新表格焦点状态
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The panel is told about the new focus state so it can redraw the selection.
			bool newValue = (bool)e.NewValue;
			this._gridFocused = newValue;
			this._dataGridPanel.UpdateFocusState(newValue);
		}

		/// <summary>
		/// 1 避免来回滚动滚轮 导致每次滚动结束 都要立马请求新的数据
		/// 2 需要立马刷新UI
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SecurityPaintGirdWidget_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Each wheel event cancels the previous one, and only the last within 50 ms moves the
			// page on the UI thread. For example, with 100 rows, a step of 20 and OrderBegin 80, a
			// scroll down wraps to 0 when the wrap setting is on, and otherwise stays at 80 after
			// clamping. Data is requested only if OrderBegin changed.
			if (!VerticalScrollbarIsVisible)
				return;

			_scrollThrottleCancellationToken?.Cancel();
			_scrollThrottleCancellationToken = new CancellationTokenSource();
			var delta = e.Delta;
			var oldOrderBegin = _dataProvider.OrderBegin;

			Task.Delay(50, _scrollThrottleCancellationToken.Token)
				.ContinueWith(task =>
				{
					if (_scrollThrottleCancellationToken.IsCancellationRequested)
					{
						return;
					}
					Dispatcher.Invoke(() =>
					{

						Key key = delta < 0 ? Key.PageDown : Key.PageUp;

						bool isScrollToBegin = personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true";

						if (sender is null && CurrentSecurityGridConfig.IsSupportSmallWindowGridScroll)
						{
							isScrollToBegin = true;
						}

						var stepCount = sender is null && CurrentSecurityGridConfig.IsSupportSmallWindowGridScroll && this._dataProvider.RowCount > 0 ? this._dataProvider.RowCount : this._dataProvider.StepCount;
						if (key == Key.PageUp)
						{
							if (_dataProvider.OrderBegin <= 0)
							{
								if (isScrollToBegin && this._dataProvider.TotalCount > stepCount)
								{
									this.SetScrollbarValue(_dataProvider.TotalCount - 1, false);
								}
								else
								{
									return;
								}
							}
							else
							{
								this.SetScrollbarValue(Math.Max(0, this._dataProvider.OrderBegin - stepCount), false);
							}
						}
						if (key == Key.PageDown)
						{
							if (this._dataProvider.OrderBegin + stepCount >=
								this._dataProvider.TotalCount)
							{
								if (isScrollToBegin)
								{
									//滚轮滑动到底部时候，继续滑动滚轮，会立刻计入后续的数据重新请求，导致实时数据获取时间不够，最新价为0或空问题，调整为待数据加载完成后，重新切换到首行；
									this.SetScrollbarValue(0, false);
									return;
								}
								else
								{
									this.SetScrollbarValue(this._dataProvider.TotalCount - 1, false);
								}
							}
							else
							{
								//下滑到底部，再继续滚动滚轮导致从顶部重新开始数据请求，最新价可见0或空问题，增加延时处理
								if (this._dataProvider.OrderBegin == this._dataProvider.TotalCount - this._dataProvider.RowCount)
								{
									if (isScrollToBegin)
									{
										this.SetScrollbarValue(0, false);
										return;
									}
								}
								this.SetScrollbarValue(this._dataProvider.OrderBegin + stepCount, false);
							}
						}

						if (this._dataProvider.OrderBegin < 0)
						{
							this.SetScrollbarValue(0, false);
						}
						if (this._dataProvider.OrderBegin != oldOrderBegin)
						{
							RaiseComponentRequestSecurities(source: SecuritiesRequestSource.ScrollBarChanged);
						}
					});
				}, TaskContinuationOptions.OnlyOnRanToCompletion);

			e.Handled = true;
		}

		#region HotKeyEvent

		/// <summary>
		/// Up and Down do not return, so they also run the checks that follow. Enter and F5 open
		/// the quotation page for the remembered security and are left unhandled when there is
		/// none.
		/// </summary>
		private void SecurityPaintGridBaseWidget_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Up)
			{
				HandleKeyDownUpEvent(e, true);
				e.Handled = true;
			}
			else if (e.Key == Key.Down)
			{
				HandleKeyDownUpEvent(e, false);
				e.Handled = true;
			}

			if (e.Key == Key.Left)
			{
				HandleKeyLeftRightEvent(true);
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.Right)
			{
				HandleKeyLeftRightEvent(false);
				e.Handled = true;
				return;
			}

			if (e.Key == Key.PageUp)
			{
				HandlePageUpDown(true);
				e.Handled = true;
				return;
			}
			else if (e.Key == Key.PageDown)
			{
				HandlePageUpDown(false);
				e.Handled = true;
				return;
			}

			if (e.Key == Key.Enter || e.Key == Key.F5)
			{
				if (!Security.IsNullOrBad(_selectedFirstSecurity))
				{
					var args = new QuotationPageSecurityArgs(_selectedFirstSecurity);
					this.RaiseNotifyCustomizedEvent(PaintGridEventType.EnterQuotationPageEvent, args);
					e.Handled = true;
				}

			}
		}

		/// <summary>
		/// Maps configured hot keys to the same handlers as the raw keys. The favourite,
		/// split-mode, block and note keys also forward the key through HotKeyManager.SendAction.
		/// </summary>
		public void PreviewKeyDownHandler(HotkeyEnum hotkeyEnum, object obj, KeyEventArgs e)
		{
			if (hotkeyEnum == HotkeyEnum.Quotation_SecurityGrid_Up)
			{
				HandleKeyDownUpEvent(e, true);
				e.Handled = true;
			}
			else if (hotkeyEnum == HotkeyEnum.Quotation_SecurityGrid_Down)
			{
				HandleKeyDownUpEvent(e, false);
				e.Handled = true;
			}

			if (hotkeyEnum == HotkeyEnum.Quotation_SecurityGrid_Left)
			{
				HandleKeyLeftRightEvent(true);
				e.Handled = true;
				return;
			}
			else if (hotkeyEnum == HotkeyEnum.Quotation_SecurityGrid_Right)
			{
				HandleKeyLeftRightEvent(false);
				e.Handled = true;
				return;
			}

			if (hotkeyEnum == HotkeyEnum.Quotation_SecurityGrid_PageUp) //多行标签列表代码盘Page up
			{
				HandlePageUpDown(true);
				e.Handled = true;
				return;
			}
			else if (hotkeyEnum == HotkeyEnum.Quotation_SecurityGrid_PageDown) //多行标签列表代码盘 Page down
			{
				HandlePageUpDown(false);
				e.Handled = true;
				return;
			}

			if (hotkeyEnum == HotkeyEnum.SelectAll)
			{
				HandleSelectAll();
				e.Handled = true;
				return;
			}
			else if (hotkeyEnum == HotkeyEnum.Quote_AddSelectSecurityToMySelect)
			{
				InsertFavouritePageHotKey(obj, e);//自选操作
				HotKeyManager.SendAction(hotkeyEnum);
				return;
			}
			else if (hotkeyEnum == HotkeyEnum.Quote_DelFocusSecurityFromMySelect)
			{
				DeleteFavouritePageHotKey(obj, e);//取消自选
				HotKeyManager.SendAction(hotkeyEnum);
				return;
			}
			else if (hotkeyEnum == HotkeyEnum.Quote_4SplitMode)
			{
				GroupMultipleOf4HotKey(obj, e);
				HotKeyManager.SendAction(hotkeyEnum);
				return;
			}
			else if (hotkeyEnum == HotkeyEnum.Quote_9SplitMode)
			{
				GroupMultipleOf9HotKey(obj, e);
				HotKeyManager.SendAction(hotkeyEnum);
				return;
			}

			else if (hotkeyEnum == HotkeyEnum.Quote_16SplitMode)
			{
				GroupMultipleOf16HotKey(obj, e);
				HotKeyManager.SendAction(hotkeyEnum);
				return;
			}

			else if (hotkeyEnum == HotkeyEnum.Quote_25SplitMode)
			{
				GroupMultipleOf25HotKey(obj, e);
				HotKeyManager.SendAction(hotkeyEnum);
				return;
			}
			else if (hotkeyEnum == HotkeyEnum.StockCorrelation_Tooltip)
			{
				BelongBlockHotKey(obj, e);//所属板块
				HotKeyManager.SendAction(hotkeyEnum);
				return;
			}
			else if (hotkeyEnum == HotkeyEnum.UserNote_Addordel)
			{
				SecurityNoteHotKey(obj, e);//备注笔记
				HotKeyManager.SendAction(hotkeyEnum);
				return;
			}


		}
		#endregion

		#region Implement Supporting Function

		/// <summary>
		/// With nothing selected, the first row is selected and the page requested. Otherwise the
		/// selection moves past bad and unsupported rows. At the edge of the page, the page scrolls
		/// by one row with the index set to the edge row and the remembered security cleared, so
		/// RestorePreviousSelection selects the new row after the reload. For example, index 0 at
		/// OrderBegin 10 moves to OrderBegin 9, index 0.
		/// </summary>
		protected virtual void HandleKeyDownUpEvent(KeyEventArgs e, bool isUp)
		{
			if (DisplayedSecurities is null || DisplayedSecurities.Count == 0)
				return;
			bool isScrollToBegin = personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true";

			if (Security.IsNullOrBad(_selectedFirstSecurity) && _selectedIndex < 0)
			{
				Security first = DisplayedSecurities.FirstOrDefault();
				if (first != null)
				{
					this.SetSelectedSecurity(first);
				}
				// 滚动到UI
				this.RaiseComponentRequestSecuritiesWithThrottle(source: SecuritiesRequestSource.ScrollBarChanged, delayMs: 300);
				return;
			}

			int curSelectIndex = _selectedIndex;
			bool needRefresh = false;
			if (isUp)
			{
				if (curSelectIndex > 0)
				{
					curSelectIndex--;
					while (curSelectIndex >= 0)
					{
						if (Security.IsNullOrBad(DisplayedSecurities[curSelectIndex]) || DisplayedSecurities[curSelectIndex].isUnsurpport)
						{
							curSelectIndex--;
						}
						else
						{
							break;
						}
					}
					if (curSelectIndex >= 0)
					{
						_selectedIndex = curSelectIndex;
						this.SetSelectedSecurity(DisplayedSecurities[curSelectIndex], curSelectIndex);
					}
					else
					{
						needRefresh = TryScrollUp(isScrollToBegin);
					}
				}
				else
				{
					needRefresh = TryScrollUp(isScrollToBegin);
				}
			}
			else
			{
				var maxIndex = DisplayedSecurities.Count - 1;
				if (curSelectIndex < maxIndex)
				{
					curSelectIndex++;
					while (curSelectIndex < DisplayedSecurities.Count)
					{
						if (Security.IsNullOrBad(DisplayedSecurities[curSelectIndex]) || DisplayedSecurities[curSelectIndex].isUnsurpport)
						{
							curSelectIndex++;
						}
						else
						{
							break;
						}
					}
					if (curSelectIndex < DisplayedSecurities.Count)
					{
						_selectedIndex = curSelectIndex;
						this.SetSelectedSecurity(DisplayedSecurities[curSelectIndex], curSelectIndex);
					}
					else
					{ needRefresh = TryScrollDown(isScrollToBegin); }
				}
				else
				{ needRefresh = TryScrollDown(isScrollToBegin); }
			}
			if (needRefresh)
			{
				RaiseComponentRequestSecuritiesWithThrottle(source: SecuritiesRequestSource.ScrollBarChanged, delayMs: 300);
			}
		}

		/// <summary>
		/// 处理向上滚动逻辑
		/// </summary>
		/// <param name="isScrollToBegin">是否支持循环滚动</param>
		/// <returns>是否触发数据刷新</returns>
		private bool TryScrollUp(bool isScrollToBegin)
		{
			// Either moves up one row, or wraps to the end when the wrap setting is on and there
			// is more than one page. Returns whether a reload is needed.
			if (_dataProvider.OrderBegin > 0)
			{
				_selectedFirstSecurity = Security.BadSecurity;
				_selectedIndex = 0;
				this.SetScrollbarValue(_dataProvider.OrderBegin - 1, false);
				return true;
			}

			if (isScrollToBegin && this._dataProvider.TotalCount > this._dataProvider.StepCount)
			{
				_selectedFirstSecurity = Security.BadSecurity;
				_selectedIndex = DisplayedSecurities.Count - 1;
				SetScrollbarValue(_dataProvider.TotalCount - 1, false);
				return true;
			}

			return false;
		}

		/// <summary>
		/// 处理向下滚动逻辑
		/// </summary>
		/// <param name="isScrollToBegin">是否支持循环滚动</param>
		/// <returns>是否触发数据刷新</returns>
		private bool TryScrollDown(bool isScrollToBegin)
		{
			// Either moves down one row while rows remain below the page, or wraps to the top when
			// the wrap setting is on.
			if (_dataProvider.OrderBegin < _dataProvider.TotalCount - _dataProvider.RowCount)
			{
				_selectedFirstSecurity = Security.BadSecurity;
				_selectedIndex = DisplayedSecurities.Count - 1;
				SetScrollbarValue(_dataProvider.OrderBegin + 1, false);
				return true;
			}

			if (isScrollToBegin)
			{
				_selectedFirstSecurity = Security.BadSecurity;
				_selectedIndex = 0;
				SetScrollbarValue(0, false);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Selects every valid row on the current page, not the whole list, and publishes the
		/// selection as starting at index 0.
		/// </summary>
		private void HandleSelectAll()
		{
			if (DisplayedSecurities is null || DisplayedSecurities.Count == 0)
				return;
			_dataProvider.SelectedRowIndexes.Clear();
			_dataProvider.SelectedSecurities.Clear();
			for (int i = 0; i < this.DisplayedSecurities.Count; i++)
			{
				var sec = this.DisplayedSecurities[i];
				if (!Security.IsNullOrBad(sec) && !sec.isUnsurpport)
				{
					_dataProvider.SelectedSecurities.Add(sec);
					_dataProvider.SelectedRowIndexes.Add(i);
				}
			}
			_selectedIndex = 0;
			_selectedFirstSecurity = DisplayedSecurities.FirstOrDefault();
			ReplotDataGrid();
			RaiseNotifyCustomizedEvent(PaintGridEventType.SelectedSecuritiesEvent,
				new SelectedSecuritiesArgs(_dataProvider.SelectedSecurities, 0));
		}

		/// <summary>
		/// Moves the scroll bar by StepCount rows; setting Value updates OrderBegin through
		/// ValueChanged. At the top or bottom it wraps only when the wrap setting is on. For
		/// example, Value 30 with a step of 20 pages up to 10. Data is requested 300 ms after a
		/// real move.
		/// </summary>
		private void HandlePageUpDown(bool isPageUp)
		{
			bool isScrollToBegin = personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true";
			var oldIndex = _dataProvider.OrderBegin;
			if (isPageUp)
			{
				if (this._dataProvider.StepCount > 0)
				{
					if (_verticalScrollBar.Value <= 0)
					{
						if (isScrollToBegin && this._dataProvider.TotalCount > this._dataProvider.StepCount)
						{
							_verticalScrollBar.Value = _dataProvider.TotalCount - 1;
						}
					}
					else
						this._verticalScrollBar.Value = Math.Max(0.0, this._verticalScrollBar.Value - this._dataProvider.StepCount);
				}
			}
			else
			{
				if (this._dataProvider.StepCount > 0)
				{
					if (this._verticalScrollBar.Value >= this._verticalScrollBar.Maximum)
					{
						if (isScrollToBegin)
						{
							this._verticalScrollBar.Value = 0;
						}
					}
					else
						this._verticalScrollBar.Value = Math.Min(this._verticalScrollBar.Maximum, this._verticalScrollBar.Value + this._dataProvider.StepCount);
				}
			}
			if (_dataProvider.OrderBegin != oldIndex)
			{
				RaiseComponentRequestSecuritiesWithThrottle(source: SecuritiesRequestSource.ScrollBarChanged, delayMs: 300);
			}
		}

		/// <summary>
		/// Scrolls by one viewport width, clamped between 0 and the bar's maximum.
		/// </summary>
		private void HandleKeyLeftRightEvent(bool isLeft)
		{
			if (_horizontalScrollBar.ViewportSize > 0 && IsLeftRightHotKeyEnable)
			{
				if (isLeft)
					_horizontalScrollBar.Value = Math.Max(0.0, _horizontalScrollBar.Value - _horizontalScrollBar.ViewportSize);
				else
				{
					_horizontalScrollBar.Value = Math.Min(_horizontalScrollBar.Maximum, _horizontalScrollBar.ViewportSize + _horizontalScrollBar.Value);
				}
			}
		}

		/// <summary>
		/// The setting decides whether securities are added one at a time or as a range. The page
		/// is reloaded afterwards so the favourite coloring updates.
		/// </summary>
		private void InsertFavouritePageHotKey(object o, KeyEventArgs e)
		{
			List<Security> ret = _dataProvider.SelectedSecurities;
			if (ret.Count > 0)
			{
				var copy = personal_center.instance.GetValue("function_set/myfavourte/up") == "true";
				if (copy)
				{
					foreach (var s in ret)
						AppService.GetService<ISelfStockFun>().Add(s, true);
				}
				else
				{
					AppService.GetService<ISelfStockFun>().AddRange(ret.AsEnumerable(), true);
				}

				SetSelectedSecurity(ret.FirstOrDefault());
			}
			// 刷新列表
			this.RequestDisplayedDataAsync(DisplayedSecurities, RequestFields);
		}

		/// <summary>
		/// A user block removes the securities from the block, one board type deletes its arbitrage
		/// contracts, and every other grid removes them from the favourites.
		/// </summary>
		private void DeleteFavouritePageHotKey(object o, KeyEventArgs e)
		{
			List<Security> ret = _dataProvider.SelectedSecurities;
			if (ret.Count > 0)
			{
				if (Weldalio.Sdk.BlockExtension.isBlockStockId(GridBlock))
				{
					BlockStockManager.current.DelSecurityToBlock(GridBlock.id, ret);
					BlockStockManager.current.NotifyUpdate();
				}
				else if (_mBoardType == board_type.套利合约类型行情列表)
				{
					// B-16411 现货策划&期权策划
					DiyArbitrageContractManager.DeleteDiyArbitrageRange(ret);
				}
				else
				{
					AppService.GetService<ISelfStockFun>().RemoveRange(ret);
				}

				SetSelectedSecurity(ret.FirstOrDefault());
			}
			//刷新列表
			this.RequestDisplayedDataAsync(DisplayedSecurities, RequestFields);
		}

		/// <summary>
		/// Each split-mode key raises the same event type with a different grid count: 4, 9, 16 or
		/// 25.
		/// </summary>
		private void GroupMultipleOf4HotKey(object o, KeyEventArgs e)
		{
			this.RaiseNotifyCustomizedEvent(PaintGridEventType.GroupMultipleFourEvent, new MultiStockPageArgs(4));
			e.Handled = true;
		}

		private void GroupMultipleOf9HotKey(object o, KeyEventArgs e)
		{
			this.RaiseNotifyCustomizedEvent(PaintGridEventType.GroupMultipleFourEvent, new MultiStockPageArgs(9));
			e.Handled = true;
		}

		private void GroupMultipleOf16HotKey(object o, KeyEventArgs e)
		{
			this.RaiseNotifyCustomizedEvent(PaintGridEventType.GroupMultipleFourEvent, new MultiStockPageArgs(16));
			e.Handled = true;
		}

		private void GroupMultipleOf25HotKey(object o, KeyEventArgs e)
		{
			this.RaiseNotifyCustomizedEvent(PaintGridEventType.GroupMultipleFourEvent, new MultiStockPageArgs(25));
			e.Handled = true;
		}

		private void BelongBlockHotKey(object o, KeyEventArgs e)
		{
			this.RaiseNotifyCustomizedEvent(PaintGridEventType.NotifyBelongToBlockEvent, null);
			e.Handled = true;
		}

		private void SecurityNoteHotKey(object o, KeyEventArgs e)
		{
			this.RaiseNotifyCustomizedEvent(PaintGridEventType.AddOrDelSecruityNoteEvent, null);
			e.Handled = true;
		}
		#endregion
		#endregion


		#region ValueConvert
		/// <summary>
		/// Selects the remembered security's row and returns true when it is on the page. When no
		/// valid security is remembered or it is not on the page, the panel selection is cleared
		/// and false is returned.
		/// </summary>
		protected bool CheckSelectedSecurity()
		{
			if (!Security.IsNullOrBad(_selectedFirstSecurity) && this.DisplayedSecurities.Contains(this._selectedFirstSecurity))
			{
				int value = this.DisplayedSecurities.IndexOf(this._selectedFirstSecurity);
				if (value >= 0)
				{
					this._dataGridPanel.SetSelectedRowIndex(value, true);
					return true;
				}
			}
			else
			{
				this._dataGridPanel.SetSelectedRowIndex(-1, true);
			}
			return false;
		}

		/// <summary>
		/// Keeps 12 pixels for the vertical bar when there are more rows than fit and the bar is
		/// enabled. For example, a width of 500 with 100 rows and 20 visible gives 488. Before
		/// layout, the panel's last recorded width is used.
		/// </summary>
		private double _drawingWidth => ActualWidth > 0 ? ActualWidth - ((this._dataProvider.TotalCount <= this._dataProvider.RowCount || !VerticalScrollbarIsVisible) ? 0 : 12) : _dataGridPanel.PreActualWidth;

		/// <summary>
		/// Keeps 12 pixels for the horizontal bar unless it floats or is disabled.
		/// </summary>
		private double _drawingHeight => ActualHeight > 0 ? ActualHeight - ((IsFloatHorizontalScrollbar || !HorizontalScrollbarIsVisible) ? 0 : 12) : _dataGridPanel.PreActualHeight;

		// 更新请求字段列表
		private List<Field> GetDisplayFields(double value)
		{
			// The frozen columns are always included; a zero column at index 0 adds one to the
			// frozen count. Scrolling columns are added from the first one whose right edge
			// reaches the offset until one lies wholly past the visible width. For example, 400
			// free pixels, an offset of 100 and 80-pixel columns give the columns ending at 160
			// through 560. Companion fields from GetExtraField are added as well.
			if (!this._isNeedCalcRequestList && this._requestFields.Count >= this._frozenColumnCount)
			{
				return this._displayFields;
			}

			var displayColumns = new HashSet<Field>();
			this._isNeedCalcRequestList = false;
			double width = this._dataGridPanel.ActualWidth;
			double curWidth = 0;
			// 固定字段加入请求队列
			var headers = new List<Field>(this._dataProvider.HeaderOrderedColumns);
			int prefixCount = this.FrozenColumnCount;
			for (int i = 0; i < prefixCount; i++)
			{
				if (i == this._dataProvider.HeaderOrderedColumns.Count)
				{
					break;
				}
				Field field = this._dataProvider.HeaderOrderedColumns[i];
				if (i == 0 && field.Equals(QuoteFields.zero))
				{
					prefixCount++;
				}
				RelatedQuotationDefinition columnDef = this._dataProvider.ColumnDefinitions[field];
				curWidth += columnDef.width;
				if (field.FieldID > 0)
				{
					var specialField = GetExtraField(field);
					if (!specialField.Equals(QuoteFields.zero))
					{
						displayColumns.Add(specialField);
					}
					displayColumns.Add(field);
				}
			}
			width -= curWidth;
			curWidth = 0;
			int column = prefixCount;
			for (int i = column; i < headers.Count; i++)
			{
				Field field = headers[i];
				RelatedQuotationDefinition columnDef = this._dataProvider.ColumnDefinitions[field];
				curWidth += columnDef.width;
				if (curWidth >= value)
				{
					if (curWidth - value >= width && curWidth - value - columnDef.width > width)
					{
						break;
					}
					if (field.FieldID > 0)
					{
						var specialField = GetExtraField(field);
						if (!specialField.Equals(QuoteFields.zero))
						{
							displayColumns.Add(specialField);
						}
						displayColumns.Add(field);
					}
				}
			}
			this._displayFields = new(displayColumns);
			return [.. displayColumns];
		}

		/// <summary>
		/// Uses the cached list unless it has to be rebuilt. Adds the previous close and removes
		/// the mini trend. Adds pre-settlement and open when any futures, spot or option security
		/// is on the page. Adds the upper and lower limits when the rise-down flag is on, and
		/// records in _isSecurityPriceLimit whether any option, China futures or China stock is on
		/// the page.
		/// </summary>
		private List<Field> GetRequestList(double value)
		{
			if (!this._isNeedCalcRequestList && this._requestFields.Count >= this._frozenColumnCount)
			{
				return this._requestFields;
			}

			List<Field> displayColumns = this.GetDisplayFields(value);
			if (displayColumns.Count > 0)
			{
				displayColumns.Add(QuoteFields.prev_close);
			}
			displayColumns.Remove(QuoteFields.MiniTrend);
			var securities = new List<Security>(DisplayedSecurities);
			if (securities != null)
			{
				if (securities.Any(item => item.Market.IsFutureOrSpot()) || securities.Any(item => item.Market.IsOption()))
				{
					if (!displayColumns.Contains(QuoteFields.pre_settlement))
					{
						displayColumns.Add(QuoteFields.pre_settlement);
					}
					if (!displayColumns.Contains(QuoteFields.open))
					{
						displayColumns.Add(QuoteFields.open);
					}
				}
			}
			if (securities != null)
			{
				if (securities.Any(s => s.Market.IsOption()) || securities.Any(s => s.Market.IsChinaFutures()) || securities.Any(a => a.Market.IsChinaStock()))
				{
					if (personal_center.instance.GetValue("quotation_set/flag/rise_down_flag") == "true")
					{
						if (!displayColumns.Contains(QuoteFields.upperlim))
						{
							displayColumns.Add(QuoteFields.upperlim);
						}
						if (!displayColumns.Contains(QuoteFields.lowerlim))
						{
							displayColumns.Add(QuoteFields.lowerlim);
						}
					}
					_isSecurityPriceLimit = true;
				}
				else
				{
					_isSecurityPriceLimit = false;
				}
			}
			return displayColumns;
		}

		/// <summary>
		/// A latest or rise percentage column with the percentage3 format also needs the stop brand
		/// field. The days-left column needs the exercise day, from which UpdateOptionLeftDayData
		/// computes it. The zero field means that nothing extra is needed.
		/// </summary>
		private QuoteField GetExtraField(Field field)
		{
			if (field.Equals(QuoteFields.rise_percentage) || field.Equals(QuoteFields.latest))
			{
				if (_dataProvider.ColumnDefinitions.TryGetValue(field, out var columnDefinition))
				{
					if (columnDefinition.m_format == FieldValueFormat.percentage3)
						return QuoteFields.stop_brand;
				}
			}
			else if (field.Equals(OptionCommon.OptionExpireLeftDays))
			{
				return QuoteFields.option_exercise_day;
			}
			return QuoteFields.zero;
		}

		#endregion

		#region Dispose
		/// <summary>
		/// Stops pushes and clears data first, then removes every service subscription the
		/// constructor made, disposes the context menu items, stops and unhooks the timers,
		/// unregisters all functions and releases the visuals. The base Dispose runs last.
		/// </summary>
		public override void Dispose()
		{
			PushStop();
			EmptyGridData();
			AppService.ConfigAccessor.Unsubscribe<ChartShowConfig, int>(x => x.RiseAndFallMode, OnRiseTypeChangedAsync);
			AppService.GetService<IConsoleEventService>().GridHeaderUpdateEvent -= OnUpdateGridHeaderAsync;
			AppService.GetService<IConsoleEventService>().SettingsApplied -= OnSystemSettingApplied;
			AppService.GetService<ITradeCallerManagerService>().TraderChanged -= TradeCallerManager_TraderChanged;
			AppService.GetService<IConsoleEventService>().SystemSettingsChanged -= OnSystemSettingsChanged;
			AppService.GetService<IPositionStock>().PositionChanged -= OnPositionChanged;
			AppService.GetService<ISelfStockFun>().SelfStockChanged -= SelfStockChanged;
			AppService.GetService<ISelfStockFun>().MarkChanged -= MarkChanged;

			if (this.ContextMenu != null && this.ContextMenu.Items != null)
			{
				foreach (object item in this.ContextMenu.Items)
				{
					if (item is IDisposable disposable)
					{
						disposable.Dispose();
					}
				}
			}
			this.ContextMenu?.Items?.Clear();
			this.ContextMenu = null;

			this.DisposeRequestAgainTimer();
			if (this._requestOptionArgTimer != null)
			{
				this._requestOptionArgTimer.Stop();
				this._requestOptionArgTimer.Elapsed -= RequestOptionArgTimer_Elapsed;
			}
			if (this._backgroundRefreshTimer != null)
			{
				this._backgroundRefreshTimer.Stop();
				this._backgroundRefreshTimer.Elapsed -= BackgroundRefreshTimer_Elapsed;
			}

			this._dataGridPanel.DrawingPanelNotifyHostEvent -= OnNotifyHostEvent;
			UnregisterAllFunctions();
			_eventHandlerDic.Clear();
			_functionEventMap.Clear();
			_dataGridPanel.RecycleAllVisuals();

			// Unsubscribes from block changes even if the block no longer exists in the list;
			// removing a handler that was never added is harmless.
			DistributedEventBus.Instance.Unsubscribe<BlockStockSubItemChangedArg>(BloclStockChangeds);
			QuoteReplayManager.UnsubscribeEnterReplayEvent(_ownWindowId, HandleQuoteReplayBehaviorEvent);
			base.Dispose();
		}
		#endregion
	}
}
