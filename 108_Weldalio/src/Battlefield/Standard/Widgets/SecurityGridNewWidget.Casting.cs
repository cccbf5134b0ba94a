/*
 * Keeps a securities grid filled: it works out which quote fields the columns in view need, writes
 * paired quote replies for Shanghai and Shenzhen securities and their counterparts into table rows
 * along with a computed proportion column, and passes security and block selections on to other
 * widgets. get_request_list attaches scroll and size handlers the first time it finds the grid's
 * horizontal scrollbar; those handlers only mark the list dirty and restart DelayRequestTimer, and
 * the next call rebuilds it. update_multiple_security_data_related holds thisLock, hands each
 * matched pair to update_single_security_data_related, then blanks leftover rows. Security casts
 * skip repeats of followcode outside the main stock function, and block comparison chains two
 * asynchronous requests whose parsed results meet in reqList_current and reqList_main.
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
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Battlefield.Standard.Widgets.SecurityGrid;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;

namespace Battlefield.Standard.Widgets
{
    public partial class SecurityGridNewWidget : NewWidget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, INewSecuritySettable, ISpecialTemp, ISecurityGridConfigurable, IMarketSupportable,
        IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBoardTypeSettable2,
        IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig, ISecondCastGroup, IIndexSettable, IScollToSpecifyIndex, IMainAndFollow,
        ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe, IChangeCodeNotify, ILocalDataSettable, INotSupportSortFieldsSettable, IMarketChanged, IWeakEventListener, IPythonGroupEventHandleAble
    {
        /// <summary>
        /// Applies one reply that maps each security to its field values. Only securities in the
        /// six listed Shanghai and Shenzhen markets are written, each together with the counterpart
        /// that get_hk_security returns, and only when that counterpart also appears in the same
        /// reply.
        /// </summary>
        void update_multiple_security_data_related(Dictionary<Security, Dictionary<Field, object>> reply_data)
        {
            // thisLock serialises the row writes made here with other code that takes the same
            // lock on the shared data_table.
            lock (thisLock)
            {
                // Any exception raised in the body is caught and discarded, so rows written before
                // the failing step keep their new values.
                try
                {
                    {
                        // Stays null when the fixed security below is missing from the reply or
                        // carries no exchange_rate; update_single_security_data_related then skips
                        // the proportion column, because IsBad is checked on this value there.
                        object exchanged_rate_value = null;

                        Dictionary<Field, object> fields_data;
                        if (reply_data.TryGetValue(new Security("USHI", "1A0001"), out fields_data))
                        {
                            fields_data.TryGetValue(QuoteFields.exchange_rate, out exchanged_rate_value);
                        }

                        // Counts every security from the listed markets, including those whose
                        // counterpart was missing and so got no row update; securities from other
                        // markets are not counted. With five listed-market securities in the
                        // reply, rows 0 to 4 are kept and the rest are blanked below.
                        int last_valid_row = 0;

                        foreach (KeyValuePair<Security, Dictionary<Field, object>> current_kv in reply_data)
                        {
                            Security current_security = current_kv.Key;

                            Market current_market = current_security.Market;

                            if (current_market.IsOneOf(
                                    Markets.ShanghaiStockA, Markets.ShanghaiStockB,
                                    Markets.ShenzhenStockA, Markets.ShenzhenStockB,
                                    Markets.ShanghaiRisk, Markets.ShanghaiCDR))
                            {
                                // The pairing is looked up for each security, so the reply must
                                // contain both members of a pair for the row to be updated.
                                Security hk_security = china_hongkong_compare_data.instance.get_hk_security(current_security);

                                Dictionary<Field, object> hk_fields_data;
                                if (reply_data.TryGetValue(hk_security, out hk_fields_data))
                                {
                                    update_single_security_data_related(current_security, current_kv.Value, hk_security, hk_fields_data, exchanged_rate_value);
                                }

                                last_valid_row++;
                            }
                            else
                            {
                                continue;
                            }
                        }

                        // 无效数据置空
                        for (int row_index = last_valid_row; row_index < data_grid.Items.Count; ++row_index)
                        {
                            // Rows are bounded by data_grid.Items.Count but indexed through
                            // data_table.Rows, so both are expected to have the same number of
                            // rows.
                            DataRow row = data_table.Rows[row_index];

                            for (int col_index = 0; col_index < data_table.Columns.Count; ++col_index)
                            {
                                var current_cell_data = row[col_index] as CellData;
                                // Only non-empty CellData cells are replaced, so cells already
                                // blank or holding another type are left untouched.
                                if (current_cell_data != null && !string.IsNullOrEmpty(current_cell_data.ToString()))
                                {
                                    row[col_index] = new CellData(string.Empty, BrushKeys.DataPlain);
                                }
                            }
                        }
                    }
                }
                catch
                {

                }
            };

        }

        /// <summary>
        /// Writes one grid row from two field maps: the first fills the columns whose header field
        /// matches by Equals, the second fills the columns whose header ID is the unsigned negation
        /// of the reply ID. The latest price of each side is kept as A and H and, when an exchange
        /// rate is given, combined into column 7.
        /// </summary>
        void update_single_security_data_related(Security replied_security, Dictionary<Field, object> fields_data, Security hk_security, Dictionary<Field, object> hk_fields_data, object exchanged_rate_value)
        {
            // The row is the position of replied_security in securities; when it is absent the
            // loop runs to the end and the index equals the list count.
            int row_index_of_replied = 0;
            foreach (Security current_security in securities)
            {
                if (current_security.Equals(replied_security))
                {
                    break;
                }
                ++row_index_of_replied;
            }

            // Catches both an absent security and a securities list longer than the table, leaving
            // the row unchanged.
            if (row_index_of_replied >= data_table.Rows.Count)
            {
                return;
            }

            DataRow current_row = data_table.Rows[row_index_of_replied];

            double A = 0, H = 0;

            foreach (KeyValuePair<Field, object> current_kv in fields_data)
            {
                string foreground = BrushKeys.DataMacro;

                Field field = current_kv.Key;

                // A fresh QuoteField carrying only the reply's FieldID is compared to each
                // column's header field, and once matched it is replaced by the header's own field
                // so later steps use the column's full definition.
                QuoteField temp_field = new QuoteField(field.FieldID, "", FieldDataType.Numeric);
                int column_index_of_replied = -1;

                foreach (var entry in _column_index)
                {
                    // Each column's header is expected to be a DataGridColumnHeader whose Tag
                    // holds the Field shown in that column.
                    Field header_field = (entry.Value.Header as DataGridColumnHeader).Tag as Field;

                    if (temp_field.Equals(header_field))
                    {
                        column_index_of_replied = entry.Key;
                        temp_field = header_field as QuoteField;
                        break;
                    }
                }

                if (column_index_of_replied >= 0)
                {
                    int replied_index = 0;
                    int sub_zero_replied_index = 0;
                    // Finds the requested field matching the column; along the way it keeps the
                    // position of the last "排序" or ID-0 field seen before the match, which is the
                    // column that receives the row number below.
                    foreach (Field request_field in _fields_array)
                    {
                        if (request_field.Equals(temp_field))
                        {
                            temp_field = request_field as QuoteField;
                            break;
                        }
                        else if (request_field.GetFieldDisplayName() == "排序" || request_field.FieldID == 0)
                        {
                            sub_zero_replied_index = replied_index;
                        }
                        ++replied_index;
                    }

                    if (is_has_index)
                    {
                        // The shown number is one-based and counts from the first visible row:
                        // with visible_begin 20 and row 3 the cell reads "24".
                        current_row[sub_zero_replied_index] = new CellData((visible_begin + 1 + row_index_of_replied).ToString(), BrushKeys.Text);
                    }

                    if (temp_field.FieldID == QuoteFields.security_name.FieldID || temp_field.FieldID == QuoteFields.full_code.FieldID)
                    {
                        if (!NewProtocol.SelfStock.Contains(replied_security))
                        {
                            foreground = BrushKeys.SecurityName;
                        }
                        else
                        {
                            foreground = BrushKeys.DataWhite;
                        }
                    }

                    // head_list entries carry the format and colour rules; a column index past the
                    // end of head_list falls back to the first entry.
                    var reply_definition = head_list[0];

                    if (column_index_of_replied <= head_list.Length - 1)
                    {
                        reply_definition = head_list[column_index_of_replied];
                    }


                    // The code column is written straight from the security's Code, in DataWhite
                    // when the security is in the self-stock list and SecurityName otherwise,
                    // bypassing the converters.
                    if (temp_field.Equals(QuoteFields.full_code))
                    {
                        var temp_code = replied_security.Code;
                        var temp_celldata = new CellData(temp_code.ToString(),
                            NewProtocol.SelfStock.Contains(replied_security) ? BrushKeys.DataWhite : BrushKeys.SecurityName);
                        current_row[column_index_of_replied] = temp_celldata;
                    }
                    else if (column_index_of_replied <= current_row.Table.Columns.Count)
                    {
                        CellData cell_data = new CellData(
                            FieldTextConverter.Convert(replied_security, temp_field, fields_data, reply_definition.m_format),
                            FieldColorKeyCoverter.Convert(replied_security, temp_field, fields_data, reply_definition.m_color));

                        // The converted text of the latest field is parsed back into A; when
                        // parsing fails A becomes 0 and the proportion below falls back to "--".
                        if (temp_field.Equals(QuoteFields.latest))
                        {
                            double.TryParse(cell_data.ToString(), out A);
                        }
                        current_row[column_index_of_replied] = cell_data;
                    }
                }
            }

            // Counterpart fields use the same column lookup idea, but each column tagged with a
            // counterpart field is found by the unsigned negation of its ID, keeping it apart from
            // the column of the same field for replied_security.
            foreach (KeyValuePair<Field, object> current_kv in hk_fields_data)
            {
                string foreground = BrushKeys.DataMacro;

                Field field = current_kv.Key;

                QuoteField temp_field = new QuoteField(field.FieldID, "", FieldDataType.Numeric);

                int column_index_of_replied = -1;

                foreach (var column_index_entry in _column_index)
                {
                    Field header_field = (column_index_entry.Value.Header as DataGridColumnHeader).Tag as Field;

                    // A reply ID matches a header when subtracting the header ID from 0U gives the
                    // reply ID, so the ID stored in the header and the reply ID wrap around to
                    // each other.
                    if (temp_field.FieldID == 0U - header_field.FieldID)
                    {
                        column_index_of_replied = column_index_entry.Key;
                        break;
                    }
                }

                if (column_index_of_replied >= 0)
                {
                    var reply_definition = head_list[0];

                    if (column_index_of_replied <= head_list.Length - 1)
                    {
                        reply_definition = head_list[column_index_of_replied];
                    }


                    // This branch writes replied_security's code, not hk_security's, in the plain
                    // brush.
                    if (temp_field.Equals(QuoteFields.full_code))
                    {
                        var temp_code = replied_security.Code;
                        var temp_celldata = new CellData(temp_code.ToString(), BrushKeys.DataPlain);
                        current_row[column_index_of_replied] = temp_celldata;
                    }
                    else if (column_index_of_replied <= current_row.Table.Columns.Count)
                    {
                        // Text and colour come from hk_security and its own field map, using the
                        // format and colour rules of the matched column.
                        CellData cell_data = new CellData(
                            FieldTextConverter.Convert(hk_security, temp_field, hk_fields_data, reply_definition.m_format),
                            FieldColorKeyCoverter.Convert(hk_security, temp_field, hk_fields_data, reply_definition.m_color));

                        if (temp_field.Equals(QuoteFields.latest))
                        {
                            // The counterpart's latest price lands in H, the second input of the
                            // proportion.
                            double.TryParse(cell_data.ToString(), out H);
                        }
                        current_row[column_index_of_replied] = cell_data;
                    }
                }
            }

            // With no usable exchange rate column 7 keeps whatever it held; with a rate present
            // the column always gets either a number or "--".
            if (!exchanged_rate_value.IsBad())
            {
                double exchanged_rate;

                // Column 7 is a fixed position in both head_list and the table; head_list is read
                // at that index before the column count check that follows.
                int contrast_proportion_column_index = 7;

                var contrast_definition = head_list[contrast_proportion_column_index];

                if (exchanged_rate_value.TryValueAsDouble(out exchanged_rate)
                    && A > 0 && H > 0
                    && contrast_proportion_column_index < data_table.Columns.Count)
                {

                    // H is scaled by exchanged_rate divided by default_column_width, and A's
                    // relative difference from that scaled value is multiplied by
                    // default_column_width. For example, with a rate of 90, default_column_width
                    // 100, H 10 and A 10, the scaled value is 9 and the result is (10 − 9) / 9 ×
                    // 100, shown as 11.11.
                    double proportion = ((A - exchanged_rate / default_column_width * H) / (exchanged_rate / default_column_width * H)) * default_column_width;

                    string foreground = BrushKeys.DataPlain;
                    // The rise and fall thresholds differ (0.00001 versus −0.000001), so values
                    // between them, including exact zero, stay plain.
                    if (proportion > 0.00001)
                    {
                        foreground = BrushKeys.DataRise;
                    }
                    else if (proportion < -0.000001)
                    {
                        foreground = BrushKeys.DataFall;
                    }

                    CellData cell_data = new CellData(proportion.ToString("F2"), foreground);
                    current_row[contrast_proportion_column_index] = cell_data;
                }
                else
                {
                    current_row[contrast_proportion_column_index] = new CellData("--", BrushKeys.DataPlain);
                }
            }
        }

        /// <summary>
        /// Exposes the full field array last passed to the fields setter, unlike the fields getter,
        /// which returns only the fields needed by visible columns.
        /// </summary>
        public Field[] fields_array
        {
            get { return _fields_array; }
        }

        /// <summary>
        /// Returns the fields for the columns currently in view, rebuilding the cached
        /// _request_list only after a scroll or resize handler has set is_need_calc_request_list.
        /// Until the horizontal scrollbar exists in the visual tree the cached list is returned
        /// unchanged and no handlers are attached.
        /// </summary>
        List<Field> get_request_list()
        {
            double totle_size = this.ActualWidth;
            if (horizontal_bar == null)
            {
                // Handlers are attached only once, because horizontal_bar stays non-null after the
                // first successful lookup.
                horizontal_bar = GetScrollbar(data_grid, "PART_HorizontalScrollBar");
                if (horizontal_bar != null)
                {
                    horizontal_bar.SizeChanged += async (object sender, SizeChangedEventArgs e) =>
                    {
                        // When this grid follows another (Item2 false) in the main stock function
                        // and visible_begin has passed total_count, the scroll position is reset
                        // and the request list is not marked dirty for this event.
                        if (MainAndFollow != null && !MainAndFollow.Item2)
                        {
                            if (weldalio_func == weldalio_function.FUNC_DATA_STOCK_MAIN && visible_begin >= total_count)
                            {
                                await SetScrollToSpecifyIndex(visible_begin, -1, GetSortArgs);
                                e.Handled = true;
                                return;
                            }
                        }


                        // The first scrollbar size change is swallowed unless the grid is in
                        // futures-stock linkage; later changes restart the debounce timer.
                        if (is_first_change && !is_futures_stock_link)
                        {
                            is_first_change = false;
                        }
                        else
                        {
                            // Stopping and restarting the timer coalesces bursts of resize or
                            // scroll events into a single recalculation after the timer interval.
                            DelayRequestTimer.Stop();
                            is_need_calc_request_list = true;
                            DelayRequestTimer.Start();
                        }
                    };

                    this.SizeChanged += async (object sender, SizeChangedEventArgs e) =>
                    {
                        if (MainAndFollow != null && !MainAndFollow.Item2)
                        {
                            if (weldalio_func == weldalio_function.FUNC_DATA_STOCK_MAIN && visible_begin >= total_count)
                            {
                                await SetScrollToSpecifyIndex(visible_begin, -1, GetSortArgs);
                                e.Handled = true;
                                return;
                            }
                        }

                        // Only real width changes count, so height-only resizes and collapse to
                        // zero width do not trigger a new request list.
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

                    horizontal_bar.ValueChanged += async (object sender, RoutedPropertyChangedEventArgs<double> e) =>
                    {
                        if (MainAndFollow != null && !MainAndFollow.Item2)
                        {
                            if (weldalio_func == weldalio_function.FUNC_DATA_STOCK_MAIN && visible_begin >= total_count)
                            {
                                await SetScrollToSpecifyIndex(visible_begin, -1, GetSortArgs);
                                e.Handled = true;
                                return;
                            }
                        }
                        DelayRequestTimer.Stop();
                        is_need_calc_request_list = true;
                        DelayRequestTimer.Start();

                    };

                }
            }

            // Returning early here means the list is recomputed only once per dirty flag, no
            // matter how often fields is read.
            if (horizontal_bar == null || !is_need_calc_request_list)
            {
                return _request_list;
            }
            is_need_calc_request_list = false;
            _request_list = new List<Field>();

            double offset_value = horizontal_bar.Value;

            double frozen_width = 0;

            // Frozen columns are walked in display order; their widths are summed so the remaining
            // space for scrollable columns can be computed.
            for (int i = 0; i < data_grid.FrozenColumnCount; ++i)
            {
                DataGridColumn current_column = _column_disply_index[i];
                object current_header = current_column.Header;
                if (current_column.Visibility == Visibility.Collapsed)
                {
                    continue;
                }
                frozen_width += current_column.ActualWidth;
                if (current_header != null && current_header is DataGridColumnHeader)
                {
                    DataGridColumnHeader future_header = current_header as DataGridColumnHeader;

                    // Skips a frozen column only when its left edge already lies beyond the widget
                    // width, so a column that is partly visible is still requested.
                    if (frozen_width >= totle_size && frozen_width - current_column.ActualWidth > totle_size)
                    {
                        continue;
                    }

                    Field field = future_header.Tag as Field;
                    // Columns with a FieldID of 0 are display-only and never requested.
                    if (field.FieldID > 0)
                    {
                        Field extra_field = GetExtraField(field);

                        // The extra field goes in before its column's field, and at most once
                        // across the whole list.
                        if (!extra_field.Equals(QuoteFields.zero) && _request_list.IndexOf(extra_field) < 0)
                        {
                            _request_list.Add(extra_field);
                        }

                        _request_list.Add(field);
                    }
                }
            }

            // Scrollable columns share only the width left after the frozen ones; frozen_width is
            // reused from here on as the running right edge of scrollable columns.
            totle_size -= frozen_width;
            frozen_width = 0;

            for (int i = data_grid.FrozenColumnCount; i < _column_disply_index.Count; ++i)
            {
                DataGridColumn current_column = _column_disply_index[i];
                if (current_column == null || current_column.Visibility == Visibility.Collapsed) continue;

                object current_header = current_column.Header;

                frozen_width += current_column.ActualWidth;

                if (current_header != null && current_header is DataGridColumnHeader)
                {
                    DataGridColumnHeader future_header = current_header as DataGridColumnHeader;


                    // Headers whose Content is itself a DataGridColumnHeader are left out of the
                    // request.
                    if (future_header.Content != null && !(future_header.Content is DataGridColumnHeader))
                    {
                        // A column whose right edge lies left of the scroll offset is scrolled out
                        // of view.
                        if (frozen_width < offset_value)
                        {
                            continue;
                        }

                        // Keeps a column whose left edge is still inside the visible span.
                        // Example: offset 200, span 300; a column 80 wide ending at 560 starts at
                        // 280 past the offset and is kept, one ending at 600 starts at 320 and is
                        // skipped.
                        if (frozen_width - offset_value >= totle_size && frozen_width - offset_value - current_column.ActualWidth > totle_size)
                        {
                            continue;
                        }

                        Field field = future_header.Tag as Field;

                        if (field.FieldID > 0)
                        {
                            Field extra_field = GetExtraField(field);

                            if (!extra_field.Equals(QuoteFields.zero) && _request_list.IndexOf(extra_field) < 0)
                            {
                                _request_list.Add(extra_field);
                            }

                            _request_list.Add(field);
                        }
                    }
                }
            }

            if (_request_list.Count > 0)
            {
                // prev_close is added whenever any column is requested, which the converters can
                // use as the reference for rise and fall colouring.
                _request_list.Add(QuoteFields.prev_close);
            }

            if (_securities != null)
            {
                // Futures and spot securities also need pre_settlement, added once when any listed
                // security is of such a market.
                if (_securities.Any((Security Security) => Security.Market.IsFutureOrSpot))
                {
                    if (!_request_list.Contains(QuoteFields.pre_settlement))
                    {
                        _request_list.Add(QuoteFields.pre_settlement);
                    }
                }
            }

            return _request_list;
        }

        /// <summary>
        /// Unhooks itself on the first mouse-up, so it runs once per subscription; the queued idle
        /// action has an empty body.
        /// </summary>
        void OnHandleMouseUp(object obj, EventArgs e)
        {
            var scorllbar = obj as ScrollBar;

            scorllbar.PreviewMouseUp -= OnHandleMouseUp;
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
            }));
        }

        /// <summary>
        /// Returns stop_brand for the rise_percentage and latest fields when their head_list entry
        /// uses the Stop format, and QuoteFields.zero otherwise, which get_request_list treats as
        /// no extra field.
        /// </summary>
        Field GetExtraField(Field field)
        {

            if (field.Equals(QuoteFields.rise_percentage) || field.Equals(QuoteFields.latest))
            {
                if (head_list != null)
                {
                    // Header names are matched after trimming against the field's display name;
                    // the first match decides.
                    var header = head_list.FirstOrDefault((o =>
                    {
                        return o.name.Trim() == field.GetFieldDisplayName() || o.name.Trim() == field.GetFieldDisplayName();
                    }));

                    if (header != null && header.m_format == FieldValueFormat.Stop)
                    {
                        return QuoteFields.stop_brand;

                    }
                }

            }

            return QuoteFields.zero;
        }

        /// <summary>
        /// Depth-first search of the visual tree for a ScrollBar with the given name, returning the
        /// first hit or null; it only finds the scrollbar after the grid's template has been
        /// applied.
        /// </summary>
        ScrollBar GetScrollbar(DependencyObject dep, string name)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dep); i++)
            {

                DependencyObject child = VisualTreeHelper.GetChild(dep, i);
                if (child != null && child is ScrollBar && (child as ScrollBar).Name == name)
                {
                    return (child as ScrollBar);
                }
                ScrollBar sc = GetScrollbar(child, name);
                if (sc != null)
                {
                    return sc;
                }
            }
            return null;
        }
        /// <summary>
        /// The getter returns the visible request list rather than the value that was set, so
        /// reading fields right after setting it can yield fewer entries.
        /// </summary>
        public ICollection<Field> fields
        {
            get
            {
                return get_request_list();
            }
            set
            {
                // PushStop runs before the new fields are stored, and both disable lists are
                // cleared so they do not carry over to the new column set.
                PushStop();
                DisableColums.Clear();
                DisableWencaiColumnList.Clear();

                _fields_array = value.ToArray();


                // cache and data_table receive the same collection, keeping cached values and
                // table columns on one field set.
                cache.fields = value;
                data_table.fields = value;

                //clear old grid columns
                data_grid.ItemsSource = null;

                //bind to new grid columns
                data_grid.ItemsSource = data_table.DefaultView;

            }
        }

        /// <summary>
        /// Replaces the security list used to map replies to rows in
        /// update_single_security_data_related.
        /// </summary>
        public void done_realy_data(List<Security> securities)
        {
            this.securities = securities;
        }

        public void check_cast_security(Security security)
        {
            //do nothing
        }

        /// <summary>
        /// Returns true for every Hotnametext, marking it as handled, but assigns the security only
        /// in futures-stock linkage or for the listed blocks, and only when both share the same
        /// SecondCastGroup; any other settable returns false.
        /// </summary>
        private bool castHotPageText(ISecuritySettable security_settable, Security security)
        {
            if (security_settable is Hotnametext)
            {

                if (is_futures_stock_link || _block == Blocks.jalsavan_hs_bk || _block == Blocks.dp_fx_bk || _block == Blocks.hy_index_bk || _block == Blocks.gn_index_bk || _block == Blocks.dy_index_bk)
                {
                    if ((security_settable as ISecondCastGroup).SecondCastGroup == SecondCastGroup)
                    {
                        security_settable.security = security;
                    }
                    return true;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives ParentLayout, or when is_Cast_topper_parent_layout is set the nearest UserControl
        /// above it, falling back to ParentLayout if none is found.
        /// </summary>
        public System.Windows.Controls.UserControl GetCastWidgetLayout()
        {
            UserControl layout = ParentLayout;

            if (is_Cast_topper_parent_layout)
            {
                var top_parent = layout.get_nearest_parent_with_type<UserControl>();
                if (top_parent != null)
                {
                    layout = top_parent;
                }
            }
            return layout;
        }

        /// <summary>
        /// Null when no IModuleGroup is found among the logical parents; cast_security_logic
        /// dereferences this result directly.
        /// </summary>
        public DependencyObject ParentLogicModuleGroupObject
        {
            get
            {
                IModuleGroup A = this.get_nearest_logical_parent_with_type<IModuleGroup>();
                if (A != null)
                {
                    return A as DependencyObject;
                }
                return null;

            }
        }

        /// <summary>
        /// Outside the main stock function a repeat of the current followcode is ignored; otherwise
        /// the security is recorded, handed to the security-settable children of the module group,
        /// and passed to StockWarn.
        /// </summary>
        public void cast_security_logic(Security param_security)
        {
            if (this.weldalio_func != weldalio_function.FUNC_DATA_STOCK_MAIN)
            {
                if (param_security.Equals(followcode))
                {
                    return;
                }
            }

            followcode = param_security;

            //Try to find leaf-node for all kinds of SecuritySettable in widget

            IEnumerable<ISecuritySettable> A = ParentLogicModuleGroupObject.find_logic_Wiget__children<ISecuritySettable>();

            this.cast_sercurity_internal(A, param_security);

            // StockWarn receives followcode, which by this point equals param_security.
            StockWarn.GetInstance.security = followcode;
        }

        public void cast_sercurity_internal(IEnumerable<ISecuritySettable> securitysettables, Security s)
        {
        }

        /// <summary>
        /// Many widgets have provide the @broadcast action then cast @security_chanaged events to all tools
        /// </summary>
        /// <param name="param_security"></param>
        public void cast_security(Security param_security)
        {
            // Same repeat check as cast_security_logic: only the main stock function re-casts a
            // security equal to followcode.
            if (this.weldalio_func != weldalio_function.FUNC_DATA_STOCK_MAIN)
            {
                if (param_security.Equals(followcode))
                {
                    return;
                }
            }

            followcode = param_security;


           // Handlers run in the order they were added through AddSecurityHandler.
           ChangeSecurityHandlers.ForEach((o) => {
                o(param_security);
            });
        }

        public List<string> GetEventKeys()
        {
            return new List<string>
            {
                "SecurityChangedCallBack"
            };
        }

        /// <summary>
        /// The returned script line binds the event key from GetEventKeys to AddSecurityHandler on
        /// this widget's TagName, so configured group events arrive through ChangeSecurityHandlers.
        /// </summary>
        public string GetGroupEventConfig()
        {
            return string.Format("{0}.AddSecurityHandler(SecurityChangedCallBack)", TagName);
        }

        public void AddSecurityHandler(ChangeSecurityHandler handler)
        {
            ChangeSecurityHandlers.Add(handler);
        }

        /// <summary>
        /// First step of the block comparison: fetches the block list of current_se and, if the
        /// reply is good, parses it and goes on to the block list of this widget's own security.
        /// Being async void, failures after the first await are not reported to the caller.
        /// </summary>
        private async void GetSmaeBlock(Security current_se, ISecuritySettable securitySettable)
        {
            DataResponseV2 is_block_data = await Weldalio.Core.DataCenterExtension.RequestSecurityBlockNamesV2(Weldalio.Sdk.NewProtocol.DataCenter, current_se);
            if (is_block_data.IsBad) return;

            string is_block = is_block_data.AsString();

            requestCurrentBlock(securitySettable, is_block);
        }

        /// <summary>
        /// Parses a reply of ';'-separated entries, each of the form id,name,indexcode,count, into
        /// reqList_current, then requests the blocks of _security and hands them to GetSelectBlock,
        /// which needs reqList_current already filled.
        /// </summary>
        private async void requestCurrentBlock(ISecuritySettable securitySettable, string reply_string)
        {
            reqList_current.Clear();
            string[] entities = reply_string.Split(';');
            var block_list = new List<BlockTable>();

            for (int i = 0; i < entities.Length; i++)
            {
                // Entries equal to "0,,,0" and empty entries are skipped; remaining entries need
                // at least four comma parts, and the fourth must parse as an int.
                if (entities[i] != "0,,,0" && !string.IsNullOrEmpty(entities[i]))
                {
                    string[] block = entities[i].Split(',');
                    var BlockT = new BlockTable();

                    if (!string.IsNullOrEmpty(block[1]))
                    {
                        BlockT.BlockId = block[0];
                        BlockT.name = block[1].Trim();
                        BlockT.IndexCode = block[2];
                        BlockT.num = int.Parse(block[3]);
                        block_list.Add(BlockT);
                    }
                }
            }
            foreach (BlockTable blockDataInfo in block_list)
            {
                string bk_iCode = blockDataInfo.IndexCode;
                // Index codes containing "URFI" are split after the fourth character into market
                // and trimmed code, e.g. "URFI123 " gives market "URFI" and code "123"; other
                // blocks are not compared.
                if (bk_iCode.Contains("URFI"))
                {
                    string bk_market = bk_iCode.Substring(0, 4);
                    string bk_code = bk_iCode.Substring(4).Trim();

                    reqList_current.Add(new Security(bk_market, new Code(bk_code)));
                }
            }

            DataResponseV2 main_block_data = await Weldalio.Core.DataCenterExtension.RequestSecurityBlockNamesV2(Weldalio.Sdk.NewProtocol.DataCenter, this._security);
            if (main_block_data.IsBad) return;

            GetSelectBlock(securitySettable, main_block_data.AsString());

        }

        /// <summary>
        /// Parses the own security's blocks into reqList_main with the same rules as
        /// requestCurrentBlock, then keeps in reqList_same the blocks of current_se that also
        /// appear there, in reqList_current order.
        /// </summary>
        private void GetSelectBlock(ISecuritySettable securitySettable, string block_names_ini)
        {
            reqList_main.Clear();
            string[] entities = block_names_ini.Split(';');
            var block_list = new List<BlockTable>();

            for (int i = 0; i < entities.Length; i++)
            {
                if (entities[i] != "0,,,0" && !string.IsNullOrEmpty(entities[i]))
                {
                    string[] block = entities[i].Split(',');
                    var BlockT = new BlockTable();

                    if (!string.IsNullOrEmpty(block[1]))
                    {
                        BlockT.BlockId = block[0];
                        BlockT.name = block[1].Trim();
                        BlockT.IndexCode = block[2];
                        BlockT.num = int.Parse(block[3]);
                        block_list.Add(BlockT);
                    }
                }
            }
            foreach (BlockTable blockDataInfo in block_list)
            {
                string bk_iCode = blockDataInfo.IndexCode;
                if (bk_iCode.Contains("URFI"))
                {
                    string bk_market = bk_iCode.Substring(0, 4);
                    string bk_code = bk_iCode.Substring(4).Trim();
                    reqList_main.Add(new Security(bk_market, new Code(bk_code)));
                }
            }

            reqList_same.Clear();
            foreach (var item in reqList_current)
            {
                if (reqList_main.Contains(item))
                {
                    reqList_same.Add(item);
                }
            }

            // A non-empty overlap raises AiSimilartyCollapsedEvent with 0 and shows the shared
            // blocks in the target settable; an empty overlap raises it with 1.
            if (reqList_same.Count > 0)
            {
                AiSimilartyCollapsedEvent?.Invoke(0);
                (securitySettable as ILocalSecuritiesSettable).local_securities = reqList_same;
            }

            if (reqList_same.Count == 0)
            {
                AiSimilartyCollapsedEvent?.Invoke(1);
            }
        }

        /// <summary>
        /// Passes the block to every IBlockSettable under ParentLayout that is IGroupable, except
        /// this widget itself.
        /// </summary>
        public void cast_block_id(Block block_id)
        {
            foreach (var item in ParentLayout.find_visual_Wiget_children<IBlockSettable>())
            {
                if (item is IGroupable && ((item as IGroupable) != this))
                {
                    item.block = block_id;
                }
            }
        }

        /// <summary>
        /// The value is always stored, but a reload happens only while visible, and only for the
        /// industry_type block or the second option grid.
        /// </summary>
        public Security security
        {
            get { return _security; }
            set
            {
                _security = value;
                if (!this.IsVisible)
                {
                    return;
                }

                if (this._block == Blocks.industry_type || this.is_option_second)
                {
                    if (this.support_markets != null)
                    {
                        // A security whose market is missing from support_markets leaves the grid
                        // as is; with no support_markets list every market is accepted.
                        if (support_markets.IndexOf(value.Market) < 0)
                        {
                            return;
                        }
                    }

                    // Resets selection, followcode and scroll position before request_securites so
                    // the new list starts from the top.
                    this.is_first_requset = true;
                    followcode = Security.BadSecurity;
                    data_grid.UnselectAll();
                    set_scrollbar_value(0);

                    request_securites();
                }
            }
        }

        /// <summary>
        /// Subscribes or unsubscribes only when the value actually changes, so SelfStockChangeds is
        /// never attached twice through this property.
        /// </summary>
        public bool EnableBindSelfStockChangedHandle
        {
            get { return _EnableBindSelfStockChangedHandle; }
            set
            {
                if (_EnableBindSelfStockChangedHandle != value)
                {
                    _EnableBindSelfStockChangedHandle = value;
                    if (_EnableBindSelfStockChangedHandle)
                    {
                        NewProtocol.SelfStock.SelfStockChanged += SelfStockChangeds;
                    }
                    else
                    {
                        NewProtocol.SelfStock.SelfStockChanged -= SelfStockChangeds;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the block is a block-stock id with a matching BlockStockManager entry;
        /// otherwise the flag stays unchanged and nothing is subscribed.
        /// </summary>
        public bool EnableBindBlockStockChangedHandle
        {
            get { return _EnableBindBlockStockChangedHandle; }
            set
            {
                if (_EnableBindBlockStockChangedHandle != value)
                {
                    if (block.isBlockStockId)
                    {
                        var subitem = BlockStockManager.current.GetBlockList().FirstOrDefault((BlockStockSubItem a) => a.id.Equals(block.id));
                        if (subitem == null)
                            return;
                        _EnableBindBlockStockChangedHandle = value;
                        if (_EnableBindBlockStockChangedHandle)
                        {
                            subitem.BlockStockSubItemChanged += BloclStockChangeds;
                        }
                        else
                        {
                            subitem.BlockStockSubItemChanged -= BloclStockChangeds;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reloads securities on self-stock changes while visible, or always when the block is
        /// my_favourite, unless the grid shows call or put options.
        /// </summary>
        private void SelfStockChangeds(object sender, SelfStockChangedEventArgs args)
        {
            // A mini app whose self-stock list has become empty raises MiniAppEvent with a fixed
            // fallback security.
            if (IsMiniApp && NewProtocol.SelfStock.SelfSecuities.Count == 0)
            {
                MiniAppEvent?.Invoke(MiniAppType.自选, new Security("USHI", "1A0001"), "上证指数");
            }

            if (!this.IsVisible && !this.block.Equals(Blocks.my_favourite))
            {
                return;
            }

            if (!is_calloption && !is_putoption)
                request_securites();
        }
    }
}
