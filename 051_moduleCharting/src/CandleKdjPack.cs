/*
 * Computes the KDJ indicator from close, high and low bar values and draws it as three line series
 * (K, D, J) on a secondary chart canvas. ReCalculateDicData runs the SDK kdj formula over the
 * supplied bars and caches one result per timestamp in kdj_dic. GetSeriesData, UpdateTitleData and
 * summary_from_position all read that cache, so recalculation must run before any of them can find
 * values. GetSeriesData draws the visible window given by the shared candle_info and sets the axis
 * ranges. The title and summary methods compare a bar with the one before it to choose up or down
 * marks, and is_param_correct checks the three periods against list_min_max.
 */
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Weldalio.Core;

namespace Module.Charting
{
    public class CandleKdjPack : CandleBasePack
    {
        readonly List<Field> pre_request_fields = new List<Field> { QuoteFields.close };
        /// <summary>
        /// Bar fields that get_need_request_data_ids hands back: close, high and low, the three
        /// inputs that ReCalculateDicData reads from each bar.
        /// </summary>
        readonly List<Field> request_fields = new List<Field> { QuoteFields.close, QuoteFields.high, QuoteFields.low };
        readonly List<Field> subscription_fields = new List<Field> { QuoteFields.latest };
        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get
            {
                return "KDJ";
            }
        }
        public override string display_name
        {
            get
            {
                return "KDJ";
            }
        }
        polyline_series k_series = new polyline_series();
        polyline_series d_series = new polyline_series();
        polyline_series j_series = new polyline_series();

        /// <summary>
        /// Cache of computed K, D and J values keyed by bar time, kept sorted by time; filled by
        /// ReCalculateDicData and read by the drawing and summary methods.
        /// </summary>
        SortedDictionary<System.DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();
        /// <summary>
        /// Inclusive (min, max) bounds for the three parameters, in list_param order: the first
        /// period runs 1 to 100, the second and third run 2 to 40. is_param_correct checks against
        /// these bounds and get_list_min_max returns this same list.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>
        {
            new KeyValuePair<int, int>(1, 100),
            new KeyValuePair<int, int>(2, 40),
            new KeyValuePair<int, int>(2, 40),
        };

        /// <summary>
        /// Adds the three series to the canvas and registers them in list_series in K, D, J order;
        /// later code reaches them by index 0, 1 and 2, so this order must be kept. The axis, grid
        /// and series are all set to the MINOR family.
        /// </summary>
        public CandleKdjPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(k_series, true);
            parent_canvas.add_series(d_series, false);
            parent_canvas.add_series(j_series, false);

            k_series.name = "K";
            d_series.name = "D";
            j_series.name = "J";

            list_series.Add(k_series);
            list_series.Add(d_series);
            list_series.Add(j_series);

            k_series.series_pen = QuickPens.kdj_k;
            d_series.series_pen = QuickPens.kdj_d;
            j_series.series_pen = QuickPens.kdj_j;

