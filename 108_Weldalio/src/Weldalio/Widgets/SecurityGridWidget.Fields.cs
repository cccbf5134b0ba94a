/*
 * Builds a quote grid widget that lists securities with field columns, and wires its keyboard,
 * mouse, size, visibility and column-drag events before subscribing to the grid cache's reply
 * events. Column reordering is spread over several handlers that share _column_disply_index,
 * IsDragInSortCoumn and ColumnDisplayIndexChangedStop. A drag that starts on the sort header is
 * cancelled, a move onto the sort column's slot is reverted, and RevertColumnTimer writes the
 * recorded display indexes back. Two System.Timers timers delay row relayout and requests, and
 * GetPageName maps a block to a page name.
 */
namespace Weldalio.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Weldalio.Core;
    using Weldalio.Core.Protocols;
    using Weldalio.Sdk;
    using Weldalio.Sdk.Apm;
    using Weldalio.Sdk.ModuleModel;
    using Weldalio.UI.Controls;
    using Weldalio.Util;
    using System.Text.Json;
    using Weldalio.Context;
    using Weldalio;
    using Color = System.Windows.Media.Color;
    using FontFamily = System.Windows.Media.FontFamily;
    using Timer = System.Timers.Timer;
    using Weldalio.Sdk.Controls;
    using Weldalio.DataModel.Business;
    using IFieldsSettable = Weldalio.Context.IFieldsSettable;
    using IBlockSettable = Weldalio.Context.IBlockSettable;
    using IIndexSettable = Weldalio.Context.IIndexSettable;
    using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
    using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;
    using IDDtos = Weldalio.Table.BaseModel.IDDtos;
    using NotifyMessageCode = Weldalio.Widgets.B2B.NotifyMessageCode;

    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, Weldalio.Sdk.Controls.ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, global::Weldalio.Sdk.IFavoriteSchemeSettable, global::Weldalio.Sdk.IBoardTypeSettable, global::Weldalio.Sdk.IBoardTypeSettable2, global::Weldalio.Sdk.ModuleModel.IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, global::Weldalio.UI.IWeekEventLanguage, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, IResetColumnSettable, ISecurityGridConfig, ISetSecurityGridUI, ISecurityGridVScrollPositionChanged, IInjectMenus, Weldalio.Sdk.Interface.ISmallWindowConfig, ILocalSecuritiesCallBackAble, Weldalio.UI.INewThemeColorChangedInterface, Weldalio.Sdk.IOverlapFunction, global::Weldalio.Sdk.ModuleModel.IStoreBlockSettable, global::Weldalio.Core.ITimerCallBackSettable, global::Weldalio.Sdk.ModuleModel.ICellShowProvider, global::Weldalio.Sdk.Plugin.ICustomBusinessCast, global::Weldalio.Context.Interface.MCP.IMcpGetDataInterface, global::Weldalio.Sdk.ISealedContainerInterface, IClawContext
    {
        public UI.Controls.scroll_bar_manager manager { get; set; } = new UI.Controls.scroll_bar_manager();
        protected Dictionary<int, DataGridColumn> _column_index = new Dictionary<int, DataGridColumn>();
        /// <summary>
        /// Maps a display position to the column shown there. ColumnDisplayIndexChanged updates it
        /// and RevertColumnTimer writes each key back as that column's DisplayIndex, so it is the
        /// order that column restores return to.
        /// </summary>
        protected Dictionary<int, DataGridColumn> _column_disply_index = new Dictionary<int, DataGridColumn>();
        /// <summary>
        /// Holds one IDDtos definition per field, so a field can have at most one control column
        /// definition.
        /// </summary>
        protected Dictionary<Field, IDDtos> m_conrol_columns_defs = new Dictionary<Field, IDDtos>();
        public ICellMouseOverShow MouseOverShowProvider { get; set; } = new DefaultMouseOverStyle();
        private List<QuoteField> ListFields = new List<QuoteField>() { QuoteFields.upperlim, QuoteFields.lowerlim };
        /// <summary>
        /// Starts as BadSecurity, so code that checks for a real security treats the grid as having
        /// no follow code until one is assigned.
        /// </summary>
        public Security _followcode = Security.BadSecurity;
        public bool IsEnableSortTimer { get; set; } = true;
        /// <summary>
        /// Holds values per security and then per field; an inner dictionary allows one value per
        /// field for each security.
        /// </summary>
        public Dictionary<Security, Dictionary<Field, object>> LocalData { get; set; } = new Dictionary<Security, Dictionary<Field, object>>();
        public List<Field> NotSupportSortFields { get; set; } = new List<Field>();
        private List<NotifyMessageCode> nofity_messages = new List<NotifyMessageCode>();
        /// <summary>
        /// Runs at Send priority every 200 ms. The Tick handler below stops it only after a
        /// successful restore, so it keeps retrying while a message box is shown or while the
        /// restore throws.
        /// </summary>
        private readonly DispatcherTimer RevertColumnTimer = new DispatcherTimer(DispatcherPriority.Send) { Interval = new TimeSpan(0, 0, 0, 0, 200) };
        /// <summary>
        /// Copied into the keyboard cast args as args.order, so charts opened from the grid receive
        /// the current direction; it starts as Down.
        /// </summary>
        private SortOrder sort_order_type = SortOrder.Down;
        /// <summary>
        /// Defaults to 5, the same count the constructor gives data_grid.FrozenColumnCount.
        /// </summary>
        public int frozencolumncount = 5;

        private Dictionary<Field, TextBlock> Iwencai_update_headers { get; set; } = new Dictionary<Field, TextBlock>();
        private List<IwencaiField> Iwencai_update_type_headers = new List<IwencaiField>();
        private WeldalioIcon sort_setting = new WeldalioIcon("DrawingGroup.Settings");
        /// <summary>
        /// Maps six deviation and change-count quote fields to resource keys, so only these columns
        /// get these tooltip texts; fields not in the map find no entry.
        /// </summary>
        private Dictionary<Field, string> _webPlatFormToolTips = new Dictionary<Field, string> { { QuoteFields.TodayDeviateValue, "SecurityGrid.TodayDeviateValue" }, { QuoteFields.ChangeDeviateValue, "SecurityGrid.ChangeDeviateValue" }, { QuoteFields.TenDaysDeviateValue, "SecurityGrid.TenDaysDeviateValue" }, { QuoteFields.ThirtyDaysDeviateValue, "SecurityGrid.ThirtyDaysDeviateValue" }, { QuoteFields.TenDaysChangeTimes, "SecurityGrid.TenDaysChangeTimes" }, { QuoteFields.TenDaysDownChangeTimes, "SecurityGrid.TenDaysDownChangeTimes" } };
        private DockPanel root_layout_panel = new DockPanel();
        /// <summary>
        /// The constructor sets 10 ms, and raises it to 20 ms when the parent window is maximized.
        /// The Elapsed handler of a System.Timers.Timer runs on a thread-pool thread, not on the
        /// dispatcher thread.
        /// </summary>
        private Timer UpdateLayoutRowsTimer { get; } = new Timer();
        /// <summary>
        /// Set to 50 ms in the constructor; its Elapsed handler also runs off the UI thread.
        /// </summary>
        private Timer DelayRequestTimer { get; } = new Timer();
        private HashSet<Security> MultiSelectSecurities = new HashSet<Security>();
        /// <summary>
        /// BadSecurity means that no row is currently under the mouse.
        /// </summary>
        public Security MouseMoveSecurity = Security.BadSecurity;
        public List<Security> SelectedSecurities = new List<Security>();
        /// <summary>
        /// 承接最后一次的指定排序
        /// </summary>
        public Field _sort_field = QuoteFields.rise_percentage;

        public bool is_first_requset = true;

        /// <summary>
        /// The dictionary is only created the first time Value is read, so a grid that never uses
        /// the cache never allocates it.
        /// </summary>
        private Lazy<Dictionary<int, int>> _blockId2SecsMapCache = new Lazy<Dictionary<int, int>>();
        /// <summary>
        /// Pairs three blocks with the exclusion id used for each; a block that is not a key here
        /// has no exclusion entry.
        /// </summary>
        private Dictionary<Block, ExcludeBlockIds> _excludeBlockSecuritiesMap = new Dictionary<Block, ExcludeBlockIds>()
        {
            {Blocks.cyb,  ExcludeBlockIds.NotCyb},
            {Blocks.KCB,  ExcludeBlockIds.NotKcb},
            {Blocks.st_block,  ExcludeBlockIds.ExcludeSTAndStar}
        };

        /// <summary>
        /// A HashSet, so each of these four fields is listed once and membership tests do not scan
        /// a list.
        /// </summary>
        private HashSet<QuoteField> V3Fields = new HashSet<QuoteField>
        {
            QuoteFields.RiseLimitState,
            QuoteFields.RiseLimitType,
            QuoteFields.SCZTTIME,
            QuoteFields.ZZZTTIME
        };

        private List<QuoteField> optionArgFields = new List<QuoteField>()
        {
            QuoteFields.implied_volatility, QuoteFields.history_volatility, QuoteFields.real_lever_ratio, // 期权里面用到的数据
            QuoteFields.theory_price, QuoteFields.delta, QuoteFields.gamma, QuoteFields.rho, QuoteFields.theta, QuoteFields.vega
        };


        private Dictionary<Security, string> _backgroundDic = new Dictionary<Security, string>();
        /// <summary>
        /// 每次请求数据列表
        /// 真实使用的数据列表
        /// </summary>
        List<Field> _request_list = new List<Field>();
        /// <summary>
        /// Starts true and is set true again whenever a column moves, so the field request list is
        /// rebuilt to follow the new column order.
        /// </summary>
        public bool is_need_calc_request_list { get; set; } = true;
        /// <summary>
        /// 每次新请求之前都会Clear然后Add数据
        /// </summary>
        List<QuoteField> SubScribe_fields = new List<QuoteField>();
        List<CellChangeData> PushUIChangedList = new List<CellChangeData>();
        List<Weldalio.Core.Protocols.DataPushJob> push_jobs = new List<Weldalio.Core.Protocols.DataPushJob>();
        /// <summary>
        /// A private object used as a lock, so outside code cannot lock on it.
        /// </summary>
        private object thisLock = new object();
        /// <summary>
        /// Defaults to column 1.
        /// </summary>
        protected int Bell_ColumIndex = 1;
        private bool is_first_change = true;
        private Grid _gridLayout = new Grid();
        protected GarvitiaDataGrid data_grid = new GarvitiaDataGrid();
        private ScrollBar scroll_bar = new ScrollBar();
        /// <summary>
        /// Public, so code outside the widget can reach the grid's row table directly.
        /// </summary>
        public security_table data_table = new security_table();
        /// <summary>
        /// The current, main and same request lists are kept apart, so each can be built and
        /// cleared on its own.
        /// </summary>
        private List<Security> reqList_current = new List<Security>();
        private List<Security> reqList_main = new List<Security>();
        private List<Security> reqList_same = new List<Security>();
        private bool is_mouse_click_checked = true;
        public bool is_new_row_height_rull { get; set; } = true;
        /// <summary>
        /// Public flags start true, so the first request, first selection and first scroll step
        /// each run their one-time branch once.
        /// </summary>
        public bool is_first_requset_selected_first = true;
        private bool is_releted_page_linkage = true;
        private bool _firstMoveOptionHScroll = true;
        /// <summary>
        /// Standalone by default, until a second cast group is assigned.
        /// </summary>
        protected WidgetGroup _SecondCastGroup = WidgetGroups.Standalone;
        /// <summary>
        /// Both start as bad values. The keyboard cast handler copies _security into
        /// args.link_security and _block into args.block, so these are sent as they are if nothing
        /// has been assigned.
        /// </summary>
        public Security _security = Security.BadSecurity;
        public Block _block = Block.BadBlock;

        /// <summary>
        /// Starts as the None board type with an empty name. The SizeChanged handler tests
        /// BoardType to choose the favourite/strategy relayout path, and ColumnDisplayIndexChanged
        /// tests it to decide whether header order is saved.
        /// </summary>
        public GridIdentity CurrentGridBoardType { get; set; } = GridIdentity.CreateGridIdentity(GridBoardTypes.None, string.Empty);

        public Dictionary<Field, DataGridColumn> DisableColums = new Dictionary<Field, DataGridColumn>();
        public HashSet<DataGridColumn> DisableWencaiColumnList = new HashSet<DataGridColumn>();
        /// <summary>
        /// Readonly, so it can only be assigned in the constructor; OnVisibleChanged attaches this
        /// same delegate instance to the global command.
        /// </summary>
        private readonly System.Windows.Input.ExecutedRoutedEventHandler get_security_args_executed;
        private Field all_type_default_sort = QuoteFields.rise_percentage;

        /// <summary>
        /// An 8-unit padding value, kept as a private property.
        /// </summary>
        private double Columnpadding { get; set; } = 8;

        private List<EventHandler> GotoSecuriyChartingHandlerList { get; set; } = new List<EventHandler>();
        private string _favoriteStockType = string.Empty;
        /// <summary>
        /// Defaults to the component's display name string and can be replaced through the public
        /// setter.
        /// </summary>
        public string ComponentName { get; set; } = "报价表";

        public SecurityGridWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            this.Child = CreateDefaultLayout();
            // Scroll steps start from the system wheel length; system_step_count keeps that first
            // value, so step_count can change later and still be compared with or reset to the
            // system setting.
            step_count = Helpers.system_scrollwheel_length;
            system_step_count = step_count;

            this.PreviewKeyDown += (s, e) =>
            {
                this.on_preview_key_down(e);
            };
            this.KeyUp += on_security_grid_key_up;
            this.PreviewMouseWheel += on_preview_mouse_wheel;
            this.data_grid.MouseDoubleClick += HandleGoToQuotationPage;
            this.data_grid.PreviewMouseLeftButtonDown += (sender, e) => { this.on_preview_mouse_down(sender, e); };
            this.data_grid.PreviewMouseLeftButtonUp += MouseLeftButtonUpHandle;
            UpdateLayoutRowsTimer.Interval = 10;
            UpdateLayoutRowsTimer.Elapsed += this.HandleUpdateLayoutRowsTimerElapsed;
            DelayRequestTimer.Interval = 50;
            DelayRequestTimer.Elapsed += this.HandleDelayRequestTimerElapsed;
            ModuleHost.SettingsApplied += this.on_applied;
            // The cache is created here, but its reply events are only subscribed at the end of
            // the constructor, after every grid part has been built.
            cache = new GridCache(this);

            this.data_grid.ColumnDisplayIndexChanged += (sender, e) =>
            {
                // Both dirty flags are set before any early return, so moves that are suppressed
                // or reverted still trigger a rebuild of the request list and header.
                is_need_calc_request_list = true;
                is_head_modifed = true;
                if (ColumnDisplayIndexChangedStop)
                {
                    return;
                }
                DataGridColumn column;
                // Looks up the column recorded at the new position. If that is the sort column
                // (FieldID 0 shown as "排序"), a column was dropped onto its slot. For example, with
                // the sort column at 0, moving another column to 0 leads to RevertColumns and
                // leaves the map unchanged.
                if (_column_disply_index.TryGetValue(e.Column.DisplayIndex, out column))
                {
                    Field field = (column.Header as DataGridColumnHeader).Tag as Field;
                    if (field.FieldID == 0 && (field.GetFieldDisplayName()).Equals("排序"))
                    {
                        RevertColumns();
                        return;
                    }
                }
                // A drag that began on the sort header was already marked by
                // ColumnHeaderDragStarted, so its index changes are not recorded.
                if (IsDragInSortCoumn)
                {
                    return;
                }
                _column_disply_index[e.Column.DisplayIndex] = e.Column;
                // Only custom-block boards with header settings enabled save the new header order,
                // keyed by the stored block id, using get_real_array.
                if ((GridBoardTypes?)CurrentGridBoardType.BoardType == GridBoardTypes.CustomBlock && is_support_head_setting)
                {
                    Logger.Info("Grid ColumnDisplayIndexChanged", true);
                    list_head_scheme_manager.instance.SetBlockItems(this.SotreBlock.id, get_real_array().ToList());
                }
            };

            IsVisibleChanged += OnVisibleChanged;

            get_security_args_executed = (sender, e) =>
            {
                // OnVisibleChanged attaches this to the global command while the grid is shown.
                // Only a visible grid with no security already chosen in the args fills in the
                // selected row.
                if (IsVisible == false)
                {
                    return;
                }
                KeyboardElfResultCastArgs args = e.Parameter as KeyboardElfResultCastArgs;
                if (Security.IsNullOrBad(args.new_security) == false)
                {
                    return;
                }
                // SelectedIndex is relative to the rows now shown, so visible_begin is added to
                // get the absolute index. For example, selected row 3 with visible_begin 40 sends
                // index 43. A missing selection (-1), an index past the list, or Securities that
                // is not a List<Security> leaves the args unfilled.
                int select_index = data_grid.SelectedIndex;
                List<Security> securitiesTemp = Securities as List<Security>;
                if ((securitiesTemp != null) && (select_index < securitiesTemp.Count) && select_index >= 0)
                {
                    args.new_security = securitiesTemp[select_index];
                    args.block = _block;
                    args.index = select_index + visible_begin;
                    args.order = sort_order_type;
                    args.sort_id = sort_field;
                    args.link_security = _security;
                    args.from_type = where_from_type.from_menu_chart;
                    args.source = this;
                }
            };

            data_grid.ColumnHeaderDragStarted += (sender2, e2) =>
            {
                // Only position 0 is checked. A drag is cancelled only when the column at 0 is the
                // sort column and the mouse lies inside that header's rectangle from (0,0) to its
                // actual width and height; otherwise the flag is cleared for this drag.
                if (_column_disply_index.ContainsKey(0))
                {
                    var headerTemp = _column_disply_index[0].Header as DataGridColumnHeader;
                    Field field = headerTemp.Tag as Field;
                    if (field.FieldID == 0 && field.GetFieldDisplayName().Equals("排序"))
                    {
                        var p = Mouse.GetPosition(headerTemp);
                        var rect = new Rect(0.0, 0.0, headerTemp.ActualWidth, headerTemp.ActualHeight);
                        if (rect.Contains(p))
                        {
                            e2.Handled = true;
                            this.IsDragInSortCoumn = true;
                            return;
                        }
                    }
                }
                this.IsDragInSortCoumn = false;
            };

            // No column stays frozen while a header is dragged; this handler does not set the
            // count back.
            data_grid.ColumnHeaderDragDelta += (sender, e) => { data_grid.FrozenColumnCount = 0; };

            data_grid.ColumnHeaderDragCompleted += (sender, e) =>
                                                                 {
                                                                     // Posting at Send priority lets on_mouse_up run
                                                                     // after the current drag-completed dispatch returns
                                                                     // instead of inside it.
                                                                     this.Dispatcher.BeginInvoke(new Action(this.on_mouse_up), DispatcherPriority.Send);
                                                                 };

            // Shows a white-bordered label the width of the dragged column and 14 units shorter
            // than the grid, in a popup placed below the drag indicator. Moving it up by the
            // header height makes it cover the column's rows. The label and popup are created once
            // and reused, and failures are reported to the APM center instead of escaping the
            // handler.
            data_grid.ColumnReordering += (sender, e) =>
            {
                try
                {
                    e.DropLocationIndicator.Background = Brushes.White;
                    DataGridIndicator = e.DragIndicator;
                    DataGridIndicator.BorderThickness = ThickNessHelper.zero;
                    DragedColumn = e.Column;
                    if (DrageColumnLabel == null)
                    {
                        DrageColumnLabel = new Label
                        {
                            BorderThickness = new Thickness(1),
                            BorderBrush = Brushes.White
                        };
                    }
                    DrageColumnLabel.Width = DragedColumn.ActualWidth;
                    DrageColumnLabel.Height = data_grid.ActualHeight - 14;
                    if (_Dragedpopup == null)
                    {
                        _Dragedpopup = new Popup
                        {
                            Child = DrageColumnLabel,
                            AllowsTransparency = true,
                            Placement = PlacementMode.Bottom
                        };
                    }
                    if (DataGridIndicator != null)
                    {
                        _Dragedpopup.PlacementTarget = DataGridIndicator;
                        _Dragedpopup.VerticalOffset = -header_actual_height;
                        _Dragedpopup.HorizontalOffset = 0;
                    }
                    _Dragedpopup.IsOpen = true;
                }
                catch (Exception ex)
                {
                    Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo("SecurityGridWidget", "ColumnReordering", ""), ex);
                }
            };
            // A second DragDelta handler: it moves the popup by the drag's horizontal change and
            // hides it whenever the drag indicator itself is not visible.
            data_grid.ColumnHeaderDragDelta += (sender, e) =>
                                               {
                                                   if (_Dragedpopup != null)
                                                   {
                                                       _Dragedpopup.HorizontalOffset = e.HorizontalChange;
                                                       _Dragedpopup.IsOpen = DataGridIndicator.Visibility == Visibility.Visible;
                                                   }
                                               };
            // Closes the drag popup, then queues OnSchemeOrderChanegd at Send priority. The other
            // completed handler has already queued on_mouse_up at the same priority, and
            // same-priority dispatcher operations run in the order they were queued.
            data_grid.ColumnHeaderDragCompleted += (sender, e) =>
                                                   {
                                                       if (_Dragedpopup != null)
                                                       {
                                                           _Dragedpopup.IsOpen = false;
                                                       }
                                                       this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.OnSchemeOrderChanegd();
                }), DispatcherPriority.Send);
                                                   };

            this.data_grid.Loaded += this.CheckColumnsAfterLoaded;

            this.SizeChanged += async (sender, e) =>
            {
                if (this.IsVisible && this.IsLoaded)
                {
                    // Favourite and strategy boards with MainAndFollow set relayout at once and
                    // mark the event handled. When Item2 is true, rows are relaid out and the
                    // scroll value is restored; otherwise rows are rebuilt by block and then
                    // scrolled back to visible_begin with the current sort args.
                    if (MainAndFollow != null &&
                        ((CurrentGridBoardType.BoardType == GridBoardTypes.CustomMyFavourite) ||
                        (CurrentGridBoardType.BoardType == GridBoardTypes.CustomStrategy)))
                    {
                        e.Handled = true;
                        if (MainAndFollow.Item2)
                        {
                            this.UpdateLayoutRows(false);
                            SetScrollIndexByValue(GetVisibleBegin);
                        }
                        else
                        {
                            updatelayout_rowsByBlockSameCol(null, null);
                            await SetScrollToSpecifyIndex(this.visible_begin, -1, GetSortArgs);
                        }
                        return;
                    }
                    // Other boards start the relayout timer, using the longer 20 ms interval when
                    // the window is maximized, so a burst of size changes is handled through the
                    // timer.
                    if (base.ParentWindow is not null && base.ParentWindow.WindowState == WindowState.Maximized)
                    {
                        UpdateLayoutRowsTimer.Interval = 20;
                    }
                    UpdateLayoutRowsTimer.Start();
                }
            };

            this.MouseEnter += (sender, e) =>
            {
                // When the scrollbar floats, the horizontal scrollbar is shown only while the
                // mouse is over the widget.
                if (IsHorizontalScrollbarVisible(weldalio_func) || is_float_horizontal_scrollbar)
                {
                    data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                }
            };

            this.MouseLeave += (sender, e) =>
            {
                if (IsHorizontalScrollbarVisible(weldalio_func) || is_float_horizontal_scrollbar)
                {
                    data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }
            };
            // Work is done only when the widget is both visible and loaded. The null checks mean
            // the scroll viewer is searched for and its ScrollChanged handler attached only once,
            // even if Loaded is raised again, and the horizontal scrollbar is looked up only once.
            this.Loaded += (sender, e) =>
            {
                if (this.IsVisible && this.IsLoaded)
                {
                    if (IsCustomBusiness)
                    {
                        CustomBusinessSecurityChanged?.Invoke(this, followcode);
                    }
                    if (base.ParentWindow is not null && base.ParentWindow.WindowState == WindowState.Maximized)
                    {
                        UpdateLayoutRowsTimer.Interval = 20;
                    }
                    UpdateLayoutRowsTimer.Start();
                    InitRadioEvent();
                    if (scrollView is null)
                    {
                        scrollView = Weldalio.Sdk.CommonHelpers.FindVisualChild<ScrollViewer>(this.data_grid, "DG_ScrollViewer");
                        if (scrollView != null)
                        {
                            scrollView.ScrollChanged += new ScrollChangedEventHandler(this.scrollView_ValueChanged);
                        }
                    }
                    if (hScrollBar is null)
                    {
                        hScrollBar = GetScrollbar(this.data_grid, "PART_HorizontalScrollBar");
                    }
                }
            };

            push_ui_cellchanged = Push_ui;

            // Rows can be multi-selected but not edited, and copying to the clipboard is turned
            // off. The built-in vertical scrollbar is hidden because the separate scroll_bar
            // docked on the right handles vertical scrolling.
            this.data_grid.SelectionMode = DataGridSelectionMode.Extended;
            this.data_grid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            this.data_grid.IsReadOnly = true;
            this.data_grid.FrozenColumnCount = 5;
            this.data_grid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            this.data_grid.SelectionChanged += this.DataGridSelectionChanged;
            this.root_layout_panel.LastChildFill = true;
            // The scroll bar is added before the grid layout. The DockPanel docks it to the right
            // first, and LastChildFill gives the last child, _gridLayout, all the remaining space.
            DockPanel.SetDock(scroll_bar, Dock.Right);
            // Preview-executed handling on the scroll bar lets page-down commands reach
            // excuted_page_down before the command's own handler runs.
            CommandManager.AddPreviewExecutedHandler(scroll_bar, excuted_page_down);
            init_bar();
            this.root_layout_panel.Children.Add(this.scroll_bar);
            DockPanel.SetDock(this.data_grid, Dock.Left);
            _gridLayout = new Grid();
            _gridLayout.Children.Add(this.data_grid);
            this.root_layout_panel.Children.Add(this._gridLayout);
            this.data_grid.IsReadOnly = true;
            this.data_grid.AutoGeneratingColumn += HandleAutoGeneratingColumn;
            app_set_focus_cast_command();
            RevertColumnTimer.Tick += (sender, e) =>
            {
                // While a message box is shown, the tick returns with the timer still running, so
                // the restore is retried 200 ms later.
                if (isMessageBoxControlShow)
                {
                    return;
                }
                try
                {
                    // Writes each recorded display position back to its column.
                    // ColumnDisplayIndexChangedStop is cleared only after all positions are
                    // written, so index changes raised while it is still set leave the map alone.
                    foreach (KeyValuePair<int, DataGridColumn> item in _column_disply_index)
                    {
                        item.Value.DisplayIndex = item.Key;
                    }
                    ColumnDisplayIndexChangedStop = false;

                    ShowColumnChangeTip();
                }
                catch (Exception ex)
                {
                    Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo("SecurityGridWidget", "RevertColumnTimer.Tick", ""), ex);
                    // The timer is not stopped on failure, so the restore is tried again on the
                    // next tick.
                    return;
                }

                RevertColumnTimer.Stop();
            };

            // Cache replies for data, Iwencai data, fields, headers, delays, types and Telsatix
            // headers each go to their own handler.
            cache.DataReplyed += CacheReply;
            cache.IwencaiDataReplyed += CacheIwencaiReply;
            cache.FieldsReplyed += CacheSecuritiesFieldsReply;
            cache.IwencaiHeaderUpdated += IwencaiHeadUpdate;
            cache.DataReplyDelayed += HandleReplyDelayed;
            cache.IwencaiTypeUpdated += IwencaiTypeUpdate;
            cache.TelsatixHeaderUpdated += TelsatixHeadUpdate;
        }

        /// <summary>
        /// Returns one name for the favourites block, another for the local securities block, and a
        /// default name for any other block. For example, Blocks.my_favourite gives "自选_自选股", while
        /// BadBlock falls through to "自选_自选股_自选板块".
        /// </summary>
        public static string GetPageName(Block PageBlock)
        {
            if (PageBlock.Equals(Blocks.my_favourite))
            {
                return "自选_自选股";
            }
            if (PageBlock.Equals(Blocks.local_securities))
            {
                return "策略板块";
            }

            return "自选_自选股_自选板块";
        }
    }
}
