/*
 * Writes quote replies into the rows of the grid's data table, works out which quote fields to
 * request from the columns currently on screen, and passes a chosen security on to linked widgets.
 * Replies enter through the update_multiple_security_data overloads or
 * update_multiple_security_data_related, which write rows under thisLock and then blank the rows
 * that the reply did not fill. get_request_list attaches scroll-bar and size handlers once. These
 * handlers set is_need_calc_request_list and restart delay_request_timer, and the list is rebuilt
 * only while that flag is set. cast_security and check_cast_security walk the cast layout from
 * GetCastWidgetLayout and assign the security to every receiver in a matching cast group.
 */
using CefSharp;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;

using Module.SecurityGrid.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;


using System.Windows.Media;

using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Module.SecurityGrid
{
    public partial class SecurityGridWidget : Widget, ISecuritiesSettable, IFieldsSettable, ISecurityCastable, IBlockSettable, ISecuritySettable, ISpecialTemp, ISecondCastGroup, ISecurityGridConfigurable, IMarketSupportable, IFunctionSettable, ILocalSecuritiesSettable, IFavoriteSchemeSettable, IBoardTypeSettable, IBelongsLocation, IConstituentStock, IGridConf, IMiniAppConfig
    , IIndexSettable, IScollToSpecifyIndex, IMainAndFollow, ISecuritySearchConfig, ISetStockPoolDataSettable, IShanghaiFuturesGettabe
    {
        #region Update And Request Section
        /// <summary>
        /// Reply entries are written in dictionary order, and each entry is expected to own one of
        /// the first rows. Row updates and the block-name step run under thisLock. The blanking
        /// loop that follows runs after the lock is released.
        /// </summary>
        private void update_multiple_security_data(Dictionary<Security, Dictionary<Field, FieldValue>> reply_data)
        {
            lock (thisLock)
            {
                foreach (KeyValuePair<Security, Dictionary<Field, FieldValue>> kvp in reply_data)
                {
                    update_single_security_data(kvp.Key, kvp.Value);
                }

                GetSecurityNameSetBlockId(reply_data);
            }

            // Rows from the reply count up to the item count are treated as unused. For example,
            // 20 replies and 25 items clear rows 20 to 24: their bell is unbound and their cells
            // are blanked.
            for (int i = reply_data.Count; i < data_grid.Items.Count; i++)
            {
                var cell = data_grid.GetCell(i, Bell_ColumIndex);

                if (cell != null)
                {
                    List<AnimatableBell> bells = cell.find_visual_children<AnimatableBell>().ToList();
                    if (bells.Count > 0)
                    {
                        // Assigning Security.BadSecurity detaches the bell in an unused row from
                        // any real security.
                        bells.First().security = Security.BadSecurity;
                    }
                }

                // 清空不用数据
                DataRow r = data_table.Rows[i];
                for (int j = 0; j < data_table.Columns.Count; j++)
                {
                    CellData cd = r[j] as CellData;
                    // Only CellData cells whose text is not empty are replaced, so blank cells and
                    // values of other types are left as they are.
                    if (cd != null && !string.IsNullOrEmpty(cd.ToString()))
                    {
                        r[j] = new CellData(string.Empty, "Brush.Plain");
                    }
                }
            }
        }

        //板块传行业板块的主导股
        private void GetSecurityNameSetBlockId(Dictionary<Security, Dictionary<Field, FieldValue>> reply_data)
        {
            // Does anything only for the dp_fx_bk block or a futures link, and only while a row is
            // selected. The name sent to SetBlockIDToGrid comes from the selected row's reply. For
            // the block it is security_name. For a futures link it is the AGGLZT field, and it
            // stays empty when the reply lacks that field.
            if (_block == Blocks.dp_fx_bk || is_futures_stock_link)
            {
                int row = data_grid.SelectedIndex;
                if (row < 0)
                    return;

                var arr = _securities as List<Security>;
                // The selected row index is mapped through _securities, which is expected to be a
                // List, and that row's security is expected to be a key of reply_data.
                var dic = reply_data[arr[row]];
                string tmpName = string.Empty;
                if (_block == Blocks.dp_fx_bk)
                {
                    tmpName = reply_data[arr[row]][QuoteField.security_name].ToString();
                }
                else if (is_futures_stock_link)
                {
                    if (dic.ContainsKey(QuoteField.AGGLZT))
                    {
                        tmpName = dic[QuoteField.AGGLZT].ToString();
                    }
                }

                SetBlockIDToGrid(tmpName);
            }
        }

        /// <summary>
        /// Each dictionary names its own security through full_code, which Security.FromString
        /// parses, and the value true is passed on for every entry. One failing entry ends the
        /// whole loop silently, so later entries are not applied. This overload does no row
        /// blanking.
        /// </summary>
        private void update_multiple_security_data(List<Dictionary<Field, FieldValue>> reply_data)
        {
            lock (thisLock)
            {
                try
                {
                    foreach (Dictionary<Field, FieldValue> kvp in reply_data)
                    {
                        Security sec = Security.FromString(kvp[QuoteField.full_code].ValueAs<string>());
                        update_local_field_single_security_data(sec, kvp, true);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Pairs each mainland security in the reply with its Hong Kong counterpart and fills both
        /// halves of the row. The exchange rate comes from one fixed security's reply. If that
        /// reply or field is absent, the value stays bad_value and the premium column is left
        /// untouched.
        /// </summary>
        private void update_multiple_security_data_related(Dictionary<Security, Dictionary<Field, FieldValue>> reply_data)
        {
            lock (thisLock)
            {
                try
                {
                    FieldValue exchanged_rate_value = FieldValue.bad_value;
                    Dictionary<Field, FieldValue> d;
                    if (reply_data.TryGetValue(new Security(new Market("USHI"), new Code("1A0001")), out d))
                    {
                        d.TryGetValue(QuoteField.exchange_rate, out exchanged_rate_value);
                    }

                    int count = 0;
                    // Only securities from the five listed mainland markets are counted. count
                    // grows even when no Hong Kong reply is found or the pairing throws, so it
                    // equals the number of mainland securities in the reply. Hong Kong entries add
                    // nothing to count.
                    foreach (KeyValuePair<Security, Dictionary<Field, FieldValue>> kvp in reply_data)
                    {
                        var se = kvp.Key;
                        if (se.market.IsOneOf(Markets.ShanghaiStockA, Markets.ShanghaiStockB, Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiRisk))
                        {
                            try
                            {
                                // The counterpart comes from the shared
                                // china_hongkong_compare_data instance. An exception here is only
                                // written to debug output, so one bad pair does not stop the rest.
                                var hk_se = china_hongkong_compare_data.instance.get_hk_security(se);
                                Dictionary<Field, FieldValue> hk_dict;
                                if (reply_data.TryGetValue(hk_se, out hk_dict))
                                {
                                    update_single_security_data_related(se, kvp.Value, hk_se, hk_dict, exchanged_rate_value);
                                }
                            }
                            catch (Exception ex)
                            {
                                System.Diagnostics.Debug.WriteLine(ex);
                            }
                            count++;
                        }
                    }
                    // Rows past the mainland count are blanked the same way as in the plain
                    // update.
                    for (int i = count; i < data_grid.Items.Count; i++)
                    {
                        // 清空不用数据
                        DataRow r = data_table.Rows[i];
                        for (int j = 0; j < data_table.Columns.Count; j++)
                        {
                            CellData cd = r[j] as CellData;
                            if (cd != null && !string.IsNullOrEmpty(cd.ToString()))
                            {
                                r[j] = new CellData(string.Empty, "Brush.Plain");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Finds the row by a linear search of securities. When the security is absent and
        /// row_index reaches the table's row count, the method returns without writing.
        /// </summary>
        private void update_single_security_data_related(Security replied_security, Dictionary<Field, FieldValue> fields_data, Security hk_security, Dictionary<Field, FieldValue> hk_fields_data, FieldValue exchanged_rate_value)//关联行情处理hk
        {
            int row_index = 0;

            foreach (Security se in securities)
            {
                if (se.Equals(replied_security))
                {
                    break;
                }
                row_index++;
            }
            if (row_index >= data_table.Rows.Count)
            {
                return;
            }

            DataRow dr = data_table.Rows[row_index];
            double latest = 0.0;
            double h_latest = 0.0;
            foreach (KeyValuePair<Field, FieldValue> kvp in fields_data)
            {
                // Each reply field is mapped to a column by comparing it with the Field stored in
                // the column header's Tag. The header's own instance then replaces field, so later
                // steps use that instance.
                QuoteField field = QuoteField.FromID(kvp.Key.id);

                int column_index = -1;

                foreach (KeyValuePair<int, DataGridColumn> k in _column_index)
                {
                    Field f = (k.Value.Header as DataGridColumnHeader).Tag as Field;
                    if (f.Equals(field))
                    {
                        column_index = k.Key;
                        field = f as QuoteField;
                        break;
                    }
                }
                if (column_index < 0)
                {
                    continue;
                }


                // Walks _fields_array up to the matched field. _self_index_1 keeps the position of
                // the last sort column, or the last id-0 column, found before it, and defaults to
                // 0.
                int _self_index_0 = 0;
                int _self_index_1 = 0;
                foreach (Field f in _fields_array)
                {
                    if (f.Equals(field))
                    {
                        field = f as QuoteField;
                        break;
                    }
                    if (f.UniqueName == "排序" || f.id == 0)
                    {
                        _self_index_1 = _self_index_0;
                    }
                    _self_index_0++;
                }

                if (is_has_index)
                {
                    // The row number is rewritten for every reply field. It counts from the first
                    // visible row: with visible_begin 40 and row_index 2 the cell shows "43".
                    dr[_self_index_1] = new CellData((visible_begin + 1 + row_index).ToString(), "Brush.Text");
                }

                // Format and colour come from head_list at the same column index. head_list[0] is
                // used when the column lies beyond the end of head_list.
                RelatedQuotationDefinition d = head_list[0];
                if (column_index <= head_list.Length - 1)
                {
                    d = head_list[column_index];
                }

                if (field.Equals(QuoteField.full_code))
                {
                    // The code column shows only the code part. It uses the highlight brush when
                    // the security is in the provider's selfstock set.
                    CellData cd = new CellData(replied_security.code.ToString(), DataService.Current.Provider.selfstock.contains(replied_security) ? "Brush.TextHighlight" : "Brush.SecurityName");
                    dr[column_index] = cd;
                }
                else if (column_index < dr.Table.Columns.Count)
                {
                    CellData cd = new CellData(FieldTextConverter.Convert(replied_security, field, fields_data, d.m_format), FieldColorKeyCoverter.Convert(replied_security, field, fields_data, d.m_color));
                    if (field.Equals(QuoteField.latest))
                    {
                        // latest is parsed from the formatted text, so it holds the displayed
                        // value. If parsing fails it stays 0, and the premium is not computed.
                        double.TryParse(cd.ToString(), out latest);
                    }
                    dr[column_index] = cd;
                }
            }

            // Hong Kong values go to columns whose header Field id is the negative of the reply
            // field id. For example, reply id 10 lands in the column whose header id is -10.
            foreach (KeyValuePair<Field, FieldValue> kvp in hk_fields_data)
            {
                QuoteField field = QuoteField.FromID(kvp.Key.id);

                int column_index = -1;

                foreach (KeyValuePair<int, DataGridColumn> k in _column_index)
                {
                    Field f = (k.Value.Header as DataGridColumnHeader).Tag as Field;
                    if (field.id == 0 - f.id)
                    {
                        column_index = k.Key;
                        break;
                    }
                }
                if (column_index < 0)
                {
                    continue;
                }

                RelatedQuotationDefinition d = head_list[0];
                if (column_index <= head_list.Length - 1)
                {
                    d = head_list[column_index];
                }

                if (field.Equals(QuoteField.full_code))
                {
                    CellData cd = new CellData(replied_security.code.ToString(), "Brush.Plain");
                    dr[column_index] = cd;
                }
                else if (column_index < dr.Table.Columns.Count)
                {
                    CellData cd = new CellData(FieldTextConverter.Convert(hk_security, field, hk_fields_data, d.m_format), FieldColorKeyCoverter.Convert(hk_security, field, hk_fields_data, d.m_color));
                    if (field.Equals(QuoteField.latest))
                    {
                        double.TryParse(cd.ToString(), out h_latest);
                    }
                    dr[column_index] = cd;
                }
            }

            // The premium is written only when an exchange-rate value exists. It always goes to
            // column index 7.
            if (exchanged_rate_value.IsBad == false)
            {
                double exchanged_rate;
                int column_index = 7;
                RelatedQuotationDefinition d = head_list[column_index];

                if (exchanged_rate_value.TryValueAs(out exchanged_rate) == true
                    && latest > 0.0 && h_latest > 0.0
                    && column_index < data_table.Columns.Count)
                {
                    // The rate is used per 100 units. Example: latest 10.5, h_latest 10 and rate
                    // 100 give a converted price of 10, so (10.5 − 10) / 10 × 100 = 5.00, shown
                    // with the rise brush. Values between −0.000001 and 0.00001 use the plain
                    // brush.
                    double rate = ((latest - (exchanged_rate / 100.0 * h_latest)) / (exchanged_rate / 100.0 * h_latest)) * 100.0;

                    string color = "Brush.Plain";
                    if (rate > 0.00001)
                    {
                        color = "Brush.Rise";
                    }
                    else if (rate < -0.000001)
                    {
                        color = "Brush.Fall";
                    }

                    CellData cd = new CellData(rate.ToString("F2"), color);
                    dr[column_index] = cd;
                }
                else
                {
                    // Shows "--" when the rate cannot be read, when either price is 0 or less, or
                    // when the table has no column 7.
                    dr[column_index] = new CellData("--", "Brush.Plain");
                }
            }
        }

        /// <summary>
        /// Exposes the array last assigned through the fields setter. The fields getter, by
        /// contrast, returns only the visible request list.
        /// </summary>
        public Field[] fields_array
        {
            get 
            {
                return _fields_array; 
            }
        }

        /// <summary>
        /// 得到要申请行情列表
        /// </summary>
        private List<Field> get_request_list()
        {
            // zone starts as the whole widget width and is later reduced by the width of the
            // frozen columns. The handlers below are attached only once the horizontal scroll bar
            // is found. Until then each call tries again and returns the cached list.
            double zone = this.ActualWidth;//整个控件的宽度

            if (horizontal_bar == null)
            {
                horizontal_bar = GetScrollbar(data_grid, "PART_HorizontalScrollBar");
                if (horizontal_bar != null)
                {
                    horizontal_bar.SizeChanged += (sender, e) =>
                    {
                        // For a stock-pool widget whose MainAndFollow second item is false and
                        // which has scrolled to total_count or past it, the handler scrolls back
                        // to visible_begin instead of scheduling a recalculation.
                        if (MainAndFollow != null && false == MainAndFollow.Item2 && weldalio_func == weldalio_function.stockpool && visible_begin >= total_count)
                        {
                            SetScrollToSpecifyIndex(visible_begin, -1, GetSortArgs);
                            e.Handled = true;
                            return;
                        }

                        // The first size change of the scroll bar is ignored, except for a futures
                        // link.
                        if (is_first_change && !is_futures_stock_link)
                        {
                            is_first_change = false;
                            return;
                        }
                        // Calling Stop then Start restarts the timer's interval, so a burst of
                        // events leads to one delayed run. The flag makes the next
                        // get_request_list call rebuild the list.
                        delay_request_timer.Stop();
                        is_need_calc_request_list = true;
                        delay_request_timer.Start();
                    };

                    SizeChanged += (sender, e) =>
                    {
                        if (MainAndFollow != null && false == MainAndFollow.Item2 && weldalio_func == weldalio_function.stockpool && visible_begin >= total_count)
                        {
                            SetScrollToSpecifyIndex(visible_begin, -1, GetSortArgs);
                            e.Handled = true;
                            return;
                        }
                        // Zero widths and changes that only affect height leave the request list
                        // alone.
                        if (e.NewSize.Width > 0)
                        {
                            if (e.NewSize.Width != e.PreviousSize.Width)
                            {
                                delay_request_timer.Stop();
                                is_need_calc_request_list = true;
                                delay_request_timer.Start();
                            }
                        }
                    };

                    horizontal_bar.ValueChanged += (sender, e) =>
                    {
                        if (MainAndFollow != null && false == MainAndFollow.Item2 && weldalio_func == weldalio_function.stockpool && visible_begin >= total_count)
                        {
                            SetScrollToSpecifyIndex(visible_begin, -1, GetSortArgs);
                            e.Handled = true;
                            return;
                        }

                        delay_request_timer.Stop();
                        is_need_calc_request_list = true;
                        delay_request_timer.Start();
                    };
                }
            }

            // With no scroll bar, or no pending change, the previously built list is returned
            // unchanged.
            if (horizontal_bar == null || !is_need_calc_request_list)
            {
                return _request_list;
            }

            is_need_calc_request_list = false;
            _request_list = new List<Field>();
            double current_offset = horizontal_bar.Value;//滚动条的位置
            double total_width = 0;//距离所有冻结列总宽度

            // Frozen columns are always on screen, so the scroll offset is ignored for them. A
            // column is skipped only when its left edge lies past zone. With zone 800 and widths
            // 300, 400 and 200, the third column ends at 900 but starts at 700, so it is still
            // requested. A fourth column starting at 900 is skipped.
            for (int i = 0; i < data_grid.FrozenColumnCount; i++)//冻结列列数
            {
                DataGridColumn dataCol = _column_disply_index[i];//所有列
                object col_header = dataCol.Header;
                if (dataCol.Visibility != Visibility.Collapsed)
                    total_width += dataCol.ActualWidth;
                else
                    continue;

                if (col_header != null && col_header is DataGridColumnHeader)
                {
                    DataGridColumnHeader header = col_header as DataGridColumnHeader;
                    if (total_width >= zone && total_width - dataCol.ActualWidth > zone)
                        continue;

                    Field f = header.Tag as Field;
                    // Only fields with a positive id are requested. Sort columns, id-0 columns and
                    // the negative-id Hong Kong columns are not. An extra field goes in ahead of
                    // its field and is never duplicated, but f itself is not checked for
                    // duplicates.
                    if (f.id > 0)
                    {
                        Field f_extra = GetExtraField(f);

                        if (!f_extra.Equals(QuoteField.zero) && _request_list.IndexOf(f_extra) < 0)
                        {
                            _request_list.Add(f_extra);
                        }

                        _request_list.Add(f);
                    }
                }
            }

            // Whatever width the frozen columns leave over is the visible window for the scrolling
            // columns.
            zone -= total_width;//行情区显示的距离区域除冻结列的区域
            total_width = 0;//距离非冻结列总宽度

            for (int i = data_grid.FrozenColumnCount; i < _column_disply_index.Count; i++)//冻结列列数
            {
                DataGridColumn dataCol = _column_disply_index[i];//非冻结列
                if (dataCol == null)
                    continue;

                if (dataCol.Visibility == Visibility.Collapsed)
                    continue;

                object col_header = dataCol.Header;
                // total_width is the right edge of the column, measured from the first scrolling
                // column.
                total_width += dataCol.ActualWidth;//距离第一个非冻结列的宽度

                if (col_header != null && col_header is DataGridColumnHeader)
                {
                    DataGridColumnHeader header = col_header as DataGridColumnHeader;
                    if (header.Content == null || header.Content is DataGridColumnHeader)
                        continue;
                    // These two tests keep only columns that overlap the scrolled window. With
                    // offset 150, zone 500 and 100-wide columns, the column ending at 100 is left
                    // of the window and skipped. The columns ending at 200 to 700 are requested.
                    // The column ending at 800 starts 550 past the offset and is skipped.
                    if (total_width < current_offset)
                        continue;
                    if (total_width - current_offset >= zone && total_width - current_offset - dataCol.ActualWidth > zone)
                        continue;

                    Field f = header.Tag as Field;
                    if (f.id > 0)
                    {
                        Field f_extra = GetExtraField(f);

                        if (!f_extra.Equals(QuoteField.zero) && _request_list.IndexOf(f_extra) < 0)
                        {
                            _request_list.Add(f_extra);
                        }

                        _request_list.Add(f);
                    }
                }
            }
            // prev_close is appended once the list holds at least one field. An empty list stays
            // empty.
            if (_request_list.Count > 0)
            {
                _request_list.Add(QuoteField.prev_close);
            }

            return _request_list;
        }

        /// <summary>
        /// Returns stop_brand only for a latest or rise_percentage column whose head_list entry
        /// uses the AsMarketedRate format. That entry is found by trimmed name against UniqueName
        /// or DisplayName. In every other case it returns QuoteField.zero, which callers read as
        /// "no extra field".
        /// </summary>
        private Field GetExtraField(Field field)
        {
            // 如果是涨幅数据那么升级为动态涨幅数据
            if (field.Equals(QuoteField.rise_percentage)
                || field.Equals(QuoteField.latest))
            {
                if (head_list != null)
                {
                    var head = head_list.FirstOrDefault((o) => o.name.Trim() == field.UniqueName || o.name.Trim() == field.DisplayName);
                    if (head != null)
                    {
                        if (head.m_format == FieldValueFormat.AsMarketedRate)
                        {
                            return QuoteField.stop_brand;
                        }
                    }
                }
            }
            return QuoteField.zero;
        }

        #endregion Update And Request Section
        /// <summary>
        /// Depth-first search of the visual tree for the first ScrollBar with the given Name. It
        /// returns null when there is none, and get_request_list then tries again on a later call.
        /// </summary>
        private ScrollBar GetScrollbar(DependencyObject dep, string name)
        {
            int count = VisualTreeHelper.GetChildrenCount(dep);
            for (int i = 0; i < count; i++)
            {
                DependencyObject obj = VisualTreeHelper.GetChild(dep, i);

                if (obj != null && obj is ScrollBar && (obj as ScrollBar).Name == name)
                {
                    return obj as ScrollBar;
                }

                ScrollBar ScrollBar = GetScrollbar(obj, name);
                if (ScrollBar != null)
                {
                    return ScrollBar;
                }
            }

            return null;
        }

        public ICollection<Field> fields
        {
            get
            {
                // Returns only the fields of the columns currently on screen, not the full set
                // that was assigned.
                return get_request_list();
            }
            set
            {
                // The active subscription is cancelled before the field set changes, so no reply
                // for the old fields arrives afterwards.
                if (data_subscriptor != null)
                {
                    data_subscriptor.Cancel();
                    data_subscriptor = null;
                }
                DisableColums.Clear();
                _fields_array = value.ToArray();
                cache.fields = value;
                data_table.fields = value;
                // Setting ItemsSource to null and then back to the view makes the grid rebind to
                // the table with its new fields. Assigning the same view again would change
                // nothing.
                data_grid.ItemsSource = null;
                data_grid.ItemsSource = data_table.DefaultView;
            }
        }
        /// <summary>
        /// Replaces the list that update_single_security_data_related searches to find a security's
        /// row.
        /// </summary>
        public void done_realy_data(List<Security> securities)
        {
            this.securities = securities;
        }
        #region ISecurityCastable 成员
        /// <summary>执行该控件的cast功能</summary>
        ///<param name="security">被cast的证券</param>
        public void check_cast_security(Security security)
        {
            // A follower widget does not pass selections on.
            if (base.CastGroupType == WidgetGroupType.Follower)
                return;
            foreach (ISecuritySettable security_settable in Helpers.find_logic_children<ISecuritySettable>(GetCastWidgetLayout()))
            {
                if (security_settable is IGroupable)
                {
                    IGroupable receiver = security_settable as IGroupable;
                    if (receiver.CastGroup == base.CastGroup
                        && receiver != this)
                    {
                        // Assigning only when the security differs keeps widgets that cast back to
                        // this one from looping forever.
                        if (security_settable.security.Equals(security) == false) //不相等才存储并计算，为了避免无限回溯。自已判断
                        {
                            security_settable.security = security;
                        }
                    }

                    // Security grids whose group is in CastGroups also receive the security, in
                    // addition to the members of the widget's own group.
                    if (base.CastGroups != null)
                    {
                        if (
                            base.CastGroups.IndexOf(receiver.CastGroup) >= 0
                            && security_settable is SecurityGridWidget)
                        {
                            if (security_settable.security.Equals(security) == false) //不相等才存储并计算，为了避免无限回溯。自已判断
                            {
                                security_settable.security = security;
                            }
                        }
                    }
                }
            }

            foreach (ISetFunctionSearchSecurity setFunctionSearchSecurity in from x in Application.Current.MainWindow.find_visual_children<ISetFunctionSearchSecurity>() select x)
            {
                // Every search widget in the main window gets the grid's selected security, not
                // the method's argument.
                setFunctionSearchSecurity.SetSecurity(get_selected_security());
            }
        }


        #endregion

        private bool castHotPageText(ISecuritySettable security_settable, Security security)
        {
            // Returns true for any Hotnametext, which tells cast_security to skip its normal
            // assignment. The security is set only for a futures link or one of the listed blocks,
            // and only when the SecondCastGroup matches.
            if (security_settable is Hotnametext)
            {
                if (is_futures_stock_link == true ||
                    _block == Blocks.jalsavan_hs_bk || _block == Blocks.dp_fx_bk || _block == Blocks.hy_index_bk || _block == Blocks.gn_index_bk || _block == Blocks.dy_index_bk)
                {
                    if ((security_settable as ISecondCastGroup).SecondCastGroup == this.SecondCastGroup)
                        security_settable.security = security;

                    return true;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 得到联动的控件组存放的区域
        /// </summary>
        public WidgetLayout GetCastWidgetLayout()
        {
            // Starts from the parent layout. When is_Cast_topper_parent_layout is set, it moves up
            // to the nearest enclosing WidgetLayout, if there is one, so receivers in a wider area
            // are found.
            WidgetLayout _castWidgetLayout = base.ParentLayout;

            // 如果本身父亲布局是顶层的布局，那么还要找一道父亲布局，继续查找连动控件
            if (this.is_Cast_topper_parent_layout == true)
            {
                WidgetLayout _topper_layout =
                    Helpers.get_nearest_parent_with_type<WidgetLayout>(_castWidgetLayout);

                if (_topper_layout != null)
                {
                    _castWidgetLayout = _topper_layout;
                }
            }

            return _castWidgetLayout;
        }

        #region ISecuritySettable 成员

        public void cast_security(Security security)
        {
            // Outside stock-pool mode, casting the same security twice in a row does nothing.
            // followcode is recorded before the follower check, so followers still track the last
            // security.
            if (weldalio_func != weldalio_function.stockpool && security.Equals(followcode))
            {
                return;
            }
            followcode = security;
            if (base.CastGroupType == WidgetGroupType.Follower)
            {
                return;
            }

            var securitys = Helpers.find_logic_children<ISecuritySettable>(GetCastWidgetLayout());
            int count = 0;
            foreach (ISecuritySettable security_settable in securitys)
            {
                count++;

                // With NoGroup the loop stops at its first item, so no peers are updated. The
                // search widgets and StockWarn below still are.
                if (base.CastGroup == WidgetGroups.NoGroup)
                {
                    break;
                }

                if (security_settable is IGroupable)
                {
                    // Widgets of type Main are never overwritten by a cast from this one.
                    if (security_settable is Widget && (security_settable as Widget).CastGroupType == WidgetGroupType.Main)
                    {
                        continue;
                    }
                    IGroupable receiver = security_settable as IGroupable;
                    if (receiver.CastGroup == base.CastGroup
                        && receiver != this)
                    {
                        if (castHotPageText(security_settable, security))
                            continue;


                        security_settable.security = security;
                        KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                        args.new_security = followcode;
                        // The app_setf1f2 command runs once for each matching receiver, always
                        // with followcode.
                        ConsoleCommands.app_setf1f2_Secutity.command.Execute(args, base.ParentWindow);
                    }

                    if (base.CastGroups != null)
                    {
                        if (
                            base.CastGroups.IndexOf(receiver.CastGroup) >= 0
                            && security_settable is SecurityGridWidget
                            )
                        {
                            // Grids in CastGroups are assigned without an equality check. For the
                            // ai_similarty_belong_block_type block, the blocks that the security
                            // belongs to are then requested.
                            security_settable.security = security;
                            if ((security_settable as IBlockSettable).block == Blocks.ai_similarty_belong_block_type)
                            {
                                GetSmaeBlock(security, security_settable);
                            }
                        }
                    }
                }
            }

            foreach (ISetFunctionSearchSecurity setFunctionSearchSecurity in from x in Application.Current.MainWindow.find_visual_children<ISetFunctionSearchSecurity>() select x)
            {
                setFunctionSearchSecurity.SetSecurity(get_selected_security());
            }
            StockWarn.GetInstance.security = followcode;
        }

        private void GetSmaeBlock(Security current_se, ISecuritySettable securitySettable)
        {
            // User_data is set after SendRequest but before DoneUI. requestCurrentBlock reads it
            // back from req.request_args to learn which grid to serve.
            var requestData = new BlockServerRequestReleatedBlockIdArgs(current_se, BlockServerFuncType.BlockBelongReq);
            var requestor = DataService.Current.Provider.SendRequest(requestData); //同时请求这些代码属于代表板块
            requestData.User_data = securitySettable;
            requestor.DoneUI(requestCurrentBlock);
        }

        /// <summary>
        /// The reply text is split on ';' into entries, and each entry on ',' into block id, name,
        /// index code and count. Empty entries, entries equal to the literal shown, and entries
        /// with an empty name are dropped. Int32.Parse throws when the fourth part is not an
        /// integer. Example: "B1,Name,URFIX1,3" yields id B1, name "Name", code URFIX1, count 3.
        /// </summary>
        private void requestCurrentBlock(Requestor req, ReplyData data)
        {
            reqList_current.Clear();
            string[] arr = ((data as BlockServerIndustyReplyData)._data).Split(';');
            List<BlockTable> _list = new List<BlockTable>();
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i] != "0,,,0" && !string.IsNullOrEmpty(arr[i]))
                {
                    string[] strs = arr[i].Split(',');
                    BlockTable table = new BlockTable();
                    if (!string.IsNullOrEmpty(strs[1]))
                    {
                        table.BlockId = strs[0];
                        table.name = strs[1].Trim();
                        table.IndexCode = strs[2];
                        table.num = Int32.Parse(strs[3]);
                        _list.Add(table);
                    }
                }
            }
            // Index codes containing the marker are split after four characters into market and
            // code. "URFIX1" gives market "URFI" and code "X1". reqList_current was cleared at the
            // start, so it holds only this reply's securities.
            foreach (var e in _list)
            {
                var str = e.IndexCode;
                if (str.Contains("URFI"))
                {
                    string a = str.Substring(0, 4);//市场
                    string b = str.Substring(4).Trim();//代码
                    reqList_current.Add(new Security(new Market(a), new Code(b)));
                }
            }

            // Asks the same question for the widget's own _security and passes the receiving grid
            // along as User_data. GetSelectBlock handles that reply.
            var requestData = new BlockServerRequestReleatedBlockIdArgs(_security, BlockServerFuncType.BlockBelongReq);
            var requestor = DataService.Current.Provider.SendRequest(requestData); //同时请求这些代码属于代表板块
            requestData.User_data = (req.request_args as BlockServerRequestReleatedBlockIdArgs).User_data;
            requestor.DoneUI(GetSelectBlock);

            var _current_instance = GC_Timer_Instance.GetInstance();
            // The finished request is handed to the shared GC_Timer_Instance.
            _current_instance.AddNewRequest(req);
        }
        #endregion
    }
}
