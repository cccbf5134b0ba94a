/*
 * Handles navigation, wheel paging, horizontal column scrolling, grid clearing and favourites
 * loading for a securities grid that holds only one page of rows, starting at visible_begin. The
 * wheel and key-up handlers move visible_begin through set_scrollbar_value. They then call
 * request_securites to refill that page. The sort_field setter keeps the restore header controls
 * and the favourites sort type in step with the chosen sort column. DoWachListSecurities fills the
 * page in one of two ways: it slices the favourites list locally when sorting by QuoteFields.zero,
 * or it asks for a sorted page, clearing the grid when nothing is left to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls;
using Weldalio.Core;
using System.Windows;
using Weldalio.Core.DataModel;
using System.Windows.Input;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows.Controls.Primitives;
using Weldalio.Core.Protocols;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Weldalio.Core.Common;
using System.Data;
using static Weldalio.UI.MessageBoxUtility;
using Weldalio.Core.Interfaces;

namespace Weldalio.Widgets.B2B
{
    public partial class IntradeGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IIntradeBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IIntradeLocalDataSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, ILocalDataChanged, IIntradeQueryCountSettable, ISecurityGridVScrollPositionChanged, IIntradeGridMenuItems, IIntradeRequestFields, ISecurityGridConfig, ISetSecurityGridUI, IIntradeGridMouseEvents
    {
        /// <summary>
        /// Opens the quotation page for the selected row. When any handler is registered in
        /// GotoSecuriyChartingHandlerList, only those handlers get the selected security, and the
        /// method returns without switching pages or sending requests.
        /// </summary>
        public void go_to_quotation_page()
        {
            // The data feed is stopped unless the grid is already on the quotation page or is set
            // to go to the main window.
            if (!is_in_quotation_page && !IsgotoMainWindow)
            {
                StopDataFeed();
            }
            // The page index and list are captured here because the final check uses them to
            // decide whether a row of the current page is selected.
            int current_index = data_grid.SelectedIndex;
            var securities_vo = securities as List<Security>;
            Security code = get_selected_security();
            if (this.GotoSecuriyChartingHandlerList.Count > 0)
            {
                GotoSecuriyChartingHandlerList.ForEach(h =>
                {
                    h(this, new GotoSecuriyChartingArgs() { code = code });
                });
                return;
            }

            // Industry-type blocks and the industry_rank function skip the page switch and the
            // cast. Only a valid security outside those cases triggers them.
            if (!Security.IsNullOrBad(code) && !_block.Equals(Blocks.industry_type))
            {
                if (this.weldalio_func != weldalio_function.industry_rank)
                {
                    KeyboardElfResultCastArgs arg_item = new KeyboardElfResultCastArgs();
                    arg_item.block = _block;
                    arg_item.securities = new List<Security>();
                    // The security that is cast is followcode, not the selected code read above.
                    arg_item.new_security = followcode;
                    arg_item.from_type = where_from_type.IntradeGrid;
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);

                    // The page is switched first. The cast then goes to the application main
                    // window when IsgotoMainWindow is set, otherwise to the widget's parent
                    // window.
                    ConsoleCommands.keyboard_elf_result_cast.command.Execute(arg_item, IsgotoMainWindow ? Application.Current.MainWindow : this.ParentWindow);
                }
            }
            // request_go_to_quotation_page still runs after the cast above whenever SelectedIndex
            // falls inside the current page list.
            if (securities_vo != null && current_index < securities_vo.Count && current_index >= 0)// 如果选中了某个记录
            {
                request_go_to_quotation_page();
            }
        }

        /// <summary>
        /// Casts the selected row together with its block, sort order, sort field and linked
        /// security. Nothing is sent when no row of the page is selected or securities is not a
        /// List&lt;Security&gt;.
        /// </summary>
        public void go_to_price_volume_distribution_page()
        {
            int current_index = data_grid.SelectedIndex;
            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
            var securities_vo = securities as List<Security>;
            if (securities_vo != null && current_index < securities_vo.Count && current_index >= 0)// 如果选中了某个记录
            {
                args.new_security = securities_vo[current_index];
                args.block = this._block;
                // SelectedIndex is relative to the loaded page, so visible_begin is added to get
                // the absolute position. For example, row 3 with visible_begin 40 gives index 43.
                args.index = current_index + visible_begin;
                args.order = sort_order_type;
                args.sort_id = this.sort_field;
                args.link_security = this._security;
                args.from_type = where_from_type.SecurityGrid;
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, ParentWindow);
            }
        }

        private void SetScrollIndexByValue(int value)
        {

        }

        /// <summary>
        /// Maps the wheel onto paging. A negative Delta is treated as PageDown and any other value
        /// as PageUp, and the page start then moves by step_count rows.
        /// </summary>
        public async void on_preview_mouse_wheel(object sender, MouseWheelEventArgs e)
        {
            var eve = e;
            //是否是向上滚动
            Key key = eve.Delta < 0 ? Key.PageDown : Key.PageUp;
            // The viewport size is compared with total_count to decide whether wrapping around
            // makes sense.
            short protview_size = (short)manager.portview_size;
            /// PgUp键,向上
            if (key == Key.PageUp)
            {
                // At the top, the wheel wraps to the last row only when the scroll_wheel setting
                // is the string "true" and there are more rows than fit. Otherwise the event is
                // swallowed and no request is sent.
                if (visible_begin <= 0)
                {
                    if (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true" && total_count > protview_size)
                        set_scrollbar_value((int)(total_count - 1), true);
                    else
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    // Holding left Shift or left Ctrl adds the current selection to
                    // MultiSelectSecurities before the page moves.
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl))
                        AddMultiSelecties();
                    // The new start is clamped at 0. For example, visible_begin 5 with step_count
                    // 20 gives 0, not -15.
                    set_scrollbar_value(Math.Max(0, visible_begin - step_count), true);
                }
            }

            /// PgDn键,向下
            if (key == Key.PageDown)
            {
                // Bottom test: with portview_size 20 and total_count 100, visible_begin 80 gives
                // 100 > 99. The last row is then already shown, so the wheel either wraps to 0 or
                // is swallowed.
                if ((visible_begin + manager.portview_size) > (total_count - 1))
                {
                    if (personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true" && total_count > protview_size)
                        set_scrollbar_value((int)0, true);
                    else
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl))
                        AddMultiSelecties();
                    // The page moves down by step_count, since the bottom case was handled above.
                    set_scrollbar_value((int)(visible_begin + step_count), true);
                }
            }


            /// Borken scroll bar.
            if (visible_begin < 0)
            {
                // A negative page start is reset to 0 before the request.
                set_scrollbar_value(0, true);
                SetScrollIndexByValue(protview_size);
            }

            // Marking the event handled stops it from routing on to other handlers, so the grid's
            // own scrolling does not also react.
            e.Handled = true;
            // The page is requested after every move, including a wrap-around.
            request_securites(); // request full page securities from server
        }

        #region field setter

        /// <summary>
        /// The setter's side effects run only when IsHasCheckNameBlock is true and
        /// restore_head_text exists.
        /// </summary>
        public Field sort_field
        {
            get { return this._sort_field; }
            set
            {
                this._sort_field = value;
                if (this.IsHasCheckNameBlock && restore_head_text != null)
                {
                    bool isCanRestore = false;
                    // The restore combo is shown, with the header text hidden, only when sorting
                    // by QuoteFields.zero while favourites are in original order. Any other sort
                    // shows the header text instead.
                    if (_sort_field.Equals(QuoteFields.zero) && SelfStockManager.instance.sort_type == SelfStockSortType.original_order)
                    {
                        isCanRestore = true;
                        restore_combo.Content = sort_setting;
                    }
                    if (restore_combo != null)
                    {
                        restore_combo.Visibility = isCanRestore ? Visibility.Visible : Visibility.Collapsed;
                        restore_head_text.Visibility = isCanRestore ? Visibility.Collapsed : Visibility.Visible;
                    }
                    // Choosing QuoteFields.zero on favourites or on self or strategy blocks forces
                    // the favourites sort type to original order. This write comes after the
                    // visibility check above, so that check still sees the previous sort type.
                    if (value.Equals(QuoteFields.zero))
                    {
                        if (this._block.Equals(Blocks.my_favourite) || this._block.IsSelfBlockOrStrategyBlock())
                        {
                            SelfStockManager.instance.sort_type = SelfStockSortType.original_order;
                        }
                    }
                }
            }
        }

        #endregion

        #region Poreview Mouse events

        private void AddMultiSelecties()
        {
            foreach (var item in get_selected_securities())
            {
                MultiSelectSecurities.Add(item);
            }
        }

        /// <summary>
        /// Opens the belongs window for the last selected security with the given exposed flag and
        /// an empty name. Nothing happens when no row is selected or the security is null or bad.
        /// </summary>
        private async Task set_belongs_header(bool isexpose)
        {
            if (data_grid.SelectedItems.Count >= 1)
            {
                var security = get_selected_securities().LastOrDefault();
                if (security != null && !Security.IsNullOrBad(security))
                    await BelongsWindow.Current.setContent(new BelongsConfiguare() { IsExposed = isexpose, securityName = "", security = security });
            }
        }

        /// <summary>
        /// Event-handler form of the method above. It also requires a non-empty row name, which it
        /// passes instead of the exposed flag.
        /// </summary>
        private async void set_belongs_header(object sender, RoutedEventArgs e)
        {
            if (data_grid.SelectedItems.Count >= 1)
            {
                var security = get_selected_securities().LastOrDefault();
                if (security != null && !Security.IsNullOrBad(security))
                {
                    var name = get_selected_name(get_selected_rows().LastOrDefault());
                    if (!string.IsNullOrEmpty(name))
                        await BelongsWindow.Current.setContent(new BelongsConfiguare() { securityName = name, security = security });
                }
            }
        }

        /// <summary>
        /// Arrow and page keys defer the server request until the key is released. When repeated
        /// key-downs have set is_need_request_after_repeat_keydown, the flag is cleared and one
        /// request for the page is sent.
        /// </summary>
        public void on_security_grid_key_up(object sender, KeyEventArgs e)
        {
            if (e.Key.IsOneOf(Key.Up, Key.Down))
            {
                if (is_need_request_after_repeat_keydown)
                {
                    is_need_request_after_repeat_keydown = false;
                    request_securites();
                }
            }
            else if (e.Key.IsOneOf(Key.PageUp, Key.PageDown))
            {
                if (is_need_request_after_repeat_keydown)
                {
                    is_need_request_after_repeat_keydown = false;
                    request_securites();
                }
            }
        }
        #endregion

        /// <summary>
        /// Brings the column that is partly hidden at the left edge into view. It walks the
        /// scrollable columns after the frozen ones, summing widths until it reaches the column
        /// that contains the horizontal offset.
        /// </summary>
        private void scroll_data_grid_to_left()
        {
            double offset_h = GetScrollbar(data_grid, "PART_HorizontalScrollBar").Value;
            if (offset_h == 0) return;
            int left_column_index = 0;
            double offset_target = 0;
            for (int i = data_grid.FrozenColumnCount; i < _column_disply_index.Count; i++)
            {
                var column = _column_disply_index[i];
                left_column_index++;
                // Example with widths 100, 80 and 120 and an offset of 150: 150 is not within
                // 0..100, so the total becomes 100. Then 150 is within 100..180, so
                // left_column_index is 2 and the target is the column at FrozenColumnCount+1.
                if (offset_target <= offset_h && offset_h <= offset_target + column.ActualWidth)
                {
                    break;
                }
                else
                {
                    offset_target = offset_target + column.ActualWidth;
                }
            }
            // Index errors and ScrollIntoView failures are ignored, which leaves the view
            // unchanged.
            try
            {
                var column_target = _column_disply_index[data_grid.FrozenColumnCount + left_column_index - 1];
                data_grid.ScrollIntoView(data_grid.SelectedItem, column_target);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Finds the first column that ends past the visible right edge and scrolls it into view,
        /// or the last column when none does. It returns early when the scroll bar is already at
        /// its maximum or the frozen columns fill the grid width.
        /// </summary>
        private void scroll_data_grid_to_right()
        {
            var scrollbarH = GetScrollbar(data_grid, "PART_HorizontalScrollBar");
            if (scrollbarH.Value == scrollbarH.Maximum) return;
            double frozen_width = 0;
            int begin_column_index = 0;
            frozen_width = 0;
            int right_column_index = 0;
            // The frozen widths are summed first because the running total continues over the
            // scrollable columns and is compared with the grid width plus the offset.
            for (int i = 0; i < data_grid.FrozenColumnCount; i++)
            {
                var column = _column_disply_index[i];
                if (column == null || column.Visibility != Visibility.Collapsed)
                {
                    frozen_width = frozen_width + column.ActualWidth;
                }
            }
            if (frozen_width >= data_grid.ActualWidth) return;

            // The right edge in content coordinates; for example, a width of 600 and an offset of
            // 200 give 800.
            var row_visible_range = data_grid.ActualWidth + scrollbarH.Value;
            for (int i = data_grid.FrozenColumnCount + begin_column_index; i < _column_disply_index.Count; i++)
            {
                var column = _column_disply_index[i];
                // Collapsed columns add no width but are still counted, so right_column_index
                // stays aligned with _column_disply_index.
                if (column != null && column.Visibility == Visibility.Collapsed)
                {
                    right_column_index++;
                    continue;
                }
                frozen_width = frozen_width + column.ActualWidth;
                // Both sides are rounded and one pixel of slack is allowed. A column ending at 801
                // against an edge of 800 therefore still counts as visible.
                if ((Math.Round(frozen_width, 0) - 1) > Math.Round(row_visible_range, 0))
                    break;
                else
                    right_column_index++;
            }
            // begin_column_index stays 0, so the target is FrozenColumnCount plus the counted
            // columns.
            var right_target_index = data_grid.FrozenColumnCount + right_column_index + begin_column_index;
            if (right_target_index <= _column_disply_index.Count - 1)
            {
                try
                {
                    var column_target = _column_disply_index[right_target_index];
                    data_grid.ScrollIntoView(data_grid.SelectedItem, column_target);
                }
                catch { }
            }
            else
            {
                try
                {//减一，是因为要区别于第一种情况，不然冻结和边界会造成后面要到底却不能。
                    var column_target = _column_disply_index[_column_disply_index.Count - 1];
                    data_grid.ScrollIntoView(data_grid.SelectedItem, column_target);
                }
                catch { }
            }
        }

        /// <summary>
        /// Blanks every non-empty CellData in the loaded rows with an empty cell using the
        /// unchanged brush. When row backgrounds are in use, realized rows are also reset to
        /// transparent. Nothing happens when the grid has no columns.
        /// </summary>
        private void empty_security_grid()
        {
            if (data_grid.Columns.Count == 0)
            {
                return;
            }
            for (int i = 0; i < this.data_grid.Items.Count; i++)
            {
                var row = data_table.Rows[i];
                for (int j = 0; j < data_table.Columns.Count; j++)
                {
                    // Empty cells and non-CellData cells are skipped, so they are not rewritten.
                    if (!(row[j] is CellData data) || string.IsNullOrEmpty(data.ToString()))
                        continue;
                    row[j] = new CellData(string.Empty, BrushKeys.DataUnchanged);
                }
                if (_backgroundDic != null && _backgroundDic.Count > 0)
                {
                    // ContainerFromIndex returns null for rows that have no generated container,
                    // so only realized rows get the background reset.
                    var item = data_grid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                    if (item != null)
                        item.SetBackgroundKey(BrushKeys.Transparent);
                }
            }
        }

        /// <summary>
        /// Returns the index in _fields_array of the field whose display name matches the given
        /// label and whose FieldID is 0. It returns -1 when there is no such field or the array is
        /// null.
        /// </summary>
        private int GetSortIndex()
        {
            if (_fields_array == null)
                return -1;
            int sort_index = -1;
            int current_index = 0;
            foreach (var item in _fields_array)
            {
                if (item.GetFieldDisplayName() == "排序" && item.FieldID == 0)
                {
                    sort_index = current_index;
                    break;
                }
                current_index++;
            }
            return sort_index;
        }

        /// <summary>
        /// Works like empty_security_grid but keeps the sort column filled with absolute 1-based
        /// row numbers; for example, visible_begin 40 gives 41, 42 and so on. Without a sort column
        /// it falls back to plain clearing.
        /// </summary>
        private void empty_security_grid_with_index()
        {
            var sort_index = GetSortIndex();
            if (sort_index >= 0)
            {
                for (int i = 0; i < this.data_grid.Items.Count; i++)
                {
                    var row = data_table.Rows[i];
                    for (int j = 0; j < data_table.Columns.Count; j++)
                    {
                        if (j == sort_index)
                        {
                            row[j] = new CellData($"{visible_begin + i + 1}", BrushKeys.DataUnchanged);
                            continue;
                        }
                        if (!(row[j] is CellData data) || string.IsNullOrEmpty(data.ToString()))
                            continue;
                        row[j] = new CellData(string.Empty, BrushKeys.DataUnchanged);
                    }
                }
            }
            else
            {
                empty_security_grid();
            }
        }

        /// <summary>
        /// Futures multiples pages never count as market requests; otherwise the block decides.
        /// </summary>
        public bool is_market_request
        {
            get
            {
                return is_futures_mutiples_page ? false : this._block.isMarketBlock();
            }
        }

        public bool is_belongs_location { get => _is_belongs_location; set => _is_belongs_location = value; }

        private async Task<List<Security>> GetSelfSecurities()
        {
            return await Helpers.GetFavoriteSecuritiesWhenQuoteFieldIsZero();
        }

        /// <summary>
        /// Loads the current page of favourites. Sorting by QuoteFields.zero keeps the favourites
        /// order and slices the list locally. Two other fields are sorted locally, and every other
        /// field is sorted by the data center.
        /// </summary>
        private async Task DoWachListSecurities()
        {
            short visible_row_count = (short)manager.portview_size;
            //当前排序列为排序列时
            if (sort_field.Equals(QuoteFields.zero))
            {
                List<Security> self_securities = await GetSelfSecurities();
                // New Three Board mode keeps only the four New Three Board markets.
                if (is_new_three_self)
                {
                    List<Security> self_securities_new = new List<Security>();
                    foreach (var item in self_securities)
                    {
                        if (item.Market == Markets.NewThreeBoardA || item.Market == Markets.NewThreeBoardT || item.Market == Markets.NewThreeBoardB || item.Market == Markets.NewThreeBoardIndex)
                        {
                            self_securities_new.Add(item);
                        }
                    }
                    self_securities = self_securities_new;
                }
                // If the page start is past the end of a non-empty list, the view jumps back to
                // the first page. For example, 30 favourites with visible_begin 40 resets the
                // start to 0.
                if (self_securities.Count - visible_begin <= 0 && self_securities.Count > 0)
                {
                    this.visible_begin = 0;
                }
                set__scrollbar_maxvalue(self_securities.Count);
                // After the reset above, only an empty list reaches this branch, which clears the
                // grid.
                if (self_securities.Count - visible_begin <= 0)
                {
                    securities = new List<Security>();
                    empty_security_grid(); // Clear the line that over the scope.
                    return;
                }


                // Takes at most visible_row_count items starting at visible_begin. For example, 30
                // items with a start of 20 and 25 rows gives GetRange(20, 10).
                this.done_realy_data(self_securities.GetRange(visible_begin, Math.Max(0, Math.Min(self_securities.Count - visible_begin, visible_row_count))));
            }
            else
            {
                // A viewport with zero or fewer rows hides the scroll bar and requests nothing.
                if (visible_row_count <= 0)
                {
                    Logger.Debug($"SecurityGrid visible_row_count:{visible_row_count}", true);
                    set_scroll_bar_visibility(false);
                    return;
                }
                SortArgs grid_sort_args = new SortArgs(visible_begin, visible_row_count, sort_order_type, sort_field);
                // Daily position increase and futures price difference are sorted through
                // HandleLocalSort; a false result ends the load.
                if (sort_field.FieldID.Equals(QuoteFields.position_increase_daily.FieldID) || sort_field.Equals(QuoteFields.futures_price_diff))
                {
                    if (!await HandleLocalSort(visible_row_count, grid_sort_args))
                        return;
                }
                else
                {
                    var self_securities = await GetSelfSecurities();
                    // An empty favourites list stops the feed and clears the grid instead of
                    // sending a sort request.
                    if (self_securities.Count <= 0)
                    {
                        StopDataFeed();
                        securities = new List<Security>();
                        empty_security_grid(); // Clear the line that over the scope.
                        return;
                    }

                    if (is_new_three_self)
                    {
                        List<Security> self_securities_new = new List<Security>();
                        foreach (var item in self_securities)
                        {
                            if (item.Market == Markets.NewThreeBoardA || item.Market == Markets.NewThreeBoardT || item.Market == Markets.NewThreeBoardB || item.Market == Markets.NewThreeBoardIndex)
                            {
                                self_securities_new.Add(item);
                            }
                        }
                        self_securities = self_securities_new;
                        if (self_securities.Count <= 0)
                        {
                            StopDataFeed();
                            securities = new List<Security>();
                            empty_security_grid(); // Clear the line that over the scope.
                            return;
                        }
                    }

                    // The whole filtered list is sent with grid_sort_args for a sorted page. On a
                    // timeout, DoRequestAgain is called and this reply is dropped.
                    var sorted_reply = await NewProtocol.DataCenter.RequestSortedSecuritiesV2(self_securities, grid_sort_args);
                    if (sorted_reply.IsTimeOutResponse())
                    {
                        DoRequestAgain();
                        return;
                    }

                    // The reply is wrapped with the sort args and passed to
                    // handle_security_list_request, which fills the grid.
                    var sorted_collection = new SortedCollectionReplyData(sorted_reply, grid_sort_args, null);
                    handle_security_list_request(sorted_collection);
                }
            }
        }

    }
}
