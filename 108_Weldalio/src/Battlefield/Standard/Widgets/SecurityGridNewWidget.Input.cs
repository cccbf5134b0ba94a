/*
 * Handles wheel, key and horizontal scrolling for a security grid that loads only one window of
 * rows, starting at visible_begin out of total_count, and reloads that window through
 * request_securites after it moves. Vertical moves mostly go through set_scrollbar_value. In the
 * main/follow K-line grid they go through SetScrollToSpecifyIndex and SetScrollIndexByValue
 * instead, so a paired grid's index stays one page away. The blanking helpers clear CellData in
 * data_table in place, and one of them keeps a rank column numbered from visible_begin. The
 * sort_field setter switches header controls and SelfStockManager's sort type. Two async helpers
 * build security lists, one from a remote JSON query and one from two sorted block requests
 * filtered on ZRZT.
 */
using Battlefield.Engine;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace Battlefield.Standard.Widgets
{
    public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, INewSecuritySettable, ISpecialTemp,ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, IMarketChanged, IWeakEventListener, IPythonGroupEventHandleAble
    {
        /// <summary>
        /// A negative Delta (wheel toward the user) is treated as PageDown. The window moves by
        /// step_count rows rather than a full page. At the top or bottom edge, when the
        /// scroll_wheel personal setting is "true" and there is more than one page of data, the
        /// window wraps to the other end. Paths that don't return early end with a clamp on a
        /// negative start and a data request.
        /// </summary>
        public async void on_preview_mouse_wheel(object sender, MouseWheelEventArgs e)
        {
            Key key = e.Delta < 0 ? Key.PageDown : Key.PageUp;

            // portview_size is the number of rows the viewport shows, and it is used as the page
            // size in every comparison below.
            short visible_row_count = (short)manager.portview_size;

            if (key == Key.PageUp)
            {
                //如果 滚动条已经指向最顶端 执行内容大翻页
                if (visible_begin <= 0)
                {
                    //滚轮支持触底切换 如果数据总数小于一页的大小 不响应了
                    bool is_support = personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true";
                    // In the main/follow K-line grid, wrapping is turned off whatever the setting
                    // says, so reaching the edge only consumes the event.
                    if (MainAndFollow != null && weldalio_func == weldalio_function.KlineGrid)
                    {
                        //如果是主屏跟随屏的情况下 禁止自动刷新
                        is_support = false;
                    }

                    // Wrapping needs more rows than one page. Otherwise the wheel at the top is
                    // consumed, nothing is requested and the window stays where it is.
                    if (is_support && total_count > visible_row_count)
                    {
                        if (MainAndFollow != null && weldalio_func == weldalio_function.KlineGrid)
                        {
                            e.Handled = true;
                            if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                            {
                                if (visible_begin - step_count < visible_row_count)
                                {
                                    return;
                                }
                                await this.SetScrollToSpecifyIndex(visible_begin - step_count, (int)visible_row_count, this.GetSortArgs);

                                if (visible_begin - visible_row_count >= 0)
                                {
                                    this.SetScrollIndexByValue(visible_begin - visible_row_count);
                                }
                                e.Handled = true;
                                return;
                            }
                            else if (MainAndFollow.Item1 && MainAndFollow.Item2)
                            {
                                set_scrollbar_value(total_count - 1);
                                //如果是滚动到最上方 也应该处理一下跟随方式
                                SetScrollIndexByValue(total_count - 1 + visible_row_count);
                                return;
                            }
                        }
                        // Wrapping from the top jumps to the last row index. For example,
                        // total_count 500 gives a scrollbar value of 499.
                        set_scrollbar_value(total_count - 1);
                    }
                    else
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    // Holding left Shift or left Ctrl while scrolling adds the current selection
                    // to MultiSelectSecurities before the window moves.
                    if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        AddMultiSelecties();
                    }
                    

                    // In main/follow mode, the main grid (Item1 true, Item2 false) reloads through
                    // SetScrollToSpecifyIndex and then sets the follow index one page before
                    // visible_begin. The follow grid (both true) moves its scrollbar and sets the
                    // index one page after.
                    if (MainAndFollow != null && weldalio_func == weldalio_function.KlineGrid)
                    {
                        //如果是主屏跟随屏的情况下，重新设置这两个值
                        e.Handled = true;
						if (MainAndFollow.Item1 && !MainAndFollow.Item2)
						{
							// This keeps the main grid's start at or above visible_row_count. For
							// example, with page 20, step 5 and visible_begin 22, 22 - 5 = 17 <
							// 20, so the grid starts at 20 instead.
							if(visible_begin - step_count < visible_row_count)
							{
								await this.SetScrollToSpecifyIndex((int)visible_row_count, (int)visible_row_count, this.GetSortArgs);
							
								// visible_begin is read again after the awaited reload. The follow
								// index goes one page before it, and this is skipped when that
								// value would be negative.
								if (visible_begin - visible_row_count >= 0)
								{
									this.SetScrollIndexByValue(visible_begin - visible_row_count);
								}
								return;
							}
                            // This is the ordinary main-grid step back by step_count, followed by
                            // the same follow-index update.
                            await this.SetScrollToSpecifyIndex(visible_begin - step_count, (int)visible_row_count, this.GetSortArgs);

                            if (visible_begin - visible_row_count >= 0)
                            {
                                this.SetScrollIndexByValue(visible_begin - visible_row_count);
                            }
                            e.Handled = true;
                            return;
                        }
                        else if (MainAndFollow.Item1 && MainAndFollow.Item2)
                        {

                            // The follow grid steps back by step_count but not below 0, then
                            // points the scroll index one page past visible_begin.
                            set_scrollbar_value(Math.Max(0, visible_begin - step_count));
                            
                            SetScrollIndexByValue(Math.Max(0, visible_begin) + visible_row_count);
                            return;
                        }
                    }
                    // This is the normal upward step, clamped at 0. For example, visible_begin 3
                    // with step 5 gives 0.
                    set_scrollbar_value(Math.Max(0, visible_begin - step_count));
                }

            }

            // The bottom-edge test below treats the window as at the end once it reaches past the
            // last index. For example, begin 480, page 20 and total 500 give 500 > 499.
            if (key == Key.PageDown)
            {
                //如果 滚动条已经指向最下端 执行内容大翻页
                if (visible_begin + manager.portview_size > (total_count - 1))
                {
                    bool is_support = personal_center.instance.GetValue("basic_set/scroll/scroll_wheel") == "true";
                    if (MainAndFollow != null && weldalio_func == weldalio_function.KlineGrid)
                    {
                        //如果是主屏跟随屏的情况下 禁止自动刷新
                        is_support = false;
                    }

                    if (is_support && total_count > visible_row_count)
                    {
                        if (MainAndFollow != null && weldalio_func == weldalio_function.KlineGrid)
                        {
                            e.Handled = true;
                            if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                            {
                                if (visible_begin + visible_row_count > total_count)
                                {
                                    return;
                                }
                                await this.SetScrollToSpecifyIndex(visible_begin + step_count + 1, (int)visible_row_count, this.GetSortArgs);
                                if (visible_begin - visible_row_count >= 0)
                                {
                                    SetScrollIndexByValue(visible_begin - visible_row_count);
                                }
                                e.Handled = true;
                                return;
                            }
                            else if (MainAndFollow.Item1 && MainAndFollow.Item2)
                            {
                                set_scrollbar_value(0);
                                //如果是滚动到最下方 也应该处理一下跟随方式
                                SetScrollIndexByValue(visible_row_count);
                                return;
                            }
                        }
                        // Wrapping from the bottom returns to row 0.
                        set_scrollbar_value(0);
                    }
                    else
                    {
                        // Without wrapping, the wheel at the bottom is consumed and no request is
                        // made.
                        e.Handled = true;
                        return;
                    }

                }
                else
                {
                    if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl))
                    {
                        AddMultiSelecties();
                    }

                    if (MainAndFollow != null && weldalio_func == weldalio_function.KlineGrid)
                    {
                        // The main grid advances by step_count + 1. If that would run past
                        // total_count, it starts at total_count - visible_row_count so the last
                        // page stays full. For example, total 500, page 20, step 5 and begin 476
                        // give 476 + 6 + 20 = 502 > 500, so the grid starts at 480.
                        if (MainAndFollow.Item1 && !MainAndFollow.Item2)
                        {
							e.Handled = true;
							// Nothing moves when the window already extends past total_count.
							if (visible_begin + visible_row_count > total_count)
							{
								return;
							}
							if (visible_begin + step_count + 1 + visible_row_count > total_count)
							{
								await this.SetScrollToSpecifyIndex(total_count - visible_row_count, (int)visible_row_count, this.GetSortArgs);
							}
							else
							{
								await this.SetScrollToSpecifyIndex(visible_begin + step_count + 1, (int)visible_row_count, this.GetSortArgs);
							}

							if (visible_begin - visible_row_count >= 0)
                            {
                                SetScrollIndexByValue(visible_begin - visible_row_count);
                            }
                            e.Handled = true;
                            return;
                        }
                        else if (MainAndFollow.Item1 && MainAndFollow.Item2)
                        {
                            // The follow index sits one page past visible_begin, so two pages must
                            // still fit before the end. Otherwise the event is consumed without
                            // moving.
                            if (visible_begin + visible_row_count * 2 >= total_count)
                            {
                                e.Handled = true;
                                return;
                            }

                            // When no more than step_count rows remain beyond those two pages, the
                            // scrollbar advances only by the remainder tmp. For example, total
                            // 500, page 20, step 10 and begin 455 give tmp 5, so the scrollbar
                            // goes to 460.
                            if (total_count - (visible_begin + visible_row_count * 2) <= step_count)
                            {
                                int tmp = total_count - visible_begin - visible_row_count * 2;
                                SetScrollIndexByValue(visible_begin + visible_row_count);
                                set_scrollbar_value(visible_begin + tmp);
                            }
                            else
                            {
                                set_scrollbar_value(visible_begin + step_count);
                                SetScrollIndexByValue(visible_begin + visible_row_count);
                            }
                            e.Handled = true;
                            return;
                        }
                    }

                    // This is the normal downward step. There is no upper clamp here because
                    // reaching the end is handled by the edge branch above.
                    set_scrollbar_value(visible_begin + step_count);

                }
            }

            // This guard resets a negative start to row 0 and points the follow index at one page.
            if (visible_begin < 0)
            {
                set_scrollbar_value(0);
                SetScrollIndexByValue(visible_row_count);
            }

            e.Handled = true;

            // Paths that returned early above don't reach this request.
            request_securites();
        }
        
        /// <summary>
        /// This is true only outside the futures multi-page mode and when the current block is a
        /// market block.
        /// </summary>
        public bool is_market_request { get { return !is_futures_mutiples_page && _block.isMarketBlock; } }
        
        /// <summary>
        /// Uses the last selected security and the name shown in the last selected row to fill
        /// BelongsWindow. It does nothing when no row is selected, when the security IsBad, or when
        /// the name is empty.
        /// </summary>
        private async void set_belongs_header(object sender, RoutedEventArgs e)
        {
            if (this.data_grid.SelectedItems.Count >= 1)
            {
                Security security = this.get_selected_securities().LastOrDefault();
                if (!security.IsBad)
                {
                    string securityName = this.get_selected_name(this.get_selected_rows().LastOrDefault());
                    if (!string.IsNullOrEmpty(securityName))
                    {
                        await BelongsWindow.Current.setContent(new BelongsConfiguare { securityName = securityName, security = security });
                    }
                }
            }
        }
        /// <summary>
        /// This awaitable overload follows the same selection rule but sends an empty name and
        /// passes the IsExposed flag.
        /// </summary>
        private async Task set_belongs_header(bool isexpose)
        {
            if (this.data_grid.SelectedItems.Count >= 1)
            {
                Security security = this.get_selected_securities().LastOrDefault();
                if (!security.IsBad)
                {
                    await BelongsWindow.Current.setContent(new BelongsConfiguare { IsExposed = isexpose, securityName = "", security = security });
                }
            }
        }

        /// <summary>
        /// A released Up/Down or PageUp/PageDown key issues one request when
        /// is_need_request_after_repeat_keydown is set. Clearing the flag first means the next
        /// key-up doesn't request again.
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
            else if (e.Key.IsOneOf(Key.PageDown, Key.PageUp))
            {
                if (is_need_request_after_repeat_keydown)
                {
                    is_need_request_after_repeat_keydown = false;
                    request_securites();
                }
            }
        }

        /// <summary>
        /// The mini-app title wheel moves the selection one loaded row at a time. Only at the first
        /// or last loaded row does it shift the window by one row and request data. A negative
        /// Delta means down.
        /// </summary>
        public void MiniAppTitleMouseWheel(object sender, MouseWheelEventArgs e)
        {
            Key key = e.Delta < 0 ? Key.Down : Key.Up;
            if (key == Key.Up)
            {
                // With no selection (-1) or with row 0 selected, this falls through to scrolling
                // the window up by one row.
                if (data_grid.SelectedIndex != 0 && data_grid.SelectedIndex > 0)
                {
                    data_grid.SelectedIndex = data_grid.SelectedIndex - 1;
                    e.Handled = true;
                    return;
                }
            }
            else if (key == Key.Down)
            {
                short visible_row_count = (short)manager.portview_size;
                // The selection moves down while it is not on the last row of data_table.
                if (data_grid.SelectedIndex < data_table.Rows.Count - 1)
                {
                    data_grid.SelectedIndex = data_grid.SelectedIndex + 1;
                    e.Handled = true;
                    return;
                }
                else if (visible_begin + visible_row_count > total_count - 1)
                {
                    e.Handled = true;
                    return;
                }

            }
            // followcode is reset to BadSecurity whenever the window itself shifts.
            followcode = Security.BadSecurity;
            if (key == Key.Up)
            {
                set_scrollbar_value(Math.Max(0, visible_begin - 1));
            }
            else if (key == Key.Down)
            {
                // The upward shift above is clamped at 0, but this downward shift is not clamped.
                set_scrollbar_value(visible_begin + 1);
            }

            e.Handled = true;

            request_securites();


            // The negative-start reset happens after the request has already been issued.
            if (visible_begin < 0)
            {
                set_scrollbar_value(0);
            }
        }

        /// <summary>
        /// Scrolls left by one column. It walks the non-frozen columns in display order and adds up
        /// their widths until one column's span contains the current horizontal offset, then
        /// scrolls that column into view with the selected item. For example, widths 80 and 100
        /// with offset 150 pick the second non-frozen column, because 80 ≤ 150 ≤ 180.
        /// </summary>
        private void scroll_data_grid_to_left()
        {
            var scroll_bar = GetScrollbar(data_grid, "PART_HorizontalScrollBar");
            double grid_value = scroll_bar.Value;
            // At the left edge there is nothing to scroll.
            if (grid_value == 0)
            {
                return;
            }
            int col_index_old = 0;
            double grid_width = 0;
            for (int col_index = data_grid.FrozenColumnCount; col_index < _column_disply_index.Count; col_index++)
            {
                var temp_col = _column_disply_index[col_index];
                col_index_old++;
                // An offset exactly on a boundary matches the earlier column, because both ends of
                // the comparison are inclusive.
                if (grid_width <= grid_value && grid_value <= grid_width + temp_col.ActualWidth)
                {
                    break;
                }
                grid_width += temp_col.ActualWidth;
            }
            try
            {
                // col_index_old counts columns visited from FrozenColumnCount, so subtracting 1
                // gives the matched column's index.
                var temp_col = _column_disply_index[data_grid.FrozenColumnCount + col_index_old - 1];
                data_grid.ScrollIntoView(data_grid.SelectedItem, temp_col);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Scrolls right by one column. It adds up the widths of the visible frozen columns, then
        /// keeps adding visible scrollable columns until the total passes the viewport's right
        /// edge, and scrolls the first column beyond that edge into view. Collapsed columns count
        /// toward the index but add no width.
        /// </summary>
        private void scroll_data_grid_to_right()
        {
            var scroll_bar = GetScrollbar(data_grid, "PART_HorizontalScrollBar");
            double grid_value = scroll_bar.Value;
            double max_toleft = scroll_bar.Maximum;
            // At the right edge there is nothing to scroll.
            if (grid_value == max_toleft)
            {
                return;
            }
            double grid_width = 0;
            int col_index_old = 0;

            int line_change_col = 0;
            grid_width = 0;
            int realy_right_col = 0;
            for (int col_index = 0; col_index < data_grid.FrozenColumnCount; col_index++)
            {
                var temp_col = _column_disply_index[col_index];
                if (temp_col != null && temp_col.Visibility == Visibility.Collapsed)
                {
                    continue;
                }
                grid_width += temp_col.ActualWidth;
            }

            //冻结列的宽度小于控件的宽度，说明还没有到头，可以继续滚动
            if (grid_width < data_grid.ActualWidth)
            {
                // This is the right edge of the viewport measured from the grid's left side. For
                // example, frozen width 100, viewport 600 and offset 0 give 600. Scrollable widths
                // of 200 each bring the running total to 300, 500 and then 700. At 700 the loop
                // breaks with realy_right_col 2, so the target is the third scrollable column.
                double current_width = data_grid.ActualWidth + grid_value;
                var col_count = _column_disply_index.Count;
                for (int col_index = data_grid.FrozenColumnCount + line_change_col; col_index < col_count; col_index++)
                {
                    var temp_col = _column_disply_index[col_index];
                    if (temp_col != null && temp_col.Visibility == Visibility.Collapsed)
                    {
                        realy_right_col++;
                        continue;
                    }
                    grid_width += temp_col.ActualWidth;
                    // Rounding plus the 1 subtraction lets a column ending up to about one pixel
                    // past the edge still count as fully visible. For example, totals of 600.4 and
                    // 601 don't break against 600, but 602 does.
                    if (Math.Round(grid_width, 0) - 1 > Math.Round(current_width, 0))
                    {
                        break;
                    }
                    realy_right_col = realy_right_col + 1;
                }
                int new_col_index = data_grid.FrozenColumnCount + realy_right_col + line_change_col;
                // When the computed index falls past the last column, the last column is scrolled
                // into view instead.
                if (new_col_index <= _column_disply_index.Count - 1)
                {
                    try
                    {
                        var temp_col = _column_disply_index[new_col_index];
                        data_grid.ScrollIntoView(data_grid.SelectedItem, temp_col);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    try
                    {
                        var temp_col = _column_disply_index[_column_disply_index.Count - 1];
                        data_grid.ScrollIntoView(data_grid.SelectedItem, temp_col);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Blanks the grid in place without removing rows. For each row it resets the bell in the
        /// bell column to BadSecurity, replaces non-empty CellData with empty plain cells, and sets
        /// row backgrounds to transparent when _backgroundDic has entries. data_table.Rows is
        /// indexed by grid item index, so data_table must have at least as many rows as data_grid
        /// has items.
        /// </summary>
        void empty_security_grid()
        {
            if (data_grid.Columns.Count == 0)
            {
                return;
            }

            for (int i = 0; i < data_grid.Items.Count; i++)
            {
                DataGridCell bell_cell = Warn.GetCell(data_grid, i, Bell_ColumIndex);
                if (bell_cell != null)
                {
                    AnimatableBell bell = Helpers.get_first_visual_child<AnimatableBell>(bell_cell);
                    if (bell != null)
                    {
                        bell.security = Security.BadSecurity;
                    }
                }

                DataRow sec_data = data_table.Rows[i];
                for (int ncol = 0; ncol < data_table.Columns.Count; ncol++)
                {
                    var cellData = sec_data[ncol] as CellData;
                    // Only non-empty CellData values are replaced. Values that are blank or not
                    // CellData stay as they are.
                    if (cellData != null && !string.IsNullOrEmpty(cellData.ToString()))
                    {
                        sec_data[ncol] = new CellData(string.Empty, BrushKeys.DataPlain);
                    }
                }

                if (_backgroundDic != null && _backgroundDic.Count > 0)
                {
                    // Rows without a generated container come back null from ContainerFromIndex
                    // and are skipped.
                    DataGridRow target_row = ((DataGridRow)data_grid.ItemContainerGenerator.ContainerFromIndex(i));
                    if (target_row != null)
                    {
                        target_row.Background = Weldalio.UI.Factory.CreateFrozenSolidColorBrush(Colors.Transparent);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the position in _fields_array of the first field with FieldID 0 and the given
        /// display name. It returns -1 when there is no such field or the array is null.
        /// </summary>
        int GetSortIndex()
        {
            if (this._fields_array == null)
            {
                return -1;
            }
            int _sort_index = -1;
            int tmpindex = 0;
            foreach (var field in this._fields_array)
            {
                if (field.GetFieldDisplayName() == "排序" && field.FieldID == 0)
                {
                    _sort_index = tmpindex;
                    break;
                }
                tmpindex++;
            }
            return _sort_index;
        }
        /// <summary>
        /// Clears the bell of every name label in SecurityNameLabelsDic.
        /// </summary>
        void ClearAllNameBell()
        {
            foreach (var item in SecurityNameLabelsDic)
            {
                item.Value.bell.Clear();
            }
        }
        /// <summary>
        /// Works like empty_security_grid but keeps row numbering. When a rank column exists, each
        /// row's rank cell becomes visible_begin + i + 1, so visible_begin 40 gives 41, 42 and so
        /// on, and the other non-empty cells are blanked. This path doesn't reset bell-column bells
        /// or row backgrounds. Name-label bells are cleared in both paths.
        /// </summary>
        void empty_security_grid_with_index()
        {
            int _sort_index = GetSortIndex();
            ClearAllNameBell();
            if (_sort_index >= 0)
            {
                for (int i = 0; i < data_grid.Items.Count; i++)
                {
                    DataRow sec_data = data_table.Rows[i];
                    for (int ncol = 0; ncol < data_table.Columns.Count; ncol++)
                    {
                        if (ncol == _sort_index)
                        {
                            sec_data[ncol] = new CellData((visible_begin + i + 1).ToString(), BrushKeys.DataPlain);
                        }
                        else
                        {
                            var cellData = sec_data[ncol] as CellData;
                            if (cellData != null && !string.IsNullOrEmpty(cellData.ToString()))
                            {
                                sec_data[ncol] = new CellData(string.Empty, BrushKeys.DataPlain);
                            }
                        }
                    }
                }
            }
            else
            {
                empty_security_grid();
            }
        }

        public bool is_belongs_location
        {
            get
            {
                return _is_belongs_location;
            }
            set
            {
                _is_belongs_location = value;
            }
        }

        /// <summary>
        /// 排序列
        /// </summary>
        public Field sort_field
        {
            get
            {
                return this._sort_field;
            }
            // After storing the value, the setter updates the header. With a name-check block
            // present, choosing QuoteFields.zero while the favourite sort type is Custom shows
            // restore_combo, filled with sort_setting, in place of restore_head_text. Any other
            // case shows the text.
            set
            {
                this._sort_field = value;

                if (this.IsHasCheckNameBlock && this.restore_head_text != null)
                {
                    bool is_need_change = false;
                    if (this._sort_field.Equals(QuoteFields.zero) && SelfStockManager.instance.sort_type == SelfStockSortType.Custom)
                    {
                        is_need_change = true;
                        this.restore_combo.Content = this.sort_setting;

                    }
                    if (this.restore_combo != null)
                    {
                        this.restore_combo.Visibility = is_need_change ? Visibility.Visible : Visibility.Collapsed;
                        this.restore_head_text.Visibility = is_need_change ? Visibility.Collapsed : Visibility.Visible;
                    }

                    // Choosing the zero field on the favourites block or a block-stock-id list
                    // switches SelfStockManager to Custom sorting.
                    if (value.Equals(QuoteFields.zero))
                    {
                        if (_block.Equals(Blocks.my_favourite) || _block.isBlockStockId)
                        {
                            SelfStockManager.instance.sort_type = SelfStockSortType.Custom;
                        }
                    }
                }
                // Mini-app favourites or block lists, and stock value lists in the K-line grid,
                // show the sort state in name_restore_head_text.
                if ((this.IsMiniApp && _block.Equals(Blocks.my_favourite)) || (this.IsMiniApp && _block.isBlockStockId) || (this.m_board_type == board_type.StockValueList && this.weldalio_func == weldalio_function.KlineGrid))
                {
                    if (this.name_restore_head_text != null)
                    {
                        // With the zero field, the header shows a numbering label for stock value
                        // lists and a name label otherwise. With a real sort field, it shows a
                        // restore or cancel-sort label.
                        this.name_restore_head_text.Text = this._sort_field.Equals(QuoteFields.zero) ? (this.m_board_type == board_type.StockValueList ? "序号" : "名称") : (this.m_board_type == board_type.StockValueList ? "恢复" : "取消排序");
                        // A stock value list with no sort column header always shows the numbering
                        // label.
                        if (this.sort_column_header == null && this.m_board_type == board_type.StockValueList)
                        {
                            this.name_restore_head_text.Text = "序号";
                        }

                        if (value.Equals(QuoteFields.zero))
                        {
                            SelfStockManager.instance.sort_type = SelfStockSortType.Custom;
                        }
                    }
                }
            }
        }

        #region MultiSelect 
        /// <summary>
        /// Appends the currently selected securities to MultiSelectSecurities. It is called by the
        /// wheel handler while left Shift or left Ctrl is held.
        /// </summary>
        private void AddMultiSelecties()
        {
            var SelectSecurities = this.get_selected_securities();
            foreach (var temp in SelectSecurities)
            {
                MultiSelectSecurities.Add(temp);
            }
        }
        #endregion

        /// <summary>
        /// Selects which part of the favourites list GetSelfSecurities returns.
        /// </summary>
        private enum SelfStockShowType
        {
            All,
            Futures,
            UnFutures,
        }

        /// <summary>
        /// Fetches the favourites list and filters it by Market.IsFuturesSelf. All returns the list
        /// exactly as fetched.
        /// </summary>
        private async Task<List<Security>> GetSelfSecurities(SelfStockShowType type)
        {
            var results = await Helpers.GetFavoriteSecuritiesWhenQuoteFieldIsZero();
            if (type == SelfStockShowType.Futures)
            {
                return results.Where(f => f.Market.IsFuturesSelf).ToList();
            }
            else if (type == SelfStockShowType.UnFutures)
            {
                return results.Where(f => !f.Market.IsFuturesSelf).ToList();
            }
            else
            {
                return results;
            }
        }

		/// <summary>
		/// Sends the query text in an HTTP GET and parses the JSON reply. For each entry in
		/// result.data split on '.', the market is parsed from the second part with
		/// Market.ParseFromOldID and passed, with the first part, to the Security constructor. An
		/// empty query, a nonzero errorcode, no usable entries or any parse exception all give an
		/// empty list.
		/// </summary>
		private async Task<List<Security>> HandleSecuritiesFromWencaiAsync(string IwencaiParse)
		{
			if (string.IsNullOrEmpty(IwencaiParse))
				return new List<Security>();

			string jsonString =  await Weldalio.Core.Globals.HttpGetStringAsync(string.Format("http://query.example/i/index/index/app/19/?num=600&query={0}&stock_suffix=number", IwencaiParse));
		    try
            {
                var json = JObject.Parse(jsonString);
                var result = json["result"];
                // A missing errorcode key makes ToString throw, which the catch turns into the
                // same empty result.
                if (json["errorcode"].ToString()!="0")
                {
                    return new List<Security>();

                }
                var data = result["data"];
                var strArrs = data.Children();
                var jsonSecurities = new List<Security>();
                foreach (var temp in strArrs)
                {
                    string[] splitStrings = temp.ToString().Split('.');
                    // Entries without a dot are skipped.
                    if (splitStrings.Length >= 2)
                    {
                        jsonSecurities.Add(new Security(Market.ParseFromOldID(splitStrings[1]).ToString(), splitStrings[0]));
                    }
                }

                if (jsonSecurities.Count == 0)
                {
                    return new List<Security>();
                }
                return jsonSecurities;
            }
            catch(Exception e)
            {

            }     
			return new List<Security>();

		}
		/// <summary>
		/// Collects the securities of the current block whose ZRZT value equals sign. It requests
		/// the first 100 by ZRZT descending and the first 100 ascending, merges them, and fetches
		/// realtime ZRZT for the merged list. Matches are kept by comparing each value's string
		/// form to sign, and the result goes to handle_security_list_request. The method stops
		/// silently if either sorted request returns no securities.
		/// </summary>
		private async void DealNewThree(string sign)
		{
			SortArgs args1 = new SortArgs(0, 100, SortOrder.Descending, QuoteFields.ZRZT);
			DataResponseV2 response = await Weldalio.Sdk.NewProtocol.DataCenter.RequestSortedCollectionV2(_block.id, args1);
			SortedCollectionReplyData replyData = new SortedCollectionReplyData(response, args1);
			if (replyData.securities.Count == 0)
			{
				return;
			}
			args1 = new SortArgs(0, 100, SortOrder.Ascending, QuoteFields.ZRZT);
			response = await Weldalio.Sdk.NewProtocol.DataCenter.RequestSortedCollectionV2(_block.id, args1);
			SortedCollectionReplyData replyData2 = new SortedCollectionReplyData(response, args1);
			if (replyData2.securities.Count == 0)
			{
				return;
			}
			// The ascending results are appended to the descending ones, so one realtime request
			// covers both ends of the ranking.
			replyData.securities.AddRange(replyData2.securities);

			var response2 = await Weldalio.Sdk.NewProtocol.DataCenter.RequestRealtimeV2(replyData.securities, new List<QuoteField>() { QuoteFields.ZRZT });
			RealtimeReplyData replyData3 = new RealtimeReplyData(response2, new List<QuoteField>() { QuoteFields.ZRZT });
			response2.Reset();
			List<Security> securities = new List<Security>();
			foreach (var item in replyData3.data)
			{
				object val;
				if (item.Value.TryGetValue(QuoteFields.ZRZT, out val))
				{
					if (val.ValueAsString() == sign)
					{
						securities.Add(item.Key);
					}
				}
			}
			// The total passed here is the filtered count, so the reply describes exactly the
			// matching securities.
			SortedCollectionReplyData NewThreeData = new SortedCollectionReplyData(securities, securities.Count);
			this.handle_security_list_request(NewThreeData);
		}
		
	}
}
