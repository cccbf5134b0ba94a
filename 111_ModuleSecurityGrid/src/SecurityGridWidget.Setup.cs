/*
 * Sets up a stock-quote grid widget: its state fields, and a constructor that builds a DataGrid
 * with a scroll bar docked on its right and wires timers, commands and events. As columns are
 * generated, each one is paired with the entry at the same position in head_list and
 * _fields_array. Special fields get their own column builders, and the rest get styled text
 * columns. Both index maps record each column. Moving a column records its new slot and queues
 * save_scheme, but a move onto the locked 排序 column is undone through RevertColumnTimer. Size and
 * load events re-lay the rows, and cache replies go to CacheReply, CacheIwencaiReply and
 * IwencaiHeadUpdate.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Weldalio.UI.Controls;

namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, Weldalio.Sdk.ModuleModel.IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe
    {
        public scroll_bar_manager manager = new scroll_bar_manager();

        #region 辅助参数

        /// <summary>
        /// Maps each column's creation position, which is data_grid.Columns.Count when it was
        /// generated, to that column. It is filled together with _column_disply_index in
        /// AutoGeneratingColumn.
        /// </summary>
        Dictionary<int, DataGridColumn> _column_index = new Dictionary<int, DataGridColumn>();
        /// <summary>
        /// Maps a display position to the column shown there. It starts out equal to _column_index
        /// and is overwritten on each recorded ColumnDisplayIndexChanged. RevertColumnTimer replays
        /// it to put columns back.
        /// </summary>
        Dictionary<int, DataGridColumn> _column_disply_index = new Dictionary<int, DataGridColumn>();

        /// <summary>
        /// Holds copies of the header scheme, keyed by field, only for fields that fall through
        /// every special case in AutoGeneratingColumn into the generic text column.
        /// </summary>
        Dictionary<Field, RelatedQuotationDefinition> m_conrol_columns_defs
            = new Dictionary<Field, RelatedQuotationDefinition>();
        /// <summary>
        /// Public table giving the CodeFieldFormat for fields built with QuoteField.FromID. Several
        /// IDs share a format.
        /// </summary>
        public Dictionary<Field, CodeFieldFormat> CodeFieldDic = new Dictionary<Field, CodeFieldFormat>()
        {
            { QuoteField.FromID(900000u), CodeFieldFormat.QuoteCode },
            { QuoteField.FromID(900001u), CodeFieldFormat.Date },
            { QuoteField.FromID(900002u), CodeFieldFormat.Date },
            { QuoteField.FromID(900007u), CodeFieldFormat.Text },
            { QuoteField.FromID(900003u), CodeFieldFormat.Number },
            { QuoteField.FromID(900005u), CodeFieldFormat.QuoteCode },
            { QuoteField.FromID(900006u), CodeFieldFormat.Date },
            { QuoteField.FromID(900010u), CodeFieldFormat.QuoteCode },
            { QuoteField.FromID(900014u), CodeFieldFormat.Date },
        };
        private Dictionary<int, SecurityNameLabel> SecurityNameLabelsDic = new Dictionary<int, SecurityNameLabel>();

        #endregion

        #region 自动排序处理
        /// <summary>
        /// The sort field starts at rise_percentage, paired with the descending order in
        /// sort_order_type.
        /// </summary>
        public Field _sort_field = QuoteField.rise_percentage;
        /// <summary>
        /// Runs at Send priority and fires 200 ms after a forbidden column move. Its Tick handler
        /// restores the columns and stops it, so it acts once per start.
        /// </summary>
        readonly DispatcherTimer RevertColumnTimer = new DispatcherTimer(DispatcherPriority.Send) { Interval = new TimeSpan(0, 0, 0, 0, 200) };
        /// <summary>
        /// White-bordered label shown in _Dragedpopup during a header drag. ColumnReordering sizes
        /// it to the dragged column's width and the grid's height minus 14.
        /// </summary>
        Label DrageColumnLabel = new Label() { BorderThickness = new Thickness(1), BorderBrush = Brushes.White };
        sort_order sort_order_type = sort_order.descend;
        #endregion 自动排序处理

        #region 表头处理

        /// <summary>
        /// Count of leading columns kept frozen, applied to data_grid.FrozenColumnCount in the
        /// constructor. Generated columns whose index is below it are capped at 160 wide.
        /// </summary>
        public int frozencolumncount = 5;

        Dictionary<IwencaiField, TextBlock> Iwencai_update_headers = new Dictionary<IwencaiField, TextBlock>();

        #endregion

        #region 右键菜单
        ContextMenu DropContextMenu = new ContextMenu();
        private MenuItem add_stock_menu_item = new MenuItem() { Header = "添加股票" };
        private MenuItem check_item = new MenuItem() { Header = "标记排序" };
        private MenuItem modify_scheme_menu_item = new MenuItem() { Header = "编辑表头项" };
        #endregion

        #region 最光弹出搜索
        Label lb_search = new Label
        {
            Height = 15,
            Width = 15,
            Name = "hotpage_search_lb"
        };
        /// <summary>
        /// The search popup starts with zero width, and the constructor places it to the right of
        /// its target.
        /// </summary>
        TopMostPopup popup_search = new TopMostPopup { Width = 0, Focusable = true, IsActiovePop = false, Topmost = false };
        #endregion

        WeldalioIcon sort_setting = new WeldalioIcon("DrawingGroup.SettingsDisable") { Height = 12 };
        DockPanel root_layout_panel = new DockPanel();

        MenuItem set_top_item = new MenuItem();
        MenuItem set_down_item = new MenuItem();
        MenuItem stock_warning_item = new MenuItem();
        MenuItem multi_stock_page = new MenuItem();
        MenuItem multi_BlockSameCol = new MenuItem();
        MenuItem StockBlockMenu = new MenuItem();
        MenuItem StockDelMenu = new MenuItem();
        /// <summary>
        /// Delays row relayout. SizeChanged starts it, its Tick runs updatelayout_rows, and the
        /// constructor gives it a 10 ms interval.
        /// </summary>
        private readonly DispatcherTimer updatelayout_rows_timer = new DispatcherTimer(DispatcherPriority.Send);
        /// <summary>
        /// The constructor gives this timer 50 ms, and its Tick runs handle_delay_request.
        /// </summary>
        private readonly DispatcherTimer delay_request_timer = new DispatcherTimer(DispatcherPriority.Send);

        #region 行情数据处理
        Popup source_popup = new Popup();
        Popup extrend_cell_popup = new Popup { Width = 100, MinHeight = 100 };
        #endregion

        #region 产品名称帮助提示
        System.Windows.Controls.StackPanel PopNamePanel = new System.Windows.Controls.StackPanel { Margin = new System.Windows.Thickness(5), Focusable = false };
        Popup PopName = new Popup() { StaysOpen = false, Focusable = false };
        #endregion

        List<Requestor> list_pre_requestor = new List<Requestor>();
        /// <summary>
        /// These two popup timers use ApplicationIdle priority, so their ticks run only once the
        /// dispatcher has no higher-priority work.
        /// </summary>
        DispatcherTimer source_popup_timer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
        DispatcherTimer extrend_popup_timer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
        TextBlock extrend_tip = new TextBlock() { Padding = new Thickness(3), TextWrapping = TextWrapping.Wrap };

        string source_url = string.Empty;
        string hover_field = string.Empty;
        HashSet<Security> MultiSelectSecurities = new HashSet<Security>();

        #region Cast行情
        public bool is_first_requset = true;
        public bool is_first_requset_selected_first = true;
        #endregion

        Label price = new Label()
        {
            Height = 56,
            Width = 70,
            HorizontalAlignment = HorizontalAlignment.Right,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Padding = new Thickness(6, 0, 6, 0),
        };

        object thisLock = new object();
        /// <summary>
        /// Position of the column whose scheme is the 名称 security-name field. It defaults to 1
        /// until column generation finds that column.
        /// </summary>
        private int Bell_ColumIndex = 1;

        #region UI

        DataGrid data_grid = new DataGrid();
        ScrollBar scroll_bar = new ScrollBar();
        public security_table data_table = new security_table();
        #endregion

        #region 请求与处理
        /// <summary>
        /// ColumnDisplayIndexChanged sets this to true, even when the move is ignored, so the list
        /// of requested fields is worked out again.
        /// </summary>
        public bool is_need_calc_request_list = true;
        private bool is_first_change = true;
        List<Field> _request_list = new List<Field>();
        List<Security> reqList_current = new List<Security>();
        List<Security> reqList_main = new List<Security>();
        List<Security> reqList_same = new List<Security>();

        bool is_releted_page_linkage = true;

        protected WidgetGroup _SecondCastGroup = WidgetGroups.Standalone;
        #endregion

        private bool is_mouse_click_checked = true;

        public Dictionary<Field, DataGridColumn> DisableColums = new Dictionary<Field, DataGridColumn>();

        /// <summary>
        /// Creates every control, timer and handler up front. cache is created here before its
        /// reply events are subscribed at the end.
        /// </summary>
        public SecurityGridWidget(ViewableModule parent_module) : base(parent_module)
        {
            var image = new WeldalioIcon("DrawingGroup.Search") { Name = "hotpage_search_image" };
            lb_search.Content = image;
            popup_search.Placement = PlacementMode.Right;
            extrend_tip.SetBackgroundKey("Brush.Module");
            extrend_tip.SetForegroundKey("Brush.Text");
            // The wheel step starts at the system scroll-wheel length, and system_step_count keeps
            // a copy of that starting value.
            step_count = Helpers.system_scrollwheel_length;
            system_step_count = step_count;
            this.PreviewKeyDown += (sender, e) => on_preview_key_down(sender, e);
            this.KeyUp += on_security_grid_key_up;
            this.PreviewMouseWheel += (sender, e) => on_preview_mouse_wheel(sender, e);
            data_grid.MouseDoubleClick += on_data_grid_double_click;

            data_grid.MouseMove += on_datagrid_mouse_move;
            data_grid.PreviewMouseLeftButtonDown += (sender, e) => on_preview_mouse_down(sender, e);
            updatelayout_rows_timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            updatelayout_rows_timer.Tick += updatelayout_rows;
            delay_request_timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
            delay_request_timer.Tick += handle_delay_request;
            // Subscribes to ViewableModule's static SettingsApplied event, so on_applied runs for
            // this instance when settings are applied.
            ViewableModule.SettingsApplied += on_applied;
            cache = new GridCache(this);
            // Records column moves. The two flags are set before the stop check, so a move made
            // while reverting still marks the header modified and the field list stale.
            data_grid.ColumnDisplayIndexChanged += (sender, e) =>
            {
                is_need_calc_request_list = true;
                is_head_modifed = true;
                // The RevertColumnTimer Tick clears this flag only after it has restored the
                // columns. While the flag is set, moves are neither recorded nor saved.
                if (ColumnDisplayIndexChangedStop)
                {
                    return;
                }
                DataGridColumn column;
                // Looks up which column was recorded at the moved column's new position. For
                // example, dragging column 3 to position 0, where the 排序 column sits, finds that
                // column and reverts the move.
                if (_column_disply_index.TryGetValue(e.Column.DisplayIndex, out column))
                {
                    var field = (column.Header as DataGridColumnHeader)?.Tag as Field;
                    //第一列排序不允许修改
                    if (field != null && field.id == 0 && field.DisplayName.Equals("排序"))
                    {
                        RevertColumns();
                        return;
                    }
                }
                // Records the moved column under its new display position so that a later revert
                // restores it there.
                _column_disply_index[e.Column.DisplayIndex] = e.Column;
                // Saving is posted at Send priority rather than run inline. It therefore happens
                // after the current index-change event returns and reads is_head_modifed when it
                // runs.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    save_scheme(is_head_modifed);
                }), DispatcherPriority.Send);
            };
            this.IsVisibleChanged += on_is_visible_changed;
            // Answers the get-security-args command only while the widget is visible. When the
            // incoming new_security is bad, it fills the args from the selected row: its security,
            // the block, the absolute index, the sort order and field, the linked security and the
            // origin. For example, selected index 2 with visible_begin 40 gives an index of 42.
            ExecutedRoutedEventHandler security_args_handler = (sender, e) =>
             {
                 if (!this.IsVisible)
                     return;
                 #region 默认命令响应
                 var cast_args = e.Parameter as KeyboardElfResultCastArgs;
                 if (!cast_args.new_security.IsBad)
                     return;
                 var index = data_grid.SelectedIndex;
                 // Requires securities to be a List<Security> holding the selected index. With no
                 // selection SelectedIndex is -1, which fails the >= 0 check and leaves the args
                 // unchanged.
                 if (securities is List<Security> && index < (securities as List<Security>).Count && index >= 0)
                 {
                     cast_args.new_security = (securities as List<Security>)[index];
                     cast_args.block = _block;
                     cast_args.index = index + visible_begin;
                     cast_args.order = sort_order_type;
                     cast_args.sort_id = sort_field;
                     cast_args.link_security = _security;
                     cast_args.from_type = where_from_type.des;
                 }
                 #endregion
             };
            ConsoleCommands.get_security_args_command.command_binding.Executed += security_args_handler;
            // Unloaded detaches the command handler, and Loaded first removes it and then adds it.
            // A widget loaded several times therefore keeps a single subscription.
            this.Unloaded += (sender, e) => { ConsoleCommands.get_security_args_command.command_binding.Executed -= security_args_handler; };
            this.Loaded += (sender, e) =>
            {
                ConsoleCommands.get_security_args_command.command_binding.Executed -= security_args_handler;
                ConsoleCommands.get_security_args_command.command_binding.Executed += security_args_handler;
            };
            // As soon as a header drag moves, all columns are unfrozen. The frozen count stays at
            // 0 here, and on_mouse_up is posted at Send priority when the drag completes.
            data_grid.ColumnHeaderDragDelta += (sender, e) => { data_grid.FrozenColumnCount = 0; };

            data_grid.ColumnHeaderDragCompleted += (sender, e) =>
            {
                this.Dispatcher.BeginInvoke(new Action(on_mouse_up), DispatcherPriority.Send);
            };
            // Shows a white-bordered overlay that follows the dragged column. The popup is built
            // on the first drag and reused afterwards. It is anchored below the grid's drag
            // indicator and lifted by header_actual_height so that it starts at the header row.
            // For example, a 400-high grid gives a 386-high label.
            data_grid.ColumnReordering += (sender, e) =>
            {
                e.DropLocationIndicator.Background = Brushes.White;
                DataGridIndicator = e.DragIndicator;
                DataGridIndicator.BorderThickness = new Thickness(0);
                DragedColumn = e.Column;
                DrageColumnLabel.Width = DragedColumn.ActualWidth;
                DrageColumnLabel.Height = data_grid.ActualHeight - 14;
                if (_Dragedpopup == null)
                {
                    _Dragedpopup = new Popup
                    {
                        Child = DrageColumnLabel,
                    };
                    _Dragedpopup.AllowsTransparency = true;
                    _Dragedpopup.Placement = PlacementMode.Bottom;
                }
                if (DataGridIndicator != null)
                {
                    _Dragedpopup.PlacementTarget = DataGridIndicator;
                    _Dragedpopup.VerticalOffset = -header_actual_height;
                    _Dragedpopup.HorizontalOffset = 0;
                }
                if (_Dragedpopup != null)
                {
                    _Dragedpopup.IsOpen = true;
                }
            };
            // Moves the overlay by the horizontal change this event reports, and shows it only
            // while the grid's drag indicator is visible.
            data_grid.ColumnHeaderDragDelta += (sender, e) =>
            {
                if (_Dragedpopup != null)
                {
                    _Dragedpopup.HorizontalOffset = e.HorizontalChange;
                    _Dragedpopup.IsOpen = (DataGridIndicator.Visibility == Visibility.Visible);
                }
            };
            // Closes the overlay when the drag ends. The popup object is kept for the next drag.
            data_grid.ColumnHeaderDragCompleted += (sender, e) =>
            {
                if (_Dragedpopup != null)
                {
                    _Dragedpopup.IsOpen = false;
                }
            };
            // Re-lays rows only while the widget is visible and loaded. In BlockSameCol mode with
            // MainAndFollow set, Item2 decides the path. If true, it runs a full relayout and
            // scrolls to GetVisibleBegin. If false, it runs the block-same-column relayout and
            // scrolls to visible_begin. The event is then marked handled and the timer is skipped.
            this.SizeChanged += (sender, e) =>
            {
                if (this.IsVisible && this.IsLoaded)
                {
                    if (MainAndFollow != null)
                    {
                        if (m_board_type == board_type.BlockSameCol)
                        {
                            if (MainAndFollow.Item2)
                            {
                                updatelayout_rows(null, null);
                                SetScrollIndexByValue(this.GetVisibleBegin);
                            }
                            else
                            {
                                updatelayout_rowsByBlockSameCol(null, null);
                                SetScrollToSpecifyIndex(visible_begin, -1, GetSortArgs);
                            }
                            e.Handled = true;
                            return;
                        }
                    }

                    // When the window is maximized, the my_favourite block re-lays its rows at
                    // once and the timer is skipped. Other blocks reset the interval to 10 ms
                    // before the timer starts.
                    if (ParentWindow.WindowState == WindowState.Maximized)
                    {
                        if (_block == Blocks.my_favourite)
                        {
                            updatelayout_rows(null, null);
                            return;
                        }
                        updatelayout_rows_timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
                    }
                    updatelayout_rows_timer.Start();
                }
            };

            // In lighter mode, or with a floating horizontal bar, the horizontal scroll bar is
            // shown only while the mouse is over the widget.
            this.MouseEnter += (sender, e) =>
            {
                if (weldalio_func == weldalio_function.lighter || is_float_horizontal_scrollbar)
                {
                    data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                }
            };
            this.MouseLeave += (sender, e) =>
            {
                if (weldalio_func == weldalio_function.lighter || is_float_horizontal_scrollbar)
                {
                    data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                }
            };
            // The second Loaded handler lays out the rows as soon as the widget is visible and
            // loaded, and then sets up the radio events.
            this.Loaded += (sender, e) =>
            {
                if (this.IsVisible && this.IsLoaded)
                {
                    updatelayout_rows(null, null);
                    InitRadioEvent();
                }
            };
            // Cell changes reach the UI through this delegate, which wraps Push_ui.
            push_ui_cellchanged = new Action<List<CellChangeData>>(Push_ui);
            data_grid.SelectionMode = DataGridSelectionMode.Extended;
            data_grid.IsReadOnly = true;
            data_grid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            data_grid.FrozenColumnCount = frozencolumncount;
            // The grid's own vertical scroll bar is hidden, so vertical scrolling goes through
            // scroll_bar and the wheel and key handlers.
            data_grid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            data_grid.SelectionChanged += DataGridSelectionChanged;
            root_layout_panel.LastChildFill = true;
            // The scroll bar is added before the grid. With LastChildFill, the grid, as the last
            // child, fills the remaining space and the bar stays on the right.
            DockPanel.SetDock(scroll_bar, Dock.Right);
            // Preview handler that sees commands executed on the scroll bar, such as paging,
            // before the bar itself handles them.
            CommandManager.AddPreviewExecutedHandler(scroll_bar, excuted_page_down);
            init_bar();
            root_layout_panel.Children.Add(scroll_bar);
            DockPanel.SetDock(data_grid, Dock.Left);
            root_layout_panel.Children.Add(data_grid);
            data_grid.IsReadOnly = true;
            // index is the number of columns already added. So the Nth generated column takes
            // head_list[N] and _fields_array[N], and both lists must hold at least as many entries
            // as there are generated columns, in the same order.
            data_grid.AutoGeneratingColumn += (sender, e) =>
            {
                #region 非DataGridScheme界面处理
                var column = e.Column as DataGridTextColumn;

                int index = data_grid.Columns.Count;
                RelatedQuotationDefinition schema = head_list[index];
                var field = _fields_array[index];
                // Fields whose IDs are in UnSurportIds are collapsed, and every other column takes
                // its width from the scheme.
                if (list_head_scheme_manager.UnSurportIds.IndexOf(field.id) >= 0)
                {
                    column.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    column.Width = schema.width;
                }

                if (index < frozencolumncount)
                {
                    column.MaxWidth = 160;
                }
                var cell_style = Theme.MakeCellStyleCopy();
                // The 排序 column with ID 0 marks the grid as having an index column and cannot be
                // dragged.
                if (schema.name == "排序" && schema.id == 0)
                {
                    is_has_index = true;
                    e.Column.CanUserReorder = false;
                }
                if ((schema.name == "名称") && (schema.id == QuoteField.security_name.id))
                {
                    Bell_ColumIndex = index;
                }
                // The special builders below replace e.Column, record it in both maps and return
                // early. The checks run in order: JLR_NEW, then the AI overlap column only in the
                // ai_similiarty_type block, then placeholders, the security name and Iwencai
                // fields. These columns skip m_conrol_columns_defs and the generic header and
                // styles.
                if (schema.id == QuoteField.JLR_NEW.id)
                {
                    e.Column = add_JLR_New_column(schema, schema.width);
                    _column_index[index] = e.Column;
                    _column_disply_index[index] = e.Column;
                    return;
                }
                if ((schema.id == QuoteField.AISimiliartyIsOverlap.id) && (_block == Blocks.ai_similiarty_type))
                {
                    e.Column = add_ai_similarty_column(schema, schema.width);
                    e.Column.CanUserReorder = false;
                    _column_index[index] = e.Column;
                    _column_disply_index[index] = e.Column;
                    e.Column.MaxWidth = 30d;
                    return;
                }

                // Column 0 is never treated as a zero-field placeholder. Later zero-field columns
                // are kept as generated, with no header or styles.
                if (index > 0)
                {
                    if (field.Equals(QuoteField.zero))
                    {
                        _column_index[index] = e.Column;
                        _column_disply_index[index] = e.Column;
                        return;
                    }
                }
                if ((schema.id == QuoteField.security_name.id) && (_block != Blocks.ai_similarty_belong_block_type) && (_block != Blocks.ai_similiarty_type))
                {
                    // The name column gets its own builder except in the two AI blocks. The 160
                    // cap is applied again because e.Column has been replaced.
                    e.Column = add_security_column(schema);
                    if (index < frozencolumncount)
                    {
                        e.Column.MaxWidth = 160;
                    }
                    _column_index[index] = e.Column;
                    _column_disply_index[index] = e.Column;
                    return;
                }
                if (field is IwencaiField)
                {
                    e.Column = add_iwencai_column(schema, schema.width);
                    _column_index[index] = e.Column;
                    _column_disply_index[index] = e.Column;
                    return;
                }
                m_conrol_columns_defs[field] = schema.Copy();
                // Only the latest-price column binds its cell background, through
                // background_color_converter, to the row property named after the scheme.
                if (schema.id == QuoteField.latest.id)
                {
                    var binding = new Binding(schema.name.ToString());
                    var converter = new background_color_converter();
                    binding.Converter = converter;
                    cell_style.Setters.Add(new Setter(Control.BackgroundProperty, binding));
                }
                cell_style.Setters.Add(get_forground_setter(schema));
                _column_index[index] = column;
                _column_disply_index[index] = column;
                column.Header = add_header(field);
                var element_style = new Style(typeof(System.Windows.Controls.TextBlock));
                element_style.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));
                element_style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 0, 6, 0)));
                if (field.Equals(QuoteField.security_name) || field.Equals(QuoteField.security_selection))
                {
                    element_style.Setters.Add(new Setter(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis));
                }
                // Code, name and LKYY cells are left-aligned, and all other generic columns are
                // right-aligned.
                if (field.Equals(QuoteField.full_code) || field.Equals(QuoteField.security_name) || field.Equals(QuoteField.LKYY))
                {
                    element_style.Setters.Add(new Setter(System.Windows.Controls.TextBlock.TextAlignmentProperty,
                        TextAlignment.Left));
                }
                else
                {
                    element_style.Setters.Add(new Setter(System.Windows.Controls.TextBlock.TextAlignmentProperty,
                                   TextAlignment.Right));
                }
                column.ElementStyle = element_style;
                column.CellStyle = cell_style;
                #endregion
            };
            app_set_focus_cast_command();
            // Gives every recorded column the display index it is keyed under, which undoes the
            // forbidden move. ColumnDisplayIndexChangedStop is cleared only after the loop. So
            // while it is set, the index changes raised by the loop return early in the
            // ColumnDisplayIndexChanged handler.
            RevertColumnTimer.Tick += (sender, e) =>
            {
                foreach (var index in _column_disply_index)
                {
                    index.Value.DisplayIndex = index.Key;
                }
                ColumnDisplayIndexChangedStop = false;
                this.ShowColumnChangeTip();
                this.RevertColumnTimer.Stop();
            };
            // Cache replies and Iwencai header updates are routed to this widget's handlers.
            cache.DataReplyed += new QuotationReplyEventHandler(CacheReply);
            cache.IwencaiDataReplyed += new QuotationReplyEventHandler(CacheIwencaiReply);
            cache.IwencaiHeaderUpdated += new IwencaiHeaderEventHandler(IwencaiHeadUpdate);
        }
    }
}
