/*
 * Computes and draws the ENE band indicator over candles as three polylines: a middle line plus
 * upper and lower bands. ReCalculateDicData feeds every close price and the three integer
 * parameters to formulas.get_ene_data and caches the three values per bar time in kdj_dic.
 * GetSeriesData then cuts the visible window out of that cache into three point lists and sets the
 * vertical range from the bands, and plot_series_data binds those lists to the series.
 * UpdateTitleData and summary_from_position read the same cache to show current values with rise
 * or fall marks against the previous bar, and is_param_correct checks a parameter list against
 * per-parameter bounds.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace Module.Charting
{
    public class CandleEnePack : CandleBasePack
    {
        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }
        public override string pack_name
        {
            get { return "ENE"; }
        }

        public override string display_name
        {
            get { return "ENE"; }
        }

        private readonly List<Field> request_fields = new List<Field>() {                  
                              QuoteFields.close                                            
                                                                    };

        /// <summary>
        /// Entries 0, 1 and 2 of list_series are these three series in this order, which
        /// plot_series_data and the title and summary code rely on.
        /// </summary>
        polyline_series mid_series = new polyline_series();
        polyline_series upper_series = new polyline_series();
        polyline_series lower_series = new polyline_series();

        /// <summary>
        /// Rebuilt by each GetSeriesData call and handed to the series in plot_series_data.
        /// </summary>
        private polyline_series_data mid_series_data = new polyline_series_data();
        private polyline_series_data upper_series_data = new polyline_series_data();
        private polyline_series_data lower_series_data = new polyline_series_data();

       
        /// <summary>
        /// group_manager_id selects the shared candle state read in GetSeriesData; the default -1
        /// is stored unchanged.
        /// </summary>
        public CandleEnePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            mid_series.name = "ENE";
            upper_series.name = "UPPER";
            lower_series.name = "LOWER";
            list_series.Add(mid_series);
            list_series.Add(upper_series);
            list_series.Add(lower_series);
            mid_series.series_pen = QuickPens.boll_mid;
            upper_series.series_pen = QuickPens.boll_upper;
            lower_series.series_pen = QuickPens.boll_lower;
            parent_canvas.axis_x.family = Weldalio.Sdk.chart_family.chart_family_candle;
            parent_canvas.grid_lines.family = Weldalio.Sdk.chart_family.chart_family_candle;

            mid_series.family = Weldalio.Sdk.chart_family.chart_family_candle;
            upper_series.family = Weldalio.Sdk.chart_family.chart_family_candle;
            lower_series.family = Weldalio.Sdk.chart_family.chart_family_candle;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            list_check = new List<int>() { 1, 1, 1, 0, 0 };
        }

        public override void ClearReDraw()
        {
            // The chained assignment nulls all three, so nothing draws until plot_series_data runs
            // again.
            mid_series.series_data = upper_series.series_data = lower_series.series_data = null;
            base.ClearReDraw();
        }

        public override void ClearDataCache()
        {
            // Afterwards the title, summary and window methods find no entries until
            // ReCalculateDicData runs.
            kdj_dic.Clear();
        }

        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> list_close_data = new List<double>();

            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime date_time = sorted_time[i];
                // Only times present in dic add a close, so the arrays below have one slot per
                // found time.
                if (dic.ContainsKey(date_time))
                {
                    // Only the close is read, the one field this pack requests.
                    double close_value = dic[date_time][QuoteFields.close].ValueAs<double>();
                    list_close_data.Add(close_value);
                }
            }

            var list_close_array = list_close_data.ToArray();
            var _mid_series_value = new double[list_close_data.Count];
            var _upper_series_value = new double[list_close_data.Count];
            var _lower_series_value = new double[list_close_data.Count];

            // list_param[0], [1] and [2] are the three parameters; with the defaults they are 10,
            // 11 and 9. The output arrays are sized to the number of closes and read back by index
            // below.
            formulas.get_ene_data(list_close_data, _mid_series_value, _upper_series_value, _lower_series_value,
                list_param[0], list_param[1], list_param[2]);

            List<List<double>> plot_data = new List<List<double>>();

            plot_data.Add(_upper_series_value.ToList());
            plot_data.Add(_lower_series_value.ToList());

            // Cleared just before refilling, so no entry from an earlier calculation outlives a
            // shorter history.
            kdj_dic.Clear();

            for (int i = 0; i < list_close_data.Count; i++)
            {
                DateTime date_time = sorted_time[i];
                // k, d and j carry mid, upper and lower; point is not set here.
                boll_item_data point = new boll_item_data()
                {
                    k_value = _mid_series_value[i],
                    d_value = _upper_series_value[i],
                    j_value = _lower_series_value[i],
                };
                kdj_dic[date_time] = point;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        //将整列数据源中当前可见的曲线插入
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            max = double.NaN;
            min = double.NaN;

            // Window start and bar spacing come from the candle state shared by this group id, so
            // the lines align with the candles.
            candle_info candle_state = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            mid_series_data = new polyline_series_data();
            upper_series_data = new polyline_series_data();
            lower_series_data = new polyline_series_data();

            candle_series_data candle_point_value = new candle_series_data();

            // Every output list uses the same spacing and width.
            lower_series_data.stick_interval = upper_series_data.stick_interval = mid_series_data.stick_interval = candle_point_value.stick_interval = candle_state.interval_width;
            lower_series_data.stick_width = upper_series_data.stick_width = mid_series_data.stick_width = candle_point_value.stick_width = candle_state.point_width;

            DateTime _dt_value = new DateTime(1,1,1);
            bool is_first_point = true;
            // visible_count(true) gives how many bars the window spans; the loop stops early at
            // the end of sorted_time.
            int count_plot = visible_count(true);

            for (int i = candle_state.m_plot_start_index; i < candle_state.m_plot_start_index + count_plot; i++)
            {
                if (i > sorted_time.Count - 1)
                    break;

                var datetime = sorted_time[i];

                if (kdj_dic.ContainsKey(datetime))
                {
                    _dt_value = datetime;
                    // Time of the bar before the last visible point, clamped to index 0.
                    last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                    boll_item_data point = kdj_dic[datetime];

                    mid_series_data.points.Add(new polyline_point(point.k_value, datetime));

                    upper_series_data.points.Add(new polyline_point(point.d_value, datetime));

                    lower_series_data.points.Add(new polyline_point(point.j_value, datetime));

                    candle_point_value.points.Add(point.point);

                    // Only the upper band feeds max and only the lower band feeds min, skipping
                    // NaN. Example: uppers NaN, 12.5, 13.0 give max 13.0; lowers 9.8, 9.5 give min
                    // 9.5. With no non-NaN values both stay NaN.
                    if (!double.IsNaN(point.d_value))
                    {
                        double dl_new = point.d_value;
                        if (!double.IsNaN(max))
                            max = Math.Max(max, dl_new);
                        else
                            max = dl_new;
                    }

                    if (!double.IsNaN(point.j_value))
                    {
                        // is_first_point does for min what the NaN test does for max: the first
                        // non-NaN lower value seeds the minimum.
                        if (is_first_point)
                        {
                            min = point.j_value;
                            is_first_point = false;
                        }
                        else
                        {
                            double dl_new = point.j_value;
                            min = Math.Min(min, dl_new);
                        }
                    }
                }
            }
            // Last visible time with an entry, or DateTime(1, 1, 1) if the window holds none.
            return _dt_value;
        }

        /// <summary>
        /// 将整列已经计算好的点进行划线
        /// </summary>
        public override void plot_series_data()
        {
            // list_series[0], [1] and [2] are these same three series, so each pen is whatever was
            // set in the constructor or later through list_series.
            mid_series.series_pen = list_series[0].series_pen;
            mid_series.series_data = mid_series_data;

            upper_series.series_pen = list_series[1].series_pen;
            upper_series.series_data = upper_series_data;

            lower_series.series_pen = list_series[2].series_pen;
            lower_series.series_data = lower_series_data;
        }

        public override void move_to_first_point(bool is_first)
        {
            // Delegates to the base overload with the middle line as the reference series.
            move_to_first_point(is_first, mid_series);
        }

        /// <summary>
        /// 十字线取值显示
        /// </summary>
        /// <param name="select_before_date"></param>
        /// <param name="select_time"></param>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            // Nothing is written to the title bar unless the cache is non-empty and both the
            // selected bar and the bar before it have cached values.
            if (kdj_dic.Any())
            {
                DateTime dt_show = select_time;
                boll_item_data point_value = null;
                double k_value, d_value, j_value;
                k_value = d_value = j_value = 0;
                // These lookups only test presence; the values are read again by key below.
                if (kdj_dic.TryGetValue(dt_show, out point_value))
                {
                    if (kdj_dic.TryGetValue(select_before_date, out point_value))
                    {
                        k_value = kdj_dic[dt_show].k_value;
                        d_value = kdj_dic[dt_show].d_value;
                        j_value = kdj_dic[dt_show].j_value;

                        double last_k_value = kdj_dic[select_before_date].k_value;
                        double last_d_value = kdj_dic[select_before_date].d_value;
                        double last_j_value = kdj_dic[select_before_date].j_value;

                        // Each value is compared with the previous bar's: higher gives mark_rise,
                        // lower gives mark_down, and equal or NaN on either side gives mark_none,
                        // since any comparison with NaN is false.
                        SeriesMark mark_type_one = SeriesMark.mark_none;
                        if (k_value > last_k_value)
                        {
                            mark_type_one = SeriesMark.mark_rise;
                        }
                        else if (k_value < last_k_value)
                        {
                            mark_type_one = SeriesMark.mark_down;
                        }

                        SeriesMark mark_type_two = SeriesMark.mark_none;
                        if (d_value > last_d_value)
                        {
                            mark_type_two = SeriesMark.mark_rise;
                        }
                        else if (d_value < last_d_value)
                        {
                            mark_type_two = SeriesMark.mark_down;
                        }

                        SeriesMark mark_type_three = SeriesMark.mark_none;
                        if (j_value > last_j_value)
                        {
                            mark_type_three = SeriesMark.mark_rise;
                        }
                        else if (j_value < last_j_value)
                        {
                            mark_type_three = SeriesMark.mark_down;
                        }
                        // Only visible series get an entry; NaN shows as 0.00 and other values are
                        // rounded to two decimals. Example: mid 10.236 after 10.1 gives MID:10.24
                        // with mark_rise.
                        List<summary_value> summary_list = new List<summary_value>();
                        if (list_series[0].is_show)
                        {
                            summary_list.Add(new summary_value("MID:" + (double.IsNaN(k_value) ? "0.00" : k_value.ToString("F2")), "boll.mid", mark_type_one,
                               mid_series.series_pen.Brush.ToString(), "", false));
                        }
                        if (list_series[1].is_show)
                        {
                            summary_list.Add(new summary_value("UPPER:" + (double.IsNaN(d_value) ? "0.00" : d_value.ToString("F2")), "Brush.Rise", mark_type_two,
                                 upper_series.series_pen.Brush.ToString(), "", false));
                        }
                        if (list_series[2].is_show)
                        {
                            summary_list.Add(new summary_value("LOWER:" + (double.IsNaN(j_value) ? "0.00" : j_value.ToString("F2")), "Brush.Fall", mark_type_three,
                                 lower_series.series_pen.Brush.ToString(), "", false));
                        }

                        // The pack's own type is passed along with the entries.
                        parent_chart_Widget.FillTitleBarContent(summary_list, this.GetType(), null);
                    }
                }
            }

        }

        /// <summary>
        /// 摘要信息
        /// </summary>
        /// <param name="date_time"></param>
        /// <param name="before_time"></param>
        /// <returns></returns>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            // Returns an empty list unless both times are cached.
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> list_pairs = new List<KeyValuePair<string, summary_value>>();

                double k_value, d_value, j_value;
                k_value = kdj_dic[date_time].k_value;
                d_value = kdj_dic[date_time].d_value;
                j_value = kdj_dic[date_time].j_value;

                double last_k_value = kdj_dic[before_time].k_value;
                double last_d_value = kdj_dic[before_time].d_value;
                double last_j_value = kdj_dic[before_time].j_value;

                // Same rise, down or none rule as in UpdateTitleData.
                SeriesMark mark_type_one_of = SeriesMark.mark_none;
                if (k_value > last_k_value)
                {
                    mark_type_one_of = SeriesMark.mark_rise;
                }
                else if (k_value < last_k_value)
                {
                    mark_type_one_of = SeriesMark.mark_down;
                }

                SeriesMark mark_type_two_of = SeriesMark.mark_none;
                if (d_value > last_d_value)
                {
                    mark_type_two_of = SeriesMark.mark_rise;
                }
                else if (d_value < last_d_value)
                {
                    mark_type_two_of = SeriesMark.mark_down;
                }

                SeriesMark mark_type_three_of = SeriesMark.mark_none;
                if (j_value > last_j_value)
                {
                    mark_type_three_of = SeriesMark.mark_rise;
                }
                else if (j_value < last_j_value)
                {
                    mark_type_three_of = SeriesMark.mark_down;
                }


                // Unlike the title bar, the label and the formatted value are kept apart as key
                // and value, and the last summary_value argument is true instead of false.
                if (list_series[0].is_show)
                {
                    list_pairs.Add(new KeyValuePair<string, summary_value>("MID:", new summary_value(
                   double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2"), "boll.mid", mark_type_one_of,
                   mid_series.series_pen.Brush.ToString(), "", true)));
                }
                if (list_series[1].is_show)
                {
                    list_pairs.Add(new KeyValuePair<string, summary_value>("UPPER:", new summary_value(
                    double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2"), "Brush.Rise", mark_type_two_of,
                    upper_series.series_pen.Brush.ToString(), "", true)));
                }
                if (list_series[2].is_show)
                {
                    list_pairs.Add(new KeyValuePair<string, summary_value>("LOWER:", new summary_value(
                    double.IsNaN(kdj_dic[date_time].j_value) ? "0.00" : kdj_dic[date_time].j_value.ToString("F2"), "Brush.Fall", mark_type_three_of,
                    lower_series.series_pen.Brush.ToString(), "", true)));
                }

                return list_pairs;
            }
            else
                return new List<KeyValuePair<string, summary_value>>();
        }

        public override List<int> get_default_param()
        {
            // Order matches list_param[0], [1] and [2] as passed to get_ene_data and the bounds in
            // list_min_max.
            return new List<int>() { 10, 11, 9 };
        }


        public override List<int> get_default_show()
        {
            // One flag per series, in list_series order.
            return new List<int>() { 1, 1, 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string>()
            {
                "6",
                "0",
                "5"
            };
        }


        /// <summary>
        /// Inclusive bounds per parameter: the first from 2 to 120, the second and third from 1 to
        /// 100.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>(){
            new KeyValuePair<int, int>(2,120),
            new KeyValuePair<int, int>(1,100),
            new KeyValuePair<int, int>(1,100),
        };
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            // One label per parameter, all with the same text.
            return new List<string>() { "计算周期", "计算周期", "计算周期" };
        }

        public override bool is_param_correct(List<int> load_list_param)
        {
            // Requires exactly three values, each within its bounds. Example: 10, 11, 9 passes; 1,
            // 11, 9 fails because 1 is below 2; a list of two values fails.
            if (load_list_param.Count == 3)
            {
                if (load_list_param[0] >= this.list_min_max[0].Key && load_list_param[0] <= this.list_min_max[0].Value)
                {
                    if (load_list_param[1] >= this.list_min_max[1].Key && load_list_param[1] <= this.list_min_max[1].Value)
                    {
                        if (load_list_param[2] >= this.list_min_max[2].Key && load_list_param[2] <= this.list_min_max[2].Value)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public class boll_item_data
        {
            public double k_value;//mid
            public double d_value;//upper
            public double j_value;//lower
            public candle_point point;
        }
        /// <summary>
        /// Bar-time-ordered cache shared by every method here that reads indicator values.
        /// </summary>
        SortedDictionary<DateTime, boll_item_data> kdj_dic = new SortedDictionary<DateTime, boll_item_data>();

    }
}
