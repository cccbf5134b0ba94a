/*
 * Draws the three-line KDJ oscillator in a chart pane under the candles. ReCalculateDicData
 * derives K, D and J for every bar from close, high and low and caches them by bar time in
 * kdj_dic. GetSeriesData copies the cached values for the group's visible window into the three
 * polyline series and sets the Y range. UpdateTitleData and summary_from_position compare the
 * selected bar with the bar before it to build labelled values with up, down or no-change marks.
 * The drawing and label methods read only the cache, so ReCalculateDicData has to run first.
 */
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    public class CandleKdjPack : CandleBasePack
    {
        private readonly List<QuoteField> pre_request_fields = new() { QuoteFields.close };
        /// <summary>
        /// All three price fields are required because ReCalculateDicData reads close, high and low
        /// for every bar; this same list is what get_need_request_data_ids returns.
        /// </summary>
        private readonly List<QuoteField> request_fields = new() { QuoteFields.close, QuoteFields.high, QuoteFields.low };
        private readonly List<QuoteField> subscription_fields = new() { QuoteFields.latest };
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        /// <summary>
        /// The empty setter ignores assignments, so the name stays "KDJ".
        /// </summary>
        public override string pack_name { get => "KDJ"; set { } }
        public override string display_name { get => "KDJ"; set { } }
        /// <summary>
        /// Three output lines; elsewhere they are reached through list_series by index, so their
        /// order there is fixed.
        /// </summary>
        private polyline_series k_series = new();
        private polyline_series d_series = new();
        private polyline_series j_series = new();
        /// <summary>
        /// K, D and J values for each bar, keyed and sorted by bar time.
        /// </summary>
        private SortedDictionary<DateTime, kdj_item_data> kdj_dic = new();
        /// <summary>
        /// Inclusive bounds for list_param in order: the period may be 1 to 100, and each
        /// moving-average period 2 to 40.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new(1, 100), new(2, 40), new(2, 40) };

        public CandleKdjPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(k_series, true);
            parent_canvas.add_series(d_series, false);
            parent_canvas.add_series(j_series, false);

            k_series.name = "K";
            d_series.name = "D";
            j_series.name = "J";

            // list_series[0], [1] and [2] must stay K, D and J, since pens and is_show flags are
            // looked up by these indexes.
            list_series.Add(k_series);
            list_series.Add(d_series);
            list_series.Add(j_series);

            this.parent_canvas.axis_x.family = chart_family.instrument;
            this.parent_canvas.grid_lines.family = chart_family.instrument;

            k_series.family = chart_family.instrument;
            d_series.family = chart_family.instrument;
            j_series.family = chart_family.instrument;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // Rebuilds from the main series after a resize, but only when a resize redraw is
            // wanted and the canvas is visible.
            this.parent_canvas.SizeChanged += (sender, e) =>
            {
                if (IsNeedReSize && parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(Security, false, true);
                }
            };
        }

        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            k_series.DoThemeColorChanged();
            d_series.DoThemeColorChanged();
            j_series.DoThemeColorChanged();
        }

        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }

        public override void ClearReDraw()
        {
            // All three lines lose their data first, so nothing is drawn for them until
            // GetSeriesData runs again.
            k_series.series_data = null;
            d_series.series_data = null;
            j_series.series_data = null;
            base.ClearReDraw();
        }

        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)  //重算K线之外的其他序列数据
        {
            List<double> close = new();
            List<double> high = new();
            List<double> low = new();
            // Only bars present in dic are collected, keeping sorted_time order; bars without
            // quotes add nothing.
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime time_key = sorted_time[i];
                if (dic.ContainsKey(time_key))
                {
                    double temp_close = dic[time_key][QuoteFields.close].ValueAsDouble();
                    double temp_high = dic[time_key][QuoteFields.high].ValueAsDouble();
                    double temp_low = dic[time_key][QuoteFields.low].ValueAsDouble();
                    // A NaN high or low is replaced by the close. For example, close 20, high NaN,
                    // low 19 is used as high 20, low 19.
                    if (double.IsNaN(temp_high))
                    {
                        temp_high = temp_close;
                    }
                    if (double.IsNaN(temp_low))
                    {
                        temp_low = temp_close;
                    }
                    close.Add(temp_close);
                    high.Add(temp_high);
                    low.Add(temp_low);
                }
            }
            double[] close_array = close.ToArray();
            double[] k_values = new double[close.Count];
            double[] d_values = new double[close.Count];
            double[] j_values = new double[close.Count];
            // The period and the two moving-average periods come from list_param, 9, 3, 3 by
            // default; the k, d and j arrays receive one value for each collected bar.
            formulas.kdj(high.ToArray(), low.ToArray(), close_array, list_param[0], list_param[1], list_param[2], k_values, d_values, j_values);
            // Clearing before refilling means a changed parameter or reloaded data never leaves
            // older values behind.
            kdj_dic.Clear();
            // Value i goes under sorted_time[i], and all three of K, D and J are stored.
            for (int i = 0; i < close.Count; i++)
            {
                DateTime time_key = sorted_time[i];
                kdj_item_data old_item = new()
                {
                    k_value = k_values[i],
                    d_value = d_values[i],
                    j_value = j_values[i],
                };
                kdj_dic[time_key] = old_item;
            }
        }

        public override List<DateTime> GetListDateTime()
        {

            return kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// Covers the group's visible window of visible_count(true) bars from m_plot_start_index.
        /// It returns the last cached bar time reached, or 1/1/0001 if none, and writes the bar
        /// before it into last_time_before, clamped to sorted_time[0].
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data k_data = new();
            polyline_series_data d_data = new();
            polyline_series_data j_data = new();

            DateTime first_time = new(1, 1, 1);

            // Starting both bounds at zero forces zero into the Y range. For example, J running
            // from -12 to 108 gives -12 to 108, while values from 30 to 70 give 0 to 70.
            double display_min_value = 0d;
            double display_max_value = 0d;
            bool have_value = false;

            candle_info temp_candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int rsi_visible_count = visible_count(true);
            for (int i = temp_candle_info.m_plot_start_index; i < temp_candle_info.m_plot_start_index + rsi_visible_count; i++)
            {
                // The walk stops at the end of sorted_time; negative indexes, before the first
                // bar, are passed over.
                if (i > sorted_time.Count - 1)
                {
                    break;
                }
                if (i < 0)
                {
                    continue;
                }
                DateTime time_key = sorted_time[i];
                if (kdj_dic.ContainsKey(time_key))
                {
                    // Assigned on every match, so it ends as the latest plotted bar time.
                    first_time = time_key;
                    last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                    kdj_item_data item_data = kdj_dic[time_key];
                    k_data.points.Add(new polyline_point(item_data.k_value, time_key));
                    d_data.points.Add(new polyline_point(item_data.d_value, time_key));
                    // Points are added even when NaN; NaN only stays out of the min and max below.
                    j_data.points.Add(new polyline_point(item_data.j_value, time_key));

                    if (!double.IsNaN(item_data.k_value))
                    {
                        display_max_value = Math.Max(display_max_value, item_data.k_value);
                        display_min_value = Math.Min(display_min_value, item_data.k_value);
                        have_value = true;
                    }
                    if (!double.IsNaN(item_data.d_value))
                    {
                        display_max_value = Math.Max(display_max_value, item_data.d_value);
                        display_min_value = Math.Min(display_min_value, item_data.d_value);
                        have_value = true;
                    }
                    if (!double.IsNaN(item_data.j_value))
                    {
                        display_max_value = Math.Max(display_max_value, item_data.j_value);
                        display_min_value = Math.Min(display_min_value, item_data.j_value);
                        have_value = true;
                    }
                    if (!double.IsNaN(item_data.extra_value))
                    {
                        display_max_value = Math.Max(display_max_value, item_data.extra_value);
                        display_min_value = Math.Min(display_min_value, item_data.extra_value);
                        have_value = true;
                    }
                }
            }
            // The candle group's spacing is applied to all three lines and to the X axis and grid,
            // so the lines line up with the candles.
            k_data.stick_interval = d_data.stick_interval = j_data.stick_interval = temp_candle_info.interval_width;
            k_data.stick_width = d_data.stick_width = j_data.stick_width = temp_candle_info.point_width;

            parent_canvas.axis_x.stick_interval = temp_candle_info.interval_width;
            parent_canvas.axis_x.stick_width = temp_candle_info.point_width;
            parent_canvas.grid_lines.stick_interval = temp_candle_info.interval_width;
            parent_canvas.grid_lines.stick_width = temp_candle_info.point_width;

            uint y_ratio = get_y_ratios();
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;
            // The X axis gets 8 equal divisions and the X grid 1; the Y axis and grid share the
            // division count from get_y_ratios.
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratio);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratio);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            // If no finite value is visible, the Y axes keep their previous range.
            if (have_value)
            {
                parent_canvas.axis_x.clear();
                parent_canvas.axis_y.set_single_range(display_min_value, display_max_value);
                parent_canvas.axis_ya.set_single_range(display_min_value, display_max_value);
            }

            k_series.series_pen = list_series[0].series_pen;
            d_series.series_pen = list_series[1].series_pen;
            j_series.series_pen = list_series[2].series_pen;

            k_series.series_data = k_data;
            d_series.series_data = d_data;
            j_series.series_data = j_data;

            return first_time;
        }

        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (kdj_dic.Any())
            {
                DateTime time_key = select_time;
                kdj_item_data old_item = null!;
                double k_data = 0;
                double d_data = 0;
                double j_data = 0;
                // Both the selected time and the time before it must be cached, or the title is
                // not refreshed; the out value itself is discarded.
                if (kdj_dic.TryGetValue(time_key, out old_item) && kdj_dic.TryGetValue(select_before_date, out old_item))
                {
                    k_data = kdj_dic[time_key].k_value;
                    d_data = kdj_dic[time_key].d_value;
                    j_data = kdj_dic[time_key].j_value;
                    double pre_k_data = kdj_dic[select_before_date].k_value;
                    double pre_d_data = kdj_dic[select_before_date].d_value;
                    double pre_j_data = kdj_dic[select_before_date].j_value;

                    // The mark is Up when the value rose, Down when it fell and None when it is
                    // equal. Any comparison with NaN is false, so a NaN on either side also gives
                    // None. For example, K 55.20 after 50.10 gives Up.
                    SeriesMark k_changed_flag = SeriesMark.None;
                    if (k_data > pre_k_data)
                    {
                        k_changed_flag = SeriesMark.Up;
                    }
                    else if (k_data < pre_k_data)
                    {
                        k_changed_flag = SeriesMark.Down;
                    }
                    SeriesMark d_changed_flag = SeriesMark.None;
                    if (d_data > pre_d_data)
                    {
                        d_changed_flag = SeriesMark.Up;
                    }
                    else if (d_data < pre_d_data)
                    {
                        d_changed_flag = SeriesMark.Down;
                    }
                    SeriesMark j_changed_flag = SeriesMark.None;
                    if (j_data > pre_j_data)
                    {
                        j_changed_flag = SeriesMark.Up;
                    }
                    else if (j_data < pre_j_data)
                    {
                        j_changed_flag = SeriesMark.Down;
                    }

                    List<summary_value> list_value = new();
                    // All three parameters are listed, giving "KDJ(9,3,3)" for the defaults.
                    list_value.Add(new summary_value("KDJ(" + list_param[0] + "," + list_param[1] + "," + list_param[2] + ")", BrushKeys.Gray8));
                    if (list_series[0].is_show)
                    {
                        // Values are shown with two decimals, and NaN shows as "0.00"; lines whose
                        // is_show is off get no entry.
                        list_value.Add(new summary_value("K:" + (double.IsNaN(kdj_dic[time_key].k_value) ? "0.00" : kdj_dic[time_key].k_value.ToString("F2")), "kdj.k", k_changed_flag, k_series.series_pen.Brush!.ToString()!));
                    }
                    if (list_series[1].is_show)
                    {
                        list_value.Add(new summary_value("D:" + (double.IsNaN(kdj_dic[time_key].d_value) ? "0.00" : kdj_dic[time_key].d_value.ToString("F2")), "kdj.d", d_changed_flag, d_series.series_pen.Brush!.ToString()!));
                    }
                    if (list_series[2].is_show)
                    {
                        list_value.Add(new summary_value("J:" + (double.IsNaN(kdj_dic[time_key].j_value) ? "0.00" : kdj_dic[time_key].j_value.ToString("F2")), "kdj.j", j_changed_flag, j_series.series_pen.Brush!.ToString()!));
                    }
                    parent_chart_Widget.FillTitleBarContent(list_value, GetType());
                }
            }
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            // Returns an empty list when either time is missing from the cache. Otherwise it
            // returns label and value pairs using the same marks and two-decimal format as the
            // title.
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> list_value = new();
                double k_data = kdj_dic[date_time].k_value;
                double pre_k_data = kdj_dic[before_time].k_value;
                SeriesMark k_changed_flag = SeriesMark.None;
                // The same rule as the title applies: greater gives Up, smaller gives Down, and
                // equal or NaN gives None.
                if (k_data > pre_k_data)
                {
                    k_changed_flag = SeriesMark.Up;
                }
                else if (k_data < pre_k_data)
                {
                    k_changed_flag = SeriesMark.Down;
                }

                double d_data = kdj_dic[date_time].d_value;
                double pre_d_data = kdj_dic[before_time].d_value;

                SeriesMark d_changed_flag = SeriesMark.None;
                if (d_data > pre_d_data)
                {
                    d_changed_flag = SeriesMark.Up;
                }
                else if (d_data < pre_d_data)
                {
                    d_changed_flag = SeriesMark.Down;
                }


                double j_data = kdj_dic[date_time].j_value;
                double pre_j_data = kdj_dic[before_time].j_value;

                SeriesMark j_changed_flag = SeriesMark.None;
                if (j_data > pre_j_data)
                {
                    j_changed_flag = SeriesMark.Up;
                }
                else if (j_data < pre_j_data)
                {
                    j_changed_flag = SeriesMark.Down;
                }

                // The first pair is the parameter header with an empty value string.
                list_value.Add(new KeyValuePair<string, summary_value>("KDJ(" + list_param[0] + "," + list_param[1] + "," + list_param[2] + ")", new summary_value("", BrushKeys.Gray8)));
                if (list_series[0].is_show)
                {
                    list_value.Add(new KeyValuePair<string, summary_value>("K:", new summary_value(double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2"), "kdj.k", k_changed_flag, k_series.series_pen.Brush!.ToString()!)));
                }
                if (list_series[1].is_show)
                {
                    list_value.Add(new KeyValuePair<string, summary_value>("D:", new summary_value(double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2"), "kdj.d", d_changed_flag, d_series.series_pen.Brush!.ToString()!)));
                }
                if (list_series[2].is_show)
                {
                    list_value.Add(new KeyValuePair<string, summary_value>("J:", new summary_value(double.IsNaN(kdj_dic[date_time].j_value) ? "0.00" : kdj_dic[date_time].j_value.ToString("F2"), "kdj.j", j_changed_flag, j_series.series_pen.Brush!.ToString()!)));
                }
                return list_value;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        public override void move_to_first_point(bool is_first)
        {
            // The K line is used as the reference series for moving to the first point.
            move_to_first_point(is_first, k_series);
        }

        /// <summary>
        /// The defaults 9, 3, 3 satisfy list_min_max, so is_param_correct accepts them.
        /// </summary>
        public override List<int> get_default_param() { return new List<int>() { 9, 3, 3 }; }
        public override List<int> get_default_show() { return new List<int>() { 1, 1, 1 }; }
        public override List<string> get_default_color() { return new List<string>() { "4", "10", "19" }; }
        public override List<string> get_left_param_name() { return new List<string>() { "计算周期", "移动平均周期", "移动平均周期" }; }
        public override List<KeyValuePair<int, int>> get_list_min_max() { return list_min_max; }

        /// <summary>
        /// Accepts only exactly three values, each within its inclusive range. {9,3,3} passes;
        /// {0,3,3} fails because 0 is below 1; {9,3,41} fails because 41 is above 40; a list of two
        /// values always fails.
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
