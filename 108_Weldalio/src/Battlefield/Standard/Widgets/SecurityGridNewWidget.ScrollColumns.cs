/*
 * Column layout, row colouring, horizontal and vertical scrolling, and live column-scheme edits
 * for the security grid. Scheme changes enter through ReloadedType, which sends 'drag', 'del',
 * 'strategy' and 'add' to their own methods and rebuilds the grid for 'reset'. Those methods keep
 * three structures in step: _column_disply_index maps display positions to columns,
 * m_conrol_columns_defs maps fields to definitions, and DisableColums or DisableWencaiColumnList
 * hold parked zero-width columns for later reuse. Each edit ends by setting
 * is_need_calc_request_list and restarting the data feed, so quote requests follow the new column
 * order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Native;
using Weldalio.Nano;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Battlefield.Engine;
using CefSharp;
using System.Threading.Tasks;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using Microsoft.Scripting.Utils;
using Battlefield.Engine.Message;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using ICSharpCode.AvalonEdit.Highlighting;
using Battlefield.Engine.Element;
using System.Windows.Interactivity;
using System.Net.Http;

namespace Battlefield.Standard.Widgets
{
    public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, INewSecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, IMarketChanged, IWeakEventListener, IPythonGroupEventHandleAble
    {
        /// <summary>
        /// Fits the first columns into the given width. Unlisted columns keep their current widths.
        /// When ordered is true, the column at orderindex gets a fixed 30 and the other columns
        /// share the rest. Example for 500 wide with a 17-wide scrollbar, which leaves 483:
        /// unordered, (int)483 / 80 = 6 columns of 80.5 each; ordered, (483 - 30) / 80 = 5, plus 1
        /// gives 6 columns, and the five non-fixed columns get 453 / 5 = 90.6 each.
        /// </summary>
        public void Resize(double newwidth, bool ordered, int orderindex)
        {

            try
            {
                // GetTemplateChild is protected on DataGrid, so it is called through reflection to
                // reach the template's "DG_ScrollViewer". If the template has no such part the
                // result is null and no scrollbar width is subtracted.
                ScrollViewer scroll_viewer = typeof(DataGrid).GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(data_grid, new object[] { "DG_ScrollViewer" }) as ScrollViewer;
                double vertical_scroll_bar_width = 0;
                if (scroll_viewer != null)
                {
                    // The vertical scrollbar's width is taken off so the columns fill only the
                    // visible area. If "PART_VerticalScrollBar" is missing, reading Width throws
                    // and the catch below logs the error.
                    vertical_scroll_bar_width = (scroll_viewer.Template.FindName("PART_VerticalScrollBar", scroll_viewer) as System.Windows.Controls.Primitives.ScrollBar).Width;
                }
                newwidth = newwidth - vertical_scroll_bar_width;
                int width = 80;
                int ordered_width = 30;
                int calc_count = 0;
                double calc_width = 0;

                if (ordered)
                {
                    calc_count = (int)((newwidth - ordered_width) / width) + 1;
                    calc_width = ((double)newwidth - ordered_width) / (calc_count - 1);

                }
                else
                {
                    calc_count = (int)newwidth / width;
                    calc_width = (double)newwidth / (double)calc_count;
                }

                // When there are fewer columns than the width could hold, the count is capped at
                // the column count and the width is spread again over those columns. For example,
                // 6 fitting columns but only 4 in the grid gives 483 / 4 = 120.75 each when
                // unordered.
                if (calc_count > data_grid.Columns.Count)
                {
                    calc_count = data_grid.Columns.Count;
                    if (ordered)
                    {
                        calc_width = ((double)newwidth - ordered_width) / (calc_count - 1);
                    }
                    else
                    {
                        calc_width = (double)newwidth / (double)calc_count;
                    }
                }

                for (int i = 0; i < calc_count; ++i)
                {
                    if (ordered && orderindex == i)
                    {
                        data_grid.Columns[i].Width = (DataGridLength)ordered_width;
                    }
                    else
                    {
                        data_grid.Columns[i].Width = (DataGridLength)calc_width;
                    }
                }

            }
            catch (Exception ex)
            {

                // A failure here only logs a message prefixed with the method name. Widths already
                // assigned before the failure stay as they are.
                Logger.Error(string.Format("{0}:{1}", "SecurityGridNewWidget.Resize", ex.Message), true);
            }
        }

        /// <summary>
        /// Stores the per-security colour map in _backgroundDic. The rows are repainted only when
        /// refreshNow is true, and that repaint is queued on the Dispatcher so it runs on the UI
        /// thread after the current work.
        /// </summary>
        public void SetBackgroundColor(Dictionary<Weldalio.Core.Security, Color> backgroundDic, bool refreshNow)
        {
            _backgroundDic = backgroundDic;
            if (!refreshNow)
                return;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                //下面几行代码是为了强制UI更新，这样，如果点击菜单“刷新”后，就可以立刻更新界面了
                data_grid.UpdateLayout();
                // The repaint stops here when there is no security list or no colour map, so the
                // rows keep their current backgrounds.
                if (_securities == null)
                    return;
                if (_backgroundDic == null)
                    return;

                //先把每行均设置为透明背景色
                for (int i = 0; i < data_grid.Items.Count; i++)
                {
                    DataGridRow row = (DataGridRow)data_grid.ItemContainerGenerator.ContainerFromIndex(i);
                    if (row != null)
                    {
                        row.Background = Factory.CreateFrozenSolidColorBrush(Colors.Transparent);
                    }
                }

                // i1 pairs the position of each security in _securities with a row index, so this
                // relies on the grid rows being in _securities order. Once i1 reaches
                // data_table.Rows.Count it stops advancing, and any further securities are
                // ignored.
                int i1 = 0;
                foreach (Weldalio.Core.Security sec in _securities)
                {
                    if (i1 < data_table.Rows.Count)
                    {
                        if (_backgroundDic.ContainsKey(sec))
                        {
                            DataGridRow row = (DataGridRow)data_grid.ItemContainerGenerator.ContainerFromIndex(i1);
                            if (row != null)
                            {
                                row.Background = Factory.CreateFrozenSolidColorBrush(_backgroundDic[sec]);
                            }
                        }

                        i1++;
                    }
                }

            }));
        }

        /// <summary>
        /// Delegates to the one-column scroll helpers. Nothing is awaited, so the returned task is
        /// already complete when the method returns.
        /// </summary>
        public async System.Threading.Tasks.Task MoveHScroll(bool moveToLeft)
        {
            if (moveToLeft)
            {
                scroll_data_grid_to_left();
            }
            else
            {
                scroll_data_grid_to_right();
            }
        }

        /// <summary>
        /// Scrolls to the first or last display position recorded in _column_disply_index while
        /// keeping the selected row in view. An empty map means no columns have been placed yet, so
        /// nothing is done.
        /// </summary>
        public async System.Threading.Tasks.Task MoveHScrollToEnd(bool moveToLeft)
        {

            if (_column_disply_index.Count == 0)
            {
                return;
            }

            if (moveToLeft)
            {
                data_grid.ScrollIntoView(data_grid.SelectedItem, _column_disply_index[0]);
            }
            else
            {
                data_grid.ScrollIntoView(data_grid.SelectedItem, _column_disply_index[_column_disply_index.Count - 1]);
            }
        }

        /// <summary>
        /// Does nothing when the requested first row is already visible_begin. Otherwise it
        /// forwards the request with a row count of -1 and the current sort arguments.
        /// </summary>
        public async System.Threading.Tasks.Task SetScrollToSpecifyIndex(int value)
        {
            if (visible_begin == value)
            {
                return;
            }

            await this.SetScrollToSpecifyIndex(value, -1, GetSortArgs);
        }

        /// <summary>
        /// Task.Run only hops to the Dispatcher and blocks there, so all the work runs on the UI
        /// thread and the returned task ends when that work ends.
        /// </summary>
        public System.Threading.Tasks.Task SetScrollToSpecifyIndex(int value, int visible_row_count, SortArgs sort_Args)
        {
            return Task.Run(() =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (_securities.IsNullOrEmpty())
                    {//1.为0
                        if (visible_row_count == -1 && visible_row_count > securities.Count)
                        {
                            QuotationProtocol.CurrentProtocol.UnRegisterData(security, field_for_data_protocol, process_data);
                            return;
                        }
                        // The start is pulled back so the window fits inside the list, then
                        // clamped at 0. Example: with 100 securities and 20 rows, value 90 gives
                        // 90 + 20 > 100, so the start is 100 - 1 - 20 = 79; value 50 stays 50.
                        int index = value + visible_row_count > securities.Count ? (securities.Count - 1 - visible_row_count) : value;
                        visible_begin = index >= 0 ? index : 0;
                        // After visible_begin is updated, a request for the visible range is sent
                        // with the same row count.
                        Send_All_Time_Visible_Range_Request(visible_row_count);
                        return;
                    }
                    if (visible_row_count == -1 && visible_row_count > securities.Count)
                    {

                        return;
                    }
                    int i = value + visible_row_count > securities.Count ? (securities.Count - 1 - visible_row_count) : value;
                    visible_begin = i >= 0 ? i : 0;
                    Send_All_Time_Visible_Range_Request(visible_row_count);
                    return;


                });
            });
        }


        //------------------------------------------------------------------
        private void handle_scroll_request(Weldalio.Core.ReplyData data)
        {
            // Handles a sorted-collection reply. An empty reply (total of 0 or less and no
            // securities) is not shown. Instead, the sort header is reset: a favourites grid that
            // was sorted by a real field drops to QuoteFields.zero, and any other grid falls back
            // to rise_percentage descending. Either way the sort is DESC.
            SortedCollectionReplyData srd = data as SortedCollectionReplyData;
            if (srd.total <= 0 && (srd.securities?.Count ?? 0) <= 0)
            {
                if (_block.Equals(Blocks.my_favourite) && !sort_field.Equals(QuoteFields.zero))
                {
                    // Before the sort header is dropped, its text is restored to the field's
                    // display name, or to a single space when that name contains the
                    // stock-classification marker label, so the sort indicator disappears.
                    if (sort_column_header != null && sort_column_header.Content is TextBlock)
                    {
                        (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Weldalio.Core.Field).GetFieldDisplayName().Contains("股票分类标记") ? " " : (sort_column_header.Tag as Weldalio.Core.Field).GetFieldDisplayName();
                        sort_column_header = null;
                    }
                    update_header(QuoteFields.zero, SortOrder.DESC);
                }
                else
                {
                    if (sort_column_header != null && sort_column_header.Content is TextBlock)
                    {
                        (sort_column_header.Content as TextBlock).Text = (sort_column_header.Tag as Weldalio.Core.Field).GetFieldDisplayName().Contains("股票分类标记") ? " " : (sort_column_header.Tag as Weldalio.Core.Field).GetFieldDisplayName();
                        sort_column_header = null;
                    }
                    update_header(QuoteFields.rise_percentage, SortOrder.DESC);
                }
                // For the sz_t block, an empty reply also clears the security list and empties the
                // grid. Other blocks keep their current rows.
                if (_block.Equals(Blocks.sz_t))
                {
                    this.securities = new List<Weldalio.Core.Security>();
                    this.empty_security_grid();
                }
                return;
            }
            // A non-empty reply hands its securities on for display.
            done_realy_data(srd.securities);
        }

        /// <summary>
        /// Runs its setup only for the ai_similiarty_type block, and only once per widget, because
        /// a filled list_radio makes later calls return early. If the grid has no CheckBox in its
        /// visual tree yet, the list stays empty and a later call tries again.
        /// </summary>
        private void InitRadioEvent()
        {
            if (_block != Blocks.ai_similiarty_type)
            {
                return;
            }
            if (list_radio == null)
                list_radio = new List<CheckBox>();
            if (list_radio.Count != 0)
            {
                return;
            }
            // The check boxes are gathered in visual-tree order. set_ratio_list_check_status then
            // pairs them with data_table rows by index.
            list_radio = Helpers.find_visual_children<CheckBox>(data_grid).ToList();
            if (list_radio.Count == 0)
                return;
            // Registers set_ratio_list_check_status as the shared delete-overlap delegate, which
            // replaces any delegate set earlier.
            Weldalio.Sdk.command_delegate_class.delete_over_lap_delegate = new Weldalio.Sdk.delegate_delete_over_lap(set_ratio_list_check_status);
            foreach (CheckBox raido in list_radio)
            {
                raido.ToolTip = "点击可以叠加该股票的分时";
                raido.PreviewMouseLeftButtonDown += (x, y) =>
                {
                    // Keeps the preview event unhandled so the click still reaches the check box.
                    y.Handled = false;
                };
                raido.Checked += (sender, e) =>
                {
                    // The warning about freezing applies only when the gs_open_inter_name token is
                    // registered with the five-window overlap limit. Otherwise checking a box
                    // shows nothing.
                    if (Weldalio.Sdk.max_5_min_when_overlap_class.instance.contain_token(gs_open_inter_name))
                    {
                        string message = "持仓大于5个窗口后，读取本地数据过程中会短暂冻结界面显示 \r一秒内没有响应的请降低每日最高显示数量";
                        // The warning is passed through Invoke when marshalling is needed, and
                        // shown directly otherwise.
                        if (InvokeRequired)
                        {
                            Invoke(new Action(() =>
                            {
                                Weldalio.Nano.TopMostMessageBox.Show(message, "质量检测");
                                return;
                            }));
                        }
                        else
                        {
                            Weldalio.Nano.TopMostMessageBox.Show(message, "质量检测");
                        }
                    }
                };
                raido.Unchecked += (sender, even) =>
                {
                    if (Weldalio.Sdk.max_5_min_when_overlap_class.instance.contain_token(gs_open_inter_name))
                    {
                        string message = "持仓大于5个窗口后，读取本地数据过程中会短暂冻结界面显示 \r一秒内没有响应的请降低每日最高显示数量";
                        if (InvokeRequired)
                        {
                            Invoke(new Action(() =>
                            {
                                Weldalio.Nano.TopMostMessageBox.Show(message, "质量检测");
                                return;
                            }));
                        }
                    }
                };
            }



        }

        /// <summary>
        /// Sets each row's check box from the overlay list stored in over_lap.ini for the current
        /// account, read from the "Trend" section under the current security's key. A box is
        /// checked when the row's second column text occurs in that value at an index greater than
        /// zero. A missing key gives an empty string, so every box is cleared.
        /// </summary>
        public void set_ratio_list_check_status(Weldalio.Core.Security se, string se_name)
        {
            if (list_radio == null || list_radio.Count == 0)
            {
                return;
            }

            // Works only while the widget is loaded and visible in the ai_similiarty_type block,
            // so a hidden grid leaves its check boxes as they are.
            if (!this.IsLoaded || !this.IsVisible || block != Blocks.ai_similiarty_type)
            {
                return;
            }

            string fname = Weldalio.Sdk.NewProtocol.CurrentToken.Info.Account;
            string path = System.AppDomain.CurrentDomain.BaseDirectory + "users\\" + fname + "\\over_lap.ini";
            string OverText = Weldalio.Sdk.ini_file.GetPrivateProfileString("Trend", security.ToString(), "", path);
            foreach (System.Data.DataRow row in data_table.Rows)
            {
                int row_index = data_table.Rows.IndexOf(row);
                // Rows beyond the number of collected check boxes are skipped. This covers tables
                // with more rows than realised check boxes.
                if (row_index >= list_radio.Count)
                {
                    continue;
                }
                if (OverText.IndexOf(row[1].ToString()) > 0)
                {
                    is_mouse_click_checked = true;
                    list_radio[row_index].IsChecked = true;
                }
                else
                {
                    is_mouse_click_checked = true;
                    list_radio[row_index].IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Reorders the existing columns to match column_array without rebuilding them.
        /// ColumnDisplayIndexChangedStop is held true while display indexes are rewritten and is
        /// cleared afterward, including after the catch. Each column takes the position of its
        /// definition in column_array. For example, with [A, B, C], column B gets DisplayIndex 1
        /// and _column_disply_index[1] = B.
        /// </summary>
        internal void reset_column_pos(RelatedQuotationDefinition[] column_array)
        {
            try
            {
                ColumnDisplayIndexChangedStop = true;
                List<RelatedQuotationDefinition> column_list = column_array.ToList<RelatedQuotationDefinition>();
                int j = data_grid.Columns.Count - 1;
                foreach (DataGridColumn column in data_grid.Columns)
                {
                    if (column.Header is DataGridColumnHeader)
                    {
                        DataGridColumnHeader header = column.Header as DataGridColumnHeader;
                        Field key = header.Tag as Field;

                        // A column whose field is in DisableColums is parked again: its
                        // DataGridColumn is stored under that field, its header tag becomes zero
                        // and its width becomes 0, and from here on it is treated as a
                        // placeholder.
                        if (DisableColums.ContainsKey(key))
                        {
                            DisableColums[key] = column;
                            header.Tag = QuoteFields.zero;
                            column.MinWidth = 0;
                            column.Width = 0;
                            key = QuoteFields.zero;
                        }

                        // Placeholder columns named "无效字段" are stacked from the last display
                        // position downward, so they stay behind every real column.
                        if (key.Equals(QuoteFields.zero) && key.GetFieldDisplayName() == "无效字段")
                        {
                            column.DisplayIndex = j--;
                            _column_disply_index[column.DisplayIndex] = column;


                        }
                        else
                        {
                            RelatedQuotationDefinition column_def = m_conrol_columns_defs[key];

                            column.DisplayIndex = column_list.IndexOf(column_def);

                            _column_disply_index[column.DisplayIndex] = column;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception while reordering falls back to a full rebuild from column_array
                // through the 'reset' path.
                ReloadedType(m_board_type, column_array, "reset");
            }

            ColumnDisplayIndexChangedStop = false;
            is_need_calc_request_list = true;

            // The request list is marked for recalculation and the feed is restarted, so
            // subscribed fields follow the new column order.
            RestartDataFeed();
        }

        /// <summary>
        /// Removes one column: the first column, in collection order, whose definition is no longer
        /// in column_array. The loop breaks after that single column. The column stays in the grid
        /// at zero width, with its definition dropped from m_conrol_columns_defs and its field kept
        /// in DisableColums, so add_column_by_command can bring it back.
        /// </summary>
        internal void delete_column_by_command(RelatedQuotationDefinition[] column_array)
        {
            try
            {
                List<RelatedQuotationDefinition> column_list = column_array.ToList<RelatedQuotationDefinition>();
                foreach (DataGridColumn column in data_grid.Columns)
                {
                    if (column.Header is DataGridColumnHeader)
                    {
                        DataGridColumnHeader header = column.Header as DataGridColumnHeader;
                        Field key = header.Tag as Field;

                        if (!key.Equals(QuoteFields.zero))
                        {
                            RelatedQuotationDefinition column_def = m_conrol_columns_defs[key];
                            if (column_list.IndexOf(column_def) < 0)
                            {
                                header.Tag = QuoteFields.zero;
                                column.MinWidth = 0;
                                column.Width = 0;
                                m_conrol_columns_defs.Remove(key);
                                DisableColums[key] = column;
                                break;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // On failure, the whole grid is rebuilt from column_array.
                ReloadedType(m_board_type, column_array, "reset");
            }

            is_need_calc_request_list = true;

            RestartDataFeed();
        }


        /// <summary>
        /// Appends columns that column_array has beyond the stored scheme. The stored scheme is the
        /// user's scheme for this board type, or the system one when the user's is empty. Example:
        /// a scheme of 10 and an array of 12 give addCount 2, so entries 11 and 10 are examined,
        /// walking backward from the tail.
        /// </summary>
        internal void add_column_by_command(RelatedQuotationDefinition[] column_array)
        {
            List<RelatedQuotationDefinition> column_list = Weldalio.Sdk.list_head_scheme_manager.instance.get_items_defs(m_board_type);
            if (column_list is null || column_list.Count == 0)
            {
                column_list = Weldalio.Sdk.list_head_scheme_manager.instance.get_system_items_defs(m_board_type);
            }
            if (column_list is null)
                return;
            int column_list_count = column_list.Count;
            int column_array_count = column_array.Length;
            int addCount = column_array_count - column_list_count;
            if (addCount <= 0)
            {
                return;
            }
            //现在只支持尾部增加
            List<Field> field_list = new List<Field>();
            List<RelatedQuotationDefinition> column_defines = new List<Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition>();
            for (int j = column_array_count - 1; addCount > 0; j--)
            {
                Field field;
                RelatedQuotationDefinition row = column_array[j];
                // A null entry still uses up one of the addCount slots, so the loop never reads
                // further toward the front than addCount entries.
                if (row is null)
                {
                    addCount--;
                    continue;
                }
                // A definition carrying a related object is used as an IwencaiField. Otherwise a
                // string-typed QuoteField is built from its id and name, and that field is the key
                // for looking up parked columns.
                if (row.related_obj is not null)
                {
                    field = (row.related_obj) as Weldalio.Core.IwencaiField;
                }
                else
                {
                    field = new Weldalio.Core.QuoteField((uint)row.id, row.name, Weldalio.Core.FieldDataType.String);
                }
                //问财表头复用使用已经删除的列           
                if (DisableColums.ContainsKey(field))
                {
                    DataGridColumn column = DisableColums[field];
                    column.MinWidth = 20;
                    column.Width = row.width;
                    m_conrol_columns_defs[field] = row;
                    (column.Header as DataGridColumnHeader).Tag = field;
                    DisableColums.Remove(field);
                    addCount--;
                    continue;
                }
                field_list.Add(field);
                column_defines.Add(row);
                addCount--;
            }
            // When every added field was served by a parked column, only the display order has to
            // change.
            if (field_list.Count <= 0)
            {
                reset_column_pos(column_array);
                return;
            }
            // New definitions are appended to head_list, and their fields to _fields_array and
            // cache.fields, so all three stay in the same order as the table's columns. Fields are
            // added tail-first because of the backward walk.
            var tmp = head_list.ToList();
            foreach (var item in column_defines)
            {
                tmp.Add(item);
            }
            head_list = tmp.ToArray();
            List<Field> fields_array = _fields_array.ToList<Field>();
            fields_array.AddRange(field_list);

            _fields_array = fields_array.ToArray();

            // ItemsSource is detached while data_table gains its new columns and is then set again
            // to the table's DefaultView, so the grid binds to the widened table.
            data_grid.ItemsSource = null;

            cache.fields = fields_array;


            //刷新相关
            foreach (Field field in field_list)
            {
                data_table.fields.Add(field);
                data_table.add_field_column(field);
            }
            data_grid.ItemsSource = data_table.DefaultView;

            reset_column_pos(column_array);

            is_need_calc_request_list = true;
            RestartDataFeed();


        }

        /// <summary>
        /// Swaps the strategy (IwencaiField) columns for those in column_array while keeping the
        /// grid. When the new array has more entries than the grid has columns, the parked list is
        /// cleared and the grid is rebuilt instead. Any exception, or any new strategy column that
        /// finds no parked column to reuse, also ends in a full 'reset' rebuild.
        /// </summary>
        private void ChangeStrategyColumn(RelatedQuotationDefinition[] column_array)
        {
            try
            {
                if (column_array.Length > data_grid.Columns.Count)
                {
                    DisableWencaiColumnList.Clear();
                    ReloadedType(m_board_type, column_array, "reset");
                    return;
                }
                ColumnDisplayIndexChangedStop = true;

                List<RelatedQuotationDefinition> column_list = column_array.ToList<RelatedQuotationDefinition>();

                List<RelatedQuotationDefinition> new_wencai_columns = column_array.Where(def => def.related_obj is not null && (def.related_obj is Weldalio.Core.IwencaiField)).ToList<RelatedQuotationDefinition>();

                int j = data_grid.Columns.Count - 1;
                foreach (DataGridColumn column in data_grid.Columns)
                {
                    if (column.Header is DataGridColumnHeader)
                    {
                        DataGridColumnHeader header = column.Header as DataGridColumnHeader;
                        Field key = header.Tag as Field;

                        // Every current strategy column is parked first: it is added once to
                        // DisableWencaiColumnList, its header tag becomes zero and its width
                        // becomes 0, so the new strategy columns can take these slots.
                        if (key is Weldalio.Core.IwencaiField)
                        {//问财列存储起来
                            if (DisableWencaiColumnList.IndexOf(column) < 0)
                            {
                                DisableWencaiColumnList.Add(column);
                            }
                            header.Tag = QuoteFields.zero;
                            column.MinWidth = 0;
                            column.Width = 0;

                            key = QuoteFields.zero;
                        }

                        if (key.Equals(QuoteFields.zero))
                        {
                            // Zero-field placeholders that pass these name checks are stacked from
                            // the last display position downward and skip the definition lookup.
                            if ((key as Weldalio.Core.QuoteField).DisplayName == "无效字段" || (key as Weldalio.Core.QuoteField).DisplayName == "N/A")
                            {
                                if (string.IsNullOrEmpty(key.DisplayName))
                                {
                                    column.DisplayIndex = j--;
                                    _column_disply_index[column.DisplayIndex] = column;
                                    continue;
                                }
                            }
                        }

                        // Every other column, including freshly parked strategy columns, is placed
                        // at its definition's position in column_array.
                        RelatedQuotationDefinition column_def = m_conrol_columns_defs[key];

                        column.DisplayIndex = column_list.IndexOf(column_def);

                        _column_disply_index[column.DisplayIndex] = column;
                    }
                }

                List<Field> field_list = new List<Field>();
                List<RelatedQuotationDefinition> column_defines = new List<Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition>();

                foreach (RelatedQuotationDefinition row in new_wencai_columns)
                {
                    if (row is not null && row.related_obj is not null)
                    {
                        Weldalio.Core.IwencaiField field = (row.related_obj) as Weldalio.Core.IwencaiField;
                        //问财表头复用使用已经删除的列
                        if (DisableWencaiColumnList.Count > 0)
                        {
                            //首先获取距离最前面的那列
                            DataGridColumn column = null;
                            int index = int.MaxValue;
                            // Picks the parked column with the lowest position in
                            // data_grid.Columns. This is the collection order, not the display
                            // order, so new strategy fields fill the earliest slots first.
                            foreach (DataGridColumn dataGridColumn in DisableWencaiColumnList)
                            {
                                int newIndex = data_grid.Columns.IndexOf(dataGridColumn);
                                if (newIndex < index)
                                {
                                    column = dataGridColumn;
                                    index = newIndex;
                                }
                            }
                            if (column is null)
                            {
                                return;
                            }
                            // The reused column is reopened with a minimum width of 20 and the
                            // definition's width, and its tag, header text and tooltip are set to
                            // the new field.
                            column.MinWidth = 20;
                            column.Width = row.width;

                            m_conrol_columns_defs[field] = row;
                            DataGridColumnHeader header = column.Header as DataGridColumnHeader;
                            header.Tag = field;
                            if (header.Content is TextBlock)
                            {
                                (header.Content as TextBlock).Text = row.name;
                                header.ToolTip = row.name;
                            }
                            DisableWencaiColumnList.Remove(column);

                            column.DisplayIndex = column_list.IndexOf(row);

                            _column_disply_index[column.DisplayIndex] = column;
                            // The key under which this column is stored in _column_index gives the
                            // field's position in data_table.fields. That entry is overwritten
                            // with the new field, and the cache is updated at the same position
                            // plus one.
                            int oldIWencaiIndex = _column_index.First((co) => column == co.Value).Key;
                            (data_table.fields as List<Field>)[oldIWencaiIndex] = field;
                            cache.SetIwencaiField(oldIWencaiIndex + 1, field, row);
                        }
                        else
                        {
                            // Strategy columns with no parked column left are collected into
                            // field_list and column_defines, and the header is then rebuilt.
                            field_list.Add(field);
                            column_defines.Add(row);
                        }
                    }
                }
                // Strategy fields left without a parked column cannot be placed in place, so the
                // parked list is cleared and the grid is rebuilt from column_array.
                if (field_list.Count > 0)
                {
                    DisableWencaiColumnList.Clear();
                    ReloadedType(m_board_type, column_array, "reset");
                }
            }
            catch (System.Exception ex)
            {
                ReloadedType(m_board_type, column_array, "reset");
            }

            ColumnDisplayIndexChangedStop = false;
            is_need_calc_request_list = true;

            RestartDataFeed();
        }

        /// <summary>
        /// Entry point for scheme changes, used only when type matches the current board type and
        /// the grid already has columns. 'drag', 'del', 'strategy' and 'add' go to their own
        /// methods. 'reset' first chooses a default sort for the block. Any other action string
        /// rebuilds the grid and keeps the current sort.
        /// </summary>
        public void ReloadedType(Weldalio.Sdk.board_type type, RelatedQuotationDefinition[] column_array, string action)
        {
            if (type == m_board_type)
            {
                if (data_grid.Columns.Count == 0)
                {
                    return;
                }

                if (action == "drag")
                {
                    this.reset_column_pos(column_array);
                    return;
                }
                else if (action == "del")
                {
                    //删除单列            
                    this.delete_column_by_command(column_array);
                    return;
                }
                else if (action == "strategy")
                {
                    //更换策略
                    this.ChangeStrategyColumn(column_array);
                    return;
                }
                else if (action == "add")
                {
                    //增加列
                    this.add_column_by_command(column_array);
                    return;
                }
                else if (action == "reset")
                {

                    // Blocks with check names, stock-id blocks and the recent list get no default
                    // sort field (QuoteFields.zero), and the same zero is stored in defaultFiled.
                    if (IsHasCheckNameBlock || this.block.isBlockStockId || block == Blocks.my_recent)
                    {
                        this.sort_field = QuoteFields.zero;
                        defaultFiled = QuoteFields.zero;
                    }
                    else if (block == Blocks.local_securities)
                    {
                        // For local securities, an auto-set head list or a futures-stock linked
                        // grid sorts by full code ascending, and a UK market sorts by rise
                        // percentage ascending. With none of these flags set, the previous sort is
                        // kept.
                        if (is_auto_set_head_list)
                        {
                            this.sort_field =QuoteFields.full_code;
                            this.sort_order_type = SortOrder.ASC;
                        }
                        else if (is_uk_market)
                        {
                            this.sort_field = QuoteFields.rise_percentage;
                            this.sort_order_type = SortOrder.ASC;
                        }
                        else if (is_futures_stock_link)//判断是否是期货股联动表头
                        {
                            this.sort_order_type = Weldalio.Core.SortOrder.ASC;
                            sort_field = Weldalio.Core.QuoteFields.full_code;
                        }
                    }
                    else if (block == Blocks.shang_futures || block == Blocks.da_shang_futures || block == Blocks.zheng_shang_futures || block.TotalilyEquals(Blocks.basic_foregin_exchange) || block == Blocks.shang_night || block == Blocks.da_shang_night || block == Blocks.zheng_shang_night || block == Blocks.index_futures || block == Blocks.country_futures || block == Blocks.GolbalAsia || block == Blocks.GolbalBigChina || block == Blocks.GolbalEurope || block.TotalilyEquals(Blocks.GolbalExrate) || block == Blocks.GolbalShangping || block == Blocks.GolbalUsa || block == Blocks.shanghai_gold_exchange || m_board_type == board_type.exchangeable)
                    {                        
                        // Futures, night sessions, foreign exchange, global markets, the gold
                        // exchange and exchangeable boards sort by full code ascending.
                        this.sort_order_type = SortOrder.ASC;
                        this.sort_field = Weldalio.Core.QuoteFields.full_code;
                    }
                    else if (block == Blocks.important_index)
                    {
                        // For the important-index block, a special grid sorts by rise percentage
                        // descending and a normal one by full code ascending.
                        sort_field = is_special_grid ? Weldalio.Core.QuoteFields.rise_percentage : Weldalio.Core.QuoteFields.full_code;
                        sort_order_type = is_special_grid ? Weldalio.Core.SortOrder.DESC : Weldalio.Core.SortOrder.ASC;
                    }
                    else
                    {
                        this.sort_field = Weldalio.Core.QuoteFields.rise_percentage;
                        this.sort_order_type = Weldalio.Core.SortOrder.DESC;
                    }
                }

                // The feed is stopped before the columns are recreated, and the securities are
                // requested again only after the new columns exist.
                StopDataFeed();

                is_need_calc_request_list = true;
                is_head_modifed = false;

                re_create_colums(type, column_array);
                
                request_securites();
            }
        }

        public Weldalio.Sdk.board_type GetBordType()
        {
            return m_board_type;
        }

        /// <summary>
        /// Switches the widget to the 'all' board type with defaultSort remembered for
        /// RecoverSorter. It then builds one field per scheme definition: a string QuoteField when
        /// the definition has no itext, the stored IwencaiField when it carries one, and otherwise
        /// a field parsed from its name and itext.
        /// </summary>
        public void LoadAllType(Weldalio.Core.Field defaultSort)
        {
            all_type_default_sort = defaultSort;
            m_board_type = board_type.all;

            List<Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition> column_list = Weldalio.Sdk.list_head_scheme_manager.instance.get_items_defs(board_type.all);

            head_list = column_list.ToArray();
            List<Field> all_fields = new List<Field>();
            foreach (RelatedQuotationDefinition def in head_list)
            {
                if (string.IsNullOrEmpty(def.itext))
                {
                    all_fields.Add(new QuoteField((uint)def.id, def.name, FieldDataType.String));
                }
                else if (def.related_obj is not null && def.related_obj is Weldalio.Core.IwencaiField)
                {
                    all_fields.Add(def.related_obj as Weldalio.Core.IwencaiField);
                }
                else
                {
                    Weldalio.Core.IwencaiField field = Weldalio.Core.IwencaiField.from_ui_text(def.name, def.itext);
                    all_fields.Add(field);
                }
            }
            fields = all_fields;
            // The first five columns are frozen, and frozencolumncount keeps the same value.
            data_grid.FrozenColumnCount = 5;
            frozencolumncount = 5;
        }

        /// <summary>
        /// Chooses the child column definitions: the given array for the 'all' board, otherwise the
        /// stored scheme for that type. If the grid has not generated columns yet, the handler runs
        /// when it does. Otherwise it runs now with null arguments.
        /// </summary>
        public void InjectType(Weldalio.Sdk.board_type type, Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition[] column_array)
        {
            if (type == board_type.all)
            {
                columChild = column_array.ToList<Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition>();
            }
            else
            {
                List<Weldalio.Sdk.ModuleModel.RelatedQuotationDefinition> _rtAy_head_child_quot_def = Weldalio.Sdk.list_head_scheme_manager.instance.get_items_defs(type);
                columChild = _rtAy_head_child_quot_def;
            }
            if (data_grid.Columns.Count == 0)
            {
                // Removing the handler before adding it keeps exactly one subscription when
                // InjectType is called several times before the columns appear.
                data_grid.AutoGeneratedColumns -= Data_grid_AutoGeneratedColumns;
                data_grid.AutoGeneratedColumns += Data_grid_AutoGeneratedColumns;
                return;
            }
            Data_grid_AutoGeneratedColumns(null, null);
        }
        /// <summary>
        /// Restores the default sort field remembered by LoadAllType, always in descending order.
        /// </summary>
        public void RecoverSorter()
        {
            sort_field = all_type_default_sort;
            sort_order_type = SortOrder.DESC;
        }
    }
}
