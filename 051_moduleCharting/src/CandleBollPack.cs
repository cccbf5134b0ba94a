/*
 * Turns quote rows into Bollinger band values plus two moving averages of the close, and draws
 * them as five polyline series over candles in a chart group. ReCalculateDicData fills the
 * time-keyed cache kdj_dic from high, low, open and close. GetSeriesData then cuts the visible
 * window out of that cache, builds fresh point lists and tracks the price range. plot_series_data
 * hands those lists to the series, so it must run after GetSeriesData. UpdateTitleData and
 * summary_from_position read the same cache to show each value with a rise or fall mark against an
 * earlier time.
 */
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;

namespace Module.Charting
{
    /// <summary>
    /// Candle-family indicator pack. Its series order in list_series (MID, UPPER, LOWER, MA1, MA2)
    /// is the index used by plot_series_data, the title code and list_check.
    /// </summary>
    public class CandleBollPack : CandleBasePack
    {

        /// <summary>
        /// group_manager_id selects the shared candle layout (start index, stick width and spacing)
        /// that GetSeriesData reads; the default -1 is stored unchanged.
        /// </summary>
        public CandleBollPack(ChartWidget chart_navi, bool is_main_series_in_group = false, System.Int32 group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            mid_series.name = "MID";
            upper_series.name = "UPPER";
            lower_series.name = "LOWER";
            ma1_series.name = "MA1";
            ma2_series.name = "MA2";
            ma1_series.is_show = false;
            ma2_series.is_show = false;
            // The order of these Add calls fixes list_series indices 0 to 4, which
            // plot_series_data, UpdateTitleData and summary_from_position read by position.
            list_series.Add(mid_series);
            list_series.Add(upper_series);
            list_series.Add(lower_series);
            list_series.Add(ma1_series);
           list_series.Add(ma2_series);
            mid_series.series_pen = QuickPens.boll_mid;
            upper_series.series_pen = QuickPens.boll_upper;
            lower_series.series_pen = QuickPens.boll_lower;
            ma1_series.series_pen = QuickPens.kdj_j;
            ma2_series.series_pen = QuickPens.DataWhite;
            // The axis, grid and every series are set to the candle family so they share the
            // candle chart's layout.
            parent_canvas.axis_x.family = chart_family.CANDLE;
            parent_canvas.grid_lines.family = chart_family.CANDLE;
            mid_series.family = chart_family.CANDLE;
            upper_series.family = chart_family.CANDLE;
            lower_series.family = chart_family.CANDLE;
            ma1_series.family = chart_family.CANDLE;
            ma2_series.family = chart_family.CANDLE;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            // One flag per series in list_series order: the three bands start on and the two
            // moving averages start off, matching the is_show settings above.
            list_check = new List<int> { 1, 1,1 , 0, 0 };
        }

        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get { return "BOLL"; }
        }

        public override string display_name
        {
            get { return "BOLL"; }
        }

        /// <summary>
        /// Drops the drawn data of all five series before the base redraw, so nothing from the
        /// previous window stays on screen.
        /// </summary>
        public override void ClearReDraw()
        {
            mid_series.series_data = null;
            upper_series.series_data = null;
            lower_series.series_data = null;
            ma1_series.series_data = null;
            ma2_series.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// Only the computed cache is cleared; the series keep their last data until the next
        /// GetSeriesData and plot_series_data.
        /// </summary>
        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }

