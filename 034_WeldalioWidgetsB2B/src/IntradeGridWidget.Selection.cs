/*
 * Handles row selection, the context menu, fitting rows to the widget's height, and hover popups
 * for the intraday quote grid. The selection helpers map selected grid rows back to data by
 * position: row i of data_grid.Items is paired with element i of securities (or of _localData),
 * and rows past the end of that list count as blank padding. The layout code works out how many
 * rows fit in the current height and stretches the row height to use the leftover pixels. It then
 * resizes data_table to exactly that many rows and requests quotes for them. Timer callbacks
 * switch to the UI thread with Dispatcher.Invoke, and mouse movement over cells starts delayed
 * popups through dispatcher timers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Weldalio.UI;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Widgets.B2B
{
    public partial class IntradeGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable,
                                             ISpecialTemp, Weldalio.Sdk.Controls.ISecurityGridConfigurable, IMarketSupportable,
                                             IFunctionSettable, ILocalSecuritiesSettable, IIntradeBoardTypeSettable, IBelongsLocation,
                                             IConstituentStock, IGridConf, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow,
                                             ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IIntradeLocalDataSettable,
                                             ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, ILocalDataChanged, IIntradeQueryCountSettable,
                                             ISecurityGridVScrollPositionChanged, IIntradeGridMenuItems, IIntradeRequestFields, ISecurityGridConfig, ISetSecurityGridUI,
                                             IIntradeGridMouseEvents
    {
        /// <summary>
        /// Hides every widget in the parent module group that implements ISecuritySettable, except
        /// IntradeGridWidget instances, which are skipped whether or not they are this widget.
        /// </summary>
        private void BtnCollapsed_Click(object sender, RoutedEventArgs e)
        {
            foreach (ISecuritySettable child in ParentModuleGroupObject.find_logic_Wiget__children<ISecuritySettable>())
            {
                var widget = child as Widget;
                if (widget != null && !(child is IntradeGridWidget))
                    widget.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Does the reverse of BtnCollapsed_Click: it makes the same set of non-IntradeGridWidget
        /// siblings visible again.
        /// </summary>
        private void BtnVisable_Click(object sender, RoutedEventArgs e)
        {
            foreach (ISecuritySettable child in ParentModuleGroupObject.find_logic_Wiget__children<ISecuritySettable>())
            {
                var widget = child as Widget;
                if (widget != null && !(child is IntradeGridWidget))
                    widget.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 取得选中的证券。在F10工具栏中会使用到
        /// </summary>
        private Security get_selected_security()
        {
            // SelectedIndex is -1 when no row is selected, and the range check below turns that
            // into null. A null result also comes back whenever securities is not a
            // List<Security>, even if a row is selected.
            int index = data_grid.SelectedIndex;
            var tmp = securities as List<Security>;
            if (tmp != null && index < tmp.Count && index >= 0)
                return tmp[index];
            return null;
        }

        /// <summary>
        /// Adds the current grid selection to MultiSelectSecurities and returns that collection's
        /// contents. If the collection was empty, it returns only the grid selection.
        /// </summary>
        private List<Security> GetSelectedSecuritiesWithMuitlSelect()
        {
            var selectSecurities = get_selected_securities();
            if (MultiSelectSecurities.Count > 0)
            {
                foreach (var se in selectSecurities)
                    MultiSelectSecurities.Add(se);

                selectSecurities = MultiSelectSecurities.ToList();
            }

            // Clear runs on both paths, so each call uses up the accumulated multi-selection and
            // nothing carries over to the next call.
            MultiSelectSecurities.Clear();
            return selectSecurities;
        }

        /// <summary>
        /// 取得证券名称。在F10工具栏中会使用到
        /// </summary>
        private string get_selected_security_name()
        {
            // Any exception thrown while reading headers, cells or the cache yields an empty
            // string instead of reaching the caller.
            try
            {
                int index = data_grid.SelectedIndex;
                if (index < 0)
                    return "";

                // In these two modes the name text is read from one specific column rather than
                // from the quote cache.
                if (is_futures_stock_link || _block == Blocks.ai_similiarty_type)
                {
                    // column_index keeps pace with the foreach over data_grid.Columns, so every
                    // path that moves to the next column must increment it.
                    int column_index = 0;
                    foreach (DataGridColumn dataGridColumn in data_grid.Columns)
                    {
                        if (is_futures_stock_link)
                        {
                            // In futures-link mode each header Tag holds a QuoteField. Columns are
                            // skipped until one has the fixed related-theme display name.
                            var quote_field = ((dataGridColumn.Header as DataGridColumnHeader).Tag as QuoteField);
                            if (!quote_field.DisplayName.Equals("A股关联主题"))
                            {
                                column_index++;
                                continue;
                            }

                            // Reads the realized cell visual for the selected item. If that
                            // content is not a TextBlock, the scan goes on to later columns.
                            FrameworkElement grid_cell = data_grid.Columns[column_index].GetCellContent(data_grid.Items[index]);
                            if (!(grid_cell is TextBlock))
                            {
                                column_index++;
                                continue;
                            }

                            string source_data = (grid_cell as TextBlock).Text;
                            return source_data;
                        }
                        else if (_block == Blocks.ai_similiarty_type)
                        {
                            // In similarity mode the header Tag is compared as a string. The value
                            // is then read from data_table at the same column position, which
                            // assumes the grid columns and the table columns are in the same
                            // order.
                            var colHeader = dataGridColumn.Header as DataGridColumnHeader;
                            if (((FrameworkElement)colHeader).Tag.ToString().Equals("AI相似个股"))
                            {
                                return this.data_table.Rows[index][column_index].ToString();
                            }
                        }

                        column_index++;
                    }
                }
                else
                {
                    // Default path: the selected security's name comes from the quote cache, and a
                    // bad cached value is shown as "--".
                    Security se = get_selected_security();
                    object obj = cache.GetData(se, QuoteFields.security_name);
                    string name = obj.IsBad() ? "--" : obj.ToString();
                    return name;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
            // Reached when one of the special modes found no matching column.
            return string.Empty;
        }

        /// <summary>
        /// Finds the position of the field whose display name is the fixed name label in the row's
        /// security_table field list. It then reads CellData.value at that same position in
        /// ItemArray. It returns an empty string if no such field exists, if the value is empty, or
        /// on any exception.
        /// </summary>
        private string get_selected_name(System.Data.DataRowView row)
        {
            try
            {
                var contain_field = ((row.Row.Table as security_table).fields as ICollection<Core.Field>);
                int count = 0;
                Core.Field cell_field = null;
                foreach (var field in contain_field)
                {
                    if (field.GetFieldDisplayName() == "名称")
                    {
                        cell_field = field;
                        break;
                    }
                    ++count;
                }
                if (cell_field != null)
                {
                    var cell_text = (row.Row.ItemArray[count] as CellData).value;
                    if (!string.IsNullOrEmpty(cell_text))
                    {
                        return cell_text;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return string.Empty;

        }

        /// <summary>
        /// Applies the same bounds rule as get_selected_security to any row index: out of range, or
        /// securities not being a List&lt;Security&gt;, gives null.
        /// </summary>
        private Security get_security(int index)
        {
            var tmp = securities as List<Security>;
            if (tmp != null && index < tmp.Count && index >= 0)
                return tmp[index];
            return null;
        }

        /// <summary>
        /// Walks every grid item and tests whether it is in SelectedItems, so results come out in
        /// grid order, not click order. Selected rows at or past the securities count are padding
        /// and are dropped. Example: 3 securities, 5 rows, rows 1 and 4 selected gives
        /// [securities[1]].
        /// </summary>
        private List<Security> get_selected_securities()
        {
            List<Security> selected_securities = new List<Security>();
            int index = 0;
            // ToList lets indexing work for any enumerable; if securities is null, the result is
            // an empty list.
            var securities_list = securities?.ToList();
            if (securities_list == null)
                return selected_securities;
            foreach (DataRowView item in data_grid.Items)
            {
                if (data_grid.SelectedItems.IndexOf(item) >= 0)
                {
                    if (index < securities_list.Count)
                        selected_securities.Add(securities_list[index]);
                }
                index++;
            }
            return selected_securities;
        }

        /// <summary>
        /// Uses the same walk as get_selected_securities but returns the row views. The securities
        /// count still decides which rows qualify, so selected padding rows are excluded.
        /// </summary>
        private List<DataRowView> get_selected_rows()
        {
            List<DataRowView> selected_rows = new List<DataRowView>();
            int index = 0;
            var securities_list = securities?.ToList();
            if (securities_list == null)
                return selected_rows;
            foreach (DataRowView item in data_grid.Items)
            {
                if (data_grid.SelectedItems.IndexOf(item) >= 0)
                {
                    if (index < securities_list.Count)
                        selected_rows.Add(item);
                }
                index++;
            }
            return selected_rows;
        }

        /// <summary>
        /// Makes sure the menu and its opening handler exist before adding the item, so items added
        /// before the first right-click are kept.
        /// </summary>
        public void AddMenuItem(MenuItem menuItem)
        {
            init_context_menu();
            GridNormalMenu.Items.Add(menuItem);
        }

        /// <summary>
        /// 取得本地的选择相
        /// </summary>
        public List<KeyValuePair<Security, Dictionary<Core.Field, object>>> GetSeletedLocalItems()
        {
            // Pairs selected rows with _localData by position, and rows past its count are
            // skipped. A null securities still returns an empty list before any row is checked.
            List<KeyValuePair<Security, Dictionary<Core.Field, object>>> selected_rows = new List<KeyValuePair<Security, Dictionary<Core.Field, object>>>();
            int index = 0;
            if (securities == null)
                return selected_rows;
            foreach (DataRowView item in data_grid.Items)
            {
                if (data_grid.SelectedItems.IndexOf(item) >= 0)
                {
                    if (index < _localData.Count)
                        selected_rows.Add(_localData[index]);
                }
                index++;
            }
            return selected_rows;
        }

        /// <summary>
        /// 初始化右键菜单
        /// </summary>
        private void init_context_menu()
        {
            // This guard makes setup run only once. Without it, each AddMenuItem call would
            // replace the menu and attach another ContextMenuOpening handler.
            if (GridNormalMenu != null)
                return;
            SupplyNormalContextMenu();
            ContextMenu = GridNormalMenu;

            //右键菜单项
            this.ContextMenuOpening += (sender, e) =>
            {
                if (ContextMenu != null)
                {
                    // An empty menu is left to default handling, with no suppression.
                    if (ContextMenu.Items.Count == 0)
                        return;

                    // Walks up the visual tree from the clicked element. Reaching a column header
                    // ends the handler, and the menu is suppressed only if that header has no menu
                    // of its own. Reaching a row stops the walk and moves on to the selection
                    // check.
                    DependencyObject parent = e.OriginalSource as DependencyObject;
                    while (parent != null)
                    {
                        if (parent is DataGridColumnHeader)
                        {
                            if ((parent as DataGridColumnHeader).ContextMenu == null)
                                e.Handled = true;

                            return;
                        }
                        else if ((parent is DataGridRow))
                        {
                            break;
                        }
                        parent = VisualTreeHelper.GetParent(parent);
                    }

                    //判斷是否要顯示表格右鍵模組菜單項
                    if (get_selected_securities().Count <= 0)
                    {
                        // If no selected row maps to a security, for example after a right-click
                        // on a blank padding row, the menu is suppressed.
                        e.Handled = true;
                        return;
                    }
                }
            };
        }

        void SupplyNormalContextMenu()
        {
            GridNormalMenu = new ContextMenu();
        }

        /// <summary>
        /// Reduces a multi-row selection to one row, the current SelectedItem, which in WPF is the
        /// first selected item.
        /// </summary>
        private void set_defaut_selectItem()
        {
            if (data_grid.SelectedItems.Count > 1)
            {
                var select = data_grid.SelectedItem;
                data_grid.UnselectAll();
                data_grid.SelectedItem = select;
            }
        }

        #region 自适应相关
        /// <summary>
        /// Uses row_height as a fallback when there are no columns or when the header has not been
        /// measured yet and ActualHeight is still 0.
        /// </summary>
        private double header_actual_height
        {
            get
            {
                if (data_grid.Columns.Count == 0)
                {
                    if (is_industry_in_quotion_page)
                        return row_height;
                    else
                        return row_height;
                }
                var header = data_grid.Columns[0].Header as DataGridColumnHeader;
                var result = ((FrameworkElement)header).ActualHeight;
                if (result <= 0)
                {
                    result = row_height;
                    if (is_industry_in_quotion_page)
                    {
                        if (_block == Blocks.ai_similiarty_type)
                        {
                            result = row_height;
                        }
                        else
                        {
                            result = row_height;
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Height reserved for the horizontal scroll bar: 2 when it is disabled or hidden,
        /// otherwise the measured scroll_bar ActualWidth used as its thickness, otherwise the
        /// theme's ScrollBarThickness.
        /// </summary>
        private double horical_bar_height
        {
            get
            {
                if (data_grid.HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled || data_grid.HorizontalScrollBarVisibility == ScrollBarVisibility.Hidden)
                    return 2;
                if (scroll_bar.ActualWidth > 0)
                    return scroll_bar.ActualWidth;
                return Theme.Doubles["ScrollBarThickness"];
            }
        }

        /// <summary>
        /// Under the new rule, height is the rendered height of a sample string in the normal theme
        /// font plus 7 pixels. Otherwise it is a fixed 26.
        /// </summary>
        private double row_height
        {
            get
            {
                if (is_new_row_height_rull)
                {
                    var globalFormattedText = Theme.Fonts.MakeFormattedText("国国国国国国国", System.Windows.Media.Brushes.White, Theme.Fonts.Normal);
                    var heigh = globalFormattedText.Height + 6 + 1;
                    return heigh;
                }

                return 26;
            }
        }
        #endregion

        /// <summary>
        /// Example: ActualHeight 300, header 26, bar 2 and row 26 give (300-26-2-2)/26 = 270/26 ≈
        /// 10.4, which the int cast truncates to 10 rows.
        /// </summary>
        private int cacluate_current_visible_row_count()
        {
            return (int)((ActualHeight - header_actual_height - horical_bar_height - 2) / row_height);
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the handlers
        /// below go through Dispatcher.Invoke.
        /// </summary>
        private Timer UpdateLayoutRowsTimer { get; }
        private Timer DelayRequestTimer { get; }
        /// <summary>
        /// Runs UpdateLayoutRows on the UI thread, because it changes the grid and data_table.
        /// </summary>
        public void HandleUpdateLayoutRowsTimerElapsed(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                UpdateLayoutRows();
            });
        }

        private bool isClear { get; set; } = false;

        void UpdateLayoutRows()
        {
            // With a fixed row count the height calculation is skipped. The code only stops the
            // timer and requests quotes, and in one-screen scroll mode it pages by FixedRowCount.
            if (FixedRowCount > 0)
            {
                UpdateLayoutRowsTimer.Stop();
                // Leaves the interval at 150 ms for the next time the timer is started.
                UpdateLayoutRowsTimer.Interval = 150;
                request_securites();

                if (personal_center.instance.GetValue("basic_set/scroll/one_screem") == "true")
                    step_count = FixedRowCount;

                return;
            }

            UpdateLayoutRowsTimer.Stop();
            UpdateLayoutRowsTimer.Interval = 150;
            // A height within ±0.1 of the last handled height counts as unchanged, so repeated
            // ticks or tiny layout jitter do not rebuild the rows.
            if (preActualHeight < ActualHeight + 0.1 && preActualHeight > ActualHeight - 0.1)
            {
                return;
            }
            preActualHeight = this.ActualHeight;

            int show_securities_count = cacluate_current_visible_row_count();
            // A computed count of 200 or more is treated as out of range, and nothing is changed.
            if (show_securities_count >= 200)
                return;

            if (show_securities_count > 0)
            {
                // Spreads the leftover pixels evenly over the rows. Example: 270 usable pixels
                // with 10 rows of 26 gives (270-260)/10 = 1, so RowHeight becomes 27 and the rows
                // fill the area exactly.
                var adjust_height = (this.ActualHeight - header_actual_height - horical_bar_height - 2 - row_height * show_securities_count) / show_securities_count;
                if (is_float_horizontal_scrollbar)
                {
                    // In float scrollbar mode a fixed 16 is reserved instead of the measured bar
                    // height plus 2.
                    adjust_height = (this.ActualHeight - header_actual_height - 16 - row_height * show_securities_count) / show_securities_count;
                }
                if (adjust_height > 0)
                {
                    if (!is_industry_in_quotion_page)
                    {
                        data_grid.RowHeight = row_height + adjust_height;
                    }
                }
                else
                {
                    // A negative adjustment shrinks the rows only in float scrollbar mode. An
                    // exact fit resets them to the base height.
                    if (is_float_horizontal_scrollbar)
                    {
                        data_grid.RowHeight = row_height + adjust_height;
                    }
                    else if (adjust_height == 0)
                    {
                        data_grid.RowHeight = row_height;
                    }
                }

            }

            if (show_securities_count < 0)
                return;

            // When the count already equals manager.portview_size, the table is left as it is,
            // though the row height above has already been updated.
            if (show_securities_count == manager.portview_size)
            {
                return;
            }

            // BeginLoadData and EndLoadData wrap the resize, which suspends notifications, index
            // upkeep and constraints. Rows are removed from the end and blank rows are appended
            // until the table has exactly show_securities_count rows.
            set_scrollbar_view_port_size(show_securities_count);
            data_table.BeginLoadData();
            while (data_table.Rows.Count > show_securities_count)
            {
                data_table.Rows.RemoveAt(data_table.Rows.Count - 1);
                if (data_table.Rows.Count <= 0)
                    break;
            }
            while (data_table.Rows.Count < show_securities_count)
                data_table.Rows.Add();

            // ItemsSource is bound to the table view the first time this point is reached.
            if (data_grid.ItemsSource == null)
            {
                data_grid.ItemsSource = data_table.DefaultView;
            }


            // Quotes are requested only when at least one row fits. A zero count empties the table
            // without fetching anything.
            if (show_securities_count > 0)
            {
                request_securites();
            }

            // In one-screen scroll mode, one scroll step moves by a full page of rows.
            if (personal_center.instance.GetValue("basic_set/scroll/one_screem") == "true")
                step_count = data_table.Rows.Count;

            data_table.EndLoadData();
            Logger.PerformanceOutput($"触发 IntradeGridWidget："+block.name+ $" 子控件加载完毕 高度：{ActualHeight}");
        }

        /// <summary>
        /// Works like UpdateLayoutRows, with these differences: the early exit compares against
        /// data_table's row count instead of manager.portview_size, and first_overview mode
        /// reserves 15 pixels. It also hides the grid while resizing, and it neither binds
        /// ItemsSource nor requests quotes.
        /// </summary>
        public void updatelayout_rowsByBlockSameCol(object sender, EventArgs e)
        {
            UpdateLayoutRowsTimer.Stop();
            UpdateLayoutRowsTimer.Interval = 150;

            if (preActualHeight < ActualHeight + 0.1 && preActualHeight > ActualHeight - 0.1)
            {
                return;
            }
            preActualHeight = this.ActualHeight;

            int show_securities_count = cacluate_current_visible_row_count();

            if (show_securities_count >= 200)
                return;

            if (show_securities_count > 0)
            {
                var adjust_height = (this.ActualHeight - header_actual_height - horical_bar_height - 2 - row_height * show_securities_count) / show_securities_count;
                if (weldalio_func == weldalio_function.first_overview)
                {
                    adjust_height = (this.ActualHeight - header_actual_height - 15 - row_height * show_securities_count) / show_securities_count;
                }
                if (adjust_height > 0)
                {
                    if (!is_industry_in_quotion_page)
                    {
                        data_grid.RowHeight = row_height + adjust_height;
                    }
                }
                else
                {
                    if (weldalio_func == weldalio_function.first_overview)
                    {
                        data_grid.RowHeight = row_height + adjust_height;
                    }
                }

            }

            if (show_securities_count < 0)
                return;

            if (show_securities_count == this.data_table.Rows.Count)
            {
                return;
            }

            set_scrollbar_view_port_size(show_securities_count);
            var isRelatedPageLinkage = is_releted_page_linkage;
            // The grid stays hidden while rows are added and removed, so the intermediate row
            // counts are not rendered.
            data_grid.Visibility = Visibility.Hidden;

            while (data_table.Rows.Count > show_securities_count)
            {
                data_table.Rows.RemoveAt(data_table.Rows.Count - 1);
                if (data_table.Rows.Count <= 0)
                    break;
            }
            while (data_table.Rows.Count < show_securities_count)
                data_table.Rows.Add();

            data_grid.Visibility = Visibility.Visible;

            if (personal_center.instance.GetValue("basic_set/scroll/one_screem") == "true")
                step_count = data_table.Rows.Count;
        }

        /// <summary>
        /// On the UI thread, the unlisted stock pool stops the timer and assigns securities its
        /// current value instead of requesting quotes. Every other block requests quotes on each
        /// tick and leaves the timer running.
        /// </summary>
        public void HandleDelayRequestTimerElapsed(object sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                if (_block == Blocks.UnlistedStockPool)
                {
                    DelayRequestTimer.Stop();

                    securities = securities;
                }
                else
                    request_securites();
            });
        }

        #region source

        /// <summary>
        /// Created on first access and cached in _source_popup.
        /// </summary>
        Weldalio.Sdk.Controls.WeldalioPopUp source_popup { get => _source_popup = _source_popup ?? new WeldalioPopUp(); }

        /// <summary>
        /// Created on first access and cached, with a fixed width of 100 and a minimum height of
        /// 100.
        /// </summary>
        Weldalio.Sdk.Controls.WeldalioPopUp extrend_cell_popup { get => _extrend_cell_popup = _extrend_cell_popup ?? new WeldalioPopUp() { Width = 100, MinHeight = 100 }; }

        /// <summary>
        /// Hit-tests the cell under the mouse and does nothing if it is the same cell as last time.
        /// Otherwise it closes the source popup and schedules either the source popup or the text
        /// tip. Any path that does not return early hides all popups, and exceptions are swallowed
        /// so mouse movement never throws.
        /// </summary>
        public void on_datagrid_mouse_move(object sender, System.Windows.Input.MouseEventArgs e)
        {
            try
            {
                var position = e.GetPosition(data_grid);
                var item = data_grid.InputHitTest(position);
                if (item != null)
                {
                    var cell = (item as DependencyObject).get_nearest_parent_with_type<DataGridCell>();
                    if (cell != null)
                    {
                        // precell records the last handled cell, so staying inside one cell keeps
                        // an already scheduled popup alive.
                        if (ReferenceEquals(cell, precell))
                            return;

                        source_popup.IsOpen = false;
                        SourcePopupTimer.Stop();

                        if (precell != null)
                        {
                            var mouse_point = e.GetPosition(precell);
                            if (mouse_point.X == -1)
                                return;
                        }
                        // The column header's Tag supplies the Field bound to this column.
                        var col_bingding = (cell.Column.Header as DataGridColumnHeader).Tag as Weldalio.Core.Field;
                        window = window ?? WeldalioWindow.GetParentWindow(data_grid);
                        // While the window is inactive, no new popup starts unless one is already
                        // open. precell is not updated here, so the same cell is checked again on
                        // the next move.
                        if (!window.IsActive && !source_popup.IsOpen && !extrend_cell_popup.IsOpen) return;
                        precell = cell;
                        // With the mini trend enabled, the name column is left to the mini-trend
                        // popup, and other popups are not hidden.
                        if (is_show_mini_trend && col_bingding.FieldID == QuoteFields.security_name.FieldID)
                            return;

                        // The source popup is tried first, and only for IwencaiField columns. The
                        // text tip is tried only if that returns false.
                        if (col_bingding is IwencaiField && handle_source_pop(col_bingding, cell))
                        {
                            return;
                        }

                        if (handle_extrend_tip_pop(col_bingding, cell))
                        {
                            return;
                        }
                    }
                }

                HideAllPopups();
            }
            catch (Exception)
            {

            }
        }

        System.Timers.Timer MiniTrendPopupTimer { get; }
        System.Windows.Threading.DispatcherTimer SourcePopupTimer { get; }

        System.Windows.Threading.DispatcherTimer ExtrendPopupTimer { get; }

        TextBlock extrend_tip { get; set; }

        /// <summary>
        /// Runs on a thread-pool thread. On the UI thread it opens the mini-trend popup only if the
        /// mouse is still over the widget and the window is active or unresolved, then stops the
        /// timer. Otherwise the timer keeps running and tries again on the next tick.
        /// </summary>
        private void HandleMiniTrendPopupTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                if (!IsMouseOver)
                    return;

                window = window ?? WeldalioWindow.GetParentWindow(data_grid);

                if (window != null && !window.IsActive)
                    return;

                mini_trend_pop.IsOpen = true;
                MiniTrendPopupTimer.Stop();
            });
        }

        /// <summary>
        /// Returns true when it has dealt with the cell, either by scheduling the popup or by
        /// closing it for an unsupported market, and the caller then stops. It returns false for
        /// other fields, for bad or missing securities, and on exceptions.
        /// </summary>
        private bool handle_source_pop(Core.Field column_field, DataGridCell data_grid_cell)
        {
            var res = false;
            try
            {
                if (column_field.FieldID == QuoteFields.JLR_NEW.FieldID || (column_field as IwencaiField).tracesource_flag)
                {
                    var row_index = data_grid_cell.get_nearest_parent_with_type<DataGridRow>().GetIndex();
                    // Maps the row to _securities by position. Padding rows past its count get
                    // BadSecurity, which the next check ignores.
                    var se = row_index < _securities.Count ? _securities.ToList()[row_index] : Security.BadSecurity;
                    if (!Security.IsNullOrBad(se))
                    {
                        // Securities outside these markets close any pending popup but still
                        // report the cell as handled.
                        if (!se.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.UsaNyse, Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS))
                        {
                            SourcePopupTimer.Stop();
                            source_popup.IsOpen = false;
                            return true;
                        }

                        hover_field = column_field.GetFieldDisplayName();

                        // Later assignments override earlier ones. A NasdaqQ or NasdaqS security
                        // first gets "168" and then "184", while NYSE and AMEX keep "168".
                        var market_id = string.Empty;
                        if (se.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiRisk))
                            market_id = "17";
                        if (se.Market.IsOneOf(Markets.ShenzhenStockA))
                            market_id = "33";
                        if (se.Market.IsOneOf(Markets.UsaNyse, Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS))
                            market_id = "168";
                        if (se.Market.IsOneOf(Markets.UsaNasdaqQ, Markets.UsaNasdaqS))
                            market_id = "184";

                        string style = string.Empty;
                        // Dark, classic or unnamed themes select the first style string, and every
                        // other theme selects the second.
                        if (Theme.LastThemeName.Equals("ThemeDark") || Theme.LastThemeName.Equals("ThemeClassic") || Theme.LastThemeName.Length == 0)
                            style = "核新风格";
                        else
                            style = "白色风格";

                        // JLR_NEW takes priority. The trace-source form uses the market's OldID in
                        // place of the code chosen above, plus the field's index name and
                        // timestamp.
                        if (column_field.FieldID == QuoteFields.JLR_NEW.FieldID)
                        {
                            source_url = string.Format("http://ai.trace-host.example/trace/stock/index/indexid/723604/code/{0}/market/{1}/skinname/{2}/", ((object)se.Code).ToString(), market_id, style);
                        }
                        else if ((column_field as IwencaiField).tracesource_flag)
                        {
                            market_id = se.Market.Info.OldID.ToString();
                            source_url = string.Format("http://ai.trace-host.example/trace/stock/index/code/{0}/indexname/{1}/timestamp/{2}/market/{3}/skinname/{4}/", ((object)se.Code).ToString(), (column_field as IwencaiField).index_name, (column_field as IwencaiField).timestamp, market_id, style);
                        }
                        // Stopping, closing and restarting the timer resets the delay each time a
                        // new cell is hovered, and the popup is anchored to that cell.
                        SourcePopupTimer.Stop();
                        source_popup.IsOpen = false;
                        source_popup.PlacementTarget = data_grid_cell;
                        SourcePopupTimer.Start();
                        res = true;
                    }
                }
            }
            catch
            {
                SourcePopupTimer.Stop();
            }

            return res;
        }

        /// <summary>
        /// Handles only security_selection cells whose content is a TextBlock. Each call copies the
        /// cell text into the tip and restarts a 500 ms delay before the popup opens to the left of
        /// the cell.
        /// </summary>
        private bool handle_extrend_tip_pop(Core.Field column_field, DataGridCell data_grid_cell)
        {
            if (column_field.Equals(QuoteFields.security_selection) && (data_grid_cell.Content is TextBlock))
            {
                var text = (data_grid_cell.Content as TextBlock).Text;

                if (extrend_cell_popup.Child == null)
                {
                    // The tip content, the Opened handler and the Tick handler are created inside
                    // this first-use block, so each is attached once.
                    extrend_tip = new TextBlock() { Padding = new Thickness(3), TextWrapping = TextWrapping.Wrap };
                    extrend_tip.SetBackgroundKey(BrushKeys.F1);
                    extrend_tip.SetForegroundKey(BrushKeys.C2);

                    extrend_cell_popup.Child = new Border() { Child = extrend_tip, BorderThickness = new Thickness(1), BorderBrush = Theme.Brushes[BrushKeys.L3] };
                    ExtrendPopupTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                    extrend_cell_popup.Placement = PlacementMode.Left;

                    extrend_cell_popup.Opened += BindingExtrendCellPopup;
                    ExtrendPopupTimer.Tick += (sender, e) =>
                    {

                        window = window ?? WeldalioWindow.GetParentWindow(data_grid);

                        // If the window is inactive, the tick returns without stopping the timer,
                        // so it tries again every 500 ms.
                        if (window != null && !window.IsActive)
                            return;
                        extrend_cell_popup.IsOpen = true;
                        ExtrendPopupTimer.Stop();
                    };
                }
                window = window ?? WeldalioWindow.GetParentWindow(data_grid);
                if (window != null)
                    window.MouseMove += on_extrend_pop_mouse_move;

                extrend_tip.Text = text;
                ExtrendPopupTimer.Stop();
                extrend_cell_popup.IsOpen = false;
                extrend_cell_popup.PlacementTarget = data_grid_cell;
                ExtrendPopupTimer.Start();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closes an open tip popup when the app window is activated, then unsubscribes itself, so
        /// it runs once per subscription.
        /// </summary>
        private void HandleWhenWindowActieve(object obj, EventArgs e)
        {
            if (extrend_cell_popup.IsOpen)
            {
                ExtrendPopupTimer.Stop();
                extrend_cell_popup.IsOpen = false;
            }
            ConsoleCommands.app_window_active_command.command_binding.Executed -= HandleWhenWindowActieve;
        }
        #endregion
    }
}
