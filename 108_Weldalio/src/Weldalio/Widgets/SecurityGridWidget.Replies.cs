using Weldalio.Api.Quotes;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ApmReport;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Sdk.TradeData;
using Weldalio.Sdk.Util;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Widgets.SecurityGrid;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;

using NotifyMessageCode = Weldalio.Widgets.B2B.NotifyMessageCode;
using TelsatixField = Weldalio.Sdk.Datas.Telsatix.TelsatixField;

using FieldValueFormat = Weldalio.Table.BaseModel.FieldValueFormat;
using Weldalio.Sdk.Datas.Telsatix;

namespace Weldalio.Widgets
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable,
            ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable,
            IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, ISecondCastGroup, IGridConf, IMiniAppConfig, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IChangeCodeNotify,
            ILocalDataSettable, INotSupportSortFieldsSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, IResetColumnSettable, ISecurityGridConfig, ISetSecurityGridUI, ISecurityGridVScrollPositionChanged, IInjectMenus, ISmallWindowConfig, ILocalSecuritiesCallBackAble, INewThemeColorChangedInterface, IOverlapFunction, IStoreBlockSettable, ITimerCallBackSettable, ICellShowProvider,
            Weldalio.Context.Interface.MCP.IMcpGetDataInterface, ICustomBusinessCast, ISealedContainerInterface, IClawContext, DataToChart.IGridFixedChartPosition
    {
        /// <summary>
        /// Returns the screen rectangle of the grid's row area in device-independent units, or
        /// Rect.Empty when the grid is missing or hidden. Example: at scale 1.5, a screen point of
        /// (300, 200) becomes (200, 133.3), and a 30-unit header moves it to Y 163.3.
        /// </summary>
        public Rect GetSecurityGridSize()
        {
            if (data_grid != null && data_grid.IsVisible)
            {
                double scale = OS.dpi_scale;
                Point location = new Point(0, 0);//先获得控件左上角位置
                location = data_grid.PointToScreen(location);//按照分辨率尺寸转成设备无关尺寸

                // PointToScreen gives physical pixels while ActualWidth and ActualHeight are
                // already device-independent, so only the location is divided by the scale.
                location.X = location.X / scale;
                location.Y = location.Y / scale;

                // The top is moved down and the height reduced by the same header height, so the
                // rectangle covers only the rows.
                location.Y += header_actual_height;//偏移过滤条高度
                Size size = new Size(data_grid.ActualWidth, data_grid.ActualHeight - header_actual_height);//获得控件的大小

                return new Rect(location, size);
            }
            return Rect.Empty;
        }
        /// <summary>
        /// Paired with UnSubscribeWhenDisvisible so list-setting events are handled only while the
        /// widget is shown.
        /// </summary>
        public override void SubscribeWhenVisible()
        {
            AggregatorInstance.EventAggregator.Subscribe<ListSettingEvent>(ListConfigChanged);
        }
        public override void UnSubscribeWhenDisvisible()
        {
            AggregatorInstance.EventAggregator.Unsubscribe<ListSettingEvent>(ListConfigChanged);
        }
        /// <summary>
        /// Resets the default selection before asking for the security list again, and does nothing
        /// while hidden.
        /// </summary>
        private void ListConfigChanged(ListSettingEvent argEvent)
        {

            if (this.IsVisible)
            {
                set_defaut_selectItem();
                request_securites();
            }
        }
        /// <summary>
        /// Same sequence as ListConfigChanged. OnVisibleChanged attaches it to position and
        /// highlight changes only while the widget is visible.
        /// </summary>
        private void OnPisitionOrSettingChanged(object sender, EventArgs args)
        {
            if (this.IsVisible)
            {
                set_defaut_selectItem();
                request_securites();
            }
        }
        /// <summary>
        /// Detaches itself after the first successful column reload. For the LocalStrategy block it
        /// stays attached and does nothing on each Loaded.
        /// </summary>
        private void CheckColumnsAfterLoaded(object sender, RoutedEventArgs e)
        {
            if (IsVisible && IsLoaded)
            {
                if (Block != Blocks.LocalStrategy)
                {
                    ReloadCloumns();
                    data_grid.Loaded -= CheckColumnsAfterLoaded;
                }
            }
        }

        public bool IsDragInSortCoumn
        {
            get; set;
        }

        /// <summary>
        /// True only for the OverBoundsForce, SecuritiesScreening and optimal functions. Every
        /// other function gives false.
        /// </summary>
        private bool IsHorizontalScrollbarVisible(weldalio_function weldalioFunc)
        {
            if (weldalioFunc == weldalio_function.OverBoundsForce ||
                weldalioFunc == weldalio_function.SecuritiesScreening ||
                weldalioFunc == weldalio_function.optimal)
            {
                return true;
            }
            return false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Logs a performance line on every render, with the block name and the current height.
            Logger.PerformanceOutput(string.Format("触发 SecurityGridWidget：{0} 高度：{1}", Block.name, ActualHeight));
        }

        /// <summary>
        /// The grid settings are touched only when the value really changes. Column virtualization,
        /// deferred scrolling and row virtualization are switched on or off together.
        /// </summary>
        public bool IsEnableColumnVisual
        {

            get { return _IsEnableColumnVisual; }
            set
            {
                if (_IsEnableColumnVisual != value)
                {
                    _IsEnableColumnVisual = value;
                    if (_IsEnableColumnVisual)
                    {   //使用开关打开减少渲染滚动条信息 减少滚动条卡顿
                        data_grid.EnableColumnVirtualization = true;
                        data_grid.SetValue(ScrollViewer.IsDeferredScrollingEnabledProperty, true);
                        data_grid.SetValue(VirtualizingStackPanel.IsVirtualizingProperty, true);
                    }
                    else
                    {   //使用开关关闭使得滚动条使用渲染来计算，渲染出来的效果是真实行高，会导致和模拟滚动条，会看到两个滚动条卡顿问题
                        data_grid.EnableColumnVirtualization = false;
                        data_grid.SetValue(ScrollViewer.IsDeferredScrollingEnabledProperty, false);
                        data_grid.SetValue(VirtualizingStackPanel.IsVirtualizingProperty, false);
                    }
                }
            }
        }
        protected virtual void HandleAutoGeneratingColumn(object obj, DataGridAutoGeneratingColumnEventArgs e)
        {
            var column = e.Column as DataGridTextColumn;
            foreach (var item in DisableColums)
            {
                if (item.Value == column)
                {
                    return;
                }
            }
            // On Wencai formula boards, columns in DisableWencaiColumnList are left as generated.
            if (CurrentGridBoardType?.BoardType == GridBoardTypes.WencaiFormula && DisableWencaiColumnList.Contains(column))
            {
                return;
            }
            var index = data_grid.Columns.Count;
            var table_head = head_list[index];
            var field = _fields_array[index];
            // Unsupported field IDs are collapsed and keep their default width. Every other column
            // takes the width stored in its header definition.
            if (list_head_scheme_manager.UnSurportIds.Contains(field.FieldID))
            {
                column.Visibility = Visibility.Collapsed;
            }
            else
            {
                column.Width = (DataGridLength)table_head.WeldalioWidth;
            }
            // Frozen columns are capped at 240 so the frozen area cannot take over the view.
            if (index < frozencolumncount)
            {
                column.MaxWidth = 240;
            }
            // The sort column sets is_has_index, which makes CacheReply write row numbers into
            // column 0. On self-stock boards it becomes an index text column unless the board is
            // C2. In screening or optimal mode, or when cell-add is on, it is replaced even on C2.
            if (table_head.FieldName == "排序" && table_head.ID == 0)
            {
                is_has_index = true;
                e.Column.CanUserReorder = false;
                if (CurrentGridBoardType != null && list_head_scheme_manager.instance.IsSelfStockBoardType(CurrentGridBoardType.HeadGroupUniqueID))
                {
                    if (CurrentGridBoardType?.BoardType != GridBoardTypes.C2 || weldalio_func == weldalio_function.SecuritiesScreening || weldalio_func == weldalio_function.optimal || is_cell_add_security)
                    {
                        e.Column = add_indextext_column(table_head, field, table_head.WeldalioWidth);
                        _column_index[index] = e.Column;
                        _column_disply_index[index] = e.Column;
                        m_conrol_columns_defs[field] = table_head.Copy();
                        return;
                    }
                }
            }
            // Remembers where the name column sits as Bell_ColumIndex.
            if (table_head.FieldName == "名称" && table_head.RealID == (long)QuoteFields.security_name.FieldID)
            {
                Bell_ColumIndex = index;
            }
            if (table_head.RealID == (long)QuoteFields.JLR_NEW.FieldID)
            {
                // This custom column, like the AI similarity column below, is not copied into
                // m_conrol_columns_defs.
                e.Column = AddJLRNewColumn(table_head, table_head.WeldalioWidth);
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
                return;
            }
            if (table_head.RealID == (long)QuoteFields.AISimiliartyIsOverlap.FieldID && NeedListRadio)
            {
                // Shown only when NeedListRadio is set. It is fixed in place and kept at most 30
                // wide.
                e.Column = add_ai_similarty_column(table_head, table_head.WeldalioWidth);
                e.Column.CanUserReorder = false;
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
                e.Column.MaxWidth = 30;
                return;
            }

            // A zero field after the first position keeps its generated column but is still
            // registered under its index.
            if (index > 0 && field.Equals(QuoteFields.zero))
            {
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
                return;
            }
            //如果是名称列，则是自定义列代码，添加名称代码
            if (table_head.RealID == QuoteFields.security_name.FieldID && table_head.Alignment == ColumnAlignment.Left)
            {
                e.Column = add_security_new_column(table_head, field);
                // The cap is applied again because the replacement column does not carry over the
                // MaxWidth set on the generated one.
                if (index < frozencolumncount)
                {
                    e.Column.MaxWidth = 240;
                }
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
            }
            //判断字段是否为需要yaoyao服务取值的列
            else if (field is IwencaiField)
            {
                // Wencai string fields whose text mentions margin trading get their own column
                // type. All other Wencai fields, and double-array fields, share the Iwencai/Telsatix
                // column.
                if (((IwencaiField)field).type != null
                    && ((IwencaiField)field).type.ToUpper() == "STR"
                    && ((IwencaiField)field).ui_text.Contains("融资融券"))
                {
                    e.Column = add_R_new_column(table_head, table_head.WeldalioWidth);
                    _column_index[index] = e.Column;
                    _column_disply_index[index] = e.Column;
                }
                else
                {
                    e.Column = AddIwencaiAndTelsatixColumn(table_head, table_head.WeldalioWidth);
                    _column_index[index] = e.Column;
                    _column_disply_index[index] = e.Column;
                }
            }
            else if (table_head.Type == IDDtosTypes.DoubleArray)
            {
                // Double-array header types share the Wencai and Telsatix column, whatever the
                // field's class.
                e.Column = AddIwencaiAndTelsatixColumn(table_head, table_head.WeldalioWidth);
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
            }
            else if (table_head.RealID == QuoteFields.full_code.FieldID && table_head.Format == FieldValueFormat.FullCode)
            {
                // Only a full-code field shown in FullCode format gets the code column. Other
                // full-code formats fall through to the generic handling.
                e.Column = AddCodeColumn(table_head);
                _column_index[index] = e.Column;
                _column_disply_index[index] = e.Column;
            }
            //设置内部自己的定义列的样式
            else
            {
                // The cache decides whether this field's cells hold two values. If not, the column
                // is a normal one and its header definition is copied for later use.
                if (cache.IsDoubleFieldCellData((int)table_head.RealID))
                {
                    e.Column = AddDoubleDataColumn(table_head, table_head.WeldalioWidth);
                    _column_index[index] = e.Column;
                    _column_disply_index[index] = e.Column;
                }
                else
                {
                    e.Column = add_normal_column(table_head, field, table_head.WeldalioWidth);
                    _column_index[index] = e.Column;
                    _column_disply_index[index] = e.Column;
                    m_conrol_columns_defs[field] = table_head.Copy();
                }
            }
        }

        /// <summary>
        /// Showing the widget attaches its handlers, replays queued notifications and re-casts the
        /// follow security. It also takes the widget off the release queue and rebuilds rows when
        /// the table is empty. Hiding detaches the handlers. On non-self-stock boards it also
        /// clears the cache and queues the widget for release. Focus is reset in both cases.
        /// </summary>
        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool new_value = (bool)e.NewValue;
            // The self-stock and block-stock change handlers are enabled exactly while the widget
            // is visible.
            this.EnableBindSelfStockChangedHandle = new_value;
            this.EnableBindBlockStockChangedHandle = new_value;
            if (new_value)
            {
                PositionManager.PositionChanged += OnPisitionOrSettingChanged;
                PositionManager.IsEnableHighlightChanged += OnPisitionOrSettingChanged;
                ConsoleCommands.get_security_args_command.command_binding.Executed += get_security_args_executed;
                handle_nofify_messages();
                // The follow security is cast only outside new three-self mode. On multi-page
                // futures only the main chart casts it. Otherwise it is cast only when the widget
                // is not in custom business mode.
                if (!Security.IsNullOrBad(followcode))
                {
                    if (!is_new_three_self)
                    {
                        if (is_futures_mutiples_page)
                        {
                            if (is_futures_main) //仅主图需要走
                            {
                                check_cast_security(followcode);
                            }
                        }
                        else if (!IsCustomBusiness)
                        {
                            check_cast_security(followcode);
                        }
                    }
                }
                // Undoes the AddQue done when the widget was last hidden, so a visible grid is not
                // released.
                SecurityGridReleaseResourceManager.Current.RemoveQue(this);
                // Rows are rebuilt only when the table is empty and the widget already has a
                // nonzero height.
                if (data_table.Rows.Count == 0 && ActualHeight > 0)
                {
                    this.UpdateLayoutRows(false);
                }
            }
            else
            {
                PositionManager.PositionChanged -= OnPisitionOrSettingChanged;
                PositionManager.IsEnableHighlightChanged -= OnPisitionOrSettingChanged;
                ConsoleCommands.get_security_args_command.command_binding.Executed -= get_security_args_executed;
                if (CurrentGridBoardType != null && !list_head_scheme_manager.instance.IsSelfStockBoardType(CurrentGridBoardType.HeadGroupUniqueID))
                {
                    WindowHelpers.CloseSchemeHeadWindow(this);
                    cache.Clear();
                    SecurityGridReleaseResourceManager.Current.AddQue(this);
                    // IsHasCheckTable is reset because the cache was just cleared, so the table
                    // must be built again when shown.
                    IsHasCheckTable = false;//清除缓存需要重新创建列表
                }
            }
            set_grid_focus();
        }
        /// <summary>
        /// Replays notifications that arrived while hidden. Only ThemeLanguageChanged is acted on,
        /// and the whole list is cleared afterwards, so any other code is dropped.
        /// </summary>
        private void handle_nofify_messages()
        {
            foreach (var m in nofity_messages)
            {
                if (m == NotifyMessageCode.ThemeLanguageChanged)
                {
                    handle_language_evnet();
                }
            }
            nofity_messages.Clear();
        }
        /// <summary>
        /// Re-translates each header whose content is a TextBlock, using the Field stored in the
        /// header's Tag. Headers whose display name contains the classification marker are skipped
        /// and keep their text.
        /// </summary>
        private void handle_language_evnet()
        {
            foreach (var c in data_grid.Columns)
            {
                if (c.Header is DataGridColumnHeader)
                {
                    var header = c.Header as DataGridColumnHeader;
                    if (header != null && header.Content != null && header.Content is TextBlock)
                    {
                        var header_block = header.Content as TextBlock;
                        var field = header.Tag as Field;
                        if (field.GetFieldDisplayName().Contains("股票分类标记"))
                        {
                            continue;
                        }
                        header_block.Text = field.GetFieldDisplayName().Contains("股票分类标记") ? " " : field.GetFieldDisplayName();
                        header_block.Text = Languages.GetCurrentLanguageText(header_block.Text, false, false);//此处表格和分时不需要去掉繁体字冒号
                        // Puts back the sort arrow for the active sort field. Example: header text
                        // X becomes "X↓" for descending order and "X↑" otherwise.
                        if (!String.IsNullOrEmpty(header_block.Text) && field.Equals(sort_field))
                        {
                            header_block.Text += sort_order_type == SortOrder.Descending ? "↓" : "↑";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When visible the headers are updated at once. When hidden, one ThemeLanguageChanged
        /// entry is queued and is not duplicated, for OnVisibleChanged to replay. Always returns
        /// true.
        /// </summary>
        public bool LanguageChangedEvent(Type managerType, object sender, EventArgs e)
        { 
            if (this.IsVisible)
            {
                handle_language_evnet();
            }
            else
            {
                if (nofity_messages.IndexOf(NotifyMessageCode.ThemeLanguageChanged) == -1)
                {
                    nofity_messages.Add(NotifyMessageCode.ThemeLanguageChanged);
                }
            }
            return true;
        }
        /// <summary>
        /// 基础的缓存处理
        /// </summary>
        /// <param name="args"></param>
        public async void CacheReply(NotifyFieldsReplyArgs args)
        {
            if (_securities == null)
            {
                return;
            }
            var changed_field = args.fields;
            int i = 0;

            foreach (var security in _securities)
            {
                if (i < data_table.Rows.Count)
                {
                    var dest_row = data_table.Rows[i];
                    dest_row.BeginEdit();

                    // The row number is visible_begin + 1 + i. Example: visible_begin 20 and i 0
                    // give "21". The cell is replaced only when its value differs or it is not yet
                    // a CellData.
                    if (is_has_index)
                    {
                        if (dest_row[0] != null && dest_row[0] is CellData)
                        {
                            if (!((dest_row[0] as CellData).IsValueNoChanged((visible_begin + 1 + i).ToString(), BrushKeys.C2)))
                            {
                                dest_row[0] = new CellData((visible_begin + 1 + i).ToString(), BrushKeys.C2);
                            }
                        }
                        else
                        {
                            dest_row[0] = new CellData((visible_begin + 1 + i).ToString(), BrushKeys.C2);
                        }
                    }
                    // 更新表
                    UpdateTableRow(security, dest_row, data_table.Fields, changed_field, false);
                    // Row backgrounds apply only to rows whose container has been generated.
                    // ContainerFromIndex returns null for the others, and those are skipped.
                    if (_backgroundDic.ContainsKey(security))
                    {
                        var row = (DataGridRow)data_grid.ItemContainerGenerator.ContainerFromIndex(i);
                        if (null != row)
                        {
                            row.SetBackgroundKey(_backgroundDic[security]);
                        }
                    }
                    i = i + 1;
                    dest_row.EndEdit();

                }
            }
            // The futures main-contract lookup runs only once per flag reset, from the first
            // security in the list. Exchange and index options skip the lookup.
            if (is_quamevik_for_option && !_isLocateQuamevikForOption)//期权和申购新股定位到对应的期货
            {
                _isLocateQuamevikForOption = true;
                var first_security = _securities?.FirstOrDefault();//定位可选列表的第一个来找对应的期货
                //跳过股指期权 2025-4-7 bug3548615
                if (first_security != null && !first_security.Market.IsOneOf(Markets.SHANGFOption, Markets.SHENFOption, Markets.IndexOption))
                {
                    string kind = GetTypestr(first_security);
                    // Everything below runs after this await completes, so the later row clearing
                    // and subscription also wait for the main-contract lookup.
                    var mainCodes =await MainContractClass.Getinstance().GetCacheMainContractSecutiry();
                    var mainCode = mainCodes.Find(x => (GetTypestr(x).Equals(kind)));//定位到主力合约
                    if (mainCode != null && !Security.IsNullOrBad(mainCode))
                    {
                        var item = _securities.FirstOrDefault(x => x.ToString().Equals(mainCode.ToString()));
                        if (!Security.IsNullOrBad(item))
                        {
                            data_grid.SelectedIndex = find_security_index(item);
                        }
                    }
                }
            }
            // Once rows are filled, option arguments are requested, stock-pool data is applied
            // again on pool pages, and the radio column's state is refreshed.
            requestOptionArg();
            if (IsStockPool || IsLimitUpPool)
            {
                if (StockPoolData != null)
                {
                    this.NagativeStockReply(StockPoolData);
                }
            }
            InitRadioEvent();
            UpdateRadioVisiblity();
            UpdateRadioCheckStatus();
            // Blanks rows beyond the security count up to the grid's item count, assuming the grid
            // shows one item per data_table row.
            var count = _securities.Count;
            for (int j = count; j < data_grid.Items.Count; j++)//清空多的列
            {
                var dest_row = data_table.Rows[j];
                for (int k = 0; k < data_table.Columns.Count; k++)
                {
                    var cellData = dest_row[k] as CellData;
                    // The first empty row gets a "加" marker in column 0 on self-stock boards other
                    // than recent and held stocks. For favourites this needs at least four
                    // securities. Example: 5 favourites put the marker in row 5, but 2 favourites
                    // fall through to the checks below.
                    if (k == 0 && j == _securities.Count
                        && CurrentGridBoardType != null
                        && list_head_scheme_manager.instance.IsSelfStockBoardType(CurrentGridBoardType.HeadGroupUniqueID)
                        && !_block.Equals(Blocks.my_recent) && !_block.Equals(Blocks.HoldStock))//空行添加加号
                    {
                        if (_block.Equals(Blocks.my_favourite))
                        {
                            if (j > 3)
                            {
                                dest_row[0] = new CellData("加", BrushKeys.DataUnchanged);
                                continue;
                            }
                        }
                        else
                        {
                            dest_row[0] = new CellData("加", BrushKeys.DataUnchanged);
                            continue;
                        }
                    }
                    if (k == 0 && j == _securities.Count)
                    {
                        // In screening and optimal mode the marker is added unless the block is
                        // recent, the board is C2 or this is the futures small window.
                        if (weldalio_func == weldalio_function.SecuritiesScreening || weldalio_func == weldalio_function.optimal)//附近列表追加空的加号列
                        {
                            if (!_block.Equals(Blocks.my_recent) && CurrentGridBoardType?.BoardType != GridBoardTypes.C2 && !IsFuturesSmallWindow)
                            {
                                dest_row[0] = new CellData("加", BrushKeys.DataUnchanged);
                                continue;
                            }
                        }
                    }
                    if (k == 0 && j == _securities.Count && is_cell_add_security)
                    {
                        dest_row[0] = new CellData("加", BrushKeys.DataUnchanged);
                    }
                    else if (cellData != null && !String.IsNullOrEmpty(cellData.ToString()))
                    {
                        var cell = new CellData(String.Empty, BrushKeys.DataUnchanged);
                        cell.background_key = new List<string>() { BrushKeys.Transparent };
                        dest_row[k] = cell;
                    }
                }
            }
            // Option exercise-price pages are filled from LocalData and do not subscribe. Other
            // pages subscribe, except limit-up pools viewed for a date other than today.
            if (is_optionexeprice)
            {
                foreach (var key_value in LocalData)
                {
                    update_single_security_data(key_value.Key, key_value.Value);
                }
            }
            else //申购新股页面不算涨跌不订阅
            {
                if (!IsLimitUpPool || DateAndMarketControlWidget.requestDateIsToday)//涨停池了涨停没有后续涨跌幅，需要跌幅通知不需要订阅
                {
                    await do_sub_subscribe();
                }
            }
            // Mini apps are told about the selected security only when a real name exists, that
            // is, not empty and not "--".
            if (IsMiniApp)
            {
                var security = get_selected_security();
                string name = get_selected_security_name();
                if (name != "" && name != "--")
                {
                    MiniAppEvent?.Invoke(MiniAppType.MA_Info_GetHoldingStockValid, security, name);
                }

            }
            // Ends the timing record once and drops it, so later replies do not report it again.
            if (_timeRecord != null)
            {
                _timeRecord?.End(true);
                _timeRecord = null;
            }
        }

        /// <summary>
        /// Strips every digit from the code and trims it. Example: "rb2410" gives "rb", so
        /// contracts of one product compare equal.
        /// </summary>
        public string GetTypestr(Security code)
        {
            return Regex.Replace(code.Code.ToString(), "[0-9]", "", RegexOptions.IgnoreCase).Trim();
        }

        /// <summary>
        /// Thin pass-through to the cache, which owns the cell formatting.
        /// </summary>
        private void UpdateTableRow(Security code, DataRow TargetRow, ICollection<Field> TargetFields, ICollection<Field> ShowFields, bool isPush = false)
        {
            cache.UpdateTableRow(code, TargetRow, TargetFields, ShowFields, isPush);
        }
        /// <summary>
        /// Applies each stock-pool entry to its security's row, one at a time.
        /// </summary>
        public void NagativeStockReply(RealtimeReplyData reply)
        {
            foreach (var item in reply.data)
            {
                update_single_security_data(item.Key, item.Value);
            }
        }
        /// <summary>
        /// Finds the column whose header Tag equals the field. STR values are left-aligned and all
        /// others right-aligned. It returns true for any matching template column, even when the
        /// alignment already matched. No match leaves a default pair with a null Value, which gives
        /// false.
        /// </summary>
        private bool UpdateIwencaiLayout(Core.Field updateField)
        {
            var key_value = _column_index.FirstOrDefault(item =>
            {
                return (item.Value.Header as DataGridColumnHeader)?.Tag is Field field && field.Equals(updateField);
            });
            if (key_value.Value is DataGridTemplateColumn header_column)//只有自定义的列才添加了表头 表格列都是右对齐
            {
                var header_alignment = updateField.GetTelsatixValueType() == "STR" ? (HorizontalAlignment.Left) : (HorizontalAlignment.Right);
                if (header_column.Header is DataGridColumnHeader column_header && column_header.HorizontalContentAlignment != header_alignment)
                {
                    Logger.Info("UpdateIwencaiLayout:header layout occurs changed", true);
                    column_header.HorizontalContentAlignment = header_alignment;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The |= keeps every field processed, with no short-circuit. The scheme is saved once if
        /// any field matched a column.
        /// </summary>
        private void IwencaiTypeUpdate(List<Field> changed_field)
        {
            var is_modify = false;
            foreach (var item in changed_field)
            {
                var result = UpdateIwencaiLayout(item);
                is_modify |= result;
            }
            if (is_modify)
            {
                list_head_scheme_manager.instance.save();//表头结构发生变化的话直接存储避免修改买卖动态设置弹窗
            }
        }

        /// <summary>
        /// Same pattern as IwencaiTypeUpdate: each header is updated, then the scheme is saved once
        /// if any header changed.
        /// </summary>
        private void IwencaiHeadUpdate(List<IwencaiField> changed_field)
        {
            var isModify = false;
            foreach (var item in changed_field)
            {
                var changeIwenCaiField = update_Iwencai_header(item);
                isModify |= changeIwenCaiField;
            }
            if (isModify)
            {
                list_head_scheme_manager.instance.save();
            }
        }

        //表头字段改变
        private void TelsatixHeadUpdate(List<TelsatixField> changeFields)
        {
            var isModify = false;
            foreach (var item in changeFields)
            {
                var changeField = UpdateFuyaoheader(item);//表头字段替换
                isModify |= changeField;
            }
            if (isModify)
            {
                list_head_scheme_manager.instance.GetItemsDefs(CurrentGridBoardType);
                list_head_scheme_manager.instance.save();
            }
        }
        /// <summary>
        /// Logs the timeout and sends the request again, but only while the widget is visible.
        /// </summary>
        private void HandleReplyDelayed()
        {
            Logger.Error("Delay timeout Response", true);
            if (this.IsVisible)
            {
                Logger.Info("retry request", true);
                DoRequestAgain();
            }
        }
        /// <summary>
        /// Unlike CacheReply, this method stops completely at the first security that is not among
        /// the reply's codes, or that has no row. Later securities are not updated, and no
        /// BeginEdit or EndEdit wraps the rows.
        /// </summary>
        private void CacheSecuritiesFieldsReply(NotifyFieldsReplyArgs args)
        {
            var changed_field = args.fields;
            if (changed_field.Count == 0)
            {
                return;
            }
            int i = 0;
            if (_securities == null)
            {
                return;
            }
            foreach (var security in _securities)
            {
                if (i >= data_table.Rows.Count || !args.codes.Contains(security))
                {
                    return;
                }
                var dest_row = data_table.Rows[i];
                // 更新表
                UpdateTableRow(security, dest_row, data_table.Fields, changed_field);
                i = i + 1;
            }
        }

        /// <summary>
        /// A hidden widget stops the cache timer instead of updating. A visible one updates every
        /// row with a matching security, without row numbers or backgrounds.
        /// </summary>
        private void CacheIwencaiReply(NotifyFieldsReplyArgs args)
        {
            if (!base.IsVisible)
            {
                cache.StopTimer();
                return;
            }
            var changed_field = args.fields;
            if (changed_field.Count == 0)
            {
                return;
            }
            int i = 0;
            if (_securities == null)
            {
                return;
            }
            foreach (var security in _securities)
            {
                if (i >= data_table.Rows.Count)
                {
                    return;
                }
                var dest_row = data_table.Rows[i];
                dest_row.BeginEdit();
                UpdateTableRow(security, dest_row, data_table.Fields, changed_field);
                i = i + 1;
                dest_row.EndEdit();
            }
        }
        /// <summary>
        /// 处理自定义定位，使用ke查询数据返回定位
        /// </summary>
        /// <param name="ke_args"></param>
        /// <param name="data"></param>
        public void handle_dealLocation(KeyboardElfResultCastArgs ke_args, SortedResult data)
        {
            StopDataFeed();
            var securities = data.Securities as List<Security>;
            if (securities != null)
            {
                locate_by_sercurities(securities, ke_args, false);
            }
        }
    }
}
