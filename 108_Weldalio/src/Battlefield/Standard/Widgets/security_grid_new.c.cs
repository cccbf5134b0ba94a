/*
 * Sets up a securities grid widget: the constructor builds the layout and a GridCache, then hooks
 * keyboard, mouse, column-drag, resize and theme events and the cache's reply events. Column order
 * is tracked in _column_disply_index, which maps each display position to its column. The reorder
 * handler uses this map to refuse moving the sort column, and RevertColumnTimer uses it to put
 * every column back where it was recorded. Row layout is deferred: Loaded and SizeChanged start
 * UpdateLayoutRowsTimer rather than laying out rows directly. The keyboard-elf command
 * subscription is added on Loaded and removed on Unloaded, so it is active only while the widget
 * is in the visual tree.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Weldalio.Widgets;
using Battlefield.Engine;


namespace Battlefield.Standard.Widgets
{
    /// <summary>
    /// 股票列表新UI
    /// </summary>
    public partial class SecurityGridNewWidget : Battlefield.Engine.NewWidget
                                       , ISecuritiesSettable
                                       , IFieldsSettable
                                       , ISecurityCastable
                                       , IBlockSettable
                                       , INewSecuritySettable
                                       , ISpecialTemp
                                       , ISecurityGridConfigurable
                                       , IMarketSupportable
                                       , IFunctionSettable
                                       , ILocalSecuritiesSettable
                                       , IFavoriteSchemeSettable
                                       , IBoardTypeSettable
                                       , IBoardTypeSettable2
                                       , IBelongsLocation
                                       , IConstituentStock
                                       , IGridConf
                                       , IMiniAppConfig
                                       , ISecondCastGroup
                                       , IIndexSettable
                                       , IScollToSpecifyIndex
                                       , IMainAndFollow
                                       , ISecuritySearchConfig
                                       , ISetStockPoolDataSettable
                                       , IShanghaiFuturesGettabe
                                       , IChangeCodeNotify
                                       , ILocalDataSettable
                                       , INotSupportSortFieldsSettable
                                       , IMarketChanged
                                       , IWeakEventListener
                                       , IPythonGroupEventHandleAble
    {
        // All events are wired once here; the fields used below (data_grid, scroll_bar,
        // root_layout_panel, the timers) are field-initialized, so they exist before this body
        // runs.
        public SecurityGridNewWidget()
        {
            Content = CreateDefaultLayout();
            BaseDotNetControlInstance.instance.AddCount("SecurityGridNewWidget");
            this.cache = new GridCache(this); //缓存
            // Both counters start at the system wheel length, so system_step_count keeps that
            // value beside step_count.
            this.step_count = Helpers.system_scrollwheel_length;
            this.system_step_count = this.step_count;

            PreviewKeyDown += on_preview_key_down;
            KeyUp += on_security_grid_key_up;
            PreviewMouseWheel += on_preview_mouse_wheel;
            data_grid.MouseDoubleClick += ber;
            data_grid.MouseMove += on_datagrid_mouse_move;

            // Answers the shared get-security-args command only when the widget is visible and no
            // security has been chosen yet (new_security.IsBad). It then fills the args from the
            // selected row. The index is shifted by visible_begin, so selected row 3 with
            // visible_begin 100 reports index 103.
            ExecutedRoutedEventHandler get_security_args_handler = (sender, e) =>
                {
                    if (!this.IsVisible) { return; }
                    var args = e.Parameter as KeyboardElfResultCastArgs;
                    if (!args.new_security.IsBad) { return; }
                    var selectd_idx = data_grid.SelectedIndex;
                    // If securities is not a List<Security>, the cast yields null and the args are
                    // left unchanged; a selected index of -1 is also skipped.
                    var list = securities as List<Security>;
                    if (list != null && selectd_idx < list.Count && selectd_idx >= 0)
                    {
                        args.new_security = list[selectd_idx];
                        args.block = _block;
                        args.index = selectd_idx + this.visible_begin;
                        args.order = this.sort_order_type;
                        args.sort_id = sort_field;
                        args.link_security = _security;
                        args.from_type = where_from_type.on_part;
                        args.source = this;
                    }
                };
            // Removing before adding keeps exactly one subscription when Loaded fires more than
            // once, for example after the widget is re-parented.
            this.Loaded += (sender, e) =>
            {
                ((ConsoleCommand)ConsoleCommands.get_security_args_command).command_binding.Executed -= get_security_args_handler;
                ((ConsoleCommand)ConsoleCommands.get_security_args_command).command_binding.Executed += get_security_args_handler;
            };
            this.Unloaded += (sender, e) =>
            {
                ((ConsoleCommand)ConsoleCommands.get_security_args_command).command_binding.Executed -= get_security_args_handler;
            };
            //数据表格
            data_grid.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                on_preview_mouse_down(sender, e);
            };

            // UpdateLayoutRowsTimer is started from SizeChanged and Loaded so that bursts of
            // resizes lead to deferred row layout; DelayRequestTimer is set up the same way for
            // requests.
            UpdateLayoutRowsTimer.Interval = 10;
            UpdateLayoutRowsTimer.Elapsed += HandleUpdateLayoutRowsTimerElapsed;
            DelayRequestTimer.Interval = 50;
            DelayRequestTimer.Elapsed += HandleDelayRequestTimerElapsed;
            ModuleHost.SettingsApplied += on_applied;

            // The request list and header are flagged dirty before the stop check, so column moves
            // made while the stop flag is set still force the requested fields to be recalculated.
            this.data_grid.ColumnDisplayIndexChanged += (sender, e) =>
            {
                this.is_need_calc_request_list = true;
                is_head_modifed = true;
                if (ColumnDisplayIndexChangedStop)
                {
                    return;
                }      
                // Looks up the column previously recorded at the position the moved column now
                // occupies. Example: the sort column sits at position 0 and another column is
                // dropped at 0; TryGetValue(0) finds the sort column, and RevertColumns runs
                // instead of recording or saving.
                DataGridColumn exchangeColumn;
                if (_column_disply_index.TryGetValue(e.Column.DisplayIndex, out exchangeColumn)
                    && exchangeColumn != null
                    && exchangeColumn.Header is DataGridColumnHeader header1
                    && header1.Tag is Field field1) 
                {
                    if (field1.FieldID == 0 && field1.GetFieldDisplayName().Equals("排序"))
                    {
                        //不能将排序列移走 不然会存不住
                        this.RevertColumns();
                        return;
                    }
                }               

                // Records the new position, then saves the scheme in a later dispatcher pass at
                // Send priority, after the current reorder has finished.
                _column_disply_index[e.Column.DisplayIndex] = e.Column;
                this.Dispatcher.BeginInvoke((Action)(()=> 
                {
                    save_scheme(this.is_head_modifed);
                }), DispatcherPriority.Send, null);
            };

            this.IsVisibleChanged += this.OnVisibleChanged;            

            #region 拖动列
            // Frozen columns cannot be dragged past, so freezing is cleared as soon as a header
            // drag starts; on_mouse_up runs after the drag completes.
            data_grid.ColumnHeaderDragDelta += (sender, e) =>
            {
                data_grid.FrozenColumnCount = 0;//拖动冻结
            };
            data_grid.ColumnHeaderDragCompleted += (sender, e) =>
            {
                this.Dispatcher.BeginInvoke((Action)delegate ()
                {
                    this.on_mouse_up();
                }, DispatcherPriority.Send, null);
            };
            // Builds a white-bordered label as wide as the dragged column and as tall as the grid
            // minus 14. It is hosted in a Popup placed below the drag indicator and raised by the
            // header height, so it outlines the whole column while dragging. The label and popup
            // are created once and reused. Any exception is swallowed, so the reorder itself still
            // proceeds.
            data_grid.ColumnReordering += (sender, e) =>
            {
                try
                {
                    e.DropLocationIndicator.Background = Brushes.White;
                    this.DataGridIndicator = e.DragIndicator;
                    this.DataGridIndicator.BorderThickness = ThickNessHelper.zero;
                    this.DragedColumn = e.Column;
                    if (this.DrageColumnLabel == null)
                    {
                        this.DrageColumnLabel = new Label
                        {
                            BorderThickness = new Thickness(1),
                            BorderBrush = Brushes.White
                        };
                    }
                    this.DrageColumnLabel.Width = this.DragedColumn.ActualWidth;
                    this.DrageColumnLabel.Height = (data_grid.ActualHeight - 14);

                    if (this._Dragedpopup == null)
                    {                        
                        this._Dragedpopup = new Popup
                        {
                            Child = this.DrageColumnLabel
                        };
                        this._Dragedpopup.AllowsTransparency = true;
                        this._Dragedpopup.Placement = PlacementMode.Bottom;
                    }
                    if (this.DataGridIndicator != null)
                    {
                        this._Dragedpopup.PlacementTarget = this.DataGridIndicator;
                        this._Dragedpopup.VerticalOffset = -this.header_actual_height;
                        this._Dragedpopup.HorizontalOffset = 0;
                    }
                    if (this._Dragedpopup != null)
                    {
                        this._Dragedpopup.IsOpen = true;
                    }
                }
                catch (Exception)
                {

                }

            };
            // Runs alongside the first DragDelta handler. It moves the outline with the drag's
            // horizontal change and shows it only while the drag indicator is visible.
            data_grid.ColumnHeaderDragDelta += (sender, e) =>
            {
                if (this._Dragedpopup != null)
                {
                    this._Dragedpopup.HorizontalOffset = e.HorizontalChange;
                    this._Dragedpopup.IsOpen = (this.DataGridIndicator.Visibility == Visibility.Visible);
                }
            };
            data_grid.ColumnHeaderDragCompleted += (sender, e) =>
            {
                if (this._Dragedpopup != null)
                {
                    this._Dragedpopup.IsOpen = false;
                }
            };
            #endregion

            //自适应
            this.SizeChanged += async (sender, e) =>
            {
                // Handled only when visible and loaded. A relevant_stock board with a
                // MainAndFollow tuple lays out rows at once: if Item2 is true, rows are recomputed
                // and scrolled back to the visible start. Otherwise the block-same-column layout
                // runs and the scroll to visible_begin is awaited. All other boards defer to the
                // layout timer, whose interval is raised to 20 when the window is maximized and is
                // not lowered again here.
                if (this.IsVisible && this.IsLoaded)
                {
                    if (MainAndFollow != null && m_board_type == board_type.relevant_stock)
                    {
                        e.Handled = true;
                        if (MainAndFollow.Item2)
                        {
                            UpdateLayoutRows();
                            SetScrollIndexByValue(this.GetVisibleBegin);
                        }
                        else
                        {
                            this.updatelayout_rowsByBlockSameCol(null, null);
                            await this.SetScrollToSpecifyIndex(visible_begin, -1, GetSortArgs);
                        }
                        return;
                    }
                    else
                    {
                        if (this.ParentWindow.WindowState == System.Windows.WindowState.Maximized)
                        {
                            this.UpdateLayoutRowsTimer.Interval = 20;
                        }
                        this.UpdateLayoutRowsTimer.Start();//刷新
                    }                 
                }
            };

            this.MouseEnter += (sender, e) =>
            {
                // For the stock pool manager or floating-scrollbar mode, the horizontal scrollbar
                // appears only while the pointer is over the widget and is hidden on leave.
                if (weldalio_func == weldalio_function.stock_pool_manager || is_float_horizontal_scrollbar)
                {
                    data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                }
            };
            this.MouseLeave += (sender, e) =>
            {
                if (weldalio_func == weldalio_function.stock_pool_manager || is_float_horizontal_scrollbar)
                {
                    data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }
            };

            this.Loaded += (sender, e) =>
            {
                // This second Loaded handler starts the deferred row layout under the same
                // maximized-window rule as SizeChanged, then initializes the radio events.
                if (this.IsVisible && this.IsLoaded)
                {
                    if (this.ParentWindow.WindowState == System.Windows.WindowState.Maximized)
                    {
                        this.UpdateLayoutRowsTimer.Interval = 20;
                    }
                    this.UpdateLayoutRowsTimer.Start();
                    this.InitRadioEvent();
                }
               
            };

           

            // Cell-change pushes are routed to Push_ui through this delegate.
            this.push_ui_cellchanged = Push_ui;

            //数据表格
            this.data_grid.SelectionMode = DataGridSelectionMode.Extended;
            // The grid is read-only, with clipboard copy off and its own vertical scrollbar
            // hidden. Vertical scrolling goes through the separate scroll_bar docked to the right,
            // and the first 5 columns are frozen, matching frozencolumncount.
            this.data_grid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            this.data_grid.IsReadOnly = true;
            this.data_grid.FrozenColumnCount = 5; //冻结前5列
            this.data_grid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;

            data_grid.SelectionChanged += DataGridSelectionChanged;


            // Order matters: scroll_bar is added first and docked right, and data_grid is added
            // last, so LastChildFill gives the grid all remaining space.
            root_layout_panel.LastChildFill = true;
            DockPanel.SetDock(scroll_bar, Dock.Right);
            // A preview handler sees the scroll bar's routed commands before the scroll bar acts
            // on them, which lets excuted_page_down step in.
            CommandManager.AddPreviewExecutedHandler(scroll_bar, excuted_page_down);
            init_bar();
            root_layout_panel.Children.Add(scroll_bar);
            DockPanel.SetDock(data_grid, Dock.Left);
            root_layout_panel.Children.Add(data_grid);

            data_grid.IsReadOnly = true;
            data_grid.AutoGeneratingColumn += HandleAutoGeneratingColumn;
            app_set_focus_cast_command();

            // The tick does nothing while a message box is shown and tries again on the next tick.
            // Otherwise it reapplies each recorded DisplayIndex, clears
            // ColumnDisplayIndexChangedStop, shows the column-change tip and stops. The flag is
            // cleared only after all positions are restored; while it is set, the reorder handler
            // returns before recording or saving.
            this.RevertColumnTimer.Tick += (s, e) =>
            {
                if (isMessageBoxControlShow)
                {
                    return;
                }
                try
                {
                    foreach (var column in _column_disply_index)
                    {
                        column.Value.DisplayIndex = column.Key;
                    }
                    this.ColumnDisplayIndexChangedStop = false;
                    this.ShowColumnChangeTip();
                }
                catch (Exception ex)
                {
                    return;
                }
                
                this.RevertColumnTimer.Stop();
            };

            // The theme listener goes through a weak event manager, matching the
            // IWeakEventListener implementation. The cache reply events are hooked last, after the
            // grid and handlers are ready to take replies.
            ThemeLanguageEventManager.AddListener(Theme.current, this);
            this.cache.DataReplyed += CacheReply;
            this.cache.IwencaiDataReplyed += CacheIwencaiReply;
            this.cache.FieldsReplyed += CacheSecuritiesFieldsReply;
            this.cache.IwencaiHeaderUpdated += IwencaiHeadUpdate;
            this.cache.DataReplyDelayed += HandleReplyDelayed;
            this.cache.IwencaiTypeUpdated += IwencaiTypeUpdate;
        }

       


        // Shared scroll-bar state object, public so other parts of the class can reach it.
        public scroll_bar_manager manager = new scroll_bar_manager();//滚动条管理对象
        private Dictionary<int, DataGridColumn> _column_index = new Dictionary<int, DataGridColumn>();
        // Maps display position to column; it is both the check used to veto moving the sort
        // column and the only record RevertColumnTimer uses to restore positions.
        private Dictionary<int, DataGridColumn> _column_disply_index = new Dictionary<int, DataGridColumn>();
        private Dictionary<Field, RelatedQuotationDefinition> m_conrol_columns_defs = new Dictionary<Field, RelatedQuotationDefinition>();

        //本地数据
        private Dictionary<Security, Dictionary<Field, Object>> _localData = new Dictionary<Security, Dictionary<Field, object>>();
        //sortFields模型转换后结果
        private List<Field> _NotSupportSortFields = new List<Field>();
        //画不支持注入键盘精灵的图标
        private List<NotifyMessageCode> nofity_messages = new List<NotifyMessageCode>();
        private Dictionary<int, SecurityNameLabel> SecurityNameLabelsDic = new Dictionary<int, SecurityNameLabel>();

        // Runs at Send priority with a 200 ms interval; if a message box is open it keeps ticking
        // until the box closes.
        private readonly DispatcherTimer RevertColumnTimer = new DispatcherTimer(DispatcherPriority.Send)
        {
            Interval = new TimeSpan(0, 0, 0, 0, 200)
        };//拖动列后置回原位置

        private SortOrder sort_order_type = SortOrder.descending;//排序方式，默认降序(表头点击之后生效，但表头图标指定时直接生效)

        /// <summary>
        /// 冻结前x列内容
        /// </summary>
        public int frozencolumncount = 5;

       
        //iwenculeIcon 更新后的 headers
        private Dictionary<IwencaiField, TextBlock> Iwencai_update_headers = new Dictionary<IwencaiField, TextBlock>();

        WeldalioIcon sort_setting = new WeldalioIcon("DrawingGroup.Settings");

        DockPanel root_layout_panel = new DockPanel();
        // Content panel for the PopName popup; neither takes focus, so showing them does not move
        // keyboard focus off the grid.
        StackPanel PopNamePanel { get; } = new StackPanel
        {
            Margin = new Thickness(5),
            Focusable = false
        };
        // StaysOpen false makes the popup close on any click outside it.
        Popup PopName { get; } = new Popup
        {
            StaysOpen = false,
            Focusable = false
        };
        private string source_url = string.Empty;

        private string hover_field = string.Empty;

        // Held as a set, so a security selected twice counts once.
        private HashSet<Security> MultiSelectSecurities = new HashSet<Security>();

        public Field _sort_field = QuoteFields.rise_percentage;

        public bool is_first_requset = true;
        public bool is_first_requset_selected_first = true;

        // Option-specific quote fields: implied and historical volatility, real leverage ratio,
        // theoretical price and the five greeks.
        private List<QuoteField> optionArgFields = new List<QuoteField>
        {
            QuoteFields.implied_volatility,
            QuoteFields.history_volatility,
            QuoteFields.real_lever_ratio,
            QuoteFields.theory_price,

            QuoteFields.delta,
            QuoteFields.gamma,
            QuoteFields.rho,
            QuoteFields.theta,
            QuoteFields.vega,
        };

        #region pycsharp 执行队列

        private List<DataPushJob> push_jobs = new List<DataPushJob>();

        private List<QuoteField> SubScribe_fields = new List<QuoteField>();//推送时点队列数据

        private List<CellChangeData> PushUIChangedList = new List<CellChangeData>();

        // Plain object used only as a lock target.
        private object thisLock = new object();//线程锁

        #endregion

        private int Bell_ColumIndex = 1;

        private Field all_type_default_sort = QuoteFields.rise_percentage;

        // Custom DataGrid, field-initialized so the constructor can configure it and hook its
        // events immediately.
        private GarvitiaDataGrid data_grid = new GarvitiaDataGrid();
        private ScrollBar scroll_bar { get; } = new ScrollBar();
        public security_table data_table = new security_table();

        private List<Field> _request_list = new List<Field>();
        // Set true whenever columns are reordered, so the list of fields to request is rebuilt
        // before the next request.
        public bool is_need_calc_request_list = true;

        //是否是第一次改变
        private bool is_first_change = true;

        /// <summary>
        /// 改变股票代码事件
        /// </summary>
        private List<ChangeSecurityHandler> ChangeSecurityHandlers = new List<ChangeSecurityHandler>();

        //请求容器
        private List<Security> reqList_current = new List<Security>();
        private List<Security> reqList_main = new List<Security>();
        private List<Security> reqList_same = new List<Security>();

        private bool is_releted_page_linkage { get; set; } = true;

        #region 引用或派生

        //从属于连板天梯复盘 的所有 连板天梯表格 开关
        protected WidgetGroup _SecondCastGroup = WidgetGroups.Standalone;

        private Dictionary<Security, Color> _backgroundDic = new Dictionary<Security, Color>();
        private bool is_mouse_click_checked = true;//鼠标点击选中标志信号（默认为true能选中,移动超过10px视为拖选则为false，松开左键时复原为true）
        public Dictionary<Field, DataGridColumn> DisableColums = new Dictionary<Field, DataGridColumn>();
        public List<DataGridColumn> DisableWencaiColumnList = new List<DataGridColumn>();


        // Acts only when the value actually changes. Column virtualization, deferred scrolling and
        // row virtualization are switched together, so the grid is either fully virtualized or not
        // at all.
        public bool IsEnableColumnVisual
        {
            get
            {
                return _IsEnableColumnVisual;
            }
            set
            {
                if (value != _IsEnableColumnVisual)
                {
                    _IsEnableColumnVisual = value;
                    if (_IsEnableColumnVisual)
                    {
                        //界面虚拟化 
                        this.data_grid.EnableColumnVirtualization = true;
                        this.data_grid.SetValue(ScrollViewer.IsDeferredScrollingEnabledProperty, true);
                        this.data_grid.SetValue(VirtualizingStackPanel.IsVirtualizingProperty, true);
                    }
                    else
                    {
                        //界面虚拟化 
                        this.data_grid.EnableColumnVirtualization = false;
                        this.data_grid.SetValue(ScrollViewer.IsDeferredScrollingEnabledProperty, false);
                        this.data_grid.SetValue(VirtualizingStackPanel.IsVirtualizingProperty, false);

                    }
                }
            } 
        }

        #endregion
    }
}
