/*
 * Refreshes a grid of securities from quote replies and decides which quote fields to request.
 * Replies keyed by security, or carrying their own full_code, are written into data_table rows
 * under thisLock, and rows past the replies are blanked. For linked Shanghai/Shenzhen and Hong
 * Kong pairs, both sides go into one row, and a premium column is computed from both latest prices
 * and an exchange rate. get_request_list, read through the fields property, builds the request
 * list from the columns visible at the current horizontal scroll offset; the scroll and size
 * handlers it hooks once mark that list stale and restart DelayRequestTimer. cast_security pushes
 * a chosen security to widgets in the same cast group and, for one block type, loads that
 * security's block list.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;//xml序列化
using System.Text.RegularExpressions;//正则匹配
using System.ComponentModel.Composition;
using Weldalio.Core.Protocols;
using System.ComponentModel;
using Weldalio.UI;

namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget
    {
        /// <summary>
        /// 更新某列的表头
        /// </summary>
        /// <param name="update_field"></param>
        /// <returns></returns>
        private bool update_Iwencai_header(IwencaiField update_field)
        {
            // Reports whether a matching header was rewritten; it stays false when no header
            // equals the field, the bracket pattern does not match, or any step throws inside the
            // swallowed try.
            bool bitmap_update = false;

            foreach (var head in Iwencai_update_headers)
            {

                if (head.Key.Equals(update_field))
                {
                    try
                    {
                        string disply_name = head.Key.GetFieldDisplayName();  //需要修改的表头

                        string fieldName = head.Key.show_name;  //需要修改字段的名字
                        // show_name may already carry a bracketed suffix, so only the text before
                        // the first "[" becomes the pattern prefix; a bracket at position 0
                        // (index1 == 0) leaves the name whole.
                        int index1 = fieldName.IndexOf("[");
                        if (index1 > 0)
                        {
                            fieldName = fieldName.Substring(0, index1);
                        }

                        // Escaping makes characters in the name match literally, so only the
                        // bracket contents form group 1. Example: prefix "Net inflow" gives regex
                        // "Net inflow\[(.+)\]"; display "Net inflow[0930]" captures "0930", which
                        // is then replaced by the new timestamp.
                        fieldName = Regex.Escape(fieldName);
                        string regex = fieldName + @"\[(.+)\]";  //正则表达式，匹配时间块
                        Match m = Regex.Match(disply_name, regex);

                        if (m.Success)
                        {
                            // Replace swaps every occurrence of the captured text in the display
                            // name. The model field, its stored timestamp and the header text are
                            // then set together so they agree.
                            disply_name = disply_name.Replace(m.Groups[1].Value, update_field.timestamp);
                            head.Key.DisplayName = disply_name;
                            head.Key.timestamp = update_field.timestamp;
                            head.Value.Text = disply_name;

                            var parent_control = head.Value.get_nearest_parent_with_type<DataGridColumnHeader>();
                            // The column header tooltip is only overwritten when the header
                            // already had one.
                            if (parent_control != null && parent_control.ToolTip != null)
                            {
                                parent_control.ToolTip = disply_name;
                            }
                            bitmap_update = true;
                            // Only the first matching header is updated.
                            break;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            return bitmap_update;
        }

        private void update_multiple_security_data(Dictionary<Security, Dictionary<Field, FieldValue>> reply_data)
        {
            // The per-security writes and the block-name lookup run under thisLock; the blanking
            // of trailing rows below runs outside it.
            lock (thisLock)
            {
                foreach (var reply_data_in_list in reply_data)
                {
                    update_single_security_data(reply_data_in_list.Key, reply_data_in_list.Value);
                }

                GetSecurityNameSetBlockId(reply_data);
            }

            // Rows from reply_data.Count up to the grid's item count are treated as having no
            // reply: their bell is reset to Security.BadSecurity and their cells are emptied so
            // stale values disappear. Example: 3 replies and 5 grid items clear rows 3 and 4.
            for (int i = reply_data.Count; i < data_grid.Items.Count; i++)
            {
                var cell = Warn.GetCell(data_grid, i, Bell_ColumIndex);

                if (cell != null)
                {
                    var bell_widget = cell.find_visual_children<AnimatableBell>();

                    if (bell_widget.Count() > 0)
                        bell_widget.First().security = Security.BadSecurity;
                }

                var data_row = data_table.Rows[i];
                for (int index = 0; index < data_table.Columns.Count; ++index)
                {
                    var cell_data = data_row[index] as CellData;
                    // Cells that are already empty are left as they are, which saves a row write
                    // per cell.
                    if (cell_data != null && !String.IsNullOrEmpty(cell_data.ToString()))
                    {
                        data_row[index] = new CellData(string.Empty, BrushKeys.DataPlain, ImageType.Quote);
                    }
                }
            }
        }

        private void GetSecurityNameSetBlockId(Dictionary<Security, Dictionary<Field, FieldValue>> reply_data)
        {
            // Only the dp_fx_bk block or futures-stock linking passes a block name from the
            // selected row; other grids return at once.
            if (_block == Weldalio.Core.Blocks.dp_fx_bk || is_futures_stock_link)
            {
                var selIndex = this.data_grid.SelectedIndex;
                // With no selected row there is nothing to pass on.
                if (selIndex < 0)
                    return;

                // The selected index is used to look up the selected row's security in
                // _securities, and that security then indexes reply_data directly, so it must be
                // among the replies for the lookup to succeed.
                var mySecurities = _securities as List<Security>;

                string blockName = string.Empty;
                if (_block == Weldalio.Core.Blocks.dp_fx_bk)
                {
                    // For dp_fx_bk the name is the selected security's security_name; for futures
                    // linking it is the AGGLZT value when present and stays empty otherwise.
                    blockName = reply_data[mySecurities[selIndex]][QuoteFields.security_name].ToString();
                }
                else if (is_futures_stock_link)
                {
                    var reply = reply_data[mySecurities[selIndex]];
                    if (reply.ContainsKey(QuoteFields.AGGLZT))
                    {
                        blockName = reply[QuoteFields.AGGLZT].ToString();
                    }
                }

                // The resulting name, empty or not, is handed to SetBlockIDToGrid.
                SetBlockIDToGrid(blockName);
            }
        }

        /// <summary>
        /// Overload for replies that name their security in the full_code field instead of a
        /// dictionary key; each entry goes to update_local_field_single_security_data with true.
        /// </summary>
        private void update_multiple_security_data(List<Dictionary<Field, FieldValue>> reply_data)
        {
            lock (thisLock)
            {
                try
                {
                    foreach (Dictionary<Field, FieldValue> dic_fields in reply_data)
                    {
                        // Each entry must carry full_code; a failure skips only that entry.
                        try
                        {
                            Security sec = Security.FromString(dic_fields[QuoteFields.full_code].ValueAsString());
                            update_local_field_single_security_data(sec, dic_fields, true);
                        }
                        catch { }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// 更新联动数据
        /// </summary>
        /// <param name="reply_data"></param>
        private void update_multiple_security_data_related(Dictionary<Security, Dictionary<Field, FieldValue>> reply_data)
        {
            lock (thisLock)
            {
                try
                {
                    //当前人民币汇率
                    var _exchanged_rate_value = FieldValue.bad_value;
                    Dictionary<Field, FieldValue> fields_data;
                    // The exchange rate is read from this one fixed security's reply when both the
                    // security and the exchange_rate field are present; otherwise it stays
                    // FieldValue.bad_value and the premium step is skipped.
                    if (reply_data.TryGetValue(new Security("USHI", "1A0001"), out fields_data))
                    {
                        fields_data.TryGetValue(QuoteFields.exchange_rate, out _exchanged_rate_value);
                    }

                    int count = 0;
                    foreach (var item in reply_data)
                    {
                        var replied_security = item.Key;
                        var market = replied_security.Market;

                        // Only securities from these Shanghai and Shenzhen markets are treated as
                        // the mainland side of a pair; other replies serve only as partner data
                        // looked up below.
                        if (market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiRisk, Markets.ShanghaiCDR))
                        {
                            // The paired security comes from china_hongkong_compare_data; the pair
                            // is written only when the partner's data is in this same reply.
                            var saved_security = china_hongkong_compare_data.instance.get_hk_security(replied_security);

                            Dictionary<Field, FieldValue> hk_fields_data;
                            if (reply_data.TryGetValue(saved_security, out hk_fields_data))
                            {
                                update_single_security_data_related(replied_security, item.Value, saved_security, hk_fields_data, _exchanged_rate_value);
                            }
                            // count rises for every mainland security, even one whose partner had
                            // no data, and it sets where trailing-row blanking starts.
                            count++;
                        }
                    }

                    // Rows from count onward are cleared as in the other overload. Example: 4
                    // mainland replies and 6 grid items clear rows 4 and 5.
                    for (int i = count; i < data_grid.Items.Count; i++)
                    {
                        var data_row = data_table.Rows[i];
                        for (int index = 0; index < data_table.Columns.Count; ++index)
                        {
                            var cell_data = data_row[index] as CellData;
                            if (cell_data != null && !String.IsNullOrEmpty(cell_data.ToString()))
                            {
                                data_row[index] = new CellData(string.Empty, BrushKeys.DataPlain, ImageType.Quote);
                            }
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// 联动相同代码的沪深港
        /// </summary>
        /// <param name="replied_security"></param>
        /// <param name="fields_data"></param>
        /// <param name="hk_security"></param>
        /// <param name="hk_fields_data"></param>
        private void update_single_security_data_related(Security replied_security, Dictionary<Field, FieldValue> fields_data, Security hk_security, Dictionary<Field, FieldValue> hk_fields_data, FieldValue exchanged_rate_value)
        {
            // The row is the security's position in this.securities; if it is absent, index ends
            // at the list length and the check below returns.
            int index = 0;
            foreach (Security Security in this.securities)
            {
                if (Security.Equals(replied_security))
                    break;
                index++;
            }

            // Also covers a securities list longer than the table.
            if (index >= data_table.Rows.Count)
                return;

            var data_row = data_table.Rows[index];

            // Both latest prices start at 0, so the premium is only computed when each side
            // supplies a positive parsed latest value.
            double sh_latest = 0;  //以前的数据进行替换，后边要其他的
            double hk_latest = 0;


            #region 沪深
            foreach (KeyValuePair<Field, FieldValue> secret in fields_data)
            {
                // A placeholder field carrying only the reply's FieldID is used to find the column
                // whose header tag equals it; once found, tfield is replaced by that tag so
                // formatting follows the configured column.
                var tfield = new QuoteField(secret.Key.FieldID, "", FieldDataType.String);//原来的

                int column_index = -1;  //查找field对应的列号
                // _column_index maps column numbers to columns; the first header tag that equals
                // the field fixes the target column.
                foreach (var column in _column_index)
                {
                    var tag = ((column.Value.Header as DataGridColumnHeader).Tag) as Field;


                    if (tag.Equals(tfield))
                    {
                        column_index = column.Key;
                        tfield = tag as QuoteField;

                        break;
                    }
                }

                // Reply fields that no column shows are skipped.
                if (column_index < 0)
                    continue;

                int current_column_visible_index = 0;
                int current_real_column_index = 0;

                #region 确定列号和key
                // Walks _fields_array up to the matching field; the last ordering column seen
                // before it (display name "排序" or FieldID 0) gives the position used for the row
                // number.
                foreach (var column_field in _fields_array)
                {
                    if (column_field.Equals(tfield))//说明相同 取出不可见的key
                    {
                        tfield = column_field as QuoteField;
                        break;
                    }
                    else
                    {
                        if (column_field.GetFieldDisplayName() == "排序" || column_field.FieldID == 0)//过滤序列 通过 fieldid
                        {
                            current_real_column_index = current_column_visible_index;
                        }
                        ++current_column_visible_index;
                    }
                }

                // When the grid shows row numbers, that cell gets visible_begin + 1 + index, a
                // 1-based number offset by the first visible row; e.g. visible_begin 20 and index
                // 2 give "23". It is rewritten for each matched reply field.
                if (is_has_index)
                {
                    data_row[current_real_column_index] = new CellData((visible_begin + 1 + index).ToString(), BrushKeys.Text, ImageType.Quote);
                }


                // Format and colour settings come from head_list at the same column number,
                // falling back to head_list[0] when the column number is past its end.
                var field_data = head_list[0];
                if (column_index <= (head_list.Length - 1))
                    field_data = head_list[column_index];//取出column_ 对应的field对象

                // The code column shows only the code, coloured DataWhite when the security is in
                // NewProtocol.SelfStock and SecurityName otherwise.
                if (tfield.Equals(QuoteFields.full_code))
                {
                    var code = replied_security.Code;
                    var cell_data = new CellData(code.ToString(), NewProtocol.SelfStock.Contains(replied_security) ? BrushKeys.DataWhite : BrushKeys.SecurityName, ImageType.Quote);
                    data_row[column_index] = cell_data;
                }
                else
                {
                    if (column_index > data_row.Table.Columns.Count)
                        continue;

                    // The text and colour key come from the converters, using the column's
                    // configured format and colour.
                    var cell_data = new CellData(FieldTextConverter.Convert(replied_security, tfield, fields_data, field_data.m_format), FieldColorKeyCoverter.Convert(replied_security, tfield, fields_data, field_data.m_color), ImageType.Quote);

                    if (tfield.Equals(QuoteFields.latest))
                    {
                        // The latest price is parsed back from the formatted text; if parsing
                        // fails sh_latest becomes 0 and the premium is skipped.
                        double.TryParse(cell_data.ToString(), out sh_latest);
                    }
                    data_row[column_index] = cell_data;

                }
                #endregion
            }
            #endregion

            #region 沪深相似代码比对
            // Partner fields fill the same row, going to the column whose header FieldID is the
            // negative of the reply's FieldID; e.g. a partner field with ID 10 lands in a column
            // tagged -10.
            foreach (KeyValuePair<Field, FieldValue> secret in hk_fields_data)
            {
                var hk_tfield = new QuoteField(secret.Key.FieldID, "", FieldDataType.String);//原来的


                int column_index = -1;  //查找field对应的列号
                foreach (var column in _column_index)
                {
                    var tag = ((column.Value.Header as DataGridColumnHeader).Tag) as Field;


                    if (hk_tfield.FieldID == 0 - (tag).FieldID)
                    {
                        column_index = column.Key;
                        break;
                    }
                }

                if (column_index < 0)
                    continue;

                var field_data = head_list[0];
                if (column_index <= (head_list.Length - 1))
                    field_data = head_list[column_index];//取出column_ 对应的field对象

                // The partner code is always drawn in the plain colour, with no SelfStock check.
                if (hk_tfield.Equals(QuoteFields.full_code))
                {
                    var code = hk_security.Code;
                    var cell_data = new CellData(code.ToString(), BrushKeys.DataPlain, ImageType.Quote);
                    data_row[column_index] = cell_data;
                }
                else
                {
                    if (column_index > data_row.Table.Columns.Count)
                        continue;

                    var cell_data = new CellData(FieldTextConverter.Convert(hk_security, hk_tfield, hk_fields_data, field_data.m_format), FieldColorKeyCoverter.Convert(hk_security, hk_tfield, hk_fields_data, field_data.m_color), ImageType.Quote);
                    if (hk_tfield.Equals(QuoteFields.latest))
                    {
                        // hk_latest is parsed from the partner's formatted latest text, as on the
                        // mainland side.
                        double.TryParse(cell_data.ToString(), out hk_latest);
                    }
                    data_row[column_index] = cell_data;
                }
            }
            #endregion

            #region AH股溢价计算
            // With a bad rate the premium column keeps its current content; with a rate that is
            // not a number, or a missing or zero price, it is set to "--".
            if (!exchanged_rate_value.IsBad)
            {
                double rate_value;
                // The premium goes to the fixed column index 7, written only when data_table has
                // that many columns.
                int china_field_index = 7;
                var china_field = china_field_index < head_list.Length ? head_list[china_field_index] : null;
                if (exchanged_rate_value.TryValueAsDouble(out rate_value) && sh_latest > 0 && hk_latest > 0 && china_field_index < data_table.Columns.Count)
                {
                    //公式说明：（工行A股价格 - 工行H股价格*人民币兑港币牌价/100）/ (工行H股价格*人民币兑港币牌价/100)
                    var diff_value = (sh_latest - rate_value / 100 * hk_latest) / (rate_value / 100 * hk_latest) * 100;
                    // Example: A price 10, H price 10, rate 90: the H price in mainland terms is
                    // 90 / 100 × 10 = 9, so the premium is (10 − 9) / 9 × 100 ≈ 11.11, shown as
                    // "11.11" in the rise colour.
                    var diff_brush = BrushKeys.DataPlain;

                    // The thresholds differ: above 0.00001 counts as rise, below -0.000001 as
                    // fall, and anything between stays plain.
                    if (diff_value > 0.00001)
                    {
                        diff_brush = BrushKeys.DataRise;
                    }
                    else if (diff_value < -0.000001)
                    {
                        diff_brush = BrushKeys.DataFall;
                    }

                    var cell_data = new CellData(diff_value.ToString("F2"), diff_brush, ImageType.Quote);
                    data_row[china_field_index] = cell_data;
                }
                else if (china_field_index < data_table.Columns.Count)
                {
                    data_row[china_field_index] = new CellData("--", BrushKeys.DataPlain, ImageType.Quote);
                }
            }
            #endregion

        }

        /// <summary>
        /// Returns the same array last assigned through the fields setter.
        /// </summary>
        public Field[] fields_array//主要是为了服务器下载配置用
        {
            get { return _fields_array; }
        }

        private List<Field> get_request_list()
        {
            // The widget's own ActualWidth, not the grid's, bounds which columns count as visible.
            var websize = this.ActualWidth;
            // The scrollbar is found and the handlers are attached only once; until the grid's
            // template yields the scrollbar, each call returns the previous _request_list
            // unchanged.
            if (this.horizontal_bar == null)
            {
                this.horizontal_bar = GetScrollbar(data_grid, "PART_HorizontalScrollBar");

                #region 动态请求关键

                if (horizontal_bar != null)
                {
                    // All three handlers follow one pattern. In quote mode, when
                    // MainAndFollow.Item2 is false and visible_begin has run past total_count,
                    // they scroll back through SetScrollToSpecifyIndex and stop. Otherwise they
                    // mark the list stale and restart DelayRequestTimer, so a burst of events
                    // leads to one recalculation.
                    horizontal_bar.SizeChanged += async (sender, e) =>
                    {
                        if (MainAndFollow != null && !MainAndFollow.Item2 && weldalio_func == weldalio_function.quote)
                        {

                            if (visible_begin >= total_count)
                            {
                                await SetScrollToSpecifyIndex(visible_begin, -1, GetSortArgs);
                                e.Handled = true;
                                return;
                            }

                        }

                        // The first scrollbar size change is consumed once unless futures-stock
                        // linking is on; later ones trigger recalculation.
                        if (is_first_change && !is_futures_stock_link)
                        {
                            is_first_change = false;
                        }
                        else
                        {
                            DelayRequestTimer.Stop();
                            is_need_calc_request_list = true;
                            DelayRequestTimer.Start();
                        }
                    };

                    this.SizeChanged += async (sender, e) =>
                    {
                        if (MainAndFollow != null && !MainAndFollow.Item2 && weldalio_func == weldalio_function.quote)
                        {

                            if (visible_begin >= total_count)
                            {
                                await SetScrollToSpecifyIndex(visible_begin, -1, GetSortArgs);
                                e.Handled = true;
                                return;
                            }

                        }

                        // Only a change to a positive, different width triggers recalculation;
                        // shrinking to zero width does not.
                        if (e.NewSize.Width > 0)//宽度由0变大 才会
                        {
                            if (e.NewSize.Width != e.PreviousSize.Width)
                            {
                                DelayRequestTimer.Stop();
                                is_need_calc_request_list = true;
                                DelayRequestTimer.Start();
                            }
                        }
                    };

                    this.horizontal_bar.ValueChanged += async (sender, e) =>
                    {

                        if (MainAndFollow != null && !MainAndFollow.Item2 && weldalio_func == weldalio_function.quote)
                        {

                            if (visible_begin >= total_count)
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
                #endregion


            }
            #region 动态请求列
            if (this.horizontal_bar == null || !this.is_need_calc_request_list)
            {
                return this._request_list;
            }
            // The flag is cleared before rebuilding, so later calls reuse this list until a
            // handler marks it stale again.
            this.is_need_calc_request_list = false;

            this._request_list = new List<Field>();

            // vo, the horizontal scroll offset, is compared with running column widths to find
            // which scrolling columns are on screen.
            double vo = this.horizontal_bar.Value;
            double width = 0;
            // Frozen columns do not scroll and are checked only against the widget width;
            // _column_disply_index holds columns in display order.
            for (int i = 0; i < data_grid.FrozenColumnCount; i++)
            {
                var column = this._column_disply_index[i];
                var header = column.Header;
                if (column.Visibility != Visibility.Collapsed)
                {
                    width += column.ActualWidth;

                    var headerT = header as DataGridColumnHeader;
                    if (headerT != null)
                    {
                        // A column whose left edge (width - ActualWidth) is past websize is
                        // entirely off screen and is skipped.
                        if (width >= websize && width - column.ActualWidth > websize)
                        {
                            continue;
                        }

                        var field = headerT.Tag as Field;
                        // Only positive FieldIDs are requested, so the row-number column (ID 0)
                        // and partner columns tagged with negative IDs add nothing.
                        if (field.FieldID > 0)
                        {
                            var extra_field = this.GetExtraField(field);
                            // An extra field from GetExtraField is added before its column field,
                            // and only once; the column field itself is added without a duplicate
                            // check.
                            if (!extra_field.Equals(QuoteFields.zero) && (this._request_list.IndexOf(extra_field) < 0))
                            {
                                this._request_list.Add(extra_field);
                            }

                            this._request_list.Add(field);
                        }
                    }
                }
            }

            // The frozen width is subtracted so scrolling columns are measured against the
            // remaining viewport.
            websize = websize - width;
            width = 0;

            for (int i = data_grid.FrozenColumnCount; i < this._column_disply_index.Count; i++)//计算滚轴对应的位置
            {
                var column = this._column_disply_index[i];
                if (column == null)
                    continue;
                if (column.Visibility != Visibility.Collapsed)
                {
                    var header = column.Header;
                    width += column.ActualWidth;

                    var headerT = header as DataGridColumnHeader;
                    if (headerT != null)
                    {
                        // Headers with null content, or whose content is itself a
                        // DataGridColumnHeader, are not requested.
                        if (headerT.Content != null && !(headerT.Content is DataGridColumnHeader))//说明可以显示
                        {
                            // Example with offset 200 and remaining width 500: a 100-wide column
                            // ending at 250 is kept; a 50-wide column ending at 800 gives 800 -
                            // 200 = 600 ≥ 500 and 600 - 50 = 550 > 500, so it is skipped as past
                            // the right edge.
                            if (width < vo)
                            {
                                continue;
                            }

                            if (width - vo >= websize && width - vo - column.ActualWidth > websize)
                            {
                                continue;
                            }

                            var field = headerT.Tag as Field;

                            if (field.FieldID > 0)
                            {
                                var extra_field = this.GetExtraField(field);
                                if (!extra_field.Equals(QuoteFields.zero) && (this._request_list.IndexOf(extra_field) < 0))
                                {
                                    this._request_list.Add(extra_field);
                                }

                                this._request_list.Add(field);
                            }
                        }
                    }
                }
            }

            // prev_close is appended whenever any field was collected, even if it is already in
            // the list.
            if (this._request_list.Count > 0)
            {
                this._request_list.Add(QuoteFields.prev_close);
            }

            if (_securities != null)
            {
                // Securities in futures or spot markets also need pre_settlement, which is added
                // only if absent.
                if (_securities.Any(Security => Security.Market.IsFutureOrSpot))//如果有期货品种 请求 昨结算
                {
                    if (!_request_list.Contains(QuoteFields.pre_settlement))
                    {
                        _request_list.Add(QuoteFields.pre_settlement);
                    }
                }
            }

            return this._request_list;
            #endregion

        }

        /// <summary>
        /// Returns stop_brand when the rise or latest column is configured in head_list with the
        /// State format. Otherwise it returns QuoteFields.zero, which the callers treat as meaning
        /// no extra field.
        /// </summary>
        private Field GetExtraField(Field field)
        {
            // '现价'or'涨幅' 可能出现的特殊关联字段
            if (field.Equals(QuoteFields.rise_percentage) || field.Equals(QuoteFields.latest))
            {
                if (head_list != null)
                {
                    // A head_list entry matches when its trimmed name equals the field's display
                    // name.
                    var extra_filed_obj = head_list.FirstOrDefault(o => o.name.Trim() == FieldEx.GetFieldDisplayName(field) || o.name.Trim() == FieldEx.GetFieldDisplayName(field));
                    if (extra_filed_obj != null && extra_filed_obj.m_format == FieldValueFormat.State)
                    {
                        return QuoteFields.stop_brand;
                    }
                }
            }


            return QuoteFields.zero;
        }




        /// <summary>
        /// Depth-first walk of the visual tree that returns the first ScrollBar with the given
        /// name, or null; before the grid's template is applied there are no children, so it
        /// returns null.
        /// </summary>
        ScrollBar GetScrollbar(DependencyObject dep, string name)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(dep); i++)
            {
                var child = VisualTreeHelper.GetChild(dep, i);
                if (child != null && child is ScrollBar && (child as ScrollBar).Name == name)
                {
                    return child as ScrollBar;
                }
                var sc = GetScrollbar(child, name);
                if (sc != null) return sc;
            }

            return null;
        }

        public ICollection<Field> fields
        {
            get { return this.get_request_list(); }
            // Setting stops pushing, clears both disabled-column lists and hands the same
            // collection to the cache and the table. ItemsSource is reset to null first so the
            // grid rebinds even when DefaultView is the same view object.
            set
            {
                PushStop();

                this.DisableColums.Clear();
                this.DisableWencaiColumnList.Clear();

                this._fields_array = value.ToArray();

                this.cache.fields = value;

                data_table.fields = value;   /*设置表格列*/

                data_grid.ItemsSource = null;
                data_grid.ItemsSource = data_table.DefaultView;
            }
        }

        /// <summary>
        /// 服务器返回数据
        /// </summary>
        /// <param name="securities"></param>
        public void done_realy_data(List<Security> securities)
        {
            this.securities = securities;
        }

        public void check_cast_security(Security security)
        {
            // Either a NoGroup group type or a NoGroup cast group turns casting off.
            if (this.CastGroupType == WidgetGroupType.NoGroup)
                return;

            if (this.CastGroup == WidgetGroups.NoGroup)
                return;

            // Unlike cast_security, this walks the layout from GetCastWidgetLayout, has no
            // PushOnly or Hotnametext handling, and assigns only when the target's security
            // differs, so targets already showing it are not set again.
            foreach (var security_settable in this.GetCastWidgetLayout().find_logic_children<ISecuritySettable>())
            {
                if (security_settable is IGroupable)
                {
                    var security_groupable = security_settable as IGroupable;

                    if (security_groupable.CastGroup == this.CastGroup && security_groupable != this)
                    {
                        if (!security_settable.security.Equals(security))
                            security_settable.security = security;
                    }

                    // Second rule: other SecurityGridWidget instances whose group is listed in
                    // CastGroups also receive the security, even outside this widget's own group.
                    if (this.CastGroups != null && this.CastGroups.IndexOf(security_groupable.CastGroup) >= 0 && security_settable is SecurityGridWidget)
                    {
                        if (!security_settable.security.Equals(security))
                            security_settable.security = security;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for any Hotnametext so the caller skips its normal assignment. The text
        /// only receives the security under futures linking or these blocks, and then only when its
        /// SecondCastGroup equals this widget's.
        /// </summary>
        private bool castHotPageText(ISecuritySettable security_settable, Security security)
        {
            if (security_settable is Hotnametext)
            {
                if (this.is_futures_stock_link || this._block == Weldalio.Core.Blocks.jalsavan_hs_bk || this._block == Weldalio.Core.Blocks.dp_fx_bk || this._block == Weldalio.Core.Blocks.hy_index_bk || this._block == Weldalio.Core.Blocks.gn_index_bk || this._block == Weldalio.Core.Blocks.dy_index_bk)//20151201  添加  概念板块
                {
                    if ((security_settable as ISecondCastGroup).SecondCastGroup == this.SecondCastGroup)
                    {
                        security_settable.security = security;
                    }

                    return true;
                }
                else
                    return true;
            }
            return false;
        }

        public WidgetLayout GetCastWidgetLayout()
        {
            // Normally the parent layout; with is_Cast_topper_parent_layout the nearest
            // WidgetLayout above it is used instead, falling back to the parent when none is
            // found.
            var CastWidgetLayout = this.ParentLayout;
            if (this.is_Cast_topper_parent_layout)
            {
                var topper = CastWidgetLayout.get_nearest_parent_with_type<WidgetLayout>();
                if (topper != null)
                    CastWidgetLayout = topper;
            }
            return CastWidgetLayout;
        }

        /// <summary>
        /// 联动某个证券
        /// </summary>
        /// <param name="security"></param>
        public void cast_security(Security security)
        {
            // Outside quote mode, casting the current followcode again does nothing; in quote mode
            // the same security is pushed again.
            if (weldalio_func != weldalio_function.quote)
            {
                if (security.Equals(this.followcode))
                    return;
            }


            // followcode is stored before the group checks, so even a NoGroup widget remembers the
            // last cast security.
            this.followcode = security;

            if (this.CastGroupType == WidgetGroupType.NoGroup)
                return;

            //所属组窗口内获取可联动widget
            var relates = (is_Cast_topper_parent_layout ? GetCastWidgetLayout() : ParentModuleGroupObject).find_logic_Wiget__children<ISecuritySettable>();

            foreach (var security_settable in relates)
            {
                // The group check sits inside the loop, so a NoGroup cast group ends it before any
                // target is touched, while StockWarn still receives followcode afterwards.
                if (this.CastGroup == WidgetGroups.NoGroup)
                    break;

                if (security_settable is IGroupable)
                {
                    // PushOnly widgets send securities but are never set by others.
                    if (security_settable is Widget && (security_settable as Widget).CastGroupType == WidgetGroupType.PushOnly)
                        continue;

                    var security_groupable = security_settable as IGroupable;

                    if (security_groupable.CastGroup == this.CastGroup && security_groupable != this)
                    {
                        if (castHotPageText(security_settable, security))
                            continue;

                        security_settable.security = security;

                        // Helpers._Security follows each same-group assignment.
                        Helpers._Security = followcode;
                    }

                    if (this.CastGroups != null && this.CastGroups.IndexOf(security_groupable.CastGroup) >= 0 && security_settable is SecurityGridWidget)
                    {
                        security_settable.security = security;
                        // Grids on ai_similarty_belong_block_type also fetch the block names of
                        // the cast security.
                        if ((security_settable as IBlockSettable).block == Blocks.ai_similarty_belong_block_type)
                        {
                            GetSmaeBlock(security, security_settable);
                        }
                    }
                }
            }

            StockWarn.GetInstance.security = followcode; //警号记住当前历史证券
        }

        /// <summary>
        /// As an async void method it returns to cast_security at the first await, and
        /// cast_security cannot observe exceptions from the request.
        /// </summary>
        private async void GetSmaeBlock(Security current_se, ISecuritySettable securitySettable)
        {
            var rsp = await NewProtocol.DataCenter.RequestSecurityBlockNamesV2(current_se);
            var reply_string = rsp.AsString();
            requestCurrentBlock(securitySettable, reply_string);

        }

        private async void requestCurrentBlock(ISecuritySettable securitySettable, string reply_string)
        {
            // reqList_current is emptied and refilled from this reply.
            reqList_current.Clear();
            // The reply is split into ';'-separated records of four ','-separated parts: block id,
            // name, index code and count. Records equal to the literal "0,,,0", empty records and
            // records with an empty name are dropped.
            string[] parts = reply_string.Split(';');
            List<BlockTable> lstBlocks = new List<BlockTable>();
            for (int i = 0; i < parts.Length; i++)
            {

                if (parts[i] != "0,,,0" && !string.IsNullOrEmpty(parts[i]))
                {
                    string[] part = parts[i].Split(',');
                    BlockTable block = new BlockTable();

                    if (!string.IsNullOrEmpty(part[1]))
                    {
                        block.BlockId = part[0];
                        block.name = part[1].Trim();
                        block.IndexCode = part[2];
                        // A record with fewer than four parts, or a count that is not an integer,
                        // throws here and ends the method before any request.
                        block.num = int.Parse(part[3]);
                        lstBlocks.Add(block);
                    }

                }
            }


            foreach (var b in lstBlocks)
            {
                var code = b.IndexCode;
                // Only index codes containing "URFI" are kept; the first four characters become
                // the market and the trimmed remainder the code.
                if (code.Contains("URFI"))
                {
                    var market = code.Substring(0, 4);
                    var cd = code.Substring(4).Trim();
                    reqList_current.Add(new Security(market, new Code(cd)));
                }
            }


            // The block names are then requested again for this widget's own _security, and that
            // reply goes to GetSelectBlock together with the target widget.
            var reply = await NewProtocol.DataCenter.RequestSecurityBlockNamesV2(this._security);
            GetSelectBlock(securitySettable, reply.AsString());
        }

    }
}
