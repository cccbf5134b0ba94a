/*
 * Keeps the rows of a DataGrid-backed table of securities in step with incoming quote data, and
 * passes the chosen security or block on to grouped sibling widgets. Reply and push dictionaries
 * keyed by Field become CellData cells in data_table rows, and push updates for locally calculated
 * fields also get a rise or fall background from comparing old and new numeric text.
 * get_request_list works out which fields lie in the visible columns from the horizontal scroll
 * offset and the column widths, and caches the result in _request_list. The first call that finds
 * the scrollbar also hooks size and scroll events, so later changes set is_need_calc_request_list
 * and restart DelayRequestTimer. The cast methods walk sibling widgets found through the parent
 * groups and set their Security when cast groups match; for one block type they then fetch block
 * names for two securities and hand the shared index securities to the target.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WidgetB2B.Properties;

namespace Weldalio.Widgets.B2B
{
        public partial class IntradeGridWidget : Widget, ISecurityGridConfigurable, ISecuritiesSettable, IFieldsSettable
    , ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IIntradeBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IWeekEventLanguage, IIntradeLocalDataSettable, ISecuritiesChangedable, IGotoMainWindow, IFrozenColumnCountSettable, ILocalDataChanged, IIntradeQueryCountSettable, ISecurityGridVScrollPositionChanged, IIntradeGridMenuItems, IIntradeRequestFields, ISecurityGridConfig, ISetSecurityGridUI, IIntradeGridMouseEvents
        {

            /// <summary>
            /// Writes one security's reply fields into its table row between BeginEdit and EndEdit.
            /// Each field is matched to a column by comparing it with the Field stored in the Tag
            /// of each column header in _column_index. Fields with no matching column, columns past
            /// the table's width, and empty push values are skipped, so those cells keep their old
            /// content.
            /// </summary>
            private void update_local_field_single_security_data(Security replied_security, Dictionary<Field, object> fields_data, bool is_push, int row_index = -1)
            {
                // A hint of -1, or one that check_security_index rejects, is replaced by the
                // result of find_security_index, so the caller's index is used only when it is
                // confirmed for this security.
                if (row_index == -1 || !check_security_index(replied_security, row_index))
                    row_index = find_security_index(replied_security);

                // The lookup can return a negative index, and the table can hold fewer rows than
                // the grid expects; either way nothing is written.
                if (row_index < 0 || row_index >= data_table.Rows.Count)
                    return;

                var row = data_table.Rows[row_index];
                row.BeginEdit();
                // For non-push replies, when the grid shows a row-number column, column 0 gets the
                // 1-based absolute position visible_begin + 1 + row_index. For example,
                // visible_begin 20 and row_index 3 give "24". Push updates leave the number alone.
                if (is_has_index && !is_push)
                {
                    if (head_list.Length > 0)
                    {
                        row[0] = new CellData((visible_begin + 1 + row_index).ToString(), BrushKeys.C2);
                    }
                }

                foreach (var pair in fields_data)
                {
                    var ff = pair.Key;
                    var field = pair.Key;
                    var col_index = -1;
                    // For ordinary fields, `field` is replaced by the header's own Field instance,
                    // so formatting and colouring below use the header's definition. For
                    // IwencaiField keys the incoming key is kept as `field`. Apart from that, the
                    // two loops search the same way.
                    if (ff as IwencaiField == null)
                    {
                        foreach (var v in _column_index)
                        {
                            var key = v.Key;
                            var tt = ((v.Value.Header as DataGridColumnHeader) as FrameworkElement).Tag as Field;
                            if (tt.Equals(ff))
                            {
                                col_index = key;
                                field = tt;
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (var v in _column_index)
                        {
                            var key = v.Key;
                            var tt = ((v.Value.Header as DataGridColumnHeader) as FrameworkElement).Tag as Field;
                            if (tt.Equals(ff))
                            {
                                col_index = key;
                                break;
                            }
                        }
                    }
                    if (col_index >= 0)
                    {

                        // The format and colour definition comes from head_list at the column's
                        // index. It falls back to head_list[0] when the column index is beyond the
                        // end of head_list.
                        var hd = head_list[0];
                        if (col_index <= head_list.Length - 1)
                            hd = head_list[col_index];

                        // An empty push value is skipped rather than written, so a partial push
                        // does not blank a cell that already shows data.
                        if (is_push && string.IsNullOrEmpty(pair.Value.ToString()))
                            continue;

                        if (col_index >= row.Table.Columns.Count)
                            continue;

                        var cell = new CellData(FieldTextConverter.Convert(replied_security, field, fields_data, hd.m_format),
                            FieldColorKeyCoverter.Convert(replied_security, field, fields_data, hd.m_color));

                        row[col_index] = cell;

                        // In the AI-similarity block, the overlap field drives this row's radio
                        // button: the text "True" checks it and any other text unchecks it. The
                        // button is changed only when its state differs. is_mouse_click_checked is
                        // cleared first, so the change is marked as not coming from a mouse click.
                        // Rows with no matching entry in list_radio are left alone.
                        if (_block == Blocks.ai_similiarty_type)
                        {
                            if (field.FieldID == QuoteFields.AISimiliartyIsOverlap.FieldID)
                            {
                                if (list_radio.Count > row_index)
                                {
                                    if (cell.value == "True")
                                    {
                                        if (list_radio[row_index].IsChecked == false)
                                        {
                                            is_mouse_click_checked = false;
                                            list_radio[row_index].IsChecked = true;
                                        }
                                    }
                                    else
                                    {
                                        if (list_radio[row_index].IsChecked == true)
                                        {
                                            is_mouse_click_checked = false;
                                            list_radio[row_index].IsChecked = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // EndEdit commits all of this row's cell writes together.
                row.EndEdit();
            }


            /// <summary>
            /// Applies pushed values to one row, but only for fields listed in LoaclCalcFields; all
            /// other pushed fields are ignored here. The column is the field's position in
            /// data_table.fields, so the table's columns must follow that order. The format and
            /// colour come from cache.GetDataColumnDef instead of head_list.
            /// </summary>
            private void update_local_field_push_security_data(Security replied_security, Dictionary<Field, object> fields_data, int row_index = -1)
            {
                if (row_index == -1 || !check_security_index(replied_security, row_index))
                    row_index = find_security_index(replied_security);

                if (row_index < 0 || row_index >= data_table.Rows.Count)
                    return;

                var row = data_table.Rows[row_index];
                row.BeginEdit();

                var list = data_table.fields.ToList();
                foreach (var pair in fields_data)
                {
                    var field = pair.Key;
                    var col_index = list.IndexOf(field);
                    // Fields missing from data_table.fields, and values that IsNull reports as
                    // null, leave the cell unchanged.
                    if (col_index >= 0 && !pair.Value.IsNull())
                    {
                        var hd = cache.GetDataColumnDef(field);
                        if (LoaclCalcFields != null && LoaclCalcFields.Contains(field))
                        {
                            // If the cell already shows the same text, it is kept and only its
                            // extra highlight is cleared. A push that changes nothing therefore
                            // removes an earlier rise or fall mark.
                            var value = row[col_index];
                            var display_value = FieldTextConverter.Convert(replied_security, field, fields_data, hd.m_format);
                            if (value != null && value is CellData)
                            {
                                var cd = value as CellData;
                                if (cd.value == display_value)
                                {
                                    cd.extra = null;
                                    continue;
                                }
                            }
                            var newv = new CellData(display_value, FieldColorKeyCoverter.Convert(replied_security, field, fields_data, hd.m_color));
                            // A changed cell's background comes from comparing old and new text as
                            // numbers, with a tolerance of 0.00001. For example, old "10.50" and
                            // new "10.52" give Rise_Brush, new "10.48" gives fall_Brush, and new
                            // "10.500001" counts as equal, so there is no highlight. If either
                            // text does not parse, extra is left as the constructor set it.
                            if (row[col_index] is CellData && row[col_index] != null)
                            {
                                var oval = (row[col_index] as CellData).value;
                                var ov = 0.0;
                                var nv = 0.0;
                                if (double.TryParse(oval, out ov) && double.TryParse(display_value, out nv))
                                {
                                    if (nv < ov + 0.00001 && nv > ov - 0.00001) newv.extra = null;
                                    else if (nv > ov) newv.extra = new CellData("background", "Rise_Brush");
                                    else newv.extra = new CellData("background", "fall_Brush");
                                }
                            }
                            row[col_index] = newv;
                        }
                    }
                }
                row.EndEdit();
            }

            /// <summary>
            /// Finds the tracked header whose key equals update_field and rewrites the bracketed
            /// timestamp in its display name. It stores the new DisplayName and timestamp on the
            /// key and updates the header text. The column header's tooltip is updated too, but
            /// only when one is already set. The method returns true after the first header whose
            /// name matches the pattern.
            /// </summary>
            private bool update_Iwencai_header(IwencaiField update_field)
            {
                var is_change = false;
                foreach (var pair in Iwencai_update_headers)
                {
                    if (pair.Key.Equals(update_field))
                    {
                        // An exception while rewriting one header is swallowed. That header keeps
                        // its old text, and the loop goes on to the remaining entries.
                        try
                        {
                            var display_name = pair.Key.GetFieldDisplayName();
                            var show_name = pair.Key.show_name;
                            // show_name is cut at its first "[" (only when it isn't the first
                            // character), and regex metacharacters are escaped. So "V(x)[t1]" gives the
                            // pattern V\(x\)\[(.+)\], whose group is swapped for the new
                            // timestamp.
                            var index = show_name.IndexOf("[");
                            if (index > 0)
                                show_name = show_name.Substring(0, index);
                            show_name = Regex.Escape(show_name);
                            var show_date = $"{show_name}\\[(.+)\\]";
                            var match_ret = Regex.Match(display_name, show_date);
                            if (match_ret.Success)
                            {
                                // Replace swaps every occurrence of the old timestamp text in
                                // display_name, not only the one inside the brackets. For example,
                                // "V(x)[t1]" with new timestamp t2 becomes "V(x)[t2]".
                                display_name = display_name.Replace(match_ret.Groups[1].Value, update_field.timestamp);
                                pair.Key.DisplayName = display_name;
                                pair.Key.timestamp = update_field.timestamp;
                                pair.Value.Text = display_name;

                                var columnheader = Helpers.get_nearest_parent_with_type<DataGridColumnHeader>(pair.Value);
                                if (columnheader != null)
                                {
                                    if (columnheader.ToolTip != null)
                                        columnheader.ToolTip = display_name;
                                }
                                is_change = true;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                return is_change;
            }

            /// <summary>
            /// Applies a batch reply under thisLock, then refreshes the block id from the selected
            /// row. After that it blanks the trailing rows outside the lock.
            /// </summary>
            private void update_multiple_security_data(Dictionary<Security, Dictionary<Field, object>> reply_data)
            {
                lock (thisLock)
                {
                    foreach (var pair in reply_data)
                        update_single_security_data(pair.Key, pair.Value);

                    GetSecurityNameSetBlockId(reply_data);
                }

                // Clearing works by position: the first reply_data.Count rows are treated as
                // answered, and each later row shown in the grid is blanked with the DataUnchanged
                // brush. For example, 8 replies and 10 grid items clear rows 8 and 9.
                for (var i = reply_data.Count; i < data_grid.Items.Count; i++)
                {
                    var row = data_table.Rows[i];
                    for (var j = 0; j < data_table.Columns.Count; j++)
                    {
                        var cell = row[j] as CellData;
                        // Only cells that still have text are replaced, so rows that are already
                        // blank are not rewritten.
                        if (cell != null && !string.IsNullOrEmpty(cell.ToString()))
                            row[j] = new CellData(string.Empty, BrushKeys.DataUnchanged);
                    }
                }

            }

            /// <summary>
            /// In dp_fx_bk block mode or in futures-stock link mode, this reads one value for the
            /// grid's selected security and passes it to SetBlockIDToGrid. It reads security_name
            /// for dp_fx_bk and AGGLZT in link mode. With no selection it returns without calling
            /// SetBlockIDToGrid. If the selected security has no reply, or the reply lacks the
            /// field, an empty string is passed.
            /// </summary>
            private void GetSecurityNameSetBlockId(Dictionary<Security, Dictionary<Field, object>> reply_data)
            {
                if (_block == Blocks.dp_fx_bk || is_futures_stock_link)
                {
                    var select_index = data_grid.SelectedIndex;
                    if (select_index < 0)
                        return;

                    // _securities is indexed by the grid's SelectedIndex, so its order must match
                    // the row order.
                    var sec = _securities as List<Security>;
                    var blockID = string.Empty;
                    if (_block == Blocks.dp_fx_bk)
                    {
                        Dictionary<Field, object> reply;
                        if (reply_data.TryGetValue(sec[select_index], out reply) && reply.ContainsKey(QuoteFields.security_name))
                            blockID = reply[QuoteFields.security_name].ValueAsString();
                    }
                    else if (is_futures_stock_link)
                    {
                        Dictionary<Field, object> data;
                        if (reply_data.TryGetValue(sec[select_index], out data) && data.ContainsKey(QuoteFields.AGGLZT))
                            blockID = data[QuoteFields.AGGLZT].ValueAsString();
                    }

                    SetBlockIDToGrid(blockID);
                }
            }

            public Field[] fields_array { get { return _fields_array; } }
            /// <summary>
            /// The size and scroll handlers below set this to true, and get_request_list clears it
            /// when it rebuilds the list.
            /// </summary>
            public bool is_need_calc_request_list
            {
                set { _is_need_calc_request_list = value; }
                get { return _is_need_calc_request_list; }
            }
            /// <summary>
            /// Builds the list of fields for the columns currently visible, so only on-screen data
            /// is requested. The result is cached in _request_list and rebuilt only when
            /// is_need_calc_request_list is set. Each field gets its extra field (if any) placed
            /// before it. prev_close and, for futures or spot securities, pre_settlement are
            /// appended.
            /// </summary>
            private List<Field> get_request_list()
            {
                var ww = ActualWidth;
                // Scrollbar lookup and event hookup happen only once: after the bar is found,
                // horizontal_bar stays set, so the handlers are not attached again. If the grid
                // template has no scrollbar yet, the lookup returns null and the cached list is
                // returned unchanged.
                if (horizontal_bar == null)
                {
                    horizontal_bar = GetScrollbar(data_grid, "PART_HorizontalScrollBar");
                    if (horizontal_bar != null)
                    {
                        // The first size change of the bar is ignored unless in futures-stock link
                        // mode. Later changes mark the list for rebuilding, and stopping then
                        // starting DelayRequestTimer merges a burst of changes into one delayed
                        // tick.
                        horizontal_bar.SizeChanged += async (sender, e) =>
                        {
                            if (is_first_change && !is_futures_stock_link)
                            {
                                is_first_change = false;
                                return;
                            }

                            DelayRequestTimer.Stop();
                            is_need_calc_request_list = true;
                            DelayRequestTimer.Start();
                        };

                        // When MainAndFollow's second item is false and visible_begin is at or
                        // past total_count, the grid scrolls back through SetScrollToSpecifyIndex
                        // instead of recalculating. Otherwise only a real width change triggers
                        // recalculation; height changes do not.
                        SizeChanged += async (sender, e) =>
                        {
                            if (MainAndFollow != null && !MainAndFollow.Item2 && (visible_begin >= total_count))
                            {
                                await SetScrollToSpecifyIndex(visible_begin, -1, GetSortArgs);
                                e.Handled = true;
                                return;
                            }

                            if (e.NewSize.Width > 0)
                            {
                                if (e.NewSize.Width != e.PreviousSize.Width)
                                {
                                    DelayRequestTimer.Stop();
                                    is_need_calc_request_list = true;
                                    DelayRequestTimer.Start();
                                }
                            }
                        };

                        // Horizontal scrolling changes which columns are visible. It follows the
                        // same debounce path, after the same out-of-range scroll check as the size
                        // handler.
                        horizontal_bar.ValueChanged += async (sender, e) =>
                        {
                            if (MainAndFollow != null && !MainAndFollow.Item2 && (visible_begin >= total_count))
                            {
                                await SetScrollToSpecifyIndex(visible_begin, -1, GetSortArgs);
                                e.Handled = true;
                                return;
                            }

                            DelayRequestTimer.Stop();
                            is_need_calc_request_list = true;
                            DelayRequestTimer.Start();
                        };
                    }
                }
                // Returns the cached list when nothing has changed since the last rebuild.
                if (horizontal_bar == null || !is_need_calc_request_list)
                    return _request_list;

                is_need_calc_request_list = false;
                _request_list = new List<Field>();
                // show_width is the horizontal scroll offset. It is compared below with the
                // running total of column widths to find the columns scrolled out on the left.
                var show_width = horizontal_bar.Value;
                var a = 0.0;
                // Frozen columns do not scroll, so they are measured from the left edge against
                // the widget width ww. Collapsed columns add no width. A column is kept unless it
                // starts beyond ww. For example, with ww 300 and widths 120, 120, 120, the third
                // column ends at 360 but starts at 240, so it is kept.
                for (var i = 0; i < data_grid.FrozenColumnCount; i++)
                {
                    var col = _column_disply_index[i];
                    var header = col.Header;

                    if (col.Visibility == System.Windows.Visibility.Collapsed)
                        continue;

                    a += col.ActualWidth;

                    if (header != null && header is DataGridColumnHeader)
                    {
                        var dgh = header as DataGridColumnHeader;
                        if (a >= ww)
                        {
                            // 不在窗口可见范围
                            if (a - col.ActualWidth > ww)
                                continue;
                        }
                        // The extra field is added once, before its field; the field itself is
                        // added with no duplicate check.
                        var ff = dgh.Tag as Field;
                        if (ff.FieldID > 0)
                        {
                            var ef = GetExtraField(ff);
                            if (!ef.Equals(QuoteFields.zero))
                            {
                                if (_request_list.IndexOf(ef) < 0)
                                    _request_list.Add(ef);
                            }

                            _request_list.Add(ff);
                        }
                    }

                }
                // The width left for scrolling columns is ww minus the frozen columns' total. The
                // running sum restarts at 0 so scrolling columns are measured in scroll-offset
                // space.
                ww -= a;
                a = 0;
                for (var i = data_grid.FrozenColumnCount; i < _column_disply_index.Count; i++)
                {
                    var col = _column_disply_index[i];

                    if (col == null || col.Visibility == System.Windows.Visibility.Collapsed)
                        continue;

                    var header = col.Header;

                    a += col.ActualWidth;
                    if (header != null && header is DataGridColumnHeader)
                    {
                        var dgh = header as DataGridColumnHeader;
                        if (dgh == null)
                            continue;

                        // Headers with no content, or whose content is itself a column header,
                        // carry no requestable field and are skipped.
                        if (dgh.Content == null)
                            continue;

                        if (dgh.Content is DataGridColumnHeader)
                            continue;

                        // A column whose right edge is at or before the scroll offset has scrolled
                        // out on the left.
                        if (a < show_width)
                            continue;

                        // A column is dropped only when its left edge is past the visible width.
                        // For example, with show_width 200 and remaining width 400, a 100-wide
                        // column ending at 650 starts at 350 and is kept; one ending at 750 starts
                        // at 450 and is skipped.
                        if (a - show_width >= ww)
                        {
                            if (a - show_width - col.ActualWidth > ww)
                                continue;
                        }

                        var ff = dgh.Tag as Field;
                        if (ff.FieldID > 0)
                        {
                            var ef = GetExtraField(ff);
                            if (!ef.Equals(QuoteFields.zero))
                            {
                                if (_request_list.IndexOf(ef) < 0)
                                    _request_list.Add(ef);
                            }
                            _request_list.Add(ff);
                        }
                    }
                        
                }
                
                // prev_close is appended only when some visible field was found. pre_settlement is
                // added whenever any security is in a futures or spot market, even if the list is
                // otherwise empty.
                if (_request_list.Count > 0)
                    _request_list.Add(QuoteFields.prev_close);

                if (_securities != null)
                {
                    if (_securities.Any(Security => Security.Market.IsFutureOrSpot()) &&
                        !_request_list.Contains(QuoteFields.pre_settlement))
                        _request_list.Add(QuoteFields.pre_settlement);
                }

                return _request_list;
            }
            /// <summary>
            /// Removes itself from the sender's PreviewMouseUp, so each subscription handles a
            /// single mouse-up; the sender must be a ScrollBar.
            /// </summary>
            void OnHandleMouseUp(object obj, EventArgs e)
            {
                (obj as ScrollBar).PreviewMouseUp -= OnHandleMouseUp;
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)(() =>
                {
                }));
            }
            /// <summary>
            /// For rise_percentage and latest, if the head_list entry whose trimmed name equals the
            /// field's display name uses the ratio format, stop_brand is requested along with the
            /// field. In every other case it returns QuoteFields.zero, which callers treat as "no
            /// extra field".
            /// </summary>
            private Field GetExtraField(Field field)
            {
                if (field.Equals(QuoteFields.rise_percentage) || field.Equals(QuoteFields.latest))
                {
                    if (head_list != null)
                    {
                        var format = head_list.FirstOrDefault(o => o.name.Trim() == field.GetFieldDisplayName() || o.name.Trim() == field.GetFieldDisplayName());
                        if (format != null)
                        {
                            if (format.m_format == FieldValueFormat.ratio)
                                return QuoteFields.stop_brand;
                        }
                    }
                }

                return QuoteFields.zero;
            }
            /// <summary>
            /// Depth-first search of the visual tree that returns the first ScrollBar with the
            /// given name, or null if there is none. get_request_list uses it to find the
            /// DataGrid's PART_HorizontalScrollBar.
            /// </summary>
            private ScrollBar GetScrollbar(DependencyObject dep, string name)
            {
                var count = VisualTreeHelper.GetChildrenCount(dep);
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(dep, i);
                    if (child != null && child is ScrollBar && (child as ScrollBar).Name == name)
                    {
                        return child as ScrollBar;
                    }

                    var sub_child = GetScrollbar(child, name);
                    if (sub_child != null)
                        return sub_child;
                }
                return null;
            }

            /// <summary>
            /// Same depth-first, first-match search as GetScrollbar, but for a ScrollViewer with
            /// the given name.
            /// </summary>
            private ScrollViewer GetScrollViewer(DependencyObject dep, string name)
            {
                var count = VisualTreeHelper.GetChildrenCount(dep);
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(dep, i);
                    if (child != null && child is ScrollViewer && (child as ScrollViewer).Name == name)
                    {
                        return child as ScrollViewer;
                    }

                    var sub_child = GetScrollViewer(child, name);
                    if (sub_child != null)
                        return sub_child;
                }
                return null;
            }


            //## 字段设置接口
            //实现当前组件滚动请求行情列表的接口属性
            public System.Collections.Generic.ICollection<Field> RequestFields { get { return _request_list; } }

            //实现字段设置接口
            public ICollection<Field> fields
            {
                // Reading fields returns the visible request list from get_request_list, not the
                // full column set that was assigned.
                get
                {
                    return this.get_request_list();
                }
                // Assigning fields stops pushes and clears both disabled-column lists. It then
                // gives the new set to the cache and the table and rebinds the grid. ItemsSource
                // is set to null first, because assigning the same DefaultView again would not
                // count as a change and the grid would keep its old columns.
                set
                {
                    this.PushStop();

                    this.DisableColums.Clear();
                    this.DisableWencaiColumnList.Clear();

                    _fields_array = value.ToArray();

                    this.cache.fields = value;
                    this.data_table.fields = value;
                    this.data_grid.ItemsSource = null;

                    this.data_grid.ItemsSource = this.data_table.DefaultView;
                }
            }

            //## 证券修改同步回调
            //实现数据完成时同步证券列表（处理证券列表顺序变化）接口
            //批量数据返回后，UI同步返回数据中包含的证券，类似过滤作用，将数据对应的证券列表传输进来
            public void done_realy_data(System.Collections.Generic.List<Security> securities)
            {
                // Sends the returned list through the securities setter, so the grid follows the
                // order and membership of the securities in the batch reply.
                this.securities = securities;
            }
            //## 投放功能
            //主要是处理当前widget的权威事件回向下投放的逻辑
            //查询同组件，找到投放过来的证券代码列表的方式
            public void check_cast_security(Security security)
            {
                // Returns without casting for OUT_GROUP widgets or when there is no cast group.
                // Every IGroupable sibling in the same CastGroup (other than this widget) receives
                // the security. So do IntradeGridWidget siblings whose group is listed in
                // CastGroups. Security is assigned only when it differs, so unchanged targets are
                // not set again.
                if (this.CastGroupType == WidgetGroupType.OUT_GROUP)
                    return;
                if (this.CastGroup == WidgetGroups.NoGroup)
                    return;
                //过滤非IGroupable
                foreach (var o in this.ParentModuleGroupObject.find_logic_children<ISecuritySettable>())
                {
                    if (o is IGroupable)
                    {
                        var p = o as IGroupable;
                        if (p.CastGroup == this.CastGroup && p != this)
                        {
                            if (o.Security == null || !o.Security.Equals(security)) { 
                                o.Security = security;
                            }
                        }
                        if (this.CastGroups != null && this.CastGroups.IndexOf(p.CastGroup) >= 0 && o is IntradeGridWidget)
                        {
                            if (o.Security == null || !o.Security.Equals(security))
                            {
                                o.Security = security;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Returns true for any Hotnametext, which tells the caller to skip its generic
            /// assignment. The Hotnametext gets the security only in link mode or one of the listed
            /// block modes, and only when its SecondCastGroup matches this widget's. Returns false
            /// for every other target.
            /// </summary>
            private bool castHotPageText(ISecuritySettable security_settable, Security security)
            {
                if (security_settable is Hotnametext)
                {
                    if ( is_futures_stock_link || _block == Blocks.jalsavan_hs_bk || _block == Blocks.dp_fx_bk || _block == Blocks.hy_index_bk || _block == Blocks.gn_index_bk || _block == Blocks.dy_index_bk) {

                        if ((security_settable as ISecondCastGroup).SecondCastGroup == SecondCastGroup)
                            security_settable.Security = security;

                        return true;
                    }
                    return true;
                }
                return false;
            }

            //## 投放功能
            //主要是处理当前widget的权威事件回向下投放的逻辑
            //查询同组件，找到投放过来的证券代码列表的方式
            public void cast_security_logic(Security param_security)
            {
                // A repeat of the last cast security is ignored. followcode is updated before the
                // group-type check, so an OUT_GROUP widget still records the security without
                // passing it on. Targets are looked up through ParentLogicModuleGroupObject.
                if (param_security.Equals(followcode))
                {
                    return;
                }
                followcode = param_security;
                if (this.CastGroupType == WidgetGroupType.OUT_GROUP)
                    return;
                var list = this.ParentLogicModuleGroupObject.find_logic_Wiget__children<ISecuritySettable>();
                cast_sercurity_internal(list,param_security);
            }

            //## 投放功能
            //主要是处理当前widget的权威事件回向下投放的逻辑
            //查询同组件，找到投放过来的证券代码列表的方式
            public void cast_sercurity_internal( IEnumerable<ISecuritySettable> securitysettables,Security s)
            {
                // The NoGroup check runs inside the loop, so a widget with no group returns on the
                // first target, and an empty target list does nothing.
                foreach (var o in securitysettables)
                {
                    if (this.CastGroup == WidgetGroups.NoGroup)
                        return;
                    if (o is IGroupable)
                    {
                        // Widgets marked NO_RECEIVE are left out of both cast rules.
                        if (o is Widget &&(o as Widget).CastGroupType == WidgetGroupType.NO_RECEIVE)
                            continue;
                        var p = o as IGroupable;
                        if (p.CastGroup == this.CastGroup && p != this)
                        {
                            if (castHotPageText(o, s))
                                continue;

                            o.Security = s;
                            // The shared Helpers._Security is set to followcode, which both cast
                            // entry points set to s just before calling.
                            Weldalio.Sdk.Helpers._Security = followcode;
                        }
                        // IntradeGridWidget targets whose group is listed in CastGroups get s
                        // without an equality check. A target that matches both rules is set
                        // twice. Targets in the AI-similarity belonging block also start the
                        // block-name comparison.
                        if (this.CastGroups != null && this.CastGroups.IndexOf(p.CastGroup) >= 0 && o is IntradeGridWidget)
                        {
                            o.Security = s;

                            if (((o as IBlockSettable).block == Blocks.ai_similarty_belong_block_type))
                                GetSmaeBlock(s, o);
                        }
                    }
                }
            }

            //## 投放功能
            //主要是处理当前widget的权威事件回向下投放的逻辑
            //查询同组件，找到投放过来的证券代码列表的方式
            public void cast_security(Security param_security)
            {
                // Unlike cast_security_logic, this has no repeat check and looks up targets
                // through ParentModuleGroupObject.
                followcode = param_security;
                if (this.CastGroupType == WidgetGroupType.OUT_GROUP)
                    return;
                var list = this.ParentModuleGroupObject.find_logic_Wiget__children<ISecuritySettable>();
                cast_sercurity_internal(list, param_security);
            }

            /// <summary>
            /// First step of the shared-block lookup: it requests block names for the cast
            /// security. A bad response ends the chain silently, and because the method is async
            /// void, callers cannot await it.
            /// </summary>
            async void GetSmaeBlock(Security current_se, ISecuritySettable securitySettable)
            {
                var response = await Weldalio.Core.DataCenterExtension.RequestSecurityBlockNamesV2(NewProtocol.DataCenter, current_se);
                if (response.IsBad)
                    return;

                var reply_string = response.AsString();
                requestCurrentBlock(securitySettable, reply_string);
            }

            /// <summary>
            /// Parses the block-name reply into reqList_current. Entries are separated by ';' and
            /// parts by ','. Empty entries, "0,,,0" and entries with an empty name are dropped.
            /// Each kept entry needs at least four parts, with an integer fourth part. Only index
            /// codes containing "URFI" become securities: the first four characters are the market
            /// and the rest, trimmed, is the code. For example, "id,name,URFI123,5" gives market
            /// "URFI" and code "123".
            /// </summary>
            private async void requestCurrentBlock(ISecuritySettable securitySettable, String reply_string)
            {
                reqList_current.Clear();
                var blocksInfos = reply_string.Split(';');
                var list = new List<BlockTable>();
                for (var i = 0; i < blocksInfos.Length; i++)
                {
                    if (blocksInfos[i] != "0,,,0" && !string.IsNullOrEmpty(blocksInfos[i]))
                    {
                        var block = blocksInfos[i].Split(',');
                        var blocktable = new BlockTable();
                        if (!string.IsNullOrEmpty(block[1]))
                        {
                            blocktable.BlockId = block[0];
                            blocktable.name = block[1].Trim();
                            blocktable.IndexCode = block[2];
                            blocktable.num = int.Parse(block[3]);
                            list.Add(blocktable);
                        }
                    }
                }

                foreach (var item in list)
                {
                    var indexCode = item.IndexCode;
                    if (indexCode.Contains("URFI"))
                    {
                        var market = indexCode.Substring(0, 4);
                        var code = indexCode.Substring(4).Trim();
                        reqList_current.Add(new Security(market, new Code(code)));
                    }
                }

                // reqList_current is filled before this await and read in GetSelectBlock, so the
                // two lists are compared across the async gap. This widget's own _security
                // supplies the second block list.
                var response = await Weldalio.Core.DataCenterExtension.RequestSecurityBlockNamesV2(NewProtocol.DataCenter, _security);
                if (response.IsBad)
                    return;

                GetSelectBlock(securitySettable, response.AsString());
            }

            /// <summary>
            /// Parses this widget's block names into reqList_main with the same rules. It then
            /// keeps, in reqList_current's order, the securities that appear in both lists, matched
            /// by Security equality. With one or more shared entries, it raises
            /// AiSimilartyCollapsedEvent with 0 and gives the shared list to the target as
            /// local_securities. With none, it raises the event with 1 and leaves the target
            /// unchanged.
            /// </summary>
            void GetSelectBlock(ISecuritySettable securitySettable,String block_names_ini)
            {
                reqList_main.Clear();
                var blocksInfos = block_names_ini.Split(';');
                var list = new List<BlockTable>();
                for (var i = 0; i < blocksInfos.Length; i++)
                {
                    if (blocksInfos[i] != "0,,,0" && !string.IsNullOrEmpty(blocksInfos[i]))
                    {
                        var block = blocksInfos[i].Split(',');
                        var blocktable = new BlockTable();
                        if (!string.IsNullOrEmpty(block[1]))
                        {
                            blocktable.BlockId = block[0];
                            blocktable.name = block[1].Trim();
                            blocktable.IndexCode = block[2];
                            blocktable.num = int.Parse(block[3]);
                            list.Add(blocktable);
                        }
                    }
                }

                foreach (var item in list)
                {
                    var indexCode = item.IndexCode;
                    if (indexCode.Contains("URFI"))
                    {
                        var market = indexCode.Substring(0, 4);
                        var code = indexCode.Substring(4).Trim();
                        reqList_main.Add(new Security(market, new Code(code)));
                    }
                }

                reqList_same.Clear();
                foreach (var tb in reqList_current)
                {
                    if (reqList_main.Contains(tb))
                    {
                        this.reqList_same.Add(tb);
                    }
                }

                if (reqList_same.Count>0)
                {
                    AiSimilartyCollapsedEvent?.Invoke(0);
                    (securitySettable as ILocalSecuritiesSettable).local_securities = reqList_same;
                }
                    
                if (reqList_same.Count == 0)
                    AiSimilartyCollapsedEvent?.Invoke(1);
            }

            /// <summary>
            /// Sends the block to every IBlockSettable visual child of ParentLayout that is
            /// IGroupable, except this widget. Unlike security casting, no cast group is checked.
            /// </summary>
            public void cast_block_id(Block block_id)
            {
                foreach (var o in this.ParentLayout.find_visual_Wiget_children<IBlockSettable>())
                {
                    if (o is IGroupable && o as IGroupable != this)
                    {
                        o.block = block_id;
                    }
                }
            }

        }
}