            parent_canvas.axis_x.family = chart_family.MINOR;
            parent_canvas.grid_lines.family = chart_family.MINOR;
            k_series.family = chart_family.MINOR;
            d_series.family = chart_family.MINOR;
            j_series.family = chart_family.MINOR;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            // Redraws from the main series whenever the canvas is resized, but only while it is
            // visible, so hidden panes do no work.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(true,false,false);
                }
            };
        }

        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }

        public override void ClearReDraw()
        {
            // The chained assignment sets the data of all three series to null before the base
            // class redraw runs.
            k_series.series_data = d_series.series_data = j_series.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// Collects close, high and low for each time in sorted_time that dic contains, runs the
        /// KDJ formula with the current parameters, and rebuilds kdj_dic from the results.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> close_list = new List<double>();
            List<double> high_list = new List<double>();
            List<double> low_list = new List<double>();
            for (int i = 0; i < sorted_time.Count; ++i)
            {
                DateTime dt = sorted_time[i];
                if (dic.ContainsKey(dt))
                {
                    double close = dic[dt][QuoteFields.close].ValueAs<double>();
                    double high = dic[dt][QuoteFields.high].ValueAs<double>();
                    double low = dic[dt][QuoteFields.low].ValueAs<double>();
                    // A bar with no high or low falls back to its close for that value, so the bar
                    // still has a value and takes part in the range.
                    if (double.IsNaN(high))
                    {
                        high = close;
                    }
                    if (double.IsNaN(low))
                    {
                        low = close;
                    }
                    close_list.Add(close);
                    high_list.Add(high);
                    low_list.Add(low);
                }
            }
            var cts = close_list.ToArray();
            double[] k = new double[close_list.Count];
            double[] d = new double[close_list.Count];
            double[] j = new double[close_list.Count];

            // The SDK routine writes its results into the k, d and j arrays, which are sized to
            // the number of collected bars; list_param[0], [1] and [2] are the three periods, 9, 3
            // and 3 by default.
            Weldalio.Sdk.Misc.formulas.kdj(high_list.ToArray(), low_list.ToArray(), close_list.ToArray(), list_param[0], list_param[1], list_param[2], k, d, j);

            // The cache is cleared before it is refilled so that times from an earlier data set do
            // not remain.
            kdj_dic.Clear();
            for (int i = 0; i < close_list.Count; ++i)
            {
                // Result i is stored under the i-th entry of sorted_time.
                DateTime dt = sorted_time[i];
                kdj_item_data item_data = new kdj_item_data
                {
                    k_value = k[i],
                    d_value = d[i],
                    j_value = j[i]
                };
                kdj_dic[dt] = item_data;
            }
        }
        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }
        /// <summary>
        /// Builds the points for the visible window, widens the y range to fit them, and hands the
        /// data to the three series. It returns the time of the last drawn bar and writes the time
        /// of the bar before it into last_time_before.
        /// </summary>
        override public DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data k_series_data = new polyline_series_data();
            polyline_series_data d_series_data = new polyline_series_data();
            polyline_series_data j_series_data = new polyline_series_data();

            // The placeholder time 1/1/1 is returned when no visible bar has KDJ data.
            DateTime last_time = new DateTime(1, 1, 1);

            // Both bounds start at 0, so the y range always includes zero: visible values between
            // 20 and 80 give a range of 0 to 80, and a J of -15 lowers the minimum to -15.
            double min_value = 0.0f;
            double max_value = 0.0f;
            bool is_has_set_range = false;
            candle_info candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            // Walks show_count bars from the shared plot start index and stops at the end of
            // sorted_time; with a start of 95, a count of 10 and 100 times, i runs from 95 to 99.
            int show_count = visible_count(true);
            for (int i = candle_info.m_plot_start_index; i < candle_info.m_plot_start_index + show_count; i++)
            {
                if (i > sorted_time.Count - 1)
                    break;

                DateTime dt = sorted_time[i];
                if (kdj_dic.ContainsKey(dt))
                {
                    last_time = dt;
                    // The previous bar's time is clamped to index 0, so at the first bar it is
                    // that bar's own time.
                    last_time_before = sorted_time[(int)((i - 1) >= 0 ? (i - 1) : 0)];
                    kdj_item_data data = kdj_dic[dt];

                    // Points are added even when their values are NaN, so every visible bar keeps
                    // its x position; NaN values are kept out of the range checks below.
                    k_series_data.points.Add(new polyline_point(data.k_value, dt));
                    d_series_data.points.Add(new polyline_point(data.d_value, dt));
                    j_series_data.points.Add(new polyline_point(data.j_value, dt));

                    if (!double.IsNaN(data.k_value))
                    {
                        max_value = Math.Max(max_value, data.k_value);
                        min_value = Math.Min(min_value, data.k_value);
                        is_has_set_range = true;
                    }
                    if (!double.IsNaN(data.d_value))
                    {
                        max_value = Math.Max(max_value, data.d_value);
                        min_value = Math.Min(min_value, data.d_value);
                        is_has_set_range = true;
                    }
                    if (!double.IsNaN(data.j_value))
                    {
                        max_value = Math.Max(max_value, data.j_value);
                        min_value = Math.Min(min_value, data.j_value);
                        is_has_set_range = true;
                    }
                    if (!double.IsNaN(data.extra_value))
                    {
                        max_value = Math.Max(max_value, data.extra_value);
                        min_value = Math.Min(min_value, data.extra_value);
                        is_has_set_range = true;
                    }
                }
            }
            // Stick width and spacing come from the shared candle_info, so the indicator's bars
            // line up with the main chart.
            k_series_data.stick_interval = k_series_data.stick_interval = d_series_data.stick_interval = j_series_data.stick_interval = candle_info.interval_width;
            k_series_data.stick_width = k_series_data.stick_width = d_series_data.stick_width = j_series_data.stick_width = candle_info.point_width;

            parent_canvas.axis_x.stick_interval = candle_info.interval_width;
            parent_canvas.axis_x.stick_width = candle_info.point_width;
            parent_canvas.grid_lines.stick_interval = candle_info.interval_width;
            parent_canvas.grid_lines.stick_width = candle_info.point_width;

            // The x axis is split into 8 equal parts and the y axis and grid into get_y_ratios
            // parts; both y axes get a base value of 0.
            uint y_ratios = get_y_ratios();
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // The y range is reset only when at least one visible value was a number; if every
            // value was NaN, the axes keep their previous range.
            if (is_has_set_range)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(min_value, max_value);
                parent_canvas.axis_ya.set_single_range(min_value, max_value);
            }

            // The pens are read again from list_series before the data is assigned.
            k_series.series_pen = list_series[0].series_pen;
            d_series.series_pen = list_series[1].series_pen;
            j_series.series_pen = list_series[2].series_pen;

            k_series.series_data = k_series_data;
            d_series.series_data = d_series_data;
            j_series.series_data = j_series_data;
            return last_time;
        }

        /// <summary>
        /// Fills the title bar for the selected bar, but only when both the selected time and the
        /// time before it are in the cache. Each value gets an UP or DOWN mark from comparing it
        /// with the previous bar.
        /// </summary>
        override public void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (kdj_dic.Any())
            {
                DateTime the_time = select_time;
                kdj_item_data item = null;

                double k_value = 0;
                double d_value = 0;
                double j_value = 0;
                if (kdj_dic.TryGetValue(the_time, out item) && kdj_dic.TryGetValue(select_before_date, out item))
                {
                    k_value = kdj_dic[the_time].k_value;
                    d_value = kdj_dic[the_time].d_value;
                    j_value = kdj_dic[the_time].j_value;
                    double last_k_value = kdj_dic[select_before_date].k_value;
                    double last_d_value = kdj_dic[select_before_date].d_value;
                    double last_j_value = kdj_dic[select_before_date].j_value;

                    SeriesMark k_mark = SeriesMark.NULL;
                    // Equal values, or a NaN on either side, leave the mark as NULL, because every
                    // comparison with NaN is false; a K of 55.2 after 50.1 gives UP.
                    if (k_value > last_k_value)
                    {
                        k_mark = SeriesMark.UP;
                    }
                    else if (k_value < last_k_value)
                    {
                        k_mark = SeriesMark.DOWN;
                    }
                    SeriesMark d_mark = SeriesMark.NULL;
                    if (d_value > last_d_value)
                    {
                        d_mark = SeriesMark.UP;
                    }
                    else if (d_value < last_d_value)
                    {
                        d_mark = SeriesMark.DOWN;
                    }
                    SeriesMark j_mark = SeriesMark.NULL;
                    if (j_value > last_j_value)
                    {
                        j_mark = SeriesMark.UP;
                    }
                    else if (j_value < last_j_value)
                    {
                        j_mark = SeriesMark.DOWN;
                    }

                    List<summary_value> summarys = new List<summary_value>();
                    // The header shows the current periods, such as "KDJ(9,3,3)"; then each series
                    // whose is_show flag is set adds its value with two decimals, and a NaN value
                    // is shown as "0.00".
                    summarys.Add(new summary_value("KDJ(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")", "Brush.SecurityName", SeriesMark.NULL, "", "", false));
                    if (list_series[0].is_show)
                    {
                        summarys.Add(new summary_value("K:" + (double.IsNaN(kdj_dic[the_time].k_value) ? "0.00" : kdj_dic[the_time].k_value.ToString("F2")), "kdj.k", k_mark, k_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[1].is_show)
                    {
                        summarys.Add(new summary_value("D:" + (double.IsNaN(kdj_dic[the_time].d_value) ? "0.00" : kdj_dic[the_time].d_value.ToString("F2")), "kdj.d", d_mark, d_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[2].is_show)
                    {
                        summarys.Add(new summary_value("J:" + (double.IsNaN(kdj_dic[the_time].j_value) ? "0.00" : kdj_dic[the_time].j_value.ToString("F2")), "kdj.j", j_mark, j_series.series_pen.Brush.ToString(), "", false));
                    }
                    parent_chart_Widget.FillTitleBarContent(summarys, GetType(), null);
                }
            }
        }

        /// <summary>
        /// Builds the same entries as UpdateTitleData, but as label and value pairs for a given
        /// position, with the label as the key. It returns an empty list when either time is
        /// missing from the cache.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> ll = new List<KeyValuePair<string, summary_value>>();

                double k_value = kdj_dic[date_time].k_value;
                double last_k_value = kdj_dic[before_time].k_value;
                SeriesMark k_mark = SeriesMark.NULL;
                if (k_value > last_k_value)
                {
                    k_mark = SeriesMark.UP;
                }
                else if (k_value < last_k_value)
                {
                    k_mark = SeriesMark.DOWN;
                }
                double d_value = kdj_dic[date_time].d_value;
                double last_d_value = kdj_dic[before_time].d_value;
                SeriesMark d_mark = SeriesMark.NULL;
                if (d_value > last_d_value)
                {
                    d_mark = SeriesMark.UP;
                }
                else if (d_value < last_d_value)
                {
                    d_mark = SeriesMark.DOWN;
                }
                double j_value = kdj_dic[date_time].j_value;
                double last_j_value = kdj_dic[before_time].j_value;
                SeriesMark j_mark = SeriesMark.NULL;
                if (j_value > last_j_value)
                {
                    j_mark = SeriesMark.UP;
                }
                else if (j_value < last_j_value)
                {
                    j_mark = SeriesMark.DOWN;
                }

                ll.Add(new KeyValuePair<string, summary_value>("KDJ(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")", new summary_value("", "Brush.SecurityName", SeriesMark.NULL, "", "", false)));
                if (list_series[0].is_show)
                {
                    ll.Add(new KeyValuePair<string, summary_value>("K:", new summary_value(double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2"), "kdj.k", k_mark, k_series.series_pen.Brush.ToString(), "", false)));
                }
                if (list_series[1].is_show)
                {
                    ll.Add(new KeyValuePair<string, summary_value>("D:", new summary_value(double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2"), "kdj.d", d_mark, d_series.series_pen.Brush.ToString(), "", false)));
                }
                if (list_series[2].is_show)
                {
                    ll.Add(new KeyValuePair<string, summary_value>("J:", new summary_value(double.IsNaN(kdj_dic[date_time].j_value) ? "0.00" : kdj_dic[date_time].j_value.ToString("F2"), "kdj.j", j_mark, j_series.series_pen.Brush.ToString(), "", false)));
                }
                return ll;
            }

            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// The K series is the one used as the reference for moving to the first point.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, k_series);
        }

        /// <summary>
        /// Default periods in list_param order: 9 for the first, 3 for the second and 3 for the
        /// third.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int>
            {
                9,
                3,
                3
            };
        }

        /// <summary>
        /// One default entry for each series, in K, D, J order.
        /// </summary>
        public override List<int> get_default_show()
        {
            return new List<int>
            {
                1,
                1,
                1,
            };
        }

        /// <summary>
        /// Default colour entries for the three series, in K, D, J order.
        /// </summary>
        public override List<string> get_default_color()
        {
            return new List<string>
            {
                "7",
                "6",
                "13",
            };
        }

        public override List<string> get_left_param_name()
        {
            // Labels for the three parameters, in list_param order; the second and third labels
            // are the same string.
            return new List<string>(){ "计算周期", "移动平均周期","移动平均周期" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>
        /// Accepts a parameter list only if it has exactly three entries and each one lies inside
        /// its inclusive list_min_max bounds. For example {9,3,3} passes, {9,1,3} fails because 1
        /// is below the minimum of 2, and a list of two entries fails at once.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                    {
                        if (load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
