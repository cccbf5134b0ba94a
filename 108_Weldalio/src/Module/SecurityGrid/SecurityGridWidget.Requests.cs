/*
 * Drives the security grid's data requests and display: it reacts to sort-field changes by
 * switching header controls, and moves the selection or the visible row window on wheel and key
 * release before calling request_securites. It also clears or renumbers visible rows and scrolls
 * the grid horizontally one column at a time. Several methods fetch security lists from the data
 * center or an HTTP query and pass them to handle_security_list_request, which updates header,
 * scrollbar range and counts before done_realy_data shows the rows. Shared state includes
 * visible_begin (offset of the first visible row), sort_field, _block, sort_column_header and the
 * three list_* bond caches that DealBond fills once and then pages through.
 */
#pragma warning disable 109

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;

namespace Module.SecurityGrid {
    public partial class SecurityGridWidget : Weldalio.Sdk.ModuleModel.Widget, Weldalio.Sdk.ModuleModel.ISecuritiesSettable, Weldalio.Sdk.ModuleModel.IFieldsSettable, Weldalio.Sdk.ModuleModel.ISecurityCastable, Weldalio.Sdk.ModuleModel.IBlockSettable, Weldalio.Sdk.ModuleModel.ISecuritySettable, Weldalio.Sdk.ModuleModel.ISpecialTemp, Weldalio.Sdk.Controls.ISecurityGridConfigurable, Weldalio.Sdk.ModuleModel.IMarketSupportable, Weldalio.Sdk.ModuleModel.IFunctionSettable, Weldalio.Sdk.ModuleModel.ILocalSecuritiesSettable, Weldalio.Sdk.IFavoriteSchemeSettable, Weldalio.Sdk.IBoardTypeSettable, Weldalio.Sdk.ModuleModel.IBelongsLocation, Weldalio.Sdk.ModuleModel.IConstituentStock, Weldalio.Sdk.ModuleModel.IGridConf, Weldalio.Sdk.ModuleModel.IMiniAppConfig, Weldalio.Sdk.ModuleModel.ISecondCastGroup, Weldalio.Sdk.ModuleModel.IIndexSettable, Weldalio.Sdk.ModuleModel.IScollToSpecifyIndex, Weldalio.Sdk.ModuleModel.IMainAndFollow, Weldalio.Sdk.ModuleModel.ISecuritySearchConfig, Weldalio.Sdk.ModuleModel.ISetStockPoolDataSettable, Weldalio.Sdk.ModuleModel.IShanghaiFuturesGettabe, Weldalio.Sdk.ModuleModel.IWeekEventListenerNode, Weldalio.Sdk.IFutureProductSetable, Weldalio.Sdk.ModuleModel.ISendMessageToProcess {
        #region Content implement.

