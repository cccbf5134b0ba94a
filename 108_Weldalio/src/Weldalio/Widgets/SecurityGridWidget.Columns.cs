/*
 * Keeps the grid's columns in step with a column-definition array and keeps the list radios in
 * step with chart overlays. Edits arrive through ReloadedType as an action string that
 * DoReloadByAction routes to a routine. Each routine reorders, hides, revives or swaps existing
 * columns in place, or falls back to a full re_create_colums. Hidden columns are not removed: they
 * get a zero tag and zero width and are parked in DisableColums or DisableWencaiColumnList so a
 * later edit can reuse them. The routines share m_conrol_columns_defs, _column_disply_index and
 * the ColumnDisplayIndexChangedStop flag. They end by flagging the request list for recalculation
 * and restarting the data feed, and an exception in most of them falls back to a "reset" reload.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Context;
using Weldalio.Context.Interface.MCP;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Interface;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Plugin;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using IFieldsSettable = Weldalio.Context.IFieldsSettable;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using IIndexSettable = Weldalio.Context.IIndexSettable;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using ISecuritiesSettable = Weldalio.Context.ISecuritiesSettable;
namespace Weldalio.Widgets
{
    /// <summary>
    /// SecurityGridWidget  
    /// </summary>  
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable,
        ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable,
        IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable,
        IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IChangeCodeNotify,
        ILocalDataSettable, INotSupportSortFieldsSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, IResetColumnSettable,
        ISecurityGridConfig, ISetSecurityGridUI, ISecurityGridVScrollPositionChanged, IInjectMenus, ISmallWindowConfig, ILocalSecuritiesCallBackAble, 
        INewThemeColorChangedInterface, IOverlapFunction, IStoreBlockSettable, ITimerCallBackSettable, ICellShowProvider, ICustomBusinessCast, IMcpGetDataInterface, ISealedContainerInterface,
        IClawContext
    {
        /// <summary>
        /// Sets each row's radio from the trend overlay state. is_mouse_click_checked is false
        /// whenever IsChecked is assigned and turns true only after all rows are done; an early
        /// return leaves the flag as it was.
        /// </summary>
        public void UpdateRadioCheckStatus()
        {
            // Radios exist only for the blocks listed in NeedListRadio, so every other block
            // leaves here without touching the flag.
            if (!NeedListRadio) { return; }
            if (RadioList == null || RadioList.Count == 0) return;
            var radios = RadioList;
            foreach (DataRow item in data_table.Rows)
            {
                // Rows without an item array are skipped, and their radio keeps its current state.
                if (item.ItemArray == null)
                {
                    continue; 
                }
                is_mouse_click_checked = false;
                // Only the first CellData in the row that carries security_name and a valid
                // security is used, and the loop breaks there; a row without such a cell leaves
                // its radio unchanged.
                for (int i = 0; i < item.ItemArray.Length; i++)
                {
                    var column = item[i];
                    if (!(column is CellData cell) || cell.field == null) continue;
                    if (cell.field.Equals(QuoteFields.security_name) && !Security.IsNullOrBad(cell.security))
                    {
                        // Each radio maps to the data row it shows; the box is ticked only in trend
                        // view when this row's security is among the chart's overlaid securities.
                        var radio = radios.FirstOrDefault(r => (r.DataContext as DataRowView)?.Row == item);
                        if (radio != null)
                            radio.IsChecked = Helpers.IsTrend && OverlapHandler.OverlappedSecurities.Any(o => o.Security == cell.security);
                        break;
                    }
                }
            }
            is_mouse_click_checked = true;
        }
        /// <summary>
        /// Radio i is shown only while i is below the number of loaded securities. For example, 10
        /// radios and 7 securities leave radios 0 to 6 visible and collapse radios 7 to 9.
        /// </summary>
        private void UpdateRadioVisiblity()
        {
            if (NeedListRadio)
            {
                var radios = RadioList;
                for (int i = 0; i < radios.Count; i++)
                    radios[i].Visibility = i < _securities.Count ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// True for exactly three block values; every radio routine above checks this first.
        /// </summary>
        private bool NeedListRadio { get => _block == Blocks.ai_similiarty_type || _block == Blocks.ai_similarty_belong_block_type || _block == Blocks.industry_type; }

        /// <summary>
        /// 调整表头
        /// </summary>
        internal void reset_column_pos(IDDtos[] column_array)
        {
            try
            {
                // Raised for the whole reorder and lowered after the try/catch, so DisplayIndex
                // changes made here are flagged as coming from this code.
                ColumnDisplayIndexChangedStop = true;
                // The target position of each column is the index of its definition in
                // column_array.
                List<IDDtos> list_dids = column_array.ToList();
                // 排除全局浮动列
                int right_offset = data_grid.Columns.Count - 1;
                foreach (System.Windows.Controls.DataGridColumn col in data_grid.Columns)
                {
                    if (col.Header is System.Windows.Controls.Primitives.DataGridColumnHeader)
                    {
                        System.Windows.Controls.Primitives.DataGridColumnHeader colHeader = col.Header as System.Windows.Controls.Primitives.DataGridColumnHeader;
                        Field field = colHeader.Tag as Field;
                        // A column whose field is parked in DisableColums has its entry pointed at
                        // this column object, is blanked to a zero tag and zero width, and from
                        // here on is handled as a filler.
                        if (DisableColums.ContainsKey(field))
                        {
                            DisableColums[field] = col;
                            colHeader.Tag = QuoteFields.zero;
                            col.MinWidth = 0;
                            col.Width = 0;
                            field = QuoteFields.zero;
                        }
                        // Only zero-tagged columns with an empty display name count as fillers;
                        // every other column must have an entry in m_conrol_columns_defs.
                        if (field.Equals(QuoteFields.zero) && string.IsNullOrEmpty(field.GetFieldDisplayName()))
                        {
                            col.DisplayIndex = right_offset;
                            right_offset--;
                            _column_disply_index[col.DisplayIndex] = col;
                        }
                        else
                        {
                            IDDtos column_id = m_conrol_columns_defs[field];
                            // The index comes from the definition's position in the new array, and
                            // the column is recorded under that index for the second pass.
                            col.DisplayIndex = list_dids.IndexOf(column_id);
                            _column_disply_index[col.DisplayIndex] = col;
                        }
                    }
                }
                // 重新恢复 升序或者降序
                foreach (var pair in _column_disply_index)
                {
                    int key = pair.Key;
                    pair.Value.DisplayIndex = key;
                }
            }
            catch (Exception ex)
            {
                // On any failure the grid is rebuilt through a "reset" reload, which resets the
                // sort, stops the feed, recreates the columns and requests securities. Execution
                // then continues below.
                ReloadedType(this.CurrentGridBoardType, column_array, action: "reset");
            }
            ColumnDisplayIndexChangedStop = false;
            // The request list is recalculated and the feed restarted so the fields of the new
            // layout are what gets requested.
            this.is_need_calc_request_list = true;
            this.RestartDataFeed();
        }
        /// <summary>
        /// Hides at most one column per call: the first column, in collection order, whose
        /// definition is no longer in column_array. The layout is not reordered.
        /// </summary>
        internal void delete_column_by_command(IDDtos[] column_array)
        {
            try
            {
                List<IDDtos> list_dids = column_array.ToList();
                // 排除全局浮动列
                foreach (System.Windows.Controls.DataGridColumn col in data_grid.Columns)
                {
                    if (col.Header is System.Windows.Controls.Primitives.DataGridColumnHeader)
                    {
                        System.Windows.Controls.Primitives.DataGridColumnHeader colHeader = col.Header as System.Windows.Controls.Primitives.DataGridColumnHeader;
                        Field field = colHeader.Tag as Field;
                        // Zero-tagged columns are already hidden and are skipped.
                        if (!field.Equals(QuoteFields.zero))
                        {
                            IDDtos column_id = m_conrol_columns_defs[field];
                            int idx = list_dids.IndexOf(column_id);
                            // 未找到
                            if (idx < 0)
                            {
                                // The column stays in the grid as a zero-width placeholder. Its
                                // definition is dropped and its field parked so
                                // add_column_by_command can revive it.
                                colHeader.Tag = QuoteFields.zero;
                                col.MinWidth = 0;
                                col.Width = 0;
                                m_conrol_columns_defs.Remove(field);
                                DisableColums[field] = col;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ReloadedType(this.CurrentGridBoardType, column_array, action: "reset");
            }
            this.is_need_calc_request_list = true;
            this.RestartDataFeed();
        }
        internal void add_column_by_command(IDDtos[] column_array)
        {
            // Board-specific definitions are preferred and the system defaults are the fallback;
            // only their count is used, as the baseline.
            var items_default = list_head_scheme_manager.instance.GetItemsDefs(CurrentGridBoardType.BoardType.ToString());
            if (items_default == null || items_default.Count == 0)
            {
                items_default = list_head_scheme_manager.instance.GetItemsSystemDefs(CurrentGridBoardType.BoardType.Value);
            }
            if (items_default == null) { return; }
            int items_default_count = items_default.Count;
            int items_count = column_array.Length;
            int diff_count = items_count - items_default_count;
            // Only entries beyond the default count are treated as new. For example, 8 defaults
            // and a 10-entry array give a diff of 2, so indices 9 and 8 are examined. An array no
            // longer than the defaults changes nothing.
            if (diff_count <= 0) { return; }

            List<Field> process_add_fields = new List<Field>();
            List<IDDtos> process_add_ddtos = new List<IDDtos>();
            // The array is walked from its end. A null entry still uses up one of the diff slots.
            for (int i = items_count - 1; diff_count > 0; i--, diff_count--)
            {
                IDDtos def = column_array[i];

                if (def is null) { continue; }

                // Without a related object, a numeric equity QuoteField is built from RealID and
                // FieldName. Otherwise the related object is taken as an IwencaiField.
                Field objField = def.RelatedObj is null ? (Field)new QuoteField((uint)def.RealID, def.FieldName, FieldDataType.NUMERIC, TradeClass.EQUITY) : def.RelatedObj as IwencaiField;
                // A parked column is revived in place: it gets a minimum width of 20, the
                // definition's width, a rebound definition and the field tag. Its data column
                // already exists, so nothing is added to the table.
                if (DisableColums.ContainsKey(objField))
                {
                    DataGridColumn col = DisableColums[objField];
                    col.MinWidth = 20;
                    col.Width = (DataGridLength)def.WeldalioWidth;
                    m_conrol_columns_defs[objField] = def;
                    (col.Header as System.Windows.Controls.Primitives.DataGridColumnHeader).Tag = objField;
                    DisableColums.Remove(objField);
                    continue;
                }
                process_add_fields.Add(objField);
                process_add_ddtos.Add(def);
            }
            // When every new field was revived from the parked pool, only a reorder is needed.
            if (process_add_fields.Count <= 0)
            {
                reset_column_pos(column_array);
                return;
            }
            // New definitions and fields are appended to head_list and _fields_array in the same
            // order, so the two arrays stay parallel.
            List<IDDtos> tmp_head_list = head_list.ToList();
            foreach (var ddtos in process_add_ddtos)
            {
                tmp_head_list.Add(ddtos);
            }
            head_list = tmp_head_list.ToArray();
            List<Field> tmp = _fields_array.ToList();
            tmp.AddRange(process_add_fields);
            _fields_array = tmp.ToArray();

            // The items source is detached while fields and columns are added to data_table, then
            // reattached so the grid binds to the extended view.
            data_grid.ItemsSource = null;
            cache.fields = tmp;
            foreach (Field field in process_add_fields)
            {
                data_table.Fields.Add(field);
                data_table.add_field_column(field);
            }
            data_grid.ItemsSource = data_table.DefaultView;

            // The reorder runs after the columns exist so each new column gets its position from
            // column_array. reset_column_pos also restarts the feed before this method does so
            // again.
            reset_column_pos(column_array);
            this.is_need_calc_request_list = true;
            this.RestartDataFeed();
        }

        private void ChangeStrategyColumn(IDDtos[] column_array, bool force = false)
        {
            try
            {
                ColumnDisplayIndexChangedStop = true;
                bool has_strategy_account = false;
                // When a store block is set and head settings are supported, that block's saved
                // head list replaces the passed array and forces a full rebuild below.
                if (SotreBlock != null && is_support_head_setting && !SotreBlock.IsBad)
                {
                    var cur_head_list = list_head_scheme_manager.instance.GetBlockItems(SotreBlock.id);
                    if (cur_head_list != null && cur_head_list.Any())
                    {
                        column_array = cur_head_list.ToArray();
                        has_strategy_account = true;
                    }
                }


                // If the current sort field is missing from the new columns, sorting falls back to
                // rise percentage descending when that column is present, or to the zero field
                // otherwise.
                if (sort_field == null || sort_field.IsBad || !column_array.Any(def => def.RealID == sort_field.FieldID))
                {
                    if (column_array.Any(def => def.RealID == QuoteFields.rise_percentage.FieldID))
                    {
                        update_header2(QuoteFields.rise_percentage, Core.SortOrder.Decrease);
                    }
                    else
                    {
                        update_header2(QuoteFields.zero, Core.SortOrder.Decrease);
                    }
                }


                // A full rebuild is needed when there are more definitions than grid columns,
                // because the in-place path can only reuse existing columns.
                if (column_array.Length > data_grid.Columns.Count || has_strategy_account)
                {
                    DisableWencaiColumnList.Clear();

                    is_head_modifed = false;
                    re_create_colums(this.CurrentGridBoardType, column_array);
                }
                else
                {
                    List<IDDtos> list_dids = column_array.ToList();
                    // Iwencai definitions are handled separately: they are matched to pooled
                    // columns after the reorder.
                    List<IDDtos> iwencai_field = column_array.Where(def => def.RelatedObj != null && def.RelatedObj is IwencaiField).ToList();

                    // 排除全局浮动列
                    int right_offset = data_grid.Columns.Count - 1;
                    foreach (System.Windows.Controls.DataGridColumn col in data_grid.Columns)
                    {
                        if (col.Header is System.Windows.Controls.Primitives.DataGridColumnHeader)
                        {
                            System.Windows.Controls.Primitives.DataGridColumnHeader colHeader = col.Header as System.Windows.Controls.Primitives.DataGridColumnHeader;
                            Field field = colHeader.Tag as Field;
                            // Every Iwencai column is blanked and pooled in
                            // DisableWencaiColumnList, then placed at the right end as a filler so
                            // it can be reassigned below.
                            if (field is IwencaiField)
                            {
                                if (!DisableWencaiColumnList.Contains(col))
                                {
                                    DisableWencaiColumnList.Add(col);
                                }
                                colHeader.Tag = QuoteFields.zero;
                                col.MinWidth = 0;
                                col.Width = 0;
                                field = QuoteFields.zero;
                            }
                            if (field.Equals(QuoteFields.zero) && string.IsNullOrEmpty(field.GetFieldDisplayName()))
                            {
                                col.DisplayIndex = right_offset;
                                right_offset--;
                                _column_disply_index[col.DisplayIndex] = col;
                            }
                            else
                            {
                                IDDtos column_id = m_conrol_columns_defs[field];
                                col.DisplayIndex = list_dids.IndexOf(column_id);
                                // Widths are taken from the definition only when head settings are
                                // supported and the stored width is positive.
                                if (is_support_head_setting && col.Width != list_dids[col.DisplayIndex].WeldalioWidth && list_dids[col.DisplayIndex].WeldalioWidth > 0)
                                {
                                    col.Width = list_dids[col.DisplayIndex].WeldalioWidth;
                                }
                                _column_disply_index[col.DisplayIndex] = col;
                            }
                        }
                    }

                    List<Field> tmp_fields = new List<Field>();
                    List<IDDtos> tmp_ddtos = new List<IDDtos>();
                    foreach (IDDtos ddtos in iwencai_field)
                    {
                        if (ddtos != null && ddtos.RelatedObj != null)
                        {
                            IwencaiField obj_field = ddtos.RelatedObj as IwencaiField;
                            // Each Iwencai definition takes the pooled column that comes first in
                            // the grid's column collection, not in display order. For example,
                            // pooled columns at collection indices 7 and 4 make column 4 the one
                            // reused.
                            if (DisableWencaiColumnList.Count > 0)
                            {
                                DataGridColumn column = null;
                                int max_index = Int32.MaxValue;
                                foreach (var vaule in DisableWencaiColumnList)
                                {
                                    int tmp = data_grid.Columns.IndexOf(vaule);
                                    if (tmp < max_index)
                                    {
                                        column = vaule;
                                        max_index = tmp;
                                    }
                                }
                                if (column == null) { return; }

                                // The reused column gets width, definition, tag, header text and
                                // tooltip from the new definition before it leaves the pool.
                                column.MinWidth = 20;
                                column.Width = (DataGridLength)ddtos.WeldalioWidth;
                                m_conrol_columns_defs[(Field)obj_field] = ddtos;
                                var curheader = column.Header as System.Windows.Controls.Primitives.DataGridColumnHeader;
                                curheader.Tag = obj_field;
                                if (curheader.Content is System.Windows.Controls.TextBlock)
                                {
                                    (curheader.Content as System.Windows.Controls.TextBlock).Text = ddtos.FieldName;
                                    curheader.ToolTip = ddtos.FieldName;
                                }

                                DisableWencaiColumnList.Remove(column);


                                // The column is placed at its definition's position in the array.
                                column.DisplayIndex = list_dids.IndexOf(ddtos);
                                _column_disply_index[column.DisplayIndex] = column;
                                // _column_index finds which data field slot backs this column.
                                // That slot in data_table.Fields is replaced, and the cache is
                                // given the index plus one.
                                int idx = _column_index.First(co => column == co.Value).Key;
                                (data_table.Fields as List<Field>)[idx] = obj_field;
                                cache.SetIwencaiField(idx + 1, obj_field, ddtos);
                            }
                            else
                            {
                                // When no pooled column is left, the field is collected here,
                                // and the columns are then recreated.
                                tmp_fields.Add(obj_field);
                                tmp_ddtos.Add(ddtos);
                            }
                        }
                    }
                    if (tmp_fields.Count > 0)
                    {
                        DisableWencaiColumnList.Clear();
                        is_head_modifed = false;
                        re_create_colums(this.CurrentGridBoardType, column_array);
                    }
                }
            }
            catch (Exception ex)
            {
                ReloadedType(this.CurrentGridBoardType, column_array, action: "reset");
                ColumnDisplayIndexChangedStop = false;
            }
            ColumnDisplayIndexChangedStop = false;
            this.is_need_calc_request_list = true;
            this.RestartDataFeed();
        }

        /// <summary>
        /// Returns true when the action was handled in place. "reset" resets the sort settings and
        /// returns false, and "rename" also returns false; both make ReloadedType do a full
        /// rebuild. An unrecognised action string returns true, so nothing happens.
        /// </summary>
        private bool DoReloadByAction(IDDtos[] column_array, string actType)
        {
            if (actType == "drag")
            {
                reset_column_pos(column_array);
            }
            else if (actType == "del")
            {
                delete_column_by_command(column_array);
            }
            else if (actType == "strategy")
            {
                ChangeStrategyColumn(column_array);
            }
            else if (actType == "add")
            {
                add_column_by_command(column_array);
            }
            else if (actType == "reset")
            {
                ResetSortedConfigure(column_array);
                return false;
            }
            else if (actType == "rename")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Calls for a board type other than the current one are ignored.
        /// </summary>
        public void ReloadedType(GridIdentity type, IDDtos[] column_array, string action)
        {
            if (type == this.CurrentGridBoardType)
            {
                if (DoReloadByAction(column_array, action))
                {
                    return;
                }

                // The feed is stopped before the columns are recreated, and securities are
                // requested only after the new columns exist.
                this.StopDataFeed();

                this.is_need_calc_request_list = true;
                is_head_modifed = false;
                re_create_colums(type, column_array);
                request_securites();
            }
        }

        private void ResetSortedConfigure(IDDtos[] column_array)
        {
            // 如果当前排序的字段本身在 headlist 中，则不需要重置
            if (sort_field != null && column_array.Any(def => def.RealID == sort_field.FieldID)) { return; }
            // Name-check blocks, self or strategy blocks, the recent block and the local strategy
            // block are left unsorted, with both the sort field and the default set to zero.
            if (IsHasCheckNameBlock || Block.IsSelfBlockOrStrategyBlock() || Block == Blocks.my_recent || Block == Blocks.LocalStrategy)
            {
                sort_field = QuoteFields.zero;
                defaultFiled = QuoteFields.zero;
                return;
            }
            // 本地自选股表按照 is_auto_set_head_list is_uk_market is_futures_stock_link 处理
            if (Block == Blocks.local_securities)
            {
                // For local securities the first matching rule wins, in this order: auto head
                // list, UK market, futures-stock link, presence of a rise percentage column, and
                // otherwise unsorted.
                if (is_auto_set_head_list)
                {
                    sort_field = QuoteFields.full_code;
                    sort_order_type = Core.SortOrder.Increase;
                    return;
                }
                if (is_uk_market)
                {
                    // The UK market case sorts rise percentage ascending, unlike the descending
                    // rise sorts used elsewhere here.
                    sort_field = QuoteFields.rise_percentage;
                    sort_order_type = Core.SortOrder.Increase;
                    return;
                }
                if (is_futures_stock_link)
                {
                    sort_order_type = Core.SortOrder.Increase;
                    sort_field = QuoteFields.full_code;
                    return;
                }
                if (column_array.Any(def => def.RealID == QuoteFields.rise_percentage.FieldID))
                {
                    sort_field = QuoteFields.rise_percentage;
                    sort_order_type = Core.SortOrder.Decrease;
                    return;
                }
                sort_field = QuoteFields.zero;
                defaultFiled = QuoteFields.zero;
                return;
            }
            //期货的表按照代码升序排列
            if (Block == Blocks.shang_futures || 
                Block == Blocks.da_shang_futures || 
                Block == Blocks.zheng_shang_futures || 
                Block.TotalilyEquals(Blocks.basic_foregin_exchange) ||
                Block == Blocks.shang_night || 
                Block == Blocks.da_shang_night || 
                Block == Blocks.zheng_shang_night || 
                Block == Blocks.index_futures || 
                Block == Blocks.country_futures || 
                Block == Blocks.GolbalAsia || 
                Block == Blocks.GolbalBigChina || 
                Block == Blocks.GolbalEurope || 
                Block.TotalilyEquals(Blocks.GolbalExrate) ||
                Block == Blocks.GolbalShangping || 
                Block == Blocks.GolbalUsa || 
                Block == Blocks.shanghai_gold_exchange ||
                CurrentGridBoardType.BoardType == GridBoardTypes.Futures_LNG)
            {
                sort_order_type = Core.SortOrder.Increase;
                sort_field = QuoteFields.full_code;
                return;
            }
            // Special grids sort the important index block by rise percentage descending; all
            // other grids sort it by code ascending.
            if (Block == Blocks.important_index)
            {
                sort_field = is_special_grid ? QuoteFields.rise_percentage : QuoteFields.full_code;
                sort_order_type = is_special_grid ? Core.SortOrder.Decrease : Core.SortOrder.Increase;
                return;
            }
            // 最后重置成按股票涨跌幅排序
            sort_field = QuoteFields.rise_percentage;
            sort_order_type = Core.SortOrder.Decrease;
        }

        public GridIdentity GetBordType()
        {
            return CurrentGridBoardType;
        }

        /// <summary>
        /// A null argument keeps the previously stored default sort.
        /// </summary>
        public void LoadAllType(Field defaultSort)
        {
            if (defaultSort != null)
            {
                all_type_default_sort = defaultSort;
            }
            // The board switches to the global quote list. Its column scheme falls back to the
            // A-column system defaults, and then to an empty list.
            CurrentGridBoardType = GridIdentity.CreateGridIdentity(Weldalio.Sdk.GridBoardTypes.GLOBAL_QUOTE_LIST, string.Empty);
            var items_default = list_head_scheme_manager.instance.GetItemsDefs(CurrentGridBoardType.BoardType.ToString());
            if (items_default == null || items_default.Count == 0)
            {
                items_default = list_head_scheme_manager.instance.GetItemsSystemDefs(GridBoardTypes.A_COLUMN) ?? new List<IDDtos>();
            }
            head_list = items_default.ToArray();
            List<Field> fields = new List<Field>{ };
            foreach (var column in head_list)
            {
                // Definitions that ParseField cannot turn into a field are skipped, so Fields can
                // end up shorter than head_list.
                Field field = list_head_scheme_manager.ParseField(column);
                if (field != null)
                {
                    fields.Add(field);
                }
            }
            Fields = fields;
            // The grid and the frozencolumncount field are both set to 5 so they agree.
            data_grid.FrozenColumnCount = 5;
            this.frozencolumncount = 5;
        }
        /// <summary>
        /// Column children come from the passed array for the global quote list and from the system
        /// defaults for any other type.
        /// </summary>
        public void InjectType(GridBoardTypes type, IDDtos[] column_array)
        {
            if (type == GridBoardTypes.GLOBAL_QUOTE_LIST)
            {
                columChild = column_array.ToList();
            }
            else
            {
                var items_default = list_head_scheme_manager.instance.GetItemsSystemDefs(type);
                columChild = items_default;
            }

            if (data_grid.Columns.Count == 0)
            {
                data_grid.AutoGeneratedColumns -= Data_grid_AutoGeneratedColumns;
                data_grid.AutoGeneratedColumns += Data_grid_AutoGeneratedColumns;
                return;
            }
            // Columns already exist, so the handler runs at once with null arguments.
            Data_grid_AutoGeneratedColumns(null, null);
        }
        /// <summary>
        /// 还原上一次的排序类型
        /// </summary>
        public void RecoverSorter()
        {
            // Re-applies the stored all-type default sort in descending order and clears the
            // followed code to the bad security.
            update_header2(all_type_default_sort, Core.SortOrder.Decrease);
            followcode = Security.BadSecurity;
        }
    }
}
