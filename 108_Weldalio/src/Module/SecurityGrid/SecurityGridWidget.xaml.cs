/*
 * Handles column and overlay behaviour for the quote grid widget: checkbox overlays, column layout
 * changes, sort resets, header drag feedback and row relayout on resize. Row checkboxes, shown
 * only in the AI-similarity block, store per-account overlay lists in an over_lap.ini file and
 * request a trend cast for the current security. Column edits arrive through ReloadedType as an
 * action string and are routed to reposition, hide, add or strategy-swap routines. Those routines
 * share the hidden-column pools, the display-index map and the ColumnDisplayIndexChangedStop flag
 * with the header reorder handler, and most of them end by flagging the request list for
 * recalculation and restarting the data feed.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using QuotationMarketSupport;

namespace Module.SecurityGrid {
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, Weldalio.Sdk.ModuleModel.ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, Weldalio.Sdk.ModuleModel.IFunctionSettable,ILocalSecuritiesSettable,IFavoriteSchemeSettable,IBoardTypeSettable,IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup,IIndexSettable, IScollToSpecifyIndex,IMainAndFollow,ISecuritySearchConfig,ISetStockPoolDataSettable,IShanghaiFuturesGettabe,IWeekEventListenerNode,Weldalio.Sdk.IFutureProductSetable,ISendMessageToProcess {
        #region 表格联动设置


        private void InitRadioEvent()
        {
            // Overlay checkboxes exist only in the AI-similarity block, so every other block
            // leaves the list untouched.
            if (_block != Weldalio.Core.Blocks.ai_similiarty_type) return;
            if (list_radio == null)
            {
                list_radio = new List<CheckBox>();
            }
            // A non-empty list means the handlers are already attached, so repeated Loaded events
            // do not attach them twice.
            if (list_radio.Count != 0) return;
            // Checkboxes are collected from the grid's visual tree, so rows must already be
            // generated. The handlers below treat a checkbox's position in this list as its row
            // index in data_grid.Items.
            list_radio = Weldalio.Sdk.Helpers.find_visual_children<CheckBox>(data_grid).ToList();

            if (null == list_radio || list_radio.Count == 0) return;
            // External requests to clear overlays come back through this delegate, which re-syncs
            // every checkbox with the ini file.
            Weldalio.Sdk.command_delegate_class.delete_over_lap_delegate = new Weldalio.Sdk.delegate_delete_over_lap(set_ratio_list_check_status);
            foreach (var raido in list_radio)
            {
                raido.ToolTip = "点击可以叠加该股票的分时";
                raido.PreviewMouseLeftButtonDown += (s, o) =>
                {
                    try
                    {
                        // Only a press that is really over the checkbox counts as a user click.
                        // Other presses leave the flag down, so the Checked and Unchecked handlers
                        // ignore them.
                        bool isIn = raido.IsMouseOver;
                        if (!isIn) return;
                        // The flag is raised here and cleared by the Checked or Unchecked handler
                        // that follows. Those handlers return early whenever it is false.
                        is_mouse_click_checked = true;
                        var se = data_grid.Items[list_radio.IndexOf(raido)] as DataRowView;
                        string info = NewProtocol.CurrentToken.Info.Account;
                        // The state is read before the click toggles it, so false here means the
                        // box is about to become checked.
                        if (raido.IsChecked == false)
                        {
                            Security sub_se = se.Row.ItemArray[0] as Security;
                            // Overlay lists are kept per logged-in account in
                            // users\<account>\over_lap.ini under section "Trend", keyed by the
                            // current linked security.
                            string dir = AppDomain.CurrentDomain.BaseDirectory + @"users\" + info + @"\" + "over_lap.ini";
                            // Before a new check, the stored list for the current security is
                            // emptied and a plain trend cast (argument 0) is requested. The
                            // Checked handler then writes the newly checked row into the cleared
                            // list.
                            ini_file.WritePrivateProfileString("Trend", security.ToString(), "", dir);
                            command_delegate_class.request_quotecast(new Security[] { security }, LinkHelpr.DefaultRelateBlock, 0, NodeParse.CastArgs(Blocks.trend, 0, 281));
                        }
                        else
                        {
                            Security sub_se = se.Row.ItemArray[0] as Security;
                            // A press on a box that is already checked requests the
                            // local-securities overlay cast for that row's security.
                            command_delegate_class.request_quotecast(new Security[] { security }, LinkHelpr.DefaultRelateBlock, 3, NodeParse.CastArgs(Blocks.local_securities, 3, 281, sub_se, sub_se));
                        }
                    }
                    catch (Exception ee)
                    {
                        // A failure while preparing the click lowers the flag, so a later
                        // programmatic toggle is not taken for a user click.
                        is_mouse_click_checked = false;
                    }
                };
                raido.Checked += (s, o) =>
                {
                    if (!is_mouse_click_checked) return;
                    is_mouse_click_checked = false;
                    var se = data_grid.Items[list_radio.IndexOf(raido)] as DataRowView;
                    Security sub_se = se.Row.ItemArray[0] as Security;
                    string info = NewProtocol.CurrentToken.Info.Account;
                    string dir = AppDomain.CurrentDomain.BaseDirectory + @"users\" + info + @"\" + "over_lap.ini";
                    StringBuilder info_r = new StringBuilder(1024);
                    // The stored value is read into a 1024-character buffer, so a longer list
                    // comes back truncated.
                    ini_file.GetPrivateProfileString("Trend", security.ToString(), "", info_r, 1024, dir);
                    string info_r_s = info_r.ToString();
                    // Entries are appended as ",code", so a stored value always starts with a
                    // comma and a present code is found at an index above zero. Example: with ""
                    // stored, checking 600000 writes ",600000". Checking 000001 next writes
                    // ",600000,000001".
                    if (info_r_s.IndexOf(sub_se.ToString()) <= 0) ini_file.WritePrivateProfileString("Trend", security.ToString(), info_r_s + "," + sub_se.ToString(), dir);
                    // After the ini is updated, the overlay cast is requested for the row's
                    // security against the current security.
                    command_delegate_class.request_quotecast(new Security[] { security }, LinkHelpr.DefaultRelateBlock, 3, NodeParse.CastArgs(Blocks.local_securities, 3, 281, sub_se, sub_se));
                };
                raido.Unchecked += (s, o) =>
                {
                    if (!is_mouse_click_checked) return;
                    is_mouse_click_checked = false;
                    var se = data_grid.Items[list_radio.IndexOf(raido)] as DataRowView;
                    Security sub_se = se.Row.ItemArray[0] as Security;
                    string info = NewProtocol.CurrentToken.Info.Account;
                    string dir = AppDomain.CurrentDomain.BaseDirectory + @"users\" + info + @"\" + "over_lap.ini";
                    StringBuilder info_r = new StringBuilder(1024);
                    ini_file.GetPrivateProfileString("Trend", security.ToString(), "", info_r, 1024, dir);
                    string info_r_s = info_r.ToString();
                    // Removal deletes the comma-prefixed entry. Example: ",600000,000001" with
                    // 600000 unchecked becomes ",000001".
                    if (info_r_s.IndexOf(sub_se.ToString()) > 0) ini_file.WritePrivateProfileString("Trend", security.ToString(), info_r_s.Replace("," + sub_se.ToString(), ""), dir);
                    // The same overlay cast is re-requested after a removal, so the trend view is
                    // rebuilt from the updated list.
                    command_delegate_class.request_quotecast(new Security[] { security }, LinkHelpr.DefaultRelateBlock, 3, NodeParse.CastArgs(Blocks.local_securities, 3, 281, sub_se, sub_se));

                };
            }
        }
        //删除重叠的股票 
        public void set_ratio_list_check_status(Security se,string se_name)
        {
            // Nothing is done until InitRadioEvent has collected the checkboxes. A hidden or
            // unloaded widget, or a different block, is also skipped.
            if (list_radio == null|| list_radio.Count == 0) return;
            if (!this.IsLoaded || !this.IsVisible || block != Blocks.ai_similiarty_type) return;
            var info = NewProtocol.CurrentToken.Info.Account;
            string dir = AppDomain.CurrentDomain.BaseDirectory + @"users\" + info + @"\" + "over_lap.ini"; ;
            StringBuilder sb = new StringBuilder(1024);
            // The whole stored list for the current security is read once and then searched for
            // each row below.
            ini_file.GetPrivateProfileString("Trend", security.ToString(), "", sb, 1024, dir);
            var s = sb.ToString();
            // Each row is matched to the checkbox whose data context is that row.
            foreach (DataRow row in data_table.Rows)
            {
                CheckBox radio = list_radio.FirstOrDefault(r => r.DataContext is DataRowView && (r.DataContext as DataRowView).Row == row);
                if (radio == null) continue;
                // The row's column 1 text is looked up in the stored list. Only an index above
                // zero counts as present, which matches the comma-prefixed format written by the
                // Checked handler.
                int index = s.IndexOf(row[1].ToString());
                if (index > 0)
                {                   
                    // The flag is raised before each assignment so the Checked and Unchecked
                    // handlers run and rewrite the ini and re-request the cast. If the value does
                    // not change, no event fires and the flag stays raised until the next row or
                    // the reset below.
                    is_mouse_click_checked = true;
                    radio.IsChecked = true;
                }
                else
                {
                    is_mouse_click_checked = true;
                    radio.IsChecked = false;
                }//重置选中状态
            }
            // Lowered at the end so a checkbox whose state did not change cannot leave the flag up
            // for a later real click.
            is_mouse_click_checked = false;
        }
        #endregion
        #region 配置修改列（策略助手，智能选股，条件选股）
        /// <summary>
        /// Repositions existing columns to match the order of column_array without rebuilding the
        /// grid.
        /// </summary>
        internal void reset_column_pos(Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition[] column_array)
        {        
            try
            {
                // Suppresses the DisplayIndexChanged handler, so these programmatic moves neither
                // save the scheme nor trigger a revert.
                ColumnDisplayIndexChangedStop = true;
                List<Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition> position_defs = column_array.ToList();
                // Columns with no valid field are packed at the right end, counting down from the
                // last index. Example: five columns with two invalid ones give those two
                // DisplayIndex 4 and 3.
                int invalid_index = data_grid.Columns.Count - 1;
                foreach (DataGridColumn column in data_grid.Columns)
                {
                    if (column.Header is System.Windows.Controls.Primitives.DataGridColumnHeader)
                    {
                        DataGridColumnHeader header = column.Header as DataGridColumnHeader;
                        Weldalio.Core.Field field = header.Tag as Weldalio.Core.Field;
                        // A column whose field is in DisableColums is hidden: width 0, tag set to
                        // the zero field, and the column kept in DisableColums so
                        // add_column_by_command can revive it later.
                        if (DisableColums.ContainsKey(field))
                        {
                            DisableColums[field] = column;
                            header.Tag = Weldalio.Core.QuoteFields.zero;
                            column.MinWidth = 0;
                            column.Width = 0;
                            field = Weldalio.Core.QuoteFields.zero;
                        }
                        if (field.Equals(Weldalio.Core.QuoteFields.zero) && Weldalio.Core.FieldEx.GetFieldDisplayName(field) == "无效字段")
                        {
                            column.DisplayIndex = invalid_index--;
                            _column_disply_index[column.DisplayIndex] = column;
                            continue;
                        }
                        RelatedQuotationDefinition def = m_conrol_columns_defs[field];
                        // The column takes the position of its definition in column_array. A
                        // definition missing from the array gives -1, which the DataGrid rejects
                        // by throwing, and the catch then rebuilds everything.
                        column.DisplayIndex = position_defs.IndexOf(def);
                        _column_disply_index[column.DisplayIndex] = column;
                    }
                }
            }
            catch (Exception ee)
            {
                // Any failure falls back to a full rebuild of the columns through the "reset"
                // action.
                ReloadedType(m_board_type, column_array, "reset");
            }
            ColumnDisplayIndexChangedStop = false;
            // The displayed fields may have changed, so the request list is recomputed before the
            // feed restarts.
            is_need_calc_request_list = true;
            RestartDataFeed();
        }
        /// <summary>
        /// Hides a removed column in place instead of rebuilding the grid.
        /// </summary>
        internal void delete_column_by_command(Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition[] column_array)
        {
            try
            {
                //重置列
                List<Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition> position_defs = column_array.ToList();
                foreach (DataGridColumn column in data_grid.Columns)
                {
                    if (column.Header is System.Windows.Controls.Primitives.DataGridColumnHeader)
                    {
                        DataGridColumnHeader header = column.Header as DataGridColumnHeader;
                        Weldalio.Core.Field field = header.Tag as Weldalio.Core.Field;

                        // Columns already tagged with the zero field are hidden or invalid, so
                        // they are skipped.
                        if (!field.Equals(Weldalio.Core.QuoteFields.zero))
                        {
                            RelatedQuotationDefinition def = m_conrol_columns_defs[field];
                            // The first visible column whose definition is no longer in
                            // column_array is hidden. The loop stops there, so each call removes
                            // one column.
                            if (position_defs.IndexOf(def) < 0)
                            {
                                header.Tag = Weldalio.Core.QuoteFields.zero;
                                column.MinWidth = 0;
                                column.Width = 0;
                                m_conrol_columns_defs.Remove(field);
                                // The hidden column is stored in DisableColums under its field, so
                                // adding the same field again revives this column instead of
                                // creating a new one.
                                DisableColums[field] = column;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                ReloadedType(m_board_type, column_array, "reset");
            }
            is_need_calc_request_list = true;

            RestartDataFeed();
        }

        /// <summary>
        /// Adds columns by comparing the saved head scheme with the new array. New definitions are
        /// taken from the tail of column_array.
        /// </summary>
        internal void add_column_by_command(Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition[] column_array)
        {
            // The user's scheme for this board type is used if it has items; otherwise the system
            // default scheme is used.
            List<RelatedQuotationDefinition> current_head_array = list_head_scheme_manager.instance.get_items_defs(m_board_type);
            if (current_head_array == null || current_head_array.Count == 0)
            {
                current_head_array = list_head_scheme_manager.instance.get_system_items_defs(m_board_type);
            }
            if (current_head_array == null) return;
            int current_head_count = current_head_array.Count;
            int new_head_count = column_array.Length;
            // Example: a current scheme of 10 and a new array of 12 gives 2, so column_array[11]
            // and column_array[10] are examined. A new array that is not longer leaves the grid
            // unchanged.
            int delta_add_count = new_head_count - current_head_count;
            if (delta_add_count <= 0) return;
            List<Field> delta_fields = new List<Field>();
            List<RelatedQuotationDefinition> delta_defs = new List<RelatedQuotationDefinition>();
            for (int i = new_head_count - 1; delta_add_count > 0; i--)
            {
                RelatedQuotationDefinition def = column_array[i];
                if (def != null)
                {
                    Field field = null;
                    // A definition carrying a related object is a wencai field. Otherwise a
                    // numeric quote field is built from the definition's id and name.
                    if (def.related_obj != null)
                    {
                        field = def.related_obj as IwencaiField;
                    }
                    else
                    {
                        field = new QuoteField((uint)def.id, def.name, FieldDataType.number);
                    }
                    // A field hidden earlier is revived in place with at least 20 width and the
                    // definition's width. Its tag and definition mapping are restored, and it
                    // leaves DisableColums.
                    if (DisableColums.ContainsKey(field))
                    {
                        DataGridColumn disply_column = DisableColums[field];
                        disply_column.MinWidth = 20;
                        disply_column.Width = def.width;
                        m_conrol_columns_defs[field] = def;
                        DataGridColumnHeader dis_dgh = disply_column.Header as DataGridColumnHeader;
                        dis_dgh.Tag = field;
                        DisableColums.Remove(field);
                        delta_add_count -= 1;
                        continue;
                    }
                    delta_fields.Add(field);
                    delta_defs.Add(def);
                }
                // Each definition, null ones included, uses up one of the counted additions.
                delta_add_count -= 1;
            }
            // When every addition was a revived column, only repositioning is needed.
            if (delta_fields.Count <= 0)
            {
                reset_column_pos(column_array);
                return;
            }
            // Truly new definitions and fields are appended to head_list, _fields_array and the
            // cache's field list, keeping all three in the same order.
            List<RelatedQuotationDefinition> currentdef = head_list.ToList();
            foreach (RelatedQuotationDefinition def in delta_defs)
            {
                currentdef.Add(def);
            }
            head_list = currentdef.ToArray();
            List<Field> current_fields = _fields_array.ToList();
            current_fields.AddRange(delta_fields);
            _fields_array = current_fields.ToArray();
            // ItemsSource is detached while the table gains columns and reattached afterwards, so
            // the grid regenerates its columns from the widened table.
            data_grid.ItemsSource = null;
            cache.fields = current_fields;
            foreach (Field field in delta_fields)
            {
                data_table.fields.Add(field);
                data_table.add_field_column(field);
            }
            data_grid.ItemsSource = data_table.DefaultView;
            // New columns are placed by the same positional pass used for drag reordering.
            reset_column_pos(column_array);
            is_need_calc_request_list = true;
            RestartDataFeed();
        }
        /// <summary>
        /// Swaps the strategy (wencai) columns for a new set by reusing existing grid columns where
        /// possible.
        /// </summary>
        private void ChangeStrategyColumn(Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition[] column_array)
        {
            //重新创建表格
            try
            {
                // More definitions than grid columns cannot be met by reuse, so the hidden wencai
                // pool is cleared and the grid is fully rebuilt.
                if (column_array.Length > data_grid.Columns.Count)
                {
                    DisableWencaiColumnList.Clear();
                    ReloadedType(m_board_type, column_array, "reset");
                    return;
                }
                ColumnDisplayIndexChangedStop = true;
                //重置列
                List<Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition> position_defs = column_array.ToList();
                List<RelatedQuotationDefinition> wencai_defs = column_array.Where((def) =>
                {
                    return def.related_obj != null && def.related_obj is IwencaiField;
                }).ToList();
                int invalid_index = data_grid.Columns.Count - 1;
                foreach (DataGridColumn column in data_grid.Columns)
                {
                    if (column.Header is System.Windows.Controls.Primitives.DataGridColumnHeader)
                    {
                        DataGridColumnHeader header = column.Header as DataGridColumnHeader;
                        Weldalio.Core.Field field = header.Tag as Weldalio.Core.Field;
                        // Every current wencai column is hidden and added once to
                        // DisableWencaiColumnList, which serves as the pool for the new strategy
                        // fields below.
                        if (field is IwencaiField)
                        {
                            if (DisableWencaiColumnList.IndexOf(column) < 0)
                            {
                                DisableWencaiColumnList.Add(column);
                            }
                            header.Tag = Weldalio.Core.QuoteFields.zero;
                            column.MinWidth = 0;
                            column.Width = 0;
                            field = Weldalio.Core.QuoteFields.zero;
                        }
                        if (field.Equals(Weldalio.Core.QuoteFields.zero))
                        {
                            if ((field as Weldalio.Core.QuoteField).DisplayName == "无效字段" || (field as Weldalio.Core.QuoteField).DisplayName == "N/A")
                            {
                                if (String.IsNullOrEmpty(field.DisplayName))
                                {
                                    column.DisplayIndex = invalid_index--;
                                    _column_disply_index[column.DisplayIndex] = column;
                                    continue;
                                }
                            }
                        }
                        // Each remaining column is placed at its definition's position in
                        // column_array.
                        RelatedQuotationDefinition def = m_conrol_columns_defs[field];
                        column.DisplayIndex = position_defs.IndexOf(def);
                        _column_disply_index[column.DisplayIndex] = column;
                    }
                }
                List<Weldalio.Core.Field> delta_fields = new List<Weldalio.Core.Field>();
                List<RelatedQuotationDefinition> delta_defs = new List<RelatedQuotationDefinition>();
                foreach (RelatedQuotationDefinition def in wencai_defs)
                {
                    if (def != null && def.related_obj != null)
                    {
                        IwencaiField field = def.related_obj as IwencaiField;
                        // Each new wencai definition takes the pooled column with the lowest index
                        // in data_grid.Columns, so new fields fill the leftmost freed slots first.
                        if (DisableWencaiColumnList.Count > 0)
                        {
                            DataGridColumn used_column = null;
                            int min_index = int.MaxValue;
                            foreach (DataGridColumn dgc in DisableWencaiColumnList)
                            {
                                int temp = (data_grid).Columns.IndexOf(dgc);
                                if (temp < min_index)
                                {
                                    used_column = dgc;
                                    min_index = temp;
                                }
                            }
                            if (used_column == null) return;
                            used_column.MinWidth = 20;
                            used_column.Width = def.width;
                            this.m_conrol_columns_defs[field] = def;
                            DataGridColumnHeader dgh = used_column.Header as DataGridColumnHeader;
                            dgh.Tag = field;
                            // The header text and tooltip are set to the new definition's name
                            // when the header content is a TextBlock.
                            if (dgh.Content is TextBlock)
                            {
                                (dgh.Content as TextBlock).Text = def.name;
                                dgh.ToolTip = def.name;
                            }
                          
                            DisableWencaiColumnList.Remove(used_column);
                            used_column.DisplayIndex = position_defs.IndexOf(def);
                            _column_disply_index[used_column.DisplayIndex] = used_column;
                            // _column_index maps a table field index to its grid column. The
                            // reused column's key is where the new field replaces the old one in
                            // data_table.fields, and the cache receives that index plus one.
                            int old_table_field_index = (_column_index.First(co => used_column == co.Value)).Key;
                            (data_table.fields as List<Field>)[old_table_field_index] = field;
                            cache.SetIwencaiField(old_table_field_index + 1, field, def);
                        }
                        else
                        {
                            delta_fields.Add(field);
                            delta_defs.Add(def);
                        }

                    }
                }

            }
            catch (Exception ee)
            {
                // Any failure here also falls back to a full rebuild through the "reset" action.
                ReloadedType(m_board_type, column_array, "reset");
            }
            ColumnDisplayIndexChangedStop = false;
            is_need_calc_request_list = true;
            RestartDataFeed();
        }

        /// <summary>
        /// Entry point for column changes of one board type; requests for other types are ignored.
        /// </summary>
        public void ReloadedType(board_type type, Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition[] column_array, string action)
        {

            if (type == m_board_type)
            {
                // A grid with no columns yet has nothing to modify.
                if (data_grid.Columns.Count == 0) return;
                // "drag", "del", "strategy" and "add" are each handled by their routine and return
                // without a rebuild.
                if (action == "drag")
                {
                    reset_column_pos(column_array);
                    return;
                }
                if (action == "del")
                {
                    delete_column_by_command(column_array);
                    return;
                }
                if (action == "strategy")
                {
                    ChangeStrategyColumn(column_array);
                    return;
                }
                if (action == "add")
                {
                    add_column_by_command(column_array);
                    return;
                }
                // "reset" first picks the default sort for the block. Every action that reaches
                // the end, including "reset" and any other string, stops the feed, recreates the
                // columns and requests the securities again.
                if (action == "reset")
                { 
                    // Blocks with checked names, stock-id blocks and the recent list get no
                    // default sort field.
                    if (IsHasCheckNameBlock || (block.isBlockStockId || block == Blocks.my_recent))
                    {
                        sort_field = Weldalio.Core.QuoteFields.zero;
                        defaultFiled = Weldalio.Core.QuoteFields.zero;
                    }
                    else if (block == Blocks.local_securities)
                    {
                        //如果 是市场快照
                        if (is_auto_set_head_list) {
                            sort_field = QuoteFields.full_code;
                            sort_order_type = SortOrder.ascending;
                        }
                        else if (is_uk_market)
                        {
                            sort_field = QuoteFields.rise_percentage;
                            sort_order_type = SortOrder.ascending;
                        }
                        else if(is_futures_stock_link)
                        {
                            sort_order_type = SortOrder.ascending;
                            sort_field = QuoteFields.full_code;
                        }
                        else if (is_main_contract)
                        {
                            sort_order_type = SortOrder.ascending;
                            sort_field = QuoteFields.full_code;
                        }
                      
                        
                    }
                    else if (block == Blocks.shang_futures
                        || block == Blocks.da_shang_futures
                        || block == Blocks.zheng_shang_futures
                        || block.TotalilyEquals( Blocks.basic_foregin_exchange)
                        || block == Blocks.shang_night
                        || block == Blocks.da_shang_night
                        || block == Blocks.zheng_shang_night
                        || block == Blocks.index_futures
                        || block == Blocks.country_futures
                        || block == Blocks.GolbalAsia
                        || block == Blocks.GolbalBigChina 
                        || block == Blocks.GolbalEurope 
                        || block.TotalilyEquals(Blocks.GolbalExrate)
                        || block == Blocks.GolbalShangping 
                        || block == Blocks.GolbalUsa
                        || block == Blocks.shanghai_gold_exchange
                        || m_board_type == board_type.shang_futures)
                    {
                        // Futures, exchange-rate, global and gold blocks sort ascending by full
                        // code.
                        sort_order_type = SortOrder.ascending;
                        sort_field = Weldalio.Core.QuoteFields.full_code;
                    }else if (block==Blocks.important_index)
                    {
                        // The important-index block sorts by rise percentage descending in the
                        // special grid and by code ascending otherwise.
                        sort_field = is_special_grid ? QuoteFields.rise_percentage : QuoteFields.full_code;
                        sort_order_type = is_special_grid ? SortOrder.decending : SortOrder.ascending;
                    }
                    else
                    {
                        // Every other block defaults to rise percentage, descending.
                        sort_field = QuoteFields.rise_percentage;
                        sort_order_type = SortOrder.decending;
                    }
                }
                // The feed is stopped before the columns are recreated and restarted by
                // request_securites afterwards.
                StopDataFeed();
                is_need_calc_request_list = true;
                is_head_modifed = false;
                re_create_colums(type, column_array);
                request_securites();
            }
        }
        #endregion
        #region 列表相关事件
        private void data_padord_operation_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The "goto_page" operation is recorded before the quotation page opens.
            BratenorData.add_cur_to_module_op("goto_page");
            go_to_quotation_page(sender, e);
        }

        private void data_grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            on_preview_mouse_down(sender, e);
        }

        //列交换位置和隐藏位置出发的时间 1-交换位置 2-隐藏
        private void is_pos_has_changed_data_grid_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
        {
            // Both flags are set even when the event is suppressed, so programmatic moves still
            // force a new request list.
            is_need_calc_request_list = true;
            is_head_modifed = true;

            if (ColumnDisplayIndexChangedStop)
            {
                return;
            }

            DataGridColumn old_column;
            // If the column moved into the slot held by the "排序" column (field id 0), the move is
            // undone, so that column stays in place.
            if (_column_disply_index.TryGetValue(e.Column.DisplayIndex, out old_column))
            {
                Field tag = (old_column.Header as System.Windows.Controls.Primitives.DataGridColumnHeader).Tag as Field;
                if (tag.FieldID == 0 && tag.GetFieldDisplayName().Equals("排序"))
                {
                    RevertColumns();
                    return;
                }
            }
                // The display-index map is updated so later moves and the revert check see the new
                // layout.
                _column_disply_index[e.Column.DisplayIndex] = e.Column;
            // Saving the scheme is queued on the dispatcher rather than run inside the column-move
            // event.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                /*
                 * 如果改变了位置----修改【发送给服务器、拖拽保存的一个全局变量】
                 * 当有字段是隐藏---修改【发送给服务器、拖拽保存的一个全局变量】
                 */
                save_scheme(is_head_modifed);
            }), System.Windows.Threading.DispatcherPriority.Send);
        }
        #endregion
        #region 表格设置

        private void optr(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the visible grid answers the keyboard command.
            if (!IsVisible)
            {
                return;
            }
            var cast_args = e.Parameter as KeyboardElfResultCastArgs;
            // A security that keyboard input already resolved is left as it is. Only a bad result
            // is replaced with the selected row.
            if (cast_args.new_security.IsBad == false)
            {
                return;
            }
            // SelectedIndex is relative to the rows currently loaded, and securities holds the
            // same window.
            var se = data_grid.SelectedIndex;
            var security_list = this.securities as List<Security>;
            if (security_list != null && se < security_list.Count && se >= 0)
            {
                cast_args.new_security = security_list[se];
                cast_args.block = _block;
                // The absolute position adds the window start. Example: visible_begin 40 with row
                // 3 selected gives index 43.
                cast_args.index = se + visible_begin;
                cast_args.order = this.sort_order_type;
                cast_args.sort_id = this.sort_field;
                cast_args.link_security = _security;
                cast_args.from_type = where_from_type.keyboard_input;
            }
        }
        #endregion

        #region 动态调整列数--拖拽面板
        private void data_grid_HorizontalScrollBar_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Frozen columns are released while the horizontal scrollbar is dragged.
            data_grid.FrozenColumnCount = 0;
        }
      
        private void data_grid_HorizontalScrollBar_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // on_mouse_up is queued on the dispatcher once the drag finishes.
            Dispatcher.BeginInvoke(new Action(() => { on_mouse_up(); }), System.Windows.Threading.DispatcherPriority.Send);
        }
        #endregion

        #region 列头拖动时显示列名
        private void data_grid_ColumnReordering(object sender, DataGridColumnReorderingEventArgs e)
        {
            try
            {
                // The drop indicator is painted white so the insertion point stands out against
                // the grid.
                e.DropLocationIndicator.Background = System.Windows.Media.Brushes.White;


                DataGridIndicator = e.DragIndicator;
                DataGridIndicator.BorderThickness = ThickNessHelper.zero;
                DragedColumn = e.Column;
                // The label and popup are created on the first reorder and reused afterwards.
                if (DrageColumnLabel == null)
                {
                    DrageColumnLabel = new System.Windows.Controls.Label
                    {
                        BorderThickness = new System.Windows.Thickness(1),
                        BorderBrush = System.Windows.Media.Brushes.White
                    };

                }
                DrageColumnLabel.Width = DragedColumn.ActualWidth;
                // The outline spans the column's width and the grid's height minus 14.
                DrageColumnLabel.Height = data_grid.ActualHeight - 14;
                if (_Dragedpopup == null)
                {
                    _Dragedpopup = new System.Windows.Controls.Primitives.Popup
                    {
                        Child = DrageColumnLabel,
                    };
                    _Dragedpopup.AllowsTransparency = true;
                    _Dragedpopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                }
                if (DataGridIndicator != null)
                {
                    _Dragedpopup.PlacementTarget = DataGridIndicator;
                    // The popup sits below the drag indicator and is pulled up by the header
                    // height, so the outline covers the whole column.
                    _Dragedpopup.VerticalOffset = -header_actual_height;
                    _Dragedpopup.HorizontalOffset = 0;
                }
                if (_Dragedpopup != null)
                {
                    _Dragedpopup.IsOpen = true;
                }
            }
            catch (System.Exception e1)
            {

            }
        }
        private void data_grid_ColumnReordering_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (_Dragedpopup != null)
            {
                _Dragedpopup.HorizontalOffset = e.HorizontalChange;
                // The popup follows the drag horizontally and stays open only while the grid's
                // drag indicator is visible.
                _Dragedpopup.IsOpen = System.Windows.Visibility.Visible == DataGridIndicator.Visibility;
            }
        }
        private void data_grid_ColumnReordering_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (_Dragedpopup != null)
            {
                _Dragedpopup.IsOpen = false;
            }
        }
        #endregion

        #region 当期列表的可视高度变化更新列表
        private async void data_grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IsVisible && IsLoaded)
            {
                // In main-and-follow mode the resize is handled here: Item2 selects the row-layout
                // path or the block-layout path, and each restores the scroll position.
                if (MainAndFollow != null && m_board_type == board_type.zichan_main_and_follow)
                {
                    e.Handled = true;
                    if (MainAndFollow.Item2)
                    {
                        UpdateLayoutRows();
                        SetScrollIndexByValue(GetVisibleBegin);
                    }
                    else
                    {
                        updatelayout_rowsByBlockSameCol(null, null);
                        await this.SetScrollToSpecifyIndex(visible_begin, -1, GetSortArgs);
                    }
                }
                else
                {
                    // Other grids relayout rows through the timer. A maximized window sets its
                    // interval to 20 before the timer starts.
                    if (ParentWindow.WindowState == WindowState.Maximized)
                    {
                        UpdateLayoutRowsTimer.Interval = 20;
                    }
                    UpdateLayoutRowsTimer.Start();
                }

            }

        }

        private void data_grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // For the Ztree function or floating-scrollbar mode, the horizontal scrollbar shows
            // only while the pointer is over the grid.
            if (weldalio_func == weldalio_function.Ztree || is_float_horizontal_scrollbar)
            {
                data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
            }
        }

        private void data_grid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (weldalio_func == weldalio_function.Ztree || is_float_horizontal_scrollbar)
            {
                data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
        }

        private void Widget_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (IsVisible && IsLoaded)
            {
                // The same timer-driven row relayout as on resize runs once the widget is loaded.
                if (ParentWindow.WindowState == WindowState.Maximized)
                {
                    UpdateLayoutRowsTimer.Interval = 20;
                }
                UpdateLayoutRowsTimer.Start();
                // Overlay checkboxes are wired after load, since they are found in the grid's
                // generated visual tree.
                InitRadioEvent();
            }
        }
        #endregion
    }

}