        /// <summary>
        /// Rebuilds the whole cache from the rows of dic; times in sorted_time with no row are
        /// skipped when gathering candles and closes.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> closes = new List<double>();
            List<candle_point> candles = new List<candle_point>();
            for (Int32 i = 0; i < sorted_time.Count; i++)
            {
                var time = sorted_time[i];
                if (dic.ContainsKey(time))
                {
                    // Each row must carry all four fields, since the dictionary indexer throws for
                    // a missing key.
                    var high = dic[time][QuoteFields.high].ValueAs<double>();
                    var low = dic[time][QuoteFields.low].ValueAs<double>();
                    var open = dic[time][QuoteFields.open].ValueAs<double>();
                    var close = dic[time][QuoteFields.close].ValueAs<double>();
                    // A missing high, low or open falls back to close, so a row with only a close
                    // becomes a flat candle; e.g. close 10.2 gives high, low and open of 10.2.
                    high = double.IsNaN(high) ? close : high;
                    low = double.IsNaN(low) ? close : low;
                    open = double.IsNaN(open) ? close : open;
                    candle_point point = new candle_point(time, high, low, open, close);
                    closes.Add(close);
                    candles.Add(point);
                }

            }
            // The three output arrays are sized to the number of closes gathered and filled by
            // get_boll_data. Going by how GetSeriesData plots them, out_k becomes MID, out_d UPPER
            // and out_j LOWER.
            var change = closes.ToArray();
            var out_k = new double[closes.Count];
            var out_d = new double[closes.Count];
            var out_j = new double[closes.Count];

            List<List<double>> average_list = new List<List<double>>();
            average_list.Add(new List<double>());
            average_list.Add(new List<double>());
            // list_param[0] and list_param[1] are the first two user parameters, labelled
            // calculation period and stock parameter characteristic in get_left_param_name
            // (defaults 20 and 2).
            formulas.get_boll_data(change, out_k, out_d, out_j, list_param[0], list_param[1], 0);
            // The two moving-average periods are list_param[2] and list_param[3], which are 5 and
            // 10 by default.
            average_list[0] = formulas.moving_average(closes, list_param[2]);
            average_list[1] = formulas.moving_average(closes, list_param[3]);
            // The cache is cleared only after the new arrays are ready, then refilled from index 0
            // for every close gathered.
            kdj_dic.Clear();
            // The loop runs over closes.Count, and each entry is keyed by sorted_time at the same
            // index. An index past the end of either moving-average list stores NaN for that
            // average.
            for (int i = 0; i < closes.Count; i++)
            {
                var time = sorted_time[i];
                boll_item_data item = new boll_item_data
                {
                    k_value = out_k[i],
                    d_value = out_d[i],
                    j_value = out_j[i],
                    ma1_value = i < average_list[0].Count ? average_list[0][i] : double.NaN,
                    ma2_value = i < average_list[1].Count ? average_list[1][i] : double.NaN,
                    point = candles[i]
                };
                // Indexer assignment overwrites an existing entry rather than throwing when a time
                // repeats.
                kdj_dic[time] = item; 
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
        /// Builds point lists only for the visible window. Returns the last visible time that has
        /// cached data, or DateTime(1,1,1) when none does, and sets last_time_before to the time
        /// just before that one.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            // max and min restart as NaN, so a window with no usable values leaves both NaN
            // instead of keeping the previous range.
            max = Double.NaN;
            min = Double.NaN;
            candle_series_data candle_series_data = new candle_series_data();
            var info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            mid_series_data = new polyline_series_data();
            upper_series_data = new polyline_series_data();
            lower_series_data = new polyline_series_data();
            ma1_series_data = new polyline_series_data();
            ma2_series_data = new polyline_series_data();
            // All series share the group's spacing and stick width from info, so band points line
            // up with the candle sticks.
            mid_series_data.stick_interval = upper_series_data.stick_interval
                = lower_series_data.stick_interval
            = candle_series_data.stick_interval = ma1_series_data.stick_interval= ma2_series_data.stick_interval = info.interval_width;
            mid_series_data.stick_width = upper_series_data.stick_width
               = lower_series_data.stick_width
           = candle_series_data.stick_width = ma1_series_data.stick_width = ma2_series_data.stick_width = info.point_width;
            // Sentinel return value meaning no visible time had cached data.
            DateTime point_selected_white_time = new DateTime(1, 1, 1);
            // Tells the min tracking whether min holds a value yet; max uses its own NaN check
            // instead.
            Boolean is_first_point = true;

            // The window starts at info.m_plot_start_index and spans visible_count(true) slots.
            // E.g. start 10, count 50 and 40 times give indices 10 to 39, after which the break
            // below ends the loop.
            int count = visible_count(true);
            for (int i = info.m_plot_start_index; i < info.m_plot_start_index + count; i++)
            {
                if (i > sorted_time.Count - 1)//超出时间范围
                    break;
                var time = sorted_time[i];
                // Times not in the cache are skipped, so they add no point to any series.
                if (kdj_dic.ContainsKey(time))
                {
                    point_selected_white_time = time;
                    // Updated on every plotted time, so it ends as the time before the last
                    // plotted one; at index 0 it clamps to sorted_time[0].
                    last_time_before = sorted_time[(((i - 1) >= 0) ? (i - 1) : 0)];
                    var item = kdj_dic[time];
                    // d_value feeds UPPER and j_value feeds LOWER. The range checks below
                    // therefore use the upper band with the high for max, and the lower band with
                    // the low for min.
                    mid_series_data.points.Add(new polyline_point(item.k_value, time));
                    upper_series_data.points.Add(new polyline_point(item.d_value, time));
                    lower_series_data.points.Add(new polyline_point(item.j_value, time));
                    ma1_series_data.points.Add(new polyline_point(item.ma1_value, time));
                    ma2_series_data.points.Add(new polyline_point(item.ma2_value, time));
                    candle_series_data.points.Add(item.point);
                    // NaN upper or high values are left out of the range. E.g. upper 12.5 and high
                    // 12.1 give a scale of 12.5.
                    if (!Double.IsNaN(item.d_value) && !Double.IsNaN(item.point.high))
                    {
                        var scale= Math.Max(item.d_value, item.point.high);
                        if (!Double.IsNaN(max))
                        {
                            max = Math.Max(max, scale );
                        }
                        else
                        {
                            max =  scale;
                        }
                    }
                    //动态确定最小值
                    if (!Double.IsNaN(item.j_value) && !Double.IsNaN(item.point.low))
                    {
                        // The first valid point seeds min and later ones keep the smaller value;
                        // e.g. lower 9.8 and low 9.9 give 9.8.
                        if (is_first_point)
                        {
                            min = Math.Min(item.j_value, item.point.low);
                            is_first_point = false;
                        }
                        else
                        {
                            var scale = Math.Min(item.j_value, item.point.low);
                            min = Math.Min(min,scale);
                        }
                    }                   
                }
            }
            return point_selected_white_time;
        }

