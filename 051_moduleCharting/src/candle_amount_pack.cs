/*
 * Builds the traded-amount sub-chart: one column per period, plus up to three moving-average lines
 * of that amount, and a title row for the period under the mouse. ReCalculateDicData first copies
 * amount, open and close for each period into kdj_dic. UpdateSeriseFromMainSeriesStep2 then fills
 * one time-sorted average list per line from the same quote dictionary. GetSeriesData reads both
 * stores for the visible window to build the drawn series and the y range, while UpdateTitleData
 * and summary_from_position read them for the hovered period and the one before it. The three
 * lines share their slot numbers 0 to 2 with list_param, list_series and dic_mavol_list, so those
 * collections must stay aligned by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Core;
using QuickBrushes = Weldalio.Sdk.QuickBrushes;
namespace Module.Charting
{
    /// <summary>
    /// Pack for the traded-amount panel; the data fields it needs come from
    /// get_need_request_data_ids, and the base pack drives the calls below.
    /// </summary>
    public class candle_amount_pack : CandleBasePack
    {
        /// <summary>
        /// Hands back the shared request_fields list itself, not a copy, so a caller that changes
        /// it changes what this pack asks for.
        /// </summary>
        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }
        public override string pack_name
        {
            get
            {
                return "成交额";
            }
        }
        public override string display_name
        {
            get
            {
                return "成交额";
            }
        }
        /// <summary>
        /// Exposes the column series that is also registered on the canvas and in list_series, so
        /// changes made through this property show up in the drawing.
        /// </summary>
        public column_series gets_candle_volume_series
        {
            get { return candle_amount_series; }
        }
        /// <summary>
        /// close and open feed the colour of the title value and the column points;
        /// transaction_amount feeds the column heights and all three averages.
        /// </summary>
        readonly List<Field> request_fields = new List<Field>()
                                                         {
                                                             QuoteFields.close,
                                                             QuoteFields.open,
                                                             QuoteFields.transaction_amount
                                                         };
        /// <summary>
        /// Column series for the per-period amount; the constructor adds it to list_series after
        /// the three average lines, so it sits at index 3.
        /// </summary>
        column_series candle_amount_series = new column_series();
        /// <summary>
        /// One line per average; the constructor adds three, and index i here matches index i in
        /// mavol_series_data_list, dic_mavol_list and list_param.
        /// </summary>
        public List<polyline_series> mavol_series_list = new List<polyline_series>();
        List<polyline_series_data> mavol_series_data_list = new List<polyline_series_data>();
        /// <summary>
        /// Per-line lists of average values in the order of the times they were built from;
        /// BinarySearch on them only works while that order is ascending by time.
        /// </summary>
        private List<List<MaForAmountData>> dic_mavol_list = new List<List<MaForAmountData>>();
        /// <summary>
        /// Per-period store keyed by time, with the amount kept in k_value, the close in d_value
        /// and the open in j_value, despite the field names.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();
        /// <summary>
        /// One allowed range per average period, 0 to 999, the same bounds that is_param_correct
        /// checks.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999), new KeyValuePair<int, int>(0, 999) };
        /// <summary>
        /// 移动平均成交额对比类
        /// </summary>
        public class mavol_data_compare : IComparer<MaForAmountData>
        {
            /// <summary>
            /// Orders only by Time ticks and ignores Amount, which lets a probe built with amount 0
            /// find the entry for the same time.
            /// </summary>
            public virtual int Compare(MaForAmountData x, MaForAmountData y)
            {
                long x_value = x.Time.Ticks;
                long y_value = y.Time.Ticks;
                if (x_value > y_value)
                {
                    return 1;
                }
                else if (x_value < y_value)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Sets up the canvas axes with units, registers the amount series as the main series and
        /// the three average lines as extra series, and hooks resizing to a redraw.
        /// </summary>
        public candle_amount_pack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_ya.show_unit = true;
            parent_canvas.axis_y.unit_scale = 1.0;
            parent_canvas.axis_ya.unit_scale = 1.0;
            parent_canvas.add_series(candle_amount_series, true);
            parent_canvas.axis_x.family = chart_family.candle;
            parent_canvas.grid_lines.family = chart_family.candle;
            candle_amount_series.family = chart_family.candle;
            candle_amount_series.name = "虚拟成交额";
            // 成交额
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // Builds the three average lines; the third one starts hidden, so by default only MA1
            // and MA2 are drawn and listed in the title.
            for (int i = 0; i < 3; i++)
            {
                polyline_series mavol_line_series = new polyline_series();
                if (i == 0)
                {
                    mavol_line_series.series_pen = new System.Windows.Media.Pen(QuickBrushes.DataSecurityName, mavol_line_series._line_width);
                    mavol_line_series.name = "MA1";
                }
                else if (i == 1)
                {
                    mavol_line_series.series_pen = new System.Windows.Media.Pen(QuickBrushes.DataWhite, mavol_line_series._line_width);
                    mavol_line_series.name = "MA2";
                }
                else
                {
                    mavol_line_series.series_pen = new System.Windows.Media.Pen(QuickPens.kdj_j.Brush, mavol_line_series._line_width);
                    mavol_line_series.name = "MA3";
                    mavol_line_series.is_show = false;
                }
                list_series.Add(mavol_line_series);
                mavol_series_list.Add(mavol_line_series);
                mavol_series_data_list.Add(new polyline_series_data());
                dic_mavol_list.Add(new List<MaForAmountData>());
            }
            // Added after the loop, so list_series[0..2] are the average lines that
            // summary_from_position checks by index.
            list_series.Add(candle_amount_series);
            foreach (polyline_series series in mavol_series_list)
            {
                parent_canvas.add_series(series, false);
                series.family = chart_family.candle;
            }
            // A resize redraws from the main series only while the panel is visible, which avoids
            // a rebuild for a hidden chart.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(true, false, false);
                }
            };
            // Four entries, one per series added above in list_series order; the third is 0, in
            // the same slot as MA3, which starts hidden.
            list_check = new List<int>() { 1, 1, 0, 1 };
        }
        /// <summary>
        /// Reports how many periods are stored, that is, how many distinct times ReCalculateDicData
        /// kept.
        /// </summary>
        public override int get_cache_count()
        {
            return kdj_dic.Count();
        }
        /// <summary>
        /// 根据行情数据重新生成成交额数据
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // Clearing first means periods missing from the new data do not survive from an
            // earlier load.
            kdj_dic.Clear();
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime time = sorted_time[i];
                // Times absent from dic are skipped; a present time must still carry all three
                // requested fields, or the field lookups throw.
                if (dic.ContainsKey(time))
                {
                    Dictionary<Field, FieldValue> fields = dic[time];
                    double amount = fields[QuoteFields.transaction_amount].ValueAs<double>();
                    double open = fields[QuoteFields.open].ValueAs<double>();
                    double close = fields[QuoteFields.close].ValueAs<double>();
                    kdj_item_data amount_data = new kdj_item_data() { k_value = amount, d_value = close, j_value = open };
                    kdj_dic[time] = amount_data;
                }
            }
        }
        /// <summary>
        /// Keys of a SortedDictionary come out in ascending time order.
        /// </summary>
        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }
        /// <summary>
        /// 获取series数据
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            // Rebuilds every drawn series for the visible window and returns the last visible
            // time; that is DateTime(1,1,1) when no index falls in range.
            column_series_data candle_series_data = new column_series_data();
            // Stick width and spacing come from the shared candle info for this pack's group
            // manager id, so the columns line up with the other charts of the group.
            candle_info quote_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            candle_series_data.stick_interval = quote_info.interval_width;
            candle_series_data.stick_width = quote_info.point_width;
            parent_canvas.axis_x.stick_interval = quote_info.interval_width;
            parent_canvas.axis_x.stick_width = quote_info.point_width;
            parent_canvas.grid_lines.stick_interval = quote_info.interval_width;
            parent_canvas.grid_lines.stick_width = quote_info.point_width;
            DateTime cur = new DateTime(1, 1, 1);
            double max = 0;
            // The average data objects are reused, so their old points are dropped here before the
            // window is refilled.
            foreach (polyline_series_data data in mavol_series_data_list)
            {
                data.points.Clear();
                data.stick_interval = quote_info.interval_width;
                data.stick_width = quote_info.point_width;
            }
            int visible_points = visible_count(true);
            DateTime TodayDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            bool IsTodayDateTime = false;
            // Today is flagged when the latest stored period falls on the current date.
            if (sorted_time.Count > 0)
            {
                IsTodayDateTime = sorted_time[sorted_time.Count - 1].Date == TodayDateTime;
            }
            // Only for the listed markets does the series get the extra projected-volume drawing
            // that is checked further down.
            candle_amount_series.is_draw_vr_volume =
                security.market.IsOneOfShanghaiShenzhenStockA ||
                security.market.IsOneOf(Markets.ShenzhenStockA, Markets.ShenzhenStockB, Markets.ShanghaiIndex, Markets.ShenzhenIndex, Markets.JalsavanIndex);
            // Walks from the plot start index across visible_points entries; for example, start 10
            // and 50 visible points gives indices 10 to 59, and the loop stops early at the end of
            // sorted_time.
            for (int i = quote_info.m_plot_start_index; i < quote_info.m_plot_start_index + visible_points; i++)
            {
                if (i > sorted_time.Count - 1 || i < 0) break;
                var d = sorted_time[i];
                cur = d;
                // The period before i; at index 0 there is none, so the first time is used as its
                // own predecessor.
                last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                if (kdj_dic.ContainsKey(d))
                {
                    kdj_item_data amount_data = kdj_dic[d];
                    candle_series_data.points.Add(new column_point(0, amount_data.k_value, d, amount_data.j_value, amount_data.d_value, ""));
                    if (amount_data.k_value > max)
                    {
                        max = amount_data.k_value;
                    }
                }
                // Each average line adds a point only where its list holds an entry for exactly
                // this time; where BinarySearch returns a negative index the line gets a gap.
                foreach (polyline_series_data data in mavol_series_data_list)
                {
                    int index = mavol_series_data_list.IndexOf(data);
                    List<MaForAmountData> list_mavol = dic_mavol_list[index];
                    MaForAmountData item = new MaForAmountData(d, 0);
                    int index_list = list_mavol.BinarySearch(item, new mavol_data_compare());
                    if (index_list >= 0)
                    {
                        MaForAmountData amountData = list_mavol[index_list];
                        data.points.Add(new polyline_point(amountData.Amount, amountData.Time));
                        if (amountData.Amount > max)
                        {
                            max = amountData.Amount;
                        }
                    }
                }
                // True only for the newest period in sorted_time, and only when that period is
                // today, the amount series is shown, the projected drawing is on and the volume
                // period is daily.
                bool b_toedayAct = (sorted_time.IndexOf(d) == sorted_time.Count - 1 &&
                                    candle_amount_series.is_show &&
                                    candle_amount_series.is_draw_vr_volume &&
                                    candle_amount_series.volume_candle_period == Periods.day) && IsTodayDateTime;
                if (b_toedayAct)
                {
                    // Scales today's amount by 241 and divides it by OS.minutes; for example, 1e8
                    // with OS.minutes at 60 gives about 4.02e8. The result only raises max, so the
                    // y range leaves room for the projected bar.
                    double dSize = kdj_dic[d].k_value * 241 / OS.minutes;
                    if (dSize > max)
                    {
                        max = dSize;
                    }
                }
            }
            // Leaves about ten percent headroom over the largest visible value, so a max of 200
            // gives a top near 220; both y axes share the range and start at 0.
            double base_line = max * 1.1f;
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_y.set_single_range(0, base_line);
            parent_canvas.axis_ya.base_value = 0;
            parent_canvas.axis_ya.set_single_range(0, base_line);
            uint y_ratio = get_y_ratios();
            // Eight equal columns on the x axis, one x band for the grid, and y bands from
            // get_y_ratios for both axes and grid.
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratio);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratio);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            parent_canvas.axis_x.clear();
            // Data is assigned only after the axes are set up, so the drawing uses the new range.
            candle_amount_series.series_data = candle_series_data;
            foreach (polyline_series series in mavol_series_list)
            {
                series.series_data = mavol_series_data_list[mavol_series_list.IndexOf(series)];
            }
            return cur;
        }
        /// <summary>
        /// Recomputes all three average lines, each using its own period from list_param at the
        /// same index.
        /// </summary>
        public override void UpdateSeriseFromMainSeriesStep2(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            calculate_mavol_data(sorted_time, list_param[0], 0, dic);
            calculate_mavol_data(sorted_time, list_param[1], 1, dic);
            calculate_mavol_data(sorted_time, list_param[2], 2, dic);
        }
        /// <summary>
        /// 计算mavol
        /// </summary>
        /// <param name="list_time"></param>
        /// <param name="count"></param>
        /// <param name="index"></param>
        public void calculate_mavol_data(List<DateTime> list_time, int count, int index, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            dic_mavol_list[index].Clear();
            List<double> list_value = new List<double>();
            for (int i = 0; i < list_time.Count; i++)
            {
                double value = dic[list_time[i]][QuoteFields.transaction_amount].ValueAs<double>();
                list_value.Add(value);
            }
            // The i-th result is paired with the i-th time, so the stored averages keep the order
            // of list_time; that order must be ascending for the later BinarySearch calls.
            var list_return = Weldalio.Sdk.Misc.formulas.moving_average(list_value, count);
            for (int i = 0; i < list_return.Count; i++)
            {
                dic_mavol_list[index].Add(new MaForAmountData(list_time[i], list_return[i]));
            }
        }
        /// <summary>
        /// 鼠标位移，调用该函数,更新标题数据三个数字
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (select_time.Year < 1500)
            {
                parent_chart_Widget.FillTitleBarContent(null, typeof(int), null);
                return;
            }
            if (!kdj_dic.Any()) return;

            DateTime oneday = select_time;
            kdj_item_data value;
            // Both the hovered period and the one before it must be stored; without the earlier
            // one there is nothing to compare against for the up or down mark.
            bool success = kdj_dic.TryGetValue(oneday, out value);
            bool success2 = kdj_dic.TryGetValue(select_before_date, out value);

            if (success && success2)
            {
                var volumeP = make_volume_unit(oneday, select_before_date, kdj_dic);
                List<string> pack_datas_title = new List<String>();
                if (volumeP != null)
                {

                    pack_datas_title.Add(volumeP.string_value);
                }
                // In the case named here nothing more is done; otherwise the full summary row is
                // pushed to every child widget of the grid whose pack is also a
                // candle_amount_pack.
                if (parent_chart_Widget.chart_style_type != ChartGroupType.小图形态图 &&
                    (((IChartGroupConfigurable)parent_chart_Widget).is_quotation_chart_group == false || parent_chart_Widget.chart_style_type == ChartGroupType.单组图块))
                {
                }
                else
                {
                    var row = summary_from_position(oneday, select_before_date);
                    foreach (ChartWidget child in parent_chart_Widget.chart_grid.Children)
                    {
                        if (child.series_pack is candle_amount_pack)
                        {
                            parent_chart_Widget.update_chart_Widget_ui(child, row);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 重绘Naivgtor前，清除Naivgtor中的数据
        /// </summary>
        public override void ClearReDraw()
        {
            if (candle_amount_series.series_data != null)
            {
                candle_amount_series.series_data = null;
            }
            base.ClearReDraw();
            if (dic_mavol_list != null)
            {
                foreach (List<MaForAmountData> list1 in dic_mavol_list)
                {
                    list1.Clear();
                }
            }
            foreach (var item in mavol_series_list)
            {
                if (item.series_data != null)
                {
                    item.series_data = null;
                }
            }
        }
        /// <summary>
        /// 实现虚方法，生成标题表格数据
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(cur_mouse_x_date_time) && kdj_dic.ContainsKey(before_time))//分时的数据也被加进这两个字典里了所以判断处理了日周月的第一根是null的情况
            {
                var dic = new List<KeyValuePair<string, summary_value>>();
                dic.Add(new KeyValuePair<string, summary_value>("成交额", new summary_value("", "Brush.SecurityName")));
                dic.Add(new KeyValuePair<string, summary_value>("总金额:", make_volume_unit(cur_mouse_x_date_time, before_time, kdj_dic)));
                // list_series indices 0 to 2 are the average lines, so the row for a hidden line
                // is left out.
                if (list_series[0].is_show)
                {
                    dic.Add(new KeyValuePair<string, summary_value>("MA" + list_param[0] + ":", make_mavol_volume_unit(cur_mouse_x_date_time, before_time, dic_mavol_list, 0)));
                }
                if (list_series[1].is_show)
                {
                    dic.Add(new KeyValuePair<string, summary_value>("MA" + list_param[1] + ":", make_mavol_volume_unit(cur_mouse_x_date_time, before_time, dic_mavol_list, 1)));
                }
                if (list_series[2].is_show)
                {
                    dic.Add(new KeyValuePair<string, summary_value>("MA" + list_param[2] + ":", make_mavol_volume_unit(cur_mouse_x_date_time, before_time, dic_mavol_list, 2)));
                }
                return dic;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }
        /// <summary>
        /// 根据长度将数值换算成单位
        /// </summary>
        /// <returns></returns>
        private summary_value make_volume_unit(DateTime datetime, DateTime before_time, SortedDictionary<DateTime, kdj_item_data> kdj_dic)//将Value显示的处理封装成函数
        {
            kdj_item_data amount_data = kdj_dic[datetime];
            double value = amount_data.k_value;
            var result = new summary_value("", "Brush.Rise");

            if (double.IsNaN(value))
            {
                result.string_value = string.Empty;
            }
            else if (value >= 1000000000000)
            {
                result.string_value = (value / 1000000000000).ToString("F2") + "万亿";
            }
            else if (100000000 <= value && value < 1000000000000)
            {
                result.string_value = (value / 100000000).ToString("F2") + "亿";
            }
            else if (value >= 10000 && value < 100000000)
            {
                result.string_value = (value / 10000).ToString("F2") + "万";
            }
            else
            {
                result.string_value = value.ToString("F2");
            }
            //修改Naivgtor的value标题字符颜色
            if (!double.IsNaN(amount_data.j_value) && !double.IsNaN(amount_data.d_value))
            {
                // Open and close within 0.00001 of each other count as equal and get the same
                // colour as a close above the open; only an open above the close gets Brush.Fall.
                if (amount_data.j_value - amount_data.d_value < 0.00001 && amount_data.j_value - amount_data.d_value > -0.00001)
                {
                    result.foreground_resource_key = "Brush.Rise";
                }
                else if (amount_data.j_value > amount_data.d_value)
                {
                    result.foreground_resource_key = "Brush.Fall";
                }
                else
                {
                    result.foreground_resource_key = "Brush.Rise";
                }


                double currentKValue = kdj_dic[datetime].k_value;
                double beforeKValue = kdj_dic[before_time].k_value;
                // The mark compares this period's amount with the previous one: higher is UP,
                // lower is DOWN, equal stays NONE.
                SeriesMark mark = SeriesMark.NONE;
                if (currentKValue > beforeKValue)
                    mark = SeriesMark.UP;
                else if (currentKValue < beforeKValue)
                    mark = SeriesMark.DOWN;
                result.show_mark = mark;
            }
            return result;
        }
        /// <summary>
        /// Formats one average line's value at datetime in the same units as make_volume_unit. It
        /// returns "--" when there are not exactly three lists, when the index is out of range,
        /// when the list is empty, or when no entry matches the time.
        /// </summary>
        private summary_value make_mavol_volume_unit(DateTime datetime, DateTime before_time, List<List<MaForAmountData>> dic_mavol_list, int index) //将Value显示的处理封装成函数
        {
            double value = 0;
            if (dic_mavol_list.Count != 3 || index >= dic_mavol_list.Count)
            {
                return new summary_value("--", "Brush.TextHighlight");
            }
            List<MaForAmountData> list_mavol = dic_mavol_list[index];
            MaForAmountData item = new MaForAmountData(datetime, 0);
            if (list_mavol.Count <= 0)
            {
                return new summary_value("--", "Brush.TextHighlight");
            }
            var index_list = list_mavol.BinarySearch(item, new mavol_data_compare());
            if (index_list >= list_mavol.Count || index_list < 0)
            {
                return new summary_value("--", "Brush.TextHighlight");
            }
            MaForAmountData amountData = list_mavol[index_list];
            if (amountData == null)
            {
                return new summary_value("", "Brush.TextHighlight");
            }

            value = amountData.Amount;
            double _Value = value;
            var result = new summary_value("", "Brush.Rise");
            if (double.IsNaN(_Value))
            {
                result.string_value = "--";
            }
            else if (_Value >= 1000000000000)
            {
                result.string_value = (_Value / 1000000000000).ToString("F2") + "万亿";
            }
            else if (100000000 <= _Value && _Value < 1000000000000)
            {
                result.string_value = (_Value / 100000000).ToString("F2") + "亿";
            }
            else if (_Value >= 10000 && _Value < 100000000)
            {
                result.string_value = (_Value / 10000).ToString("F2") + "万";
            }
            else
            {
                result.string_value = _Value.ToString("F2");
            }
            // Each line takes a fixed palette slot by index, the same numbers that
            // get_default_color returns.
            if (index == 0)
            {
                result.foreground_resource_key = IndexedPalette.IndexToBrushKey(7);
            }
            else if (index == 1)
            {
                result.foreground_resource_key = IndexedPalette.IndexToBrushKey(15);
            }
            else
            {
                result.foreground_resource_key = IndexedPalette.IndexToBrushKey(13);
            }
            // When no average exists for the earlier time, the value is still returned, just
            // without an up or down mark.
            item = new MaForAmountData(before_time, 0);
            index_list = list_mavol.BinarySearch(item, new mavol_data_compare());
            if (index_list >= list_mavol.Count || index_list < 0)
            {
                return result;
            }
            amountData = list_mavol[index_list];
            if (amountData == null)
            {
                return result;
            }

            double beforeValue = amountData.Amount;
            SeriesMark mark = SeriesMark.NONE;
            if (value > beforeValue)
                mark = SeriesMark.UP;
            else if (value < beforeValue)
                mark = SeriesMark.DOWN;
            result.show_mark = mark;
            return result;
        }
        /// <summary>
        /// 清空k线，消息和移动平均数据
        /// </summary>
        public override void ClearDataCache()
        {
            kdj_dic.Clear();
            foreach (List<MaForAmountData> list in dic_mavol_list)
            {
                list.Clear();
            }
        }
        public override void move_to_first_point(bool is_first)
        {
            // do nothing
        }
        /// <summary>
        /// 获取指定套组参数
        /// </summary>
        /// <returns>list</returns>
        public override List<int> get_default_param()
        {
            return new List<int>() { 5, 10, 20 };
        }
        /// <summary>
        /// 获取指定套组参数
        /// </summary>
        /// <returns>list</returns>
        public override List<int> get_default_show()
        {
            return new List<int>() { 1, 1 };
        }
        /// <summary>
        /// 获取指定套组颜色
        /// </summary>
        /// <returns>list</returns>
        public override List<string> get_default_color()
        {
            //黄，绿，红
            return new List<string>() { "7", "15", "13" };
        }
        /// <summary>
        /// 获取指定套组范围
        /// </summary>
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }
        /// <summary>
        /// One label per average line, the same text for all three.
        /// </summary>
        public override List<string> get_left_param_name()
        {
            List<string> list_name = new List<string>();
            for (int i = 0; i < 3; i++)
            {
                list_name.Add("移动平均周期");
            }
            return list_name;
        }
        /// <summary>
        /// 判断参数错误
        /// </summary>
        /// <param name="load_list_param"></param>
        /// <returns></returns>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3)
            {
                foreach (int param in load_list_param)
                {
                    if (param < 0 || param > 999)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// 移动平均成交额的数据
    /// </summary>
    public class MaForAmountData
    {
        /// <summary>
        /// Both members sit behind plain properties with no checks, so any time and any amount,
        /// including NaN, are stored as given.
        /// </summary>
        private DateTime _time; //时间,区分日周月和分时（分时精确到分钟）
        private double amount;
        public DateTime Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
            }
        }
        public double Amount //移动平均成交额
        {
            get
            {
                return amount;
            }
            set
            {
                amount = value;
            }
        }
        /// <summary>
        /// 移动平均成交额数据类
        /// </summary>
        public MaForAmountData(DateTime _time, double amount)
        {
            Time = _time;
            Amount = amount;
        }
    }
}
