/*
 * Turns close, high and low quote rows into two W&R lines and draws them as polylines on a chart
 * canvas, with title-bar and hover summaries. ReCalculateDicData passes the rows to formulas.wr
 * with the two periods from list_param and stores both outputs per bar time in kdj_dic.
 * GetSeriesData then reads the visible window described by candle_info for this group manager id,
 * builds the polyline points and sets the axis layout and y range. UpdateTitleData and
 * summary_from_position compare a selected bar with an earlier one to add up/down marks. Each of
 * these reads kdj_dic, so they show nothing useful until ReCalculateDicData has run, and
 * ClearDataCache empties it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using System.Windows.Input;
using Weldalio.Core;

namespace Module.Charting
{
    public class CandleWrPack : CandleBasePack
    {
        /// <summary>
        /// Returns the request_fields instance itself rather than a copy, so every call hands out
        /// the same list.
        /// </summary>
        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get
            {
                return "WR";
            }
        }

        public override string display_name
        {
            get
            {
                return "W&R";
            }
        }

        private readonly List<Field> pre_request_fields = new List<Field> { QuoteFields.close, QuoteFields.high, QuoteFields.low };
        private readonly List<Field> request_fields = new List<Field> { QuoteFields.close, QuoteFields.high, QuoteFields.low };
        private readonly List<Field> subscription_fields = new List<Field> { QuoteFields.latest };

        private polyline_series wr1_series = new polyline_series();
        private polyline_series wr2_series = new polyline_series();

        /// <summary>
        /// Keyed by bar time: k_value holds the first formulas.wr output (period list_param[0]) and
        /// d_value the second (period list_param[1]). ReCalculateDicData rebuilds it wholesale.
        /// </summary>
        private SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

        /// <summary>
        /// Inclusive allowed range for each of the two periods, 2 to 100, in the same order as
        /// list_param; is_param_correct checks against it.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>()
                {
                    new KeyValuePair<int, int>(2,100),
                    new KeyValuePair<int, int>(2,100),
                };

        /// <summary>
        /// Adds WR1 and then WR2 to list_series, so index 0 is WR1 and index 1 is WR2; the show
        /// flags and period labels in the summary methods rely on that order.
        /// </summary>
        public CandleWrPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(wr1_series);
            parent_canvas.add_series(wr2_series, false);

            wr1_series.name = "WR1";
            wr2_series.name = "WR2";

            list_series.Add(wr1_series);
            list_series.Add(wr2_series);

            wr1_series.series_pen = QuickPens.vr_a;
            wr2_series.series_pen = QuickPens.kdj_k;

            parent_canvas.axis_x.family = chart_family.trend;
            parent_canvas.grid_lines.family = chart_family.trend;

            wr1_series.family = chart_family.trend;
            wr2_series.family = chart_family.trend;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // Recomputes the series only while the canvas is visible, so resizing a hidden chart
            // does no drawing work.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(true, false, false);
                }
            };

        }

        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }

        public override void ClearReDraw()
        {
            // Drops both series' point data before the base class clears, so stale lines are not
            // drawn again.
            wr1_series.series_data = wr2_series.series_data = null;
            base.ClearReDraw();
        }

        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> list_close_row = new List<double>();
            List<double> list_high_row = new List<double>();
            List<double> list_low_row = new List<double>();

            // Times absent from dic produce no row, so the row lists can be shorter than
            // sorted_time. Any time that is present must carry close, high and low entries, or the
            // dictionary indexers throw KeyNotFoundException.
            for (int i = 0; i < sorted_time.Count; ++i)
            {
                DateTime date_time = sorted_time[i];

                if (dic.ContainsKey(date_time))
                {
                    double close = dic[date_time][QuoteFields.close].ValueAs<double>();
                    double high = dic[date_time][QuoteFields.high].ValueAs<double>();
                    double low = dic[date_time][QuoteFields.low].ValueAs<double>();
                    list_close_row.Add(close);
                    list_high_row.Add(high);
                    list_low_row.Add(low);
                }
            }

            // Output buffers are sized to the row count and filled in place by formulas.wr.
            var wr_k = new double[list_close_row.Count];
            var wr_d = new double[list_close_row.Count];

            formulas.wr(list_close_row.ToArray(), list_high_row.ToArray(), list_low_row.ToArray(), wr_k, wr_d, list_param[0], list_param[1]);

            // Cleared before refilling so that entries for times no longer in the input do not
            // survive.
            this.kdj_dic.Clear();

            for (int i = 0; i < list_close_row.Count; i++)
            {
                DateTime date_time = sorted_time[i];

                kdj_item_data kdj_data = new kdj_item_data
                {
                    k_value = wr_k[i],
                    d_value = wr_d[i]
                };

                this.kdj_dic[date_time] = kdj_data;
            }
        }

        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// Example of the window: with m_plot_start_index 95, visible_count 10 and 100 times, i
        /// runs 95 to 99 and then breaks. The return value is the time of the last bar in the
        /// window that has data, or 1/1/0001 if none does. last_time_before ends as the time just
        /// before that bar, clamped to index 0.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            polyline_series_data k_curve_data = new polyline_series_data();
            polyline_series_data d_curve_data = new polyline_series_data();

            DateTime first_k_time = new DateTime(1, 1, 1);

            // The range starts at 0 to 80 and only widens, so the axis always spans at least that
            // band. For example, values between -90 and -20 give a range of -90 to 80.
            double min_value = 0;
            double max_value = 80;
            bool bHaveValue = false;
            candle_info info = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            int visible_count = base.visible_count(true);
            for (int i = info.m_plot_start_index; i < info.m_plot_start_index + visible_count; i++)
            {
                if (i > sorted_time.Count - 1)
                    break;

                DateTime current_time = sorted_time[i];
                if (kdj_dic.ContainsKey(current_time))
                {
                    first_k_time = current_time;
                    int before_index_time = i - 1;
                    if (before_index_time < 0)
                        before_index_time = 0;
                    last_time_before = sorted_time[before_index_time];
                    kdj_item_data kdj_data = kdj_dic[current_time];

                    k_curve_data.points.Add(new polyline_point(kdj_data.k_value, current_time));
                    d_curve_data.points.Add(new polyline_point(kdj_data.d_value, current_time));

                    // NaN points are still added to the curves but are kept out of the range;
                    // bHaveValue records whether any real value was seen.
                    if (!double.IsNaN(kdj_data.k_value))
                    {
                        max_value = Math.Max(max_value, kdj_data.k_value);
                        min_value = Math.Min(min_value, kdj_data.k_value);
                        bHaveValue = true;
                    }

                    if (!double.IsNaN(kdj_data.d_value))
                    {
                        max_value = Math.Max(max_value, kdj_data.d_value);
                        min_value = Math.Min(min_value, kdj_data.d_value);
                        bHaveValue = true;
                    }
                }
            }

            k_curve_data.stick_interval = d_curve_data.stick_interval = info.interval_width;
            k_curve_data.stick_width = d_curve_data.stick_width = info.point_width;

            parent_canvas.axis_x.stick_interval = info.interval_width;
            parent_canvas.axis_x.stick_width = info.point_width;
            parent_canvas.grid_lines.stick_interval = info.interval_width;
            parent_canvas.grid_lines.stick_width = info.point_width;
           
            // The y label count comes from get_y_ratios; the x axis is split into 8 equal parts
            // and the vertical grid into a single part.
            uint y_lable_count = get_y_ratios();

            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;

            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(y_lable_count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_lable_count);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            
            // With no real value in the window, the y axes keep whatever range they had before.
            if (bHaveValue)
            {
                parent_canvas.axis_y.set_single_range(min_value, max_value);
                parent_canvas.axis_ya.set_single_range(min_value, max_value);
            }
            
            wr1_series.series_pen = list_series[0].series_pen;
            wr2_series.series_pen = list_series[1].series_pen;

            // The x axis is cleared before the new curve data is assigned.
            parent_canvas.axis_x.clear();
            wr1_series.series_data = k_curve_data;
            wr2_series.series_data = d_curve_data;

            return first_k_time;
        }

        /// <summary>
        /// Updates the title bar only when both select_time and select_before_date are in kdj_dic;
        /// otherwise the existing title is left as it is.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (kdj_dic.Any())
            {
                DateTime target_time = select_time;
                kdj_item_data kdj_data = null;
                double wr_k = 0;
                double wr_d = 0;
                // Both lookups must succeed. kdj_data is overwritten by the second call and not
                // used; values are read again through the indexer.
                if (kdj_dic.TryGetValue(target_time, out kdj_data) && kdj_dic.TryGetValue(select_before_date, out kdj_data))
                {
                    wr_k = kdj_dic[target_time].k_value;
                    wr_d = kdj_dic[target_time].d_value;

                    double wr_before_k = kdj_dic[select_before_date].k_value;
                    double wr_before_d = kdj_dic[select_before_date].d_value;

                    SeriesMark wr_k_mark = SeriesMark.none;
                    // A comparison involving NaN is false, so a NaN on either side leaves the mark
                    // as none.
                    if (wr_k > wr_before_k) wr_k_mark = SeriesMark.up;
                    else if (wr_k < wr_before_k) wr_k_mark = SeriesMark.down;

                    SeriesMark wr_d_mark = SeriesMark.none;
                    if (wr_d > wr_before_d) wr_d_mark = SeriesMark.up;
                    else if (wr_d < wr_before_d) wr_d_mark = SeriesMark.down;

                    List<summary_value> summary_data = new List<summary_value>();

                    // With the default periods this header reads "W&R(6,10)".
                    summary_data.Add(new summary_value("W&R(" + list_param[0].ToString() + "," + list_param[1] .ToString()+ ")", "Brush.SecurityName", SeriesMark.none, "", "", false));

                    if (list_series[0].is_show)
                    {
                        // NaN values are shown as "0.00" rather than "NaN".
                        summary_data.Add(new summary_value("WR" + list_param[0] + ":" + (double.IsNaN(wr_k) ? "0.00" : wr_k.ToString("F2")), "vr.a", wr_k_mark, this.wr1_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[1].is_show)
                    {
                        summary_data.Add(new summary_value("WR" + list_param[1] + ":" + (double.IsNaN(wr_d) ? "0.00" : wr_d.ToString("F2")), "kdj.k", wr_d_mark, this.wr2_series.series_pen.Brush.ToString(), "", false));
                    }
                    
                    this.parent_chart_Widget.FillTitleBarContent(summary_data, this.GetType());
                }
            }
        }

        /// <summary>
        /// Builds the same entries as UpdateTitleData, but as label/value pairs with the number in
        /// the value. Returns an empty list when either time is missing from kdj_dic.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> ret = new List<KeyValuePair<string, summary_value>>();

                double wr_k = kdj_dic[date_time].k_value;
                double wr_before_k = kdj_dic[before_time].k_value;
                SeriesMark wr_k_mark = SeriesMark.none;
                if (wr_k > wr_before_k) wr_k_mark = SeriesMark.up;
                else if (wr_k < wr_before_k) wr_k_mark = SeriesMark.down;

                double wr_d = kdj_dic[date_time].d_value;
                double wr_before_d = kdj_dic[before_time].d_value;
                SeriesMark wr_d_mark = SeriesMark.none;
                if (wr_d > wr_before_d) wr_d_mark = SeriesMark.up;
                else if (wr_d < wr_before_d) wr_d_mark = SeriesMark.down;

                ret.Add(new KeyValuePair<string, summary_value>("W&R(" + list_param[0].ToString() + "," + list_param[1].ToString() + ")", new summary_value("", "Brush.SecurityName", SeriesMark.none, "", "")));
                if (list_series[0].is_show)
                {
                    ret.Add(new KeyValuePair<string, summary_value>("WR" + list_param[0] + ":", new summary_value((double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2")), "vr.a", wr_k_mark, this.wr1_series.series_pen.Brush.ToString(), "")));
                }
                if (list_series[1].is_show)
                {
                    ret.Add(new KeyValuePair<string, summary_value>("WR" + list_param[1] + ":", new summary_value((double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2")), "kdj.k", wr_d_mark, this.wr2_series.series_pen.Brush.ToString(), "")));
                }
                return ret;
            }

            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Scrolling to the first point is driven by wr1_series alone; WR2 shares the same time
        /// axis.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, wr1_series);
        }

        /// <summary>
        /// Both defaults, 6 and 10, fall within the 2 to 100 limits in list_min_max.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int>() { 6, 10 };
        }

        public override List<int> get_default_show()
        {
            // A 1 for each series means both lines start out shown.
            return new List<int>() { 1, 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string>() { "15", "7" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string>() { "威廉指标1", "威廉指标2" };
        }

        /// <summary>
        /// Accepts exactly two periods, each within its inclusive range: {6,10} passes, while
        /// {1,10}, {6,101} and {6} fail. A null list throws on Count.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 2 && load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value
                && load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                return true;
            return false;
        }
    }
}