        /// <summary>
        /// Must follow GetSeriesData, whose point lists it attaches; pens are copied from the
        /// list_series entries by position.
        /// </summary>
        public override void plot_series_data()
        {
            mid_series.series_pen = list_series[0].series_pen;
            mid_series.series_data = mid_series_data; 
            upper_series.series_pen = list_series[1].series_pen;
            upper_series.series_data = upper_series_data;
            lower_series.series_pen = list_series[2].series_pen;
            lower_series.series_data = lower_series_data;
            ma1_series.series_pen = list_series[3].series_pen;
            ma1_series.series_data = ma1_series_data;
            ma2_series.series_pen = list_series[4].series_pen;
            ma2_series.series_data = ma2_series_data;
        }

        /// <summary>
        /// Uses the MID series as the reference for locating the first point.
        /// </summary>
        public override void move_to_first_point(Boolean is_first)
        {
            move_to_first_point(is_first, mid_series);
        }

        /// <summary>
        /// Builds title-bar entries for select_time, with each mark comparing against
        /// select_before_date. Nothing is shown when the cache is empty or either time is missing.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (kdj_dic.Any())
            {
                DateTime last_time = select_time;
                boll_item_data item = null;
              
                Double k_value = 0;
                Double d_value = 0, ma1_value = 0, ma2_value=0;
                Double j_value = 0;
                // Both times must be in the cache; the values are then read by key.
                if (kdj_dic.TryGetValue(last_time, out item) && kdj_dic.TryGetValue(select_before_date, out item))
                {
                    k_value = kdj_dic[last_time].k_value;
                    d_value = kdj_dic[last_time].d_value;
                    j_value = kdj_dic[last_time].j_value;
                    ma1_value = kdj_dic[last_time].ma1_value;
                    ma2_value = kdj_dic[last_time].ma2_value;
                    var k_value_old = kdj_dic[select_before_date].k_value;
                    var d_value_old = kdj_dic[select_before_date].d_value;
                    var j_value_old = kdj_dic[select_before_date].j_value;
                    var ma1_value_old = kdj_dic[select_before_date].ma1_value;
                    var ma2_value_old = kdj_dic[select_before_date].ma2_value;

                    //k mark
                    SeriesMark m_mark = SeriesMark.NONE;
                    // The mark is RISE when the value went up, FALL when it went down, and NONE
                    // when equal or when either side is NaN, since comparisons with NaN are false.
                    if (k_value > k_value_old)
                        m_mark = SeriesMark.RISE;
                    else if (k_value < k_value_old)
                        m_mark = SeriesMark.FALL;

                    SeriesMark d_mark = SeriesMark.NONE;
                    if (d_value > d_value_old)
                        d_mark = SeriesMark.RISE;
                    else if (d_value < d_value_old)
                        d_mark = SeriesMark.FALL;
                    //j mark
                    SeriesMark j_mark = SeriesMark.NONE;
                    if (j_value > j_value_old)
                        j_mark = SeriesMark.RISE;
                    else if (j_value < j_value_old)
                        j_mark = SeriesMark.FALL;
                    //ma1 mark
                    SeriesMark ma1_mark = SeriesMark.NONE;
                    if (ma1_value > ma1_value_old)
                        ma1_mark = SeriesMark.RISE;
                    else if (ma1_value < ma1_value_old)
                        ma1_mark = SeriesMark.FALL;
                    //ma2 mark
                    SeriesMark ma2_mark = SeriesMark.NONE;
                    if (ma2_value > ma2_value_old)
                        ma2_mark = SeriesMark.RISE;
                    else if (ma2_value < ma2_value_old)
                        ma2_mark = SeriesMark.FALL;

                    // Only series with is_show set get an entry, in list_series order. NaN values
                    // are printed as 0.00 and others with two decimals.
                    List<summary_value> title_summary_list = new List<summary_value>();
                    if (list_series[0].is_show)
                        title_summary_list.Add(new summary_value("MID:" + (Double.IsNaN(k_value) ? "0.00" : k_value.ToString("F2")),
                            "boll.mid", m_mark, mid_series.series_pen.Brush.ToString()));
                    if (list_series[1].is_show)
                        title_summary_list.Add(new summary_value("UPPER:" + (Double.IsNaN(d_value) ? "0.00" : d_value.ToString("F2")),
                            "Brush.Rise", d_mark, upper_series.series_pen.Brush.ToString()));
                    if (list_series[2].is_show)
                        title_summary_list.Add(new summary_value("LOWER:" + (Double.IsNaN(j_value) ? "0.00" : j_value.ToString("F2")),
                            "Brush.Fall", j_mark, lower_series.series_pen.Brush.ToString()));
                    // MA labels carry their period; e.g. list_param[2] of 5 gives "MA5:".
                    if (list_series[3].is_show)
                        title_summary_list.Add(new summary_value("MA" + list_param[2].ToString() + ":" + (Double.IsNaN(ma1_value) ? "0.00" : ma1_value.ToString("F2")),
                        "Brush.Fall", ma1_mark, ma1_series.series_pen.Brush.ToString()));
                    if (list_series[4].is_show)
                        title_summary_list.Add(new summary_value("MA" + list_param[3].ToString() + ":" + (Double.IsNaN(ma2_value) ? "0.00" : ma2_value.ToString("F2")),
                    "Brush.Fall", ma2_mark, ma2_series.series_pen.Brush.ToString()));
                    // GetType() tells the widget which pack the entries belong to.
                    parent_chart_Widget.FillTitleBarContent(title_summary_list, GetType());

                }
            }
        }

        /// <summary>
        /// Computes the same values and marks as UpdateTitleData, but returns them as label and
        /// value pairs instead of sending them to the title bar. An empty list comes back if either
        /// time is missing.
        /// </summary>
        public override List<KeyValuePair<String, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {

            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                var k_value = kdj_dic[date_time].k_value;
                var k_value_old = kdj_dic[before_time].k_value;
                SeriesMark m_mark = SeriesMark.NONE;
                if (k_value > k_value_old)
                    m_mark = SeriesMark.RISE;
                else if (k_value < k_value_old)
                    m_mark = SeriesMark.FALL;

                var d_value = kdj_dic[date_time].d_value;
                var d_value_old = kdj_dic[before_time].d_value;
                SeriesMark d_mark = SeriesMark.NONE;
                if (d_value > d_value_old)
                    d_mark = SeriesMark.RISE;
                else if (d_value < d_value_old)
                    d_mark = SeriesMark.FALL;

                var j_value = kdj_dic[date_time].j_value;
                var j_value_old = kdj_dic[before_time].j_value;
                SeriesMark j_mark = SeriesMark.NONE;
                if (j_value > j_value_old)
                    j_mark = SeriesMark.RISE;
                else if (j_value < j_value_old)
                    j_mark = SeriesMark.FALL;
                var ma1_value = kdj_dic[date_time].ma1_value;
                var ma1_value_old = kdj_dic[before_time].ma1_value;
                SeriesMark ma1_mark = SeriesMark.NONE;
                if (ma1_value > ma1_value_old)
                    ma1_mark = SeriesMark.RISE;
                else if (ma1_value < ma1_value_old)
                    ma1_mark = SeriesMark.FALL;

                var ma2_value = kdj_dic[date_time].ma2_value;
                var ma2_value_old = kdj_dic[before_time].ma2_value;
                SeriesMark ma2_mark = SeriesMark.NONE;
                if (ma2_value > ma2_value_old)
                    ma2_mark = SeriesMark.RISE;
                else if (ma2_value < ma2_value_old)
                    ma2_mark = SeriesMark.FALL;

                List<KeyValuePair<String, summary_value>> title_summary_list = new List<KeyValuePair<string, summary_value>>();


                // The label goes in the key and the formatted value alone in summary_value, with
                // the extra "" and true arguments this form passes.
                if (list_series[0].is_show)
                    title_summary_list.Add(new KeyValuePair<string, summary_value>("MID:",
                        new summary_value((Double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2")),
                        "boll.mid", m_mark, mid_series.series_pen.Brush.ToString(), "", true)));
                if (list_series[1].is_show)
                    title_summary_list.Add(new KeyValuePair<string, summary_value>("UPPER:",
                        new summary_value((Double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2")),
                        "Brush.Rise", d_mark, upper_series.series_pen.Brush.ToString(), "", true)));
                if (list_series[2].is_show)
                    title_summary_list.Add(new KeyValuePair<string, summary_value>("LOWER:",
                        new summary_value((Double.IsNaN(kdj_dic[date_time].j_value) ? "0.00" : kdj_dic[date_time].j_value.ToString("F2")),
                        "Brush.Fall", j_mark, lower_series.series_pen.Brush.ToString(), "", true)));
                if (list_series[3].is_show)
                    title_summary_list.Add(new KeyValuePair<string, summary_value>("MA" + list_param[2].ToString() + ":",
                   new summary_value((Double.IsNaN(kdj_dic[date_time].ma1_value) ? "0.00" : kdj_dic[date_time].ma1_value.ToString("F2")),
                   "Brush.Fall", ma1_mark, ma1_series.series_pen.Brush.ToString(), "", true)));
                if (list_series[4].is_show)
                    title_summary_list.Add(new KeyValuePair<string, summary_value>("MA" + list_param[3].ToString() + ":",
                 new summary_value((Double.IsNaN(kdj_dic[date_time].ma2_value) ? "0.00" : kdj_dic[date_time].ma2_value.ToString("F2")),
                 "Brush.Fall", ma2_mark, ma2_series.series_pen.Brush.ToString(), "", true)));
                return title_summary_list;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Order matches is_param_correct and get_left_param_name: two band parameters, then two
        /// moving-average periods.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int> { 20, 2, 5, 10 };
        }

        public override List<int> get_default_show()
        {
            return new List<int> { 1, 1, 1, 0 };
        }

        /// <summary>
        /// Five entries, as many as the series registered in the constructor.
        /// </summary>
        public override List<string> get_default_color()
        {
            return new List<string> { "6", "0", "5", "15", "7" };
        }

        public override List<KeyValuePair<Int32, Int32>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>
        /// Labels for the four parameters in list_param order: calculation period, stock parameter
        /// characteristic, and the two moving-average periods.
        /// </summary>
        public override List<string> get_left_param_name()
        {
            return new List<string> { "计算周期", "股票参数特性", "移动平均周期","移动平均周期"};
        }

        /// <summary>
        /// Accepts exactly four values, each inside its inclusive range in list_min_max. E.g. {20,
        /// 2, 5, 10} passes, while a first value of 1 fails because its minimum is 2.
        /// </summary>
        public override Boolean is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 4)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                    {
                        if (load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value)
                        {
                            if (load_list_param[3] >= list_min_max[3].Key && load_list_param[3] <= list_min_max[3].Value)
                            { 
                                return true;
                            }
                        }
                    }
                }
            }
            // Reached for a wrong count or for any value out of range.
            return false;

        }


        //基础数据
        public class boll_item_data
        {
            /// <summary>
            /// k_value, d_value and j_value hold the MID, UPPER and LOWER values as GetSeriesData
            /// plots them. The ma values are NaN where the average list was shorter than the
            /// closes.
            /// </summary>
            public double k_value;
            public double d_value;
            public double j_value;
            public double ma1_value;
            public double ma2_value;
            /// <summary>
            /// The candle built from the same row, used for the high and low range checks.
            /// </summary>
            public candle_point point;
        }

        /// <summary>
        /// Cache of computed values by time, sorted ascending; filled by ReCalculateDicData and
        /// emptied by ClearDataCache.
        /// </summary>
        SortedDictionary<DateTime, boll_item_data> kdj_dic = new SortedDictionary<DateTime, boll_item_data>();


        /// <summary>
        /// The drawn series, also held in list_series by the constructor.
        /// </summary>
        polyline_series mid_series = new polyline_series();
        polyline_series upper_series = new polyline_series();
        polyline_series lower_series = new polyline_series();
        polyline_series ma1_series = new polyline_series();
        polyline_series ma2_series = new polyline_series();
        //MID
        polyline_series_data mid_series_data = new polyline_series_data();
        //UPPER
        polyline_series_data upper_series_data = new polyline_series_data();
        //LOWER
        polyline_series_data lower_series_data = new polyline_series_data();
        //MA1
        polyline_series_data ma1_series_data = new polyline_series_data();
        //MA2
        polyline_series_data ma2_series_data = new polyline_series_data();

        /// <summary>
        /// Inclusive min and max per parameter index: first parameter 2 to 120, second 1 to 100,
        /// each moving-average period 1 to 999.
        /// </summary>
        private readonly List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>> { new KeyValuePair<Int32, Int32>(2, 120),
        new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 999),new KeyValuePair<int, int>(1, 999)
        };
        /// <summary>
        /// The four quote fields ReCalculateDicData reads from each row.
        /// </summary>
        private readonly List<Field> request_fields = new List<Field> { QuoteFields.close, QuoteFields.high
            , QuoteFields.low, QuoteFields.open};
    }
}
