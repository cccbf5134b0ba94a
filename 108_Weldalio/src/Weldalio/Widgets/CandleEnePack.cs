/*
 * Computes and draws a three-line envelope indicator from closing prices. ReCalculateDicData
 * passes the closes and the three parameters to formulas.get_ene_data and caches its three output
 * arrays per bar time in kdj_dic. GetSeriesData copies the cached values for the visible window
 * into new series data and sets the value range from the second and third values. plot_series_data
 * then hands that data to the three polyline series. The title bar and hover summaries read the
 * same cache, marking each value up or down against the previous bar, so ReCalculateDicData must
 * run before any of them returns values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Three series in list_series order, ENE (labelled MID), UPPER and LOWER, and three parameters
    /// validated against list_min_max.
    /// </summary>
    public class CandleEnePack : CandleBasePack
    {
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        /// <summary>
        /// Only close is requested, the single field that ReCalculateDicData reads.
        /// </summary>
        private readonly List<QuoteField> request_fields = new List<QuoteField>() { QuoteFields.close };

        /// <summary>
        /// Fixed name; the setter here and in display_name discards any assigned value.
        /// </summary>
        public override string pack_name
        {
            get { return "ENE"; }
            set { }
        }

        public override string display_name
        {
            get { return "ENE"; }
            set { }
        }

        private polyline_series mid_series = new polyline_series();
        private polyline_series upper_series = new polyline_series();
        private polyline_series lower_series = new polyline_series();
        /// <summary>
        /// Per-bar cache in which k_value, d_value and j_value hold the first, second and third
        /// arrays that get_ene_data fills.
        /// </summary>
        private SortedDictionary<DateTime, boll_item_data> kdj_dic = new SortedDictionary<DateTime, boll_item_data>();
        /// <summary>
        /// These three are rebuilt on each GetSeriesData call and assigned to the series in
        /// plot_series_data.
        /// </summary>
        private polyline_series_data mid_series_data = new polyline_series_data();
        private polyline_series_data upper_series_data = new polyline_series_data();
        private polyline_series_data lower_series_data = new polyline_series_data();

        //Up表示计算指标上轨线的方程依据
        //Low计算指标下轨线的方程依据
        //N是计算指标中线的方程依据
        private List<KeyValuePair<int, int>> list_min_max =
    new List<KeyValuePair<int, int>>() {  new KeyValuePair<int, int>(2, 120),new KeyValuePair<int,int>(1,100),new KeyValuePair<int, int>(1,100) };


        public CandleEnePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int main_chart_group_manager = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            mid_series.name = "ENE";
            upper_series.name = "UPPER";
            lower_series.name = "LOWER";
            // The Add order sets the indexes that plot_series_data and both summary methods read:
            // 0 for ENE, 1 for UPPER, 2 for LOWER.
            list_series.Add(mid_series);
            list_series.Add(upper_series);
            list_series.Add(lower_series);
            parent_canvas.axis_x.family = chart_family.kline;
            parent_canvas.grid_lines.family = chart_family.kline;
            mid_series.family = chart_family.kline;
            upper_series.family = chart_family.kline;
            lower_series.family = chart_family.kline;
            m_group_manager_id = main_chart_group_manager;
            _is_main_serise_in_group = is_main_series_in_group;
            // Five flags for three series, with only the first three switched on.
            list_check = new List<int>() { 1, 1, 1, 0, 0 };
        }

        public override void ClearReDraw()
        {
            // Drops all three series' data ahead of the base redraw, so they hold nothing until
            // plot_series_data assigns new data.
            mid_series.series_data = upper_series.series_data = lower_series.series_data = null;
            base.ClearReDraw();
        }

        public override void ClearDataCache()
        {
            // Only the computed cache is cleared; the series data stays until ClearReDraw or the
            // next GetSeriesData call.
            kdj_dic.Clear();
        }

        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> list_close = new List<double>();
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime item = sorted_time[i];
                // Times absent from dic are skipped, so list_close can be shorter than
                // sorted_time.
                if (dic.ContainsKey(item))
                {
                    // A NaN close is added as it is; nothing here replaces it.
                    double curr_data = dic[item][QuoteFields.close].ValueAsDouble();
                    list_close.Add(curr_data);
                }
            }

            double[] list_data = list_close.ToArray();

            double[] up = new double[list_data.Length];
            double[] mid = new double[list_data.Length];
            double[] low = new double[list_data.Length];

            // Parameters are passed in list_param order, for which get_default_param gives 10, 11
            // and 9; is_param_correct limits the first to 2..120 and the other two to 1..100.
            formulas.get_ene_data(list_close, up, mid, low, list_param[0], list_param[1], list_param[2]);

            kdj_dic.Clear();
            // Result i is stored under sorted_time[i], which matches bar i of list_close only when
            // no earlier time was skipped above.
            for (int i = 0; i < list_close.Count; i++)
            {
                DateTime dateTime = sorted_time[i];
                boll_item_data item_data = new boll_item_data()
                {
                    k_value = up[i],
                    d_value = mid[i],
                    j_value = low[i]
                };
                kdj_dic[dateTime] = item_data;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            // Returns the cache keys in ascending time order, as a new list on each call.
            return kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// Builds the point lists for the visible window and returns the time of the last bar
        /// drawn, or DateTime(1, 1, 1) when none was drawn. The range comes only from d_value (max)
        /// and j_value (min); k_value, which the mid series plots, is not counted.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            // NaN here means "not yet set"; if the window holds no usable value, max and min both
            // stay NaN.
            max = double.NaN;
            min = double.NaN;

            // The group's candle info supplies the bar spacing, the bar width and the first
            // visible index, which keeps the lines aligned with the candles.
            candle_info candle = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            mid_series_data = new polyline_series_data();
            upper_series_data = new polyline_series_data();
            lower_series_data = new polyline_series_data();
            candle_series_data cs_data = new candle_series_data();

            lower_series_data.stick_interval = upper_series_data.stick_interval = mid_series_data.stick_interval = cs_data.stick_interval = candle.interval_width;
            lower_series_data.stick_width = upper_series_data.stick_width = mid_series_data.stick_width = cs_data.stick_width = candle.point_width;

            DateTime result = new DateTime(1, 1, 1);
            // is_min does for min what the IsNaN(max) check does for max: the first non-NaN
            // j_value seeds min.
            bool is_min = true;
            int data_show_count = visible_count(true);
            // Indexes below 0 are skipped and the loop stops at the end of sorted_time, so only
            // bars that exist are drawn.
            for (int i = candle.m_plot_start_index; i < candle.m_plot_start_index + data_show_count; i++)
            {
                if (i > sorted_time.Count - 1)
                {
                    break;
                }

                if (i >= 0)
                {
                    DateTime time = sorted_time[i];
                    if (kdj_dic.ContainsKey(time))
                    {
                        result = time;
                        // Holds the previous bar's time, or the first bar's own time when i is 0.
                        last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];

                        boll_item_data df = kdj_dic[time];

                        // The mid series plots k_value, the upper series d_value and the lower
                        // series j_value. Points are added even for NaN values.
                        mid_series_data.points.Add(new polyline_point(df.k_value, time));
                        upper_series_data.points.Add(new polyline_point(df.d_value, time));
                        lower_series_data.points.Add(new polyline_point(df.j_value, time));

                        cs_data.points.Add(df.point);

                        // max follows d_value only; for example, d_values NaN, 12 and 15 give a
                        // max of 15.
                        if (!double.IsNaN(df.d_value))
                        {
                            double tmp_max = df.d_value;
                            if (!double.IsNaN(max))
                            {
                                max = Math.Max(max, tmp_max);
                            }
                            else
                            {
                                max = tmp_max;
                            }
                        }

                        // min follows j_value only; for example, j_values 8, NaN and 7 leave min
                        // at 7.
                        if (!double.IsNaN(df.j_value))
                        {
                            if (is_min)
                            {
                                min = df.j_value;
                                is_min = false;
                            }
                            else
                            {
                                double tmp_min = df.j_value;
                                min = Math.Min(min, tmp_min);
                            }
                        }
                    }
                }
            }

            return result;
        }

        public override void plot_series_data(Security CurPacksSecurity)
        {
            // Pens are read from list_series by index, matching the constructor order.
            mid_series.series_pen = list_series[0].series_pen;
            mid_series.series_data = mid_series_data;

            upper_series.series_pen = list_series[1].series_pen;
            upper_series.series_data = upper_series_data;

            lower_series.series_pen = list_series[2].series_pen;
            lower_series.series_data = lower_series_data;
        }

        public override void move_to_first_point(bool is_first)
        {
            // The ENE (mid) series is the one used as the positioning reference.
            move_to_first_point(is_first, mid_series);
        }



        /// <summary>
        /// Fills the title bar with the three values at select_time, each marked against
        /// select_before_date; nothing happens when the cache is empty or either time is missing.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {

            if (kdj_dic.Any())
            {
                DateTime kss_time = select_time;
                boll_item_data kss_data = null;
                double kss_k = 0;
                double kss_d = 0;
                double kss_j = 0;
                // Both lookups must succeed. kss_data ends up holding the earlier bar and is not
                // read; the values are read again by key below.
                if (kdj_dic.TryGetValue(kss_time, out kss_data) && kdj_dic.TryGetValue(select_before_date, out kss_data))
                {
                    kss_k = kdj_dic[kss_time].k_value;
                    kss_d = kdj_dic[kss_time].d_value;
                    kss_j = kdj_dic[kss_time].j_value;
                    //计算相对值
                    double kss_before_k = kdj_dic[select_before_date].k_value;
                    double kss_before_d = kdj_dic[select_before_date].d_value;
                    double kss_before_j = kdj_dic[select_before_date].j_value;
                    SeriesMark mark = SeriesMark.None;

                    // A NaN on either side makes both comparisons false, so the mark stays None;
                    // the same holds for the d and j comparisons.
                    if (kss_k > kss_before_k)
                    {
                        mark = SeriesMark.Up;
                    }
                    else if (kss_k < kss_before_k)
                    {
                        mark = SeriesMark.Down;
                    }

                    SeriesMark mark_kss_d = SeriesMark.None;

                    if (kss_d > kss_before_d)
                    {
                        mark_kss_d = SeriesMark.Up;
                    }
                    else if (kss_d < kss_before_d)
                    {
                        mark_kss_d = SeriesMark.Down;
                    }

                    SeriesMark mark_kss_j = SeriesMark.None;

                    if (kss_j > kss_before_j)
                    {
                        mark_kss_j = SeriesMark.Up;
                    }
                    else if (kss_j < kss_before_j)
                    {
                        mark_kss_j = SeriesMark.Down;
                    }

                    List<summary_value> list_summary = new List<summary_value>();
                    // The header entry comes first, followed by one entry for each series whose
                    // is_show is on.
                    list_summary.Add(new summary_value("ENE", BrushKeys.Gray8, SeriesMark.None, "", "", true));
                    if (list_series[0].is_show)
                    {
                        // MID, UPPER and LOWER show k_value, d_value and j_value respectively. NaN
                        // is shown as 0.00, and any other value gets two decimals, so 3.14159
                        // becomes 3.14.
                        list_summary.Add(new summary_value("MID:" + (double.IsNaN(kss_k) ? "0.00" : kss_k.ToString("F2")), "boll.mid", mark, mid_series.series_pen.Brush.ToString(), ""));
                    }
                    if (list_series[1].is_show)
                    {
                        list_summary.Add(new summary_value("UPPER:" + (double.IsNaN(kss_d) ? "0.00" : kss_d.ToString("F2")), BrushKeys.DataRise, mark_kss_d, upper_series.series_pen.Brush.ToString(), ""));
                    }
                    if (list_series[2].is_show)
                    {
                        list_summary.Add(new summary_value("LOWER:" + (double.IsNaN(kss_j) ? "0.00" : kss_j.ToString("F2")), BrushKeys.DataFall, mark_kss_j, lower_series.series_pen.Brush.ToString(), ""));
                    }

                    parent_chart_Widget.FillTitleBarContent(list_summary, GetType());
                }
            }
        }

        /// <summary>
        /// Produces the same values and marks as UpdateTitleData, but returns them as label/value
        /// pairs; the list is empty when either time is not in the cache.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                var ret = new List<KeyValuePair<string, summary_value>>();

                //计算相对值
                double kss_k = kdj_dic[date_time].k_value;
                double kss_before_k = kdj_dic[before_time].k_value;
                SeriesMark mark = SeriesMark.None;

                if (kss_k > kss_before_k)
                {
                    mark = SeriesMark.Up;
                }
                else if (kss_k < kss_before_k)
                {
                    mark = SeriesMark.Down;
                }

                double kss_d = kdj_dic[date_time].d_value;
                double kss_before_d = kdj_dic[before_time].d_value;
                SeriesMark mark_kss_d = SeriesMark.None;

                if (kss_d > kss_before_d)
                {
                    mark_kss_d = SeriesMark.Up;
                }
                else if (kss_d < kss_before_d)
                {
                    mark_kss_d = SeriesMark.Down;
                }
                double kss_j = kdj_dic[date_time].j_value;
                double kss_before_j = kdj_dic[before_time].j_value;
                SeriesMark mark_kss_j = SeriesMark.None;

                if (kss_j > kss_before_j)
                {
                    mark_kss_j = SeriesMark.Up;
                }
                else if (kss_j < kss_before_j)
                {
                    mark_kss_j = SeriesMark.Down;
                }
                // The header pair has an empty value, and each shown series adds one pair keyed by
                // its label.
                ret.Add(new KeyValuePair<string, summary_value>("ENE", new summary_value("", BrushKeys.Gray8, SeriesMark.None, "", "", true)));
                if (list_series[0].is_show)
                {
                    ret.Add(new KeyValuePair<string, summary_value>("MID:", new summary_value(double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2"), "boll.mid", mark, mid_series.series_pen.Brush.ToString(), "", true)));
                }

                if (list_series[1].is_show)
                {
                    ret.Add(new KeyValuePair<string, summary_value>("UPPER:", new summary_value(double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2"), BrushKeys.DataRise, mark_kss_d, upper_series.series_pen.Brush.ToString(), "", true)));
                }

                if (list_series[2].is_show)
                {
                    ret.Add(new KeyValuePair<string, summary_value>("LOWER:", new summary_value(double.IsNaN(kdj_dic[date_time].j_value) ? "0.00" : kdj_dic[date_time].j_value.ToString("F2"), BrushKeys.DataFall, mark_kss_j, lower_series.series_pen.Brush.ToString(), "", true)));
                }

                return ret;
            }

            return new List<KeyValuePair<string, summary_value>>();
        }

        public override List<int> get_default_param()
        {
            // All three defaults pass is_param_correct: 10 lies in 2..120, while 11 and 9 lie in
            // 1..100.
            return new List<int>() { 10, 11, 9 };
        }

        public override List<int> get_default_show()
        {
            return new List<int>() { 1, 1, 1 };
        }

        public override List<string> get_default_color()
        {
            // One colour entry per series, in list_series order.
            return new List<string>() { "10", "0", "6" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            // One label per parameter, all three with the same text.
            return new List<string>() { "计算周期", "计算周期", "计算周期" };
        }

        /// <summary>
        /// Requires exactly three parameters, each within its inclusive range: {10, 11, 9} passes,
        /// {1, 11, 9} fails on the first and {10, 0, 9} fails on the second.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3)
            {
                if (load_list_param[0] >= list_min_max[0].Key)
                {
                    if (load_list_param[0] <= list_min_max[0].Value)
                    {
                        if (load_list_param[1] >= list_min_max[1].Key)
                        {
                            if (load_list_param[1] <= list_min_max[1].Value)
                            {
                                if (load_list_param[2] >= list_min_max[2].Key)
                                {
                                    if (load_list_param[2] <= list_min_max[2].Value)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Cached values for one bar, in k_value, d_value and j_value; point is not assigned
        /// anywhere in this pack.
        /// </summary>
        public class boll_item_data
        {
            public double k_value;
            public double d_value;
            public double j_value;
            public candle_point point;
        }
    }
}