        /// <summary>
        /// Setting the sort field also updates header widgets, and some branches write the shared
        /// SelfStockManager sort type, so assigning it is not a plain store.
        /// </summary>
        public Field sort_field {
            get { return _sort_field; }
            set {
                _sort_field = value;
                // The combo is shown only when the sort field is QuoteFields.zero and the shared
                // sort type is already 序号排序; in every other case the plain restore header text is
                // shown instead.
                if (IsHasCheckNameBlock && restore_head_text != null) {
                    bool showcombo = false;
                    if ((_sort_field).Equals(QuoteFields.zero)
                        && SelfStockManager.instance.sort_type == SelfStockSortType.序号排序) {
                        showcombo = true;
                        // restore_combo may not exist yet, so its content is set only when it does.
                        if (restore_combo != null) {
                            restore_combo.Content = sort_setting;
                        }
                    }
                    if (restore_combo != null) {
                        restore_combo.Visibility = showcombo ? Visibility.Visible : Visibility.Collapsed;
                        restore_head_text.Visibility = showcombo ? Visibility.Collapsed : Visibility.Visible;
                    }
                    // Going back to QuoteFields.zero on the favourites block or a block-stock-id
                    // block puts the shared sort type back to 序号排序.
                    if (value.Equals(QuoteFields.zero)) {
                        if (_block.Equals(Blocks.my_favourite) || _block.isBlockStockId) {
                            SelfStockManager.instance.sort_type = SelfStockSortType.序号排序;
                        }
                    }
                }

                // Because && binds tighter than ||, this reads as (mini app and favourites) or
                // (mini app and block-stock-id block) or (unlisted board and risepercentage
                // function).
                if (IsMiniApp && _block.Equals(Blocks.my_favourite) || (IsMiniApp && _block.isBlockStockId) || (m_board_type == board_type.unlisted_stocks && weldalio_func == weldalio_function.risepercentage)) {
                    if (name_restore_head_text != null) {
                        // With QuoteFields.zero the label is "序号" on an unlisted board and "名称"
                        // elsewhere; with any other field it is "恢复" or "取消排序". For example, an
                        // unlisted board sorted by rise percentage shows "恢复".
                        name_restore_head_text.Text = _sort_field.Equals(QuoteFields.zero) ? (m_board_type == board_type.unlisted_stocks ? "序号" : "名称") : (m_board_type == board_type.unlisted_stocks ? "恢复" : "取消排序");
                        // With no sorted column header, an unlisted board always shows "序号",
                        // overriding the text chosen just above.
                        if (sort_column_header == null) {
                            if (m_board_type == board_type.unlisted_stocks)
                                name_restore_head_text.Text = "序号";
                        }
                        if (value.Equals(QuoteFields.zero)) {
                            SelfStockManager.instance.sort_type = SelfStockSortType.序号排序;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds each currently selected security to MultiSelectSecurities without clearing that
        /// collection first.
        /// </summary>
        private void AddMultiSelecties() {
            foreach (Security security in get_selected_securities()) {
                MultiSelectSecurities.Add(security);
            }
        }
        /// <summary>
        /// A negative wheel delta counts as Down. Inside the loaded rows the wheel only moves the
        /// selection; at the first or last loaded row it shifts the window by one row and requests
        /// data again.
        /// </summary>
        public void MiniAppTitleMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e) {
            System.Windows.Input.Key key = (e.Delta < 0 ? System.Windows.Input.Key.Down : System.Windows.Input.Key.Up);
            if (key == System.Windows.Input.Key.Up) {
                // Both tests together mean the index is at least 1, so a selection at row 0 or no
                // selection (-1) falls through and scrolls the window up.
                if (data_grid.SelectedIndex != 0 && data_grid.SelectedIndex > 0) {
                    data_grid.SelectedIndex--;
                    e.Handled = true;
                    return;
                }
            }
            else if (key == System.Windows.Input.Key.Down) {
                short row = (short)manager.portview_size;
                if (data_grid.SelectedIndex < data_table.Rows.Count - 1) {
                    data_grid.SelectedIndex++;
                    e.Handled = true;
                    return;
                }
                else if ((visible_begin + row) > (total_count - 1)) {
                    e.Handled = true;
                    return;
                }
            }
            followcode = Security.BadSecurity; // 强制重置个股联动字段
            if (key == System.Windows.Input.Key.Up) {
                // Math.Max keeps the scroll value from going below 0 when the window is already at
                // the top.
                set_scrollbar_value(Math.Max(0, visible_begin - 1));
            }
            else if (key == System.Windows.Input.Key.Down) {
                set_scrollbar_value(visible_begin + 1);
            }
            e.Handled = true;
            request_securites();
            // After the request, a negative visible_begin is pulled back to 0.
            if (visible_begin<0) {
               set_scrollbar_value(0);
            }
        }
        #endregion

        /// <summary>
        /// Sends the last selected security to the shared BelongsWindow with the given exposure
        /// flag and an empty name. Nothing is sent when no row is selected or the security is bad.
        /// </summary>
        private async System.Threading.Tasks.Task set_belongs_header(bool isexpose) {
            if (data_grid.SelectedItems.Count >= 1) {
                Security security = get_selected_securities().LastOrDefault();
                if (!security.IsBad) {
                    BelongsConfiguare belongs_config = new BelongsConfiguare { };
                    belongs_config.IsExposed = isexpose;
                    belongs_config.securityName = string.Empty;
                    belongs_config.security = security;
                    await Weldalio.Sdk.Controls.BelongsWindow.Current.setContent(belongs_config);
                }
            }
        }

        /// <summary>
        /// Event-handler form of the above: it also needs a non-empty name from the last selected
        /// row, and it leaves IsExposed at its default.
        /// </summary>
        private async void set_belongs_header(object sender, System.Windows.RoutedEventArgs e) {
            if (data_grid.SelectedItems.Count >= 1) {
                Security security = get_selected_securities().LastOrDefault();
                if (!security.IsBad) {
                    string name = get_selected_name(get_selected_rows().LastOrDefault());
                    if (!string.IsNullOrEmpty(name)) {
                        await Weldalio.Sdk.Controls.BelongsWindow.Current.setContent(new BelongsConfiguare {
                            securityName = name,
                            security = security,
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Wheel and repeated key-down handling can set is_need_request_after_repeat_keydown;
        /// releasing an arrow or page key then issues a single request. The flag is cleared before
        /// the request, so one release triggers at most one request.
        /// </summary>
        public void on_security_grid_key_up(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key.IsOneOf(System.Windows.Input.Key.Up, System.Windows.Input.Key.Down)) {
                if (is_need_request_after_repeat_keydown) {
                    is_need_request_after_repeat_keydown = false;
                    request_securites();
                }
            }
            else if (e.Key.IsOneOf(System.Windows.Input.Key.Prior, System.Windows.Input.Key.Next)) {
                if (is_need_request_after_repeat_keydown) {
                    is_need_request_after_repeat_keydown = false;
                    request_securites();
                }
            }
        }

        /// <summary>
        /// Scrolls left by one column. It walks the non-frozen columns in display order, adding
        /// widths until it finds the column that spans the current horizontal offset, and brings
        /// that partly hidden column into view.
        /// </summary>
        private void scroll_data_grid_to_left() {
            var scrollbar = GetScrollbar(data_grid, "PART_HorizontalScrollBar");
            // Already at the left edge, so there is nothing to reveal.
            if (scrollbar.Value == 0) {
                return;
            }
            int rest_count = 0;
            double offset = 0;
            for (int i = data_grid.FrozenColumnCount; i < _column_disply_index.Count; i++) {
                var column = _column_disply_index[i];
                rest_count++;
                if (offset <= scrollbar.Value && scrollbar.Value <= offset + column.ActualWidth) {
                    break;
                }
                offset += column.ActualWidth;
            }
            try {
                // Example: with 2 frozen columns (frozencolumncount also 2), widths 100, 80, 120
                // and offset 150, the walk passes 0..100, stops in 100..180 with rest_count 2, and
                // targets index 2 + 2 - 1 = 3. Any exception from the index or ScrollIntoView is
                // discarded and the view stays as it was.
                var first_next = _column_disply_index[frozencolumncount + rest_count - 1];
                data_grid.ScrollIntoView(data_grid.SelectedItem, first_next);
            }
            catch (Exception ex) {
            }

        }
        /// <summary>
        /// Scrolls right by one column. It finds the first column whose right edge lies past the
        /// visible right boundary and brings it into view, or brings the last column into view when
        /// every column fits.
        /// </summary>
        private void scroll_data_grid_to_right() {
            var scrollbar = GetScrollbar(data_grid, "PART_HorizontalScrollBar");
            if (scrollbar.Value == scrollbar.Maximum) {
                return;
            }
            double totle_width = 0;
            int column_count = 0;
            totle_width = 0;
            int visible_count = 0;
            for (int i = 0; i < data_grid.FrozenColumnCount; i++) {
                var column = _column_disply_index[i];
                totle_width += column.ActualWidth;
            }
            // If the frozen columns alone fill the grid width, there is no scrollable area to
            // move.
            if (totle_width >= data_grid.ActualWidth) {
                return;
            }
            // The right boundary in content coordinates is the grid width plus the current
            // horizontal offset.
            var current_right_position = data_grid.ActualWidth + scrollbar.Value;
            // column_count stays 0, so the scan starts right after the frozen columns, and the
            // start index and target index get nothing extra from it.
            for (int i = data_grid.FrozenColumnCount + column_count; i < _column_disply_index.Count; i++) {
                var column = _column_disply_index[i];
                totle_width += column.ActualWidth;
                // Totals are rounded, and the 1-pixel slack lets a column whose edge is off by
                // rounding count as visible. Example: grid width 300, frozen width 100, offset 0
                // and columns of 80 each give totals 180, 260 and 340. The scan stops at 340 with
                // visible_count 2, so the third non-frozen column is targeted.
                if (Math.Round(totle_width, 0) - 1 > Math.Round(current_right_position, 0)) {
                    break;
                }
                visible_count++;
            }
            int visible_last_index = data_grid.FrozenColumnCount + visible_count + column_count;
            if (visible_last_index <= _column_disply_index.Count - 1) {
                try {
                    var first_next = _column_disply_index[visible_last_index];
                    data_grid.ScrollIntoView(data_grid.SelectedItem, first_next);
                }
                catch {
                }
            }
            else {
                try {
                    var last = _column_disply_index[_column_disply_index.Count - 1];
                    data_grid.ScrollIntoView(data_grid.SelectedItem, last);
                }
                catch {
                }
            }
        }

        /// <summary>
        /// Blanks the visible rows in place without removing them. The bell control in each row
        /// gets BadSecurity, and each non-empty CellData becomes an empty plain cell. Values that
        /// are not CellData and cells that are already empty are left unchanged.
        /// </summary>
        private void empty_security_grid() {
            // With no columns there are no cells to reset.
            if (data_grid.Columns.Count == 0) {
                return;
            }
            for (int i = 0; i < data_grid.Items.Count; i++) {
                var cell = data_grid.GetCell(i, Bell_ColumIndex);
                if (cell != null) {
                    var target = cell.get_first_visual_child<AnimatableBell>();
                    if (target != null) {
                        target.security = Security.BadSecurity;
                    }
                }
                DataRow row = data_table.Rows[i];
                for (int j = 0; j < data_table.Columns.Count; j++) {
                    CellData val = row[j] as CellData;
                    if (val != null) {
                        if (string.IsNullOrEmpty(val.ToString()) == false) {
                            row[j] = new CellData(string.Empty, BrushKeys.DataPlain, ImageType.空文本);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Like empty_security_grid, but it keeps a row-number column. It finds the field shown as
        /// "排序" with FieldID 0; if several match, the last one wins. That column is refilled with
        /// absolute row numbers and every other non-empty cell is blanked.
        /// </summary>
        private void empty_security_grid_with_index() {
            int index = -1;
            int j = 0;
            foreach (var field in _fields_array) {
                if (field.GetFieldDisplayName() == "排序" && field.FieldID == 0) {
                    index = j;
                }
                j++;
            }
            // Bell labels are cleared here from SecurityNameLabelsDic instead of through the grid
            // cells.
            foreach (var node in SecurityNameLabelsDic) {
                node.Value.bell.Clear();
            }
            if (index >= 0) {
                for (int i = 0; i < data_grid.Items.Count; i++) {
                    DataRow row = data_table.Rows[i];
                    for (j = 0; j < data_table.Columns.Count; j++) {
                        if (j == index) {
                            // Row numbers are 1-based and offset by the window start, so with
                            // visible_begin 40 the first row shows "41".
                            row[j] = new CellData((this.visible_begin + i + 1).ToString(), BrushKeys.DataPlain, ImageType.空文本);
                        }
                        else {
                            CellData val = row[j] as CellData;
                            if (val != null) {
                                if (string.IsNullOrEmpty(val.ToString()) == false) {
                                    row[j] = new CellData(string.Empty, BrushKeys.DataPlain, ImageType.空文本);
                                }
                            }
                        }
                    }
                }
            }
            else
                empty_security_grid();
        }

        /// <summary>
        /// True only for market blocks outside the futures multiple page.
        /// </summary>
        public bool is_market_request { get { return !is_futures_mutiples_page && _block.isMarketBlock; } }
        public bool is_belongs_location {
            get { return _is_belongs_location; }
            set { _is_belongs_location = value; }
        }

        /// <summary>
        /// Turns a free-text query into securities over HTTP. It returns an empty list for null or
        /// empty input, a non-zero errorcode, no usable entries, or any exception while parsing.
        /// The query is URL-escaped; the await happens outside the try, so a failure of the HTTP
        /// call itself is not caught here.
        /// </summary>
        private async System.Threading.Tasks.Task<List<Security>> HandleSecuritiesFromWencaiAsync(string IwencaiParse) {
            if (string.IsNullOrEmpty(IwencaiParse)) {
                return new List<Security>();
            }
            var result = await Globals.HttpGetStringAsync(string.Format("http://stockquery.example/i/index/index/app/19/?num=600&query={0}&stock_suffix=number", Uri.EscapeDataString(IwencaiParse)));
            try {
                Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(result);
                Newtonsoft.Json.Linq.JToken temp = json["result"];
                if (json["errorcode"].ToString() != "0") {
                    return new List<Security>();
                }
                Newtonsoft.Json.Linq.JToken items = temp["data"];
                //"data":["000001.sz","000002.sz","000004.sz"]             
                var list = new List<Weldalio.Core.Security>();
                foreach (var item in items.Children()) {
                    // Each entry is split on '.'; the part after the first dot goes through
                    // Market.ParseFromOldID and the part before it becomes the code. Entries
                    // without a dot are skipped.
                    var code = item.ToString().Split('.');
                    if (code.Length >= 2) {
                        list.Add(new Weldalio.Core.Security(Weldalio.Core.Market.ParseFromOldID(code[1]).ToString(), code[0]));
                    }
                }
                if (list.Count == 0) {
                    return new List<Security>();
                }
                return list;
            }
            catch (Exception e) {
            }
            return new List<Security>();
        }

        /// <summary>
        /// Requests up to 100 block members sorted ascending by ZRZT and up to 100 sorted
        /// descending, then joins the two lists. It fetches ZRZT for all of them and shows only
        /// those whose value string equals sign, with the total set to the number kept. If either
        /// sorted request comes back empty, nothing is shown.
        /// </summary>
        private async void DealNewThree(string sign) {
            SortArgs args1 = new SortArgs(0, 100, SortOrder.Ascending, QuoteFields.ZRZT);
            var reply = await Weldalio.Core.DataCenterExtension.RequestSortedCollectionV2(Weldalio.Sdk.NewProtocol.DataCenter, _block.id, args1);
            Weldalio.Core.SortedCollectionReplyData replyData1 = new Weldalio.Core.SortedCollectionReplyData(reply, args1);
            if (replyData1.securities.Count == 0) {
                return;
            }
            args1 = new SortArgs(0, 100, SortOrder.Descending, QuoteFields.ZRZT);
            reply = await Weldalio.Core.DataCenterExtension.RequestSortedCollectionV2(Weldalio.Sdk.NewProtocol.DataCenter, _block.id, args1);
            Weldalio.Core.SortedCollectionReplyData replyData2 = new Weldalio.Core.SortedCollectionReplyData(reply, args1);
            if (replyData2.securities.Count == 0) {
                return;
            }
            replyData1.securities.AddRange(replyData2.securities);
            var realtimeData = await Weldalio.Core.DataCenterExtension.RequestRealtimeV2(NewProtocol.DataCenter, replyData1.securities, new List<QuoteField> { QuoteFields.ZRZT });

            var realTimeReplyData = new Weldalio.Core.RealtimeReplyData(realtimeData, new List<QuoteField> { QuoteFields.ZRZT });
            // The raw response is reset only after RealtimeReplyData has been built from it.
            realtimeData.Reset();

            List<Security> ls = new List<Security>();
            foreach (var item in realTimeReplyData.data) {
                FieldValue val;
                if (item.Value.TryGetValue(QuoteFields.ZRZT, out val)) {
                    if (val.ValueAsString() == sign)
                        ls.Add(item.Key);
                }
            }
            var reply3 = new Weldalio.Core.SortedCollectionReplyData(ls, ls.Count);
            handle_security_list_request(reply3);
        }

        /// <summary>
        /// Returns one page of a bond list, picked by the sign markers, and optionally pushes it to
        /// the grid. The full classification is built on the first call and cached in the three
        /// list_* fields; later calls only page through them. It returns null when the first sorted
        /// request is empty or when the sign arguments match no branch.
        /// </summary>
        private async System.Threading.Tasks.Task<List<Security>> DealBond(string market_sign, string market_sign2, int visible_row_count, bool is_jigo, bool need_req = true) {
            // An empty sh list counts as not built, so a board with no "L" entries is fetched
            // again on every call.
            if (list_sh_xiaogongmu == null || list_sh_xiaogongmu.Count == 0) {
                SortArgs args1 = new SortArgs(0, 9999, SortOrder.Ascending, QuoteFields.sign);
                Block blk = _block;
                // The institutional bond block reads its members from the xiaogongmu_bonds block
                // and is filtered afterwards by the sign marker.
                if (_block.id == Blocks.jigouxiaogongmu_bonds.id) {
                    blk = Blocks.xiaogongmu_bonds;
                }
                var reply = await Weldalio.Core.DataCenterExtension.RequestSortedCollectionV2(NewProtocol.DataCenter, blk.id, args1);
                Weldalio.Core.SortedCollectionReplyData replyData = new Weldalio.Core.SortedCollectionReplyData(reply, args1);
                if (replyData.securities.Count == 0) {
                    return null;
                }
                var realtimeData = await Weldalio.Core.DataCenterExtension.RequestRealtimeV2(NewProtocol.DataCenter, replyData.securities, new List<QuoteField> { QuoteFields.sign });

                var realTimeReplyData = new Weldalio.Core.RealtimeReplyData(realtimeData, new List<QuoteField> { QuoteFields.sign });
                realtimeData.Reset();
                list_sh_xiaogongmu = new List<Security>();
                list_sz_xiaogongmu = new List<Security>();
                list_jigouxiaogongmu = new List<Security>();
                foreach (var item in realTimeReplyData.data) {
                    FieldValue val;
                    if (item.Value.TryGetValue(QuoteFields.sign, out val)) {
                        var v = val.ValueAsString();
                        // Classification uses the sixth character of the sign value: "L" goes to
                        // the sh list, "H" or "S" to the sz list, and "S" also to the jigou list,
                        // so an "S" security sits in two lists. Values shorter than six characters
                        // are not classified.
                        if (v.Length > 5) {
                            if (v[5].ToString() == "L") {
                                list_sh_xiaogongmu.Add(item.Key);
                            }
                        }
                        if (v.Length > 5) {
                            if (v[5].ToString() == "H" || v[5].ToString() == "S") {
                                list_sz_xiaogongmu.Add(item.Key);
                            }
                        }
                        if (v.Length > 5) {
                            if (v[5].ToString() == "S") {
                                list_jigouxiaogongmu.Add(item.Key);
                            }
                        }
                    }
                }
                // Second page of the same sorted board, starting at 9999 with up to 9999 rows,
                // right after the first request of 9999 rows from 0. A board with more than
                // 19998 members is cut off.
                args1 = new SortArgs(9999, 9999, SortOrder.Ascending, QuoteFields.sign);
                reply = await Weldalio.Core.DataCenterExtension.RequestSortedCollectionV2(NewProtocol.DataCenter, blk.id, args1);
                replyData = new Weldalio.Core.SortedCollectionReplyData(reply, args1);
                if (replyData.securities.Count != 0) {
                    realtimeData = await Weldalio.Core.DataCenterExtension.RequestRealtimeV2(NewProtocol.DataCenter, replyData.securities, new List<QuoteField> { QuoteFields.sign });

                    realTimeReplyData = new Weldalio.Core.RealtimeReplyData(realtimeData, new List<QuoteField> { QuoteFields.sign });
                    realtimeData.Reset();
                    foreach (var item in realTimeReplyData.data) {
                        FieldValue val;
                        if (item.Value.TryGetValue(QuoteFields.sign, out val)) {
                            var v = val.ValueAsString();
                            if (v.Length > 5) {
                                if (v[5].ToString() == "L") {
                                    list_sh_xiaogongmu.Add(item.Key);
                                }
                            }
                            if (v.Length > 5) {
                                if (v[5].ToString() == "H" || v[5].ToString() == "S") {
                                    list_sz_xiaogongmu.Add(item.Key);
                                }
                            }
                            if (v.Length > 5) {
                                if (v[5].ToString() == "S") {
                                    list_jigouxiaogongmu.Add(item.Key);
                                }
                            }
                        }
                    }
                }
            }

            // The "H" branch needs market_sign2 "S"; "H" with any other second sign falls through
            // to the final null.
            if (market_sign == "L") {
                // List.GetRange throws when visible_begin plus visible_row_count runs past the
                // list, so the caller must keep the window inside the cached list. The reply total
                // is the full list size, which sets the scroll range.
                var list = list_sh_xiaogongmu.GetRange(visible_begin, visible_row_count);

                // With need_req false the page is only returned and the grid is not touched.
                if (need_req) {
                    var reply2 = new Weldalio.Core.SortedCollectionReplyData(list, list_sh_xiaogongmu.Count);
                    handle_security_list_request(reply2);
                }
                return list;
            }
            else if (market_sign == "H" && market_sign2 == "S") {
                var list = list_sz_xiaogongmu.GetRange(visible_begin, visible_row_count);
                if (need_req) {
                    var reply2 = new Weldalio.Core.SortedCollectionReplyData(list, list_sz_xiaogongmu.Count);
                    handle_security_list_request(reply2);
                }
                return list;
            }
            else if (market_sign == "S") {
                var list = list_jigouxiaogongmu.GetRange(visible_begin, visible_row_count);
                if (need_req) {
                    var reply2 = new Weldalio.Core.SortedCollectionReplyData(list, list_jigouxiaogongmu.Count);
                    handle_security_list_request(reply2);
                }
                return list;
            }
            return null;
        }
        /// <summary>
        /// Central sink for sorted list replies. It raises UpdateSecurityLabel with the total,
        /// refreshes rise percentages for favourites or block-stock-id blocks in risepercentage
        /// mode, and then takes either the empty path or the normal path.
        /// </summary>
        private void handle_security_list_request(Weldalio.Core.SortedCollectionReplyData reply_data) {
            if (this.UpdateSecurityLabel != null && this.UpdateSecurityLabel.GetInvocationList().Length > 0) {
                this.UpdateSecurityLabel(reply_data.total, this._block);
            }

            if (_block.isBlockStockId || _block == Blocks.my_favourite) {
                if (this.weldalio_func == weldalio_function.risepercentage) {
                    GetRisePercentage(true);
                }
            }

            // A null securities list makes the lifted comparison false, so the reply then takes
            // the normal path even when total is 0.
            if (reply_data.total <= 0 && reply_data.securities?.Count <= 0) {

                if (_block.Equals(Blocks.my_favourite) && !(sort_field).Equals(QuoteFields.zero)) {
                    // On an empty reply, the header that showed the sort marker gets its plain
                    // field name back (a blank for 股票分类标记 fields) and is forgotten. The sort then
                    // resets to QuoteFields.zero for favourites and to rise percentage descending
                    // for other blocks.
                    if (sort_column_header != null && sort_column_header.Content is System.Windows.Controls.TextBlock) {
                        (sort_column_header.Content as System.Windows.Controls.TextBlock).Text =
                            (sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).GetFieldDisplayName();
                        sort_column_header = null;
                    }
                    update_header(QuoteFields.zero, SortOrder.Descending);
                }
                else {
                    if (sort_column_header != null && sort_column_header.Content is System.Windows.Controls.TextBlock) {
                        (sort_column_header.Content as System.Windows.Controls.TextBlock).Text
                            = (sort_column_header.Tag as Field).GetFieldDisplayName().Contains("股票分类标记") ? " " : (sort_column_header.Tag as Field).GetFieldDisplayName();
                        sort_column_header = null;
                    }
                    update_header(QuoteFields.rise_percentage, SortOrder.Descending);
                }
                if (_block == Blocks.industry_type || is_second_futures_stock_link) {
                    replacecounttext(reply_data.total.ToString());
                }
                // Favourites return without pushing an empty list to the grid; other blocks get an
                // empty list through done_realy_data.
                if (_block.Equals(Blocks.my_favourite)) {
                    return;
                }
                this.done_realy_data(new List<Weldalio.Core.Security>());
                return;
            }
            if (_block == Blocks.industry_type || is_second_futures_stock_link) {
                replacecounttext(reply_data.total.ToString());
            }
            // When sorting by an IwencaiField, the scrollbar range is left as it is and not
            // resized to the reply total.
            if (!(this.sort_field is IwencaiField))
                set__scrollbar_maxvalue(reply_data.total);
            done_realy_data(reply_data.securities);
        }
        /// <summary>
        /// Maps the three futures exchange blocks to their markets; any other block gets
        /// default(Market).
        /// </summary>
        void get_block_market(Block m_block, out Market market) {
            market = default(Market);
            if (m_block == Blocks.shang_futures) {
                market = Markets.ShangHaiFutures;
            }
            if (m_block == Blocks.da_shang_futures) {
                market = Markets.DaLianFutures;
            }
            if (m_block == Blocks.zheng_shang_futures) {
                market = Markets.ZhengZhouFutures;
            }
        }
        /// <summary>
        /// Requests one viewport of a market's security list from visible_begin, sorted by the
        /// current field and order, then sets the scroll range and shows the rows. For the three
        /// futures blocks it then makes a second list request with start and count 0, sorted by
        /// full_code, fetches security names for that result, and raises after_getting_futures with
        /// the name map. Any exception is discarded, so whatever was shown before the failure
        /// stays.
        /// </summary>
        async void ResquestSecurityByMarket(Block m_block) {
            try {
                Market market;
                get_block_market(m_block, out market);
                var reply1 = await Weldalio.Core.DataCenterExtension.RequestMarketSecurityListV2(NewProtocol.DataCenter, market, visible_begin, (short)manager.portview_size, sort_field, sort_order_type);
                MarketListReplyData marketlist_reply_data = new Weldalio.Core.MarketListReplyData(reply1);
                set__scrollbar_maxvalue(marketlist_reply_data.total_count);
                done_realy_data(marketlist_reply_data.securities);
                if (m_block == Blocks.shang_futures || m_block == Blocks.zheng_shang_futures || m_block == Blocks.da_shang_futures) {
                    var reply2 = await Weldalio.Core.DataCenterExtension.RequestMarketSecurityListV2(NewProtocol.DataCenter, market, 0, 0, QuoteFields.full_code, SortOrder.Ascending);
                    MarketListReplyData all_list_reply = new Weldalio.Core.MarketListReplyData(reply2);
                    var realtimeData = await Weldalio.Core.DataCenterExtension.RequestRealtimeV2(Weldalio.Sdk.NewProtocol.DataCenter, all_list_reply.securities, new List<QuoteField> { QuoteFields.security_name });
                    var replyData = new Weldalio.Core.RealtimeReplyData(realtimeData);
                    Weldalio.Core.DataResponseV2Extension.Reset(realtimeData);
                    after_getting_futures?.Invoke(replyData.data, m_block);
                }
            }

            catch (Exception e) {
            }
        }
        /// <summary>
        /// Writes the count into the first HotCountText under Parent; nothing happens when there is
        /// none.
        /// </summary>
        private void replacecounttext(string str) {
            var count_text = Weldalio.Sdk.Helpers.get_first_visual_child<Weldalio.Sdk.Controls.HotCountText>(Parent);
            if (count_text != null) {
                count_text.Text = str;
            }
        }

        /// <summary>
        /// Parses the linked-futures reply text as lines of comma-separated fields. In the first
        /// field the first 4 characters are the market and the rest is the code; for example, a
        /// 10-character field gives a 4-character market and a 6-character code. The second field
        /// is stored as the AGGLZT value, and the map is merged into the grid through
        /// update_multiple_security_data.
        /// </summary>
        private async void request_futures_link_stock(List<Security> my_security) {
            string futurelinkstocks = (await Weldalio.Core.DataCenterExtension.RequestFutureLinkedSecuritiesV2(Weldalio.Sdk.NewProtocol.DataCenter, my_security)).AsString();
            Dictionary<Security, Dictionary<Field, FieldValue>> futures_link_stock_map = new Dictionary<Security, Dictionary<Field, FieldValue>>();
            foreach (string linestr in futurelinkstocks.Split('\n')) {
                string[] lineitems = linestr.Split(',');
                // Lines with fewer than two fields, such as a trailing empty line, are skipped.
                // Each security must appear only once, since Dictionary.Add throws on a repeated
                // key.
                if (lineitems.Length > 1) {
                    string market = lineitems[0].Substring(0, 4);
                    string code = lineitems[0].Substring(4, lineitems[0].Length - 4);
                    Security security = new Security(market, code);
                    string futures_linked_value = lineitems[1];
                    Dictionary<Field, FieldValue> futures_value = new Dictionary<Field, FieldValue>();
                    futures_value.Add(QuoteFields.AGGLZT, new FieldValue(futures_linked_value));
                    futures_link_stock_map.Add(security, futures_value);
                }
            }
            update_multiple_security_data(futures_link_stock_map);
        }
    }
}
