/*
 * Keeps a quotes grid's marks, row count, row height and hover popups in line with the widget's
 * size and its _securities list. The context-menu handlers find the grid through the menu's
 * PlacementTarget, write number, color or note marks for the selected rows into SelfStockManager,
 * save, and call request_securites to refresh. The layout path turns ActualHeight into a visible
 * row count, stretches row height to fill leftover pixels, and adds or trims rows in data_table so
 * its row count matches the viewport. Mouse moves hit-test the cell under the pointer and choose
 * at most one popup: a mini intraday chart, a source page or an extended tip. Each popup opens
 * only when its timer fires, and any move that no popup claims closes all three.
 */
using Weldalio;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using iwencai_auth.templates.data;
using Quotation.Sdk;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.UI;

namespace Module.SecurityGrid
{
public partial class SecurityGridWidget : Widget
, ISecuritiesSettable
, IFieldsSettable
, ISecurityCastable
, IBlockSettable
, ISecuritySettable
, ISpecialTemp
, ISecurityGridConfigurable
, IMarketSupportable
, IFunctionSettable
, ILocalSecuritiesSettable
, IFavoriteSchemeSettable
, IBoardTypeSettable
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
, IWeekEventListenerNode
, IFutureProductSetable 
, ISendMessageToProcess
    {
        #region  右键数字标记 颜色标记
        /// <summary>
        /// Static handler, so it reaches the grid through the owning ContextMenu and reads the
        /// static m_check_Item that every grid shares. With several rows selected both markers are
        /// cleared to -1. With one row selected, the stored number and color marks of that stock
        /// are shown as active.
        /// </summary>
        static void on_check_context_menu(object sender, RoutedEventArgs e)
        {

            SecurityGridWidget listbox = (sender as FrameworkElement).get_nearest_logical_parent_with_type<ContextMenu>().PlacementTarget as SecurityGridWidget;
            if (m_check_Item != null)
            {
                if (listbox.data_grid.SelectedItems.Count > 1)
                {
                    m_check_Item.number_check.active_number = -1;
                    m_check_Item.color_check.active_color = -1;
                }
                else
                {
                    var selecteds = listbox.get_selected_securities();
                    if (selecteds.Count <= 0)
                        return;
                    foreach (Security i in selecteds)
                    {
                        int index = SelfStockManager.instance.get_number_check(i.ToString());
                        m_check_Item.number_check.active_number = index;
                        int index2 = SelfStockManager.instance.get_color_check(i.ToString());
                        m_check_Item.color_check.active_color = index2;
                    }
                }
            }
        }
        /// <summary>
        /// Collapses a multi-row selection to the grid's primary SelectedItem. Run after a mark is
        /// applied so that the next context menu reflects a single stock.
        /// </summary>
        void set_defaut_selectItem()
        {
            if (data_grid.SelectedItems.Count > 1)
            {
                object select = data_grid.SelectedItem;
                data_grid.UnselectAll();
                data_grid.SelectedItem = select;
            }
        }
        /// <summary>
        /// Static click handler for the mark menu. It works out which entry was clicked from the
        /// element under the mouse, then applies that mark to every selected row. If an entry was
        /// handled, the method returns before e.Handled is set.
        /// </summary>
        static void on_click_check_menu(object sender, MouseButtonEventArgs e)
        {
            SecurityGridWidget listboxItem = (sender as MenuItem).get_nearest_logical_parent_with_type<ContextMenu>().PlacementTarget as SecurityGridWidget;
            if (e.MouseDevice.Target != null)
            {
                var target = (e.MouseDevice.Target as FrameworkElement);
                // Plain caption TextBlocks carry no check_info, so two fixed captions are given
                // one here: one for the quxiaobiaoji type and one for the biaojiwenzi type.
                if (target != null && target.GetType() == typeof(TextBlock))
                {
                    if ((target as TextBlock).Text == "取消标记")
                    {
                        target.Tag = new check_info() { m_type = check_type.quxiaobiaoji };
                    }
                    else if ((target as TextBlock).Text == "标记文字")
                    {
                        target.Tag = new check_info() { m_type = check_type.biaojiwenzi };
                    }
                }
                // A click on a Border that has no Tag is passed up to the nearest Label. Only an
                // element whose Tag is a check_info is acted on below.
                if (target.Tag == null && target.GetType() == typeof(Border))
                {
                    target = (target as Border).get_nearest_parent_with_type<Label>();
                }
                if (target != null && target.Tag != null && target.Tag.GetType() == typeof(check_info))
                {                    //数字
                    check_info checkinfo = target.Tag as check_info;
                    int i = 0;
                    // biaojiwenzi only opens the sticky window. The loop below has no branch for
                    // it, so no stored mark changes.
                    if (checkinfo.m_type == check_type.biaojiwenzi)
                    {
                        listboxItem.ShowStickyWindow();
                    }
                    bool isDel = false;
                    // Rows and _securities are walked in parallel: the row at position i belongs
                    // to _securities[i]. Rows past the end of the list, and rows that are not
                    // selected, are skipped.
                    foreach (System.Data.DataRowView r in (listboxItem.data_grid.Items))
                    {
                        if (listboxItem.data_grid.SelectedItems.IndexOf(r) >= 0 && i < listboxItem._securities.Count)
                        {
                            Security s = listboxItem._securities.ToList()[i];
                            // cur_index is read before any change, so each row is compared with
                            // the marker state that was shown when the menu opened.
                            int cur_number_check = m_check_Item.number_check.cur_index;
                            int cur_color_check = m_check_Item.color_check.cur_index;


                            if (checkinfo.m_type == check_type.shuzibiaoji)
                            {
                                // Toggle: with at most one row selected, clicking the number that
                                // is already active removes it instead of setting it again. The
                                // loop then stops.
                                if (listboxItem.data_grid.SelectedItems.Count <= 1 && cur_number_check == checkinfo.m_index)
                                {
                                    SelfStockManager.instance.delete_number_check(s.ToString(), true);
                                    m_check_Item.number_check.active_number = -1;
                                    break;
                                }
                                // With several rows selected the same number is written to each
                                // row. The false argument is passed on each write, and one save
                                // call follows the loop.
                                SelfStockManager.instance.set_number_check(s.ToString(), checkinfo.m_index, false);
                                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.AssignedButton, BratenorUserInput.Select, BratenorBurying.Single, "标记", "数字标记", "右键");
                            }
                            else if (checkinfo.m_type == check_type.yanshibiaoji)
                            {                                                                   //颜色
                                // Same toggle rule as for number marks, applied to the color
                                // index.
                                if (listboxItem.data_grid.SelectedItems.Count <= 1 && cur_color_check == checkinfo.m_index)
                                {
                                    SelfStockManager.instance.delete_color_check(s.ToString(), true);
                                    m_check_Item.color_check.active_color = -1;
                                    break;
                                }
                                SelfStockManager.instance.set_color_check(s.ToString(), checkinfo.m_index, false);
                                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.AssignedButton, BratenorUserInput.Select, BratenorBurying.Single, "标记", "颜色标记", "右键");
                            }
                            else if (checkinfo.m_type == check_type.quxiaobiaoji)
                            {
                                // Cancelling clears the number mark, the color mark and the note
                                // title for each selected stock, and isDel is set so the note file
                                // is flushed after the loop.
                                SelfStockManager.instance.delete_number_check(s.ToString(), false);
                                m_check_Item.number_check.active_number = -1;
                                SelfStockManager.instance.delete_color_check(s.ToString(), false);
                                m_check_Item.color_check.active_color = -1;
                                ini_file.DeleteNoteSecuritySpareTitle(s, false);
                                isDel = true;
                                WeldalioBratenor.Current.SendActionInPage(BratenorInputDevice.AssignedButton, BratenorUserInput.Select, BratenorBurying.Single, "标记", "取消标记", "右键");
                            }
                        }
                        i++;
                    }
                    // Color changes are announced through change_color_ui so other views can
                    // repaint. Number changes are not announced here.
                    if (checkinfo.m_type == check_type.yanshibiaoji)
                    {
                        command_delegate_class.change_color_ui?.Invoke();
                    }
                    if (isDel)
                    {
                        ini_file.update_wait_files();
                        SelfStockManager.instance.save();
                    }
                    // Saved on every handled click. After a cancel, save has already run once
                    // inside the isDel block.
                    SelfStockManager.instance.save();
                    listboxItem.set_defaut_selectItem();
                    // Collapse the selection, then request fresh quotes so the rows redraw with
                    // their new marks.
                    listboxItem.request_securites();
                    return;
                }
            }
            e.Handled = true;
        }
        #endregion

        #region 更新行数

        /// <summary>
        /// Header height used in the row-count math. It falls back to row_height (26) when there
        /// are no columns or when the header has not been measured yet (ActualHeight 0). Every
        /// branch of the fallback yields row_height.
        /// </summary>
        double header_actual_height
        {
            get
            {
                if (data_grid.Columns.Count == 0)
                {
                    return row_height;
                }
                double header_height= (data_grid.Columns[0].Header as DataGridColumnHeader).ActualHeight;
                if (header_height <= 0)
                {
                    header_height = row_height;
                    if (this.is_industry_in_quotion_page )
                    {
                        if (this._block == Blocks.ai_similiarty_type)
                        {
                            header_height = row_height;
                        }
                        else
                        { header_height = row_height; }
                    }
                }
                return header_height;
            }
        }
        /// <summary>
        /// Height reserved below the rows for the horizontal scroll bar: 2 px when that bar is
        /// disabled or hidden, otherwise scroll_bar's ActualWidth used as the bar thickness. If
        /// scroll_bar has not been laid out yet, the theme's ScrollBarThickness is used instead.
        /// </summary>
        double horical_bar_height
        {
            get
            {
                // 2. there is a twopix difference

                if (data_grid.HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled
                    || data_grid.HorizontalScrollBarVisibility == ScrollBarVisibility.Hidden)
                {
                    return 2;
                }
                else
                {
                    if (scroll_bar.ActualWidth > 0)
                        return scroll_bar.ActualWidth;
                    return Weldalio.UI.Theme.ResourceLength("ScrollBarThickness");
                }
            }
        }
        double max_row_height
        {
            get
            {
                return 32;
            }
        }
        /// <summary>
        /// Base row height in pixels. UpdateLayoutRows may stretch it to fill leftover space.
        /// </summary>
        double row_height
        {
            get
            {
                return 26;
            }
        }
        /// <summary>
        /// Number of whole rows that fit below the header and the scroll bar, with 2 px more set
        /// aside. Example: ActualHeight 600, header 26, bar 2 gives (600-26-2-2)/26 = 21.92, so 21
        /// rows, or 22 in a mini app, which adds one partly visible row. The cast truncates toward
        /// zero, so a small negative quotient becomes 0.
        /// </summary>
        private int cacluate_current_visible_row_count()
        {
            double diff_height;
            int size;
            diff_height = (this.ActualHeight - this.header_actual_height - horical_bar_height - 2) / row_height;

            if (IsMiniApp)
            {
                diff_height = (int)diff_height + 1;
            }else
            {
                diff_height = (int)diff_height;
            }
            size = (int)diff_height;
            return size;
        }

        /// <summary>
        /// Debounce timer whose Elapsed handler is HandleUpdateLayoutRowsTimerElapsed.
        /// UpdateLayoutRows resets its interval to 150 ms on each run.
        /// </summary>
        System.Timers.Timer UpdateLayoutRowsTimer { get; } = new System.Timers.Timer();
        System.Timers.Timer DelayRequestTimer { get; } = new System.Timers.Timer();


        /// <summary>
        /// True only while UpdateLayoutRows is adding or removing rows in data_table.
        /// </summary>
        bool isUpdatingRows { get; set; } = false;

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a pool thread, and UpdateLayoutRows touches WPF
        /// elements, so the call is queued onto the widget's dispatcher.
        /// </summary>
        public void HandleUpdateLayoutRowsTimerElapsed(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateLayoutRows();
            }));
        }
        /// <summary>
        /// ItemsSource is detached before the rows are cleared, then attached again to the now
        /// empty view. preActualHeight is set to 0 so that the next UpdateLayoutRows cannot skip on
        /// an unchanged height, and the scroll viewport size is set to 0.
        /// </summary>
        public void Clear()
        {
            this.preActualHeight = 0;
            this.data_grid.ItemsSource = null;
            this.data_table.Rows.Clear();
            set_scrollbar_view_port_size(0);
            this.data_grid.ItemsSource = this.data_table.DefaultView;
        }
        /// <summary>
        /// Resizes the grid to the current height. The method stops the debounce timer, skips when
        /// the height moved by less than 0.1 px, stretches the row height, and then adds or trims
        /// rows in data_table to match the new visible count.
        /// </summary>
        private void UpdateLayoutRows()
        {
            UpdateLayoutRowsTimer.Stop();
            UpdateLayoutRowsTimer.Interval = 150;
            if (this.preActualHeight < this.ActualHeight + 0.1 && this.preActualHeight > this.ActualHeight - 0.1)
                return;
            this.preActualHeight = this.ActualHeight;
            int caluate_visible_row_count = cacluate_current_visible_row_count();
            // A count of 200 or more is ignored.
            if (caluate_visible_row_count >= 200)
                return;
            if (caluate_visible_row_count > 0)
            {
                // Leftover pixels are spread over the rows. Example: ActualHeight 600, header 26,
                // bar 2 and 21 rows leave 600-26-2-2-546 = 24 px, so 24/21 = 1.14 and RowHeight
                // becomes 27.14.
                double PlusHeight = (this.ActualHeight - header_actual_height - this.horical_bar_height-2 - this.row_height* caluate_visible_row_count )/ caluate_visible_row_count;
                // IndexSetUnion and floating-scroll-bar grids reserve a fixed 16 px instead of the
                // bar height plus 2.
                if (this.weldalio_func == weldalio_function.IndexSetUnion || this.is_float_horizontal_scrollbar)
                {
                    PlusHeight = (this.ActualHeight - header_actual_height - 16 - this.row_height * caluate_visible_row_count) / caluate_visible_row_count;
                }
                // Extra height is applied only outside the industry-in-quotation-page case and
                // outside mini apps.
                if (PlusHeight > 0)
                {
                    if (!this.is_industry_in_quotion_page && !IsMiniApp)
                    {
                        data_grid.RowHeight = this.row_height + PlusHeight;
                    }
                }
                else
                {
                    if (this.weldalio_func == weldalio_function.IndexSetUnion || this.is_float_horizontal_scrollbar)
                    {
                        data_grid.RowHeight = this.row_height + PlusHeight;
                    }
                    else
                    {
                        if (PlusHeight == 0)
                            data_grid.RowHeight = this.row_height;
                    }
                }
                // Mini apps always use the base height, whatever was set above.
                if (IsMiniApp)
                {
                    data_grid.RowHeight = this.row_height;
                }
            }
            if (caluate_visible_row_count < 0)
                return;
            
            // If the viewport already holds this many rows, the method returns before the
            // row-count work.
            if (caluate_visible_row_count == manager.portview_size)
                return;
            // The viewport is resized before the rows change. Securities are requested only for a
            // positive count, so a count of 0 just empties the table.
            set_scrollbar_view_port_size(caluate_visible_row_count);
            if (caluate_visible_row_count > 0)
            {
                request_securites();
            }
            isUpdatingRows = true;
            // Row additions and removals are batched between BeginLoadData and EndLoadData.
            data_table.BeginLoadData();

            while (data_table.Rows.Count > caluate_visible_row_count && data_table.Rows.Count > 0)
                data_table.Rows.RemoveAt(data_table.Rows.Count - 1);

            while (data_table.Rows.Count < caluate_visible_row_count)
                data_table.Rows.Add();
            isUpdatingRows = false;
            // With the one-screen scroll setting on, step_count is set to the number of grid
            // items, so a scroll step moves a whole page.
            if (personal_center.instance.GetValue("basic_set/scroll/one_screem") == "true")
            {
                step_count = data_grid.Items.Count;
            }
            data_table.EndLoadData();
        }

        /// <summary>
        /// Fills a row that has just been appended. The row index is taken as data_table.Rows.Count
        /// - 1, so the row must already be in the table, and it picks the security at that position
        /// in _securities. A row past the end of the list is left unfilled.
        /// </summary>
        private void UpateRowWhenCreate(DataRow row, List<Weldalio.Core.Field> QuotionFields, List<Weldalio.Core.Field> iwencailist)
        {
            List<Security> warntStock = Warn.WarnSeccurityList;
            row.BeginEdit();

            int rowIndex = data_table.Rows.Count - 1;
            int index = rowIndex;
            if (this._securities != null && this._securities.Count >= 0 && index < this._securities.Count)
            {
                {
                    if (is_has_index)
                    {
                        // The index column shows the 1-based absolute position: visible_begin + 1
                        // + rowIndex. Example: visible_begin 40 and rowIndex 0 give 41.
                        row[0] = new CellData(Convert.ToString(visible_begin + 1 + rowIndex), BrushKeys.Text, ImageType.Image);
                    }
                }
                Security s = this._securities.ToList()[rowIndex];
                // For a stock on the warning list, the SecurityNameLabel in the bell column is
                // cached by row index and bound to this security.
                if (warntStock.IndexOf(s) >= 0)
                {
                    var cell = Warn.GetCell(data_grid, index, Bell_ColumIndex);
                    if (cell != null)
                    {
                        SecurityNameLabel labelControl = cell.get_first_visual_child<SecurityNameLabel>();
                        if (labelControl != null)
                        {
                            SecurityNameLabelsDic[index] = labelControl;
                            SecurityNameLabelsDic[index].security = s;
                        }
                    }
                }

                // Quote fields are written first. With an empty iwencai list the method returns
                // straight after this, otherwise the iwencai fields are written into the same row.
                cache.UpdateTableRow(s, row, data_table.fields, QuotionFields);
                if (iwencailist.Count == 0)
                    return;
                cache.UpdateTableRow(s, row, data_table.fields, iwencailist);


            }
            row.EndEdit();
        }

        /// <summary>
        /// Height-change handler that follows the same steps as UpdateLayoutRows, with these
        /// differences. Only IndexSetUnion reserves a fixed 15 px. A negative leftover never resets
        /// rows to 26. The change test compares with data_table.Rows.Count instead of the viewport
        /// size. No securities are requested.
        /// </summary>
        public void updatelayout_rowsByBlockSameCol(object sender, EventArgs e)
        {
            UpdateLayoutRowsTimer.Stop();
            UpdateLayoutRowsTimer.Interval = 150;
            if (this.preActualHeight < this.ActualHeight + 0.1 && this.preActualHeight > this.ActualHeight - 0.1)
                return;
            this.preActualHeight = this.ActualHeight;
            int caluate_visible_row_count = cacluate_current_visible_row_count();
            if (caluate_visible_row_count >= 200)
                return;
            if (caluate_visible_row_count > 0)
            {
                double PlusHeight = (this.ActualHeight - header_actual_height - this.horical_bar_height - 2 - this.row_height * caluate_visible_row_count) / caluate_visible_row_count;
                if (this.weldalio_func == weldalio_function.IndexSetUnion)
                {
                    PlusHeight = (this.ActualHeight - header_actual_height - 15 - this.row_height * caluate_visible_row_count) / caluate_visible_row_count;
                }
                if (PlusHeight > 0)
                {
                    if (!this.is_industry_in_quotion_page && !IsMiniApp)
                    {
                        data_grid.RowHeight = this.row_height + PlusHeight;
                    }
                }
                else
                {
                    if (this.weldalio_func == weldalio_function.IndexSetUnion)
                    {
                        data_grid.RowHeight = this.row_height + PlusHeight;
                    }
                }
                if (IsMiniApp)
                {
                    data_grid.RowHeight = this.row_height;
                }
            }
            if (caluate_visible_row_count < 0)
                return;
            if (caluate_visible_row_count == this.data_table.Rows.Count)
                return;
            set_scrollbar_view_port_size(caluate_visible_row_count);
            // Unless the page is linked, the grid is hidden while rows are added or removed, then
            // shown again afterwards. These changes are not wrapped in BeginLoadData.
            if (!is_releted_page_linkage)
            {
                data_grid.Visibility = Visibility.Hidden;

            }
            while (data_table.Rows.Count > caluate_visible_row_count && data_table.Rows.Count > 0)
                data_table.Rows.RemoveAt(data_table.Rows.Count - 1);

            while (data_table.Rows.Count < caluate_visible_row_count)
                data_table.Rows.Add();
            data_grid.Visibility = Visibility.Visible;

            if (personal_center.instance.GetValue("basic_set/scroll/one_screem") == "true")
            {
                step_count = data_grid.Items.Count;
            }
        }

        /// <summary>
        /// Queued onto the dispatcher. The unlisted stock pool block stops the timer and assigns
        /// securities to itself, which runs the property setter again. Every other block calls
        /// request_securites and leaves the timer running.
        /// </summary>
        public void HandleDelayRequestTimerElapsed(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this._block == Blocks.UnlistedStockPool)
                {
                    DelayRequestTimer.Stop();
                    this.securities = this.securities;
                    return;
                }
                request_securites();
            }));
        }
        #endregion

        #region 切换双击消息
        /// <summary>
        /// The main widget switches to the quotation page first, and then the security is cast
        /// through the keyboard-elf command, so that the page that is now open receives it.
        /// </summary>
        private void go_to_quotation_page(Security code)
        {
            KeyboardElfResultCastArgs result_cast_args = new KeyboardElfResultCastArgs() { new_security = code };

            ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(result_cast_args, this.ParentWindow);
        }
        #endregion

        #region 来源 估值提示信息
        /// <summary>
        /// Created on first access and kept for the widget's lifetime.
        /// </summary>
        System.Windows.Controls.Primitives.Popup source_popup
        {
            get
            {
                if (_source_popup == null)
                {
                    _source_popup = new System.Windows.Controls.Primitives.Popup();
                }
                return _source_popup;
            }
        }
        /// <summary>
        /// Created on first access with a width of 100 and a minimum height of 100.
        /// </summary>
        System.Windows.Controls.Primitives.Popup extrend_cell_popup
        {
            get
            {
                if (_extrend_cell_popup == null)
                {
                    _extrend_cell_popup = new System.Windows.Controls.Primitives.Popup();
                    _extrend_cell_popup.Width = 100;
                    _extrend_cell_popup.MinHeight = 100;
                }
                return _extrend_cell_popup;
            }
        }
        /// <summary>
        /// Chooses a hover popup for the cell under the pointer. Staying on the same cell does
        /// nothing. When no cell is hit or no handler claims the cell, all three popups are closed
        /// and their timers stopped. Any exception is swallowed, so a failed hover only leaves the
        /// popups as they were.
        /// </summary>
        public void on_datagrid_mouse_move(object sender, MouseEventArgs e)
        {
            try
            {
                Point p = e.GetPosition(this.data_grid);
                IInputElement element = this.data_grid.InputHitTest(p);
                if (element != null)
                {
                    var cell = (element as DependencyObject).get_nearest_parent_with_type<DataGridCell>();
                    if (cell != null)
                    {
                        if (cell == this.precell) return;

                        if (this.precell != null)
                        {

                            // If the pointer is reported at X == -1 relative to the previous cell,
                            // the move is ignored.
                            if (e.GetPosition(this.precell).X == -1)
                                return;
                        }
                        Field field = (cell.Column.Header as DataGridColumnHeader).Tag as Field;

                        if (window == null)
                            window = Weldalio.UI.Controls.WeldalioWindow.GetParentWindow(this.data_grid);
                        // In an inactive window with no popup open, nothing happens and precell is
                        // not updated, so the same cell is evaluated again on the next move.
                        if (!this.window.IsActive && !source_popup.IsOpen && !extrend_cell_popup.IsOpen)
                            return;
                        this.precell = cell;
                        // Order of precedence: the mini chart for the name column when
                        // is_show_mini_trend is on, then the source page for iwencai fields and
                        // JLR_NEW, then the extended tip. The first handler that returns true ends
                        // the method.
                        if (is_show_mini_trend)
                            if (field.FieldID == QuoteFields.security_name.FieldID)
                                if (handle_mini_trend_pop(cell))
                                {
                                    return;
                                }
                        if ((field is IwencaiField) || field.FieldID == QuoteFields.JLR_NEW.FieldID)
                        {
                            if (handle_source_pop(field, cell))
                            {
                                return;
                            }
                        }


                        if (handle_extrend_tip_pop(field, cell))
                        {
                            return;
                        }

                    }
                }
                if (this.mini_trend_pop != null)
                {
                    mini_trend_pop.IsOpen = false;
                    MiniTrendPopupTimer.Stop();
                }
                extrend_cell_popup.IsOpen = false;
                ExtrendPopupTimer.Stop();
                source_popup.IsOpen = false;
                SourcePopupTimer.Stop();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Fires on a pool thread, so HandleMiniTrendPopupTimerElapsed moves the work to the
        /// dispatcher. The two DispatcherTimers below tick on the UI thread at ApplicationIdle
        /// priority.
        /// </summary>
        System.Timers.Timer MiniTrendPopupTimer { get; } = new System.Timers.Timer();
        System.Windows.Threading.DispatcherTimer SourcePopupTimer { get; } = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        System.Windows.Threading.DispatcherTimer ExtrendPopupTimer { get; } = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.ApplicationIdle);

        System.Windows.Controls.TextBlock extrend_tip { get; set; }

        /// <summary>
        /// Returns true when the row maps to a valid security. The popup is not opened here: it is
        /// closed, pointed at the hovered cell and left for MiniTrendPopupTimer to open 50 ms
        /// later. A row index beyond _securities gives Security.BadSecurity, so the method returns
        /// false and the next handler may take the cell.
        /// </summary>
        private bool handle_mini_trend_pop(DataGridCell data_grid_cell)
        {
            bool result = false;
            try
            {
                int index = data_grid_cell.get_nearest_parent_with_type<DataGridRow>().GetIndex();
                Security s = index < this._securities.Count ? this._securities.ToList()[index] : Security.BadSecurity;
                if (!s.IsBad)
                {
                    // The chart group is created once, as a small intraday chart without menus,
                    // tags or event markers. The timer's Elapsed handler is subscribed inside this
                    // block, so it is added only when the chart is created.
                    if (mini_trend_chart_group == null)
                    {
                        MiniTrendPopupTimer.Interval = 50;
                        MiniTrendPopupTimer.Elapsed += HandleMiniTrendPopupTimerElapsed;
                        mini_trend_chart_group = ModuleHost.GetViewableModule(InternalKeys.ChartGroup).CreateWidget();
                        mini_trend_chart_group.CastGroup = WidgetGroups.InLayout;
                        (mini_trend_chart_group as IChartFamilySettable).family = chart_family.分时;
                        (mini_trend_chart_group as i_indictorKeys_settable).indicatorKeys = new HashSet<string>() { indictorskeys.TrendAndMaPack, indictorskeys.VolumePack };
                        (mini_trend_chart_group as IChartGroupConfigurable).y_axis_style = "small_helper";
                        (mini_trend_chart_group as IChartGroupConfigurable).set_grid_or_axes_cout = 2;
                        (mini_trend_chart_group as IChartGroupConfigurable).menu_is_show_info_mine_bar = false;
                        (mini_trend_chart_group as IChartGroupConfigurable).is_quotation_chart_group = false;


                        (mini_trend_chart_group as IChartGroupConfigurable).is_show_bid_message = false;

                        (mini_trend_chart_group as IChartGroupConfigurable).is_show_important_event = false;
                        (mini_trend_chart_group as IChartGroupConfigurable).is_show_limit_analysis = false;

                        mini_trend_chart_group.BorderThickness = ThickNessHelper.zero;
                        mini_trend_chart_group.Margin = new System.Windows.Thickness(7, 5, 7, 2);
                        (mini_trend_chart_group as IChartGroupConfigurable).show_tag = false;
                    }
                    // Built once: a rounded, themed border around the chart, placed 5 px left of
                    // its target cell.
                    if (mini_trend_pop == null)
                    {
                        mini_trend_pop = new System.Windows.Controls.Primitives.Popup();
                        mini_trend_pop.AllowsTransparency = true;
                        mini_trend_pop.Width = 300;
                        mini_trend_pop.Height = 220;
                        DockPanel root = new DockPanel();
                        root.Children.Add(mini_trend_chart_group);
                        Border b = new Border() { CornerRadius = new CornerRadius(6) };
                        b.SetBackgroundKey("datagrid.changeRowColor");
                        b.SetBorderBrushKey("pop_window_border");
                        b.BorderThickness = new Thickness(1);
                        b.Child = root;

                        mini_trend_pop.Child = b;
                        mini_trend_pop.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
                        mini_trend_pop.HorizontalOffset = -5;
                        mini_trend_pop.PlacementTarget = data_grid_cell;
                        // Clearing precell on close means that hovering the same cell again
                        // reopens the chart.
                        mini_trend_pop.Closed += (sender, e) =>
                        {
                            this.precell = null;
                        };
                    }
                    (mini_trend_chart_group as ISecuritySettable).security = s;
                    // Each new cell restarts the delay, so moving quickly across names opens no
                    // chart until the pointer rests for 50 ms.
                    MiniTrendPopupTimer.Stop();
                    mini_trend_pop.IsOpen = false;
                    mini_trend_pop.PlacementTarget = data_grid_cell;
                    MiniTrendPopupTimer.Start();
                    result = true;
                }
            }
            catch
            {
                MiniTrendPopupTimer.Stop();
            }
            return result;
        }
        /// <summary>
        /// Opens the mini chart only if the pointer is still over the widget and the parent window
        /// is active (or no parent window was found). Otherwise it returns without stopping the
        /// timer, so the check repeats on later ticks.
        /// </summary>
        void HandleMiniTrendPopupTimerElapsed(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!this.IsMouseOver)
                    return;
                if (window == null)
                    window = Weldalio.UI.Controls.WeldalioWindow.GetParentWindow(this.data_grid);

                if (window != null && !this.window.IsActive)
                    return;
                this.mini_trend_pop.IsOpen = true;
                MiniTrendPopupTimer.Stop();
            }));
        }

        /// <summary>
        /// Handles JLR_NEW and iwencai fields flagged tracesource_flag. For a valid security in one
        /// of the listed A-share or US markets it builds source_url, then closes the popup, points
        /// it at the cell and restarts SourcePopupTimer, so opening is deferred to that timer's
        /// tick.
        /// </summary>
        private bool handle_source_pop(Field column_field, DataGridCell data_grid_cell)
        {
            bool result = false;
            try
            {
                if (column_field.FieldID == QuoteFields.JLR_NEW.FieldID || (column_field as IwencaiField).tracesource_flag)
                {
                    int index = data_grid_cell.get_nearest_parent_with_type<DataGridRow>().GetIndex();
                    Security s = index < this._securities.Count ? this._securities.ToList()[index] : Security.BadSecurity;
                    if (!s.IsBad)
                    {
                        if (s.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.UsaNyse, Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS))
                        {
                            if (pop_browser_control == null)
                            {
                                create_pop_broser_control();
                            }
                            this.hover_field = column_field.GetFieldDisplayName();
                            string gubentype = string.Empty;
                            // A market code is chosen by market for the JLR_NEW address. For
                            // traced iwencai fields it is replaced below by the market's OldID.
                            if (s.Market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiRisk))
                            {
                                gubentype = "17";
                            }
                            else if (s.Market.IsOneOf(Markets.ShenzhenStockA))
                            { 
                                gubentype = "33";
                            }
                            else if (s.Market.IsOneOf(Markets.UsaNyse, Markets.UsaAmes, Markets.UsaNasdaqQ, Markets.UsaNasdaqS))
                            {
                                gubentype = "168";
                            }
                            else if (s.Market.IsOneOf(Markets.UsaNasdaqQ, Markets.UsaNasdaqS))
                            {
                                gubentype = "184";
                            }
                            string skin = string.Empty;
                            // Two named themes and an empty theme name select the dark skin
                            // string. Every other theme selects the light one.
                            switch (Weldalio.UI.Theme.LastThemeName)
                            {
                                case "远航深灰":
                                case "怀旧经典":
                                case "":
                                    skin = "深色风格";
                                    break;
                                default:
                                    skin = "白色风格";
                                    break;
                            }
                            if (column_field.FieldID == QuoteFields.JLR_NEW.FieldID)
                            {
                                this.source_url = string.Format("http://trace.example/trace/stock/index/indexid/723604/code/{0}/market/{1}/skinname/{2}/", s.Code, gubentype, skin);
                            }
                            else if ((column_field as IwencaiField).tracesource_flag)
                            {

                                gubentype = s.Market.Info.OldID.ToString();
                                this.source_url = string.Format("http://trace.example/trace/stock/index/code/{0}/indexname/{1}/timestamp/{2}/market/{3}/skinname/{4}/", s.Code, (column_field as IwencaiField).index_name, (column_field as IwencaiField).timestamp, gubentype, skin);
                            }
                            this.SourcePopupTimer.Stop();
                            this.source_popup.IsOpen = false;

                            this.source_popup.PlacementTarget = data_grid_cell;
                            this.SourcePopupTimer.Start();
                            result = true;
                        }
                        else
                        {
                            // For other markets the popup is closed and true is returned, so the
                            // extended tip is not tried for this cell.
                            this.SourcePopupTimer.Stop();
                            this.source_popup.IsOpen = false;
                            return true;
                        }
                    }
                }
            }
            catch
            {
                SourcePopupTimer.Stop();
            }
            return result;
        }
        #endregion
    }
}
