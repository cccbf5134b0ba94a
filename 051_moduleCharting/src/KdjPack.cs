/*
 * Draws K, D and J lines in a secondary pane of a chart group, computed from the main series' data
 * rather than from a request of its own. The group's main pack is found through ChartGroupManager
 * by m_group_manager_id. update_pre_request_reply_from_main_series sets up the axes from the main
 * pack's pre-request cache. update_request_reply_from_main_series reads its trend cache, runs
 * formulas.kdj with the three list_param values and stores each point's results in kdj_dic by
 * time. UpdateTitleData and both summary_from_position overloads read kdj_dic to show current
 * values, each marked up or down against the previous point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;

using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk;
using Weldalio.Core;

namespace Module.Charting
{
    public class KdjPack : TrendBasePack
    {
        #region 重载
        public override List<Field> get_pre_request_fields()
        {
            return pre_request_fields;
        }

        public override List<Field> get_request_fields()
        {
            return request_fields;
        }

        /// <summary>
        /// These are the three periods passed to formulas.kdj as list_param[0], [1] and [2], in
        /// that order.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int> { 9, 3, 3 };
        }

        public override List<int> get_default_show()
        {
            return new List<int> { 1, 1, 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string> { "7", "6", "13" };
        }

        public override List<string> get_left_param_name()
        {
            return new List<string> { "计算周期", "移动平均周期", "移动平均周期" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>
        /// Accepts exactly three values, each within the inclusive bounds in list_min_max: 1..100
        /// for the first and 2..40 for the other two. Example: {9, 3, 3} passes, {9, 1, 3} fails
        /// because 1 is under 2, and a list of any other length fails.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3)
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                        if (load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value)
                            return true;
            return false;
        }

        public override string pack_name { get { return "KDJ"; } }
        public override string display_name { get { return "KDJ"; } }
        #endregion

        /// <summary>
        /// Time-keyed K, D and J values from the last calculation. Because it is sorted, Last() and
        /// Keys give the newest point in the fallback paths of UpdateTitleData and
        /// summary_from_position.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();
        #region 初始化数据
        /// <summary>
        /// prev_close is read from the main series' pre-request cache to detect a missing reference
        /// value.
        /// </summary>
        readonly List<Field> pre_request_fields = new List<Field> { QuoteFields.prev_close };
        readonly List<Field> request_fields = new List<Field> { };
        /// <summary>
        /// Inclusive (min, max) per parameter, in the same order as get_default_param.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(2, 40), new KeyValuePair<int, int>(2, 40) };
        readonly List<Field> subscription_fields = new List<Field> { QuoteFields.latest };
        #endregion


        Weldalio.Sdk.polyline_series k_series = new polyline_series();
        Weldalio.Sdk.polyline_series d_series = new polyline_series();
        Weldalio.Sdk.polyline_series j_series = new polyline_series();
        /// <summary>
        /// This series is added to the canvas, but this class only ever assigns it an empty data
        /// set.
        /// </summary>
        Weldalio.Sdk.auction_series bid_series = new auction_series();

        #region 初始化
        /// <summary>
        /// The three lines are registered in list_series in K, D, J order. Later code reads pens
        /// and is_show by index 0, 1, 2, so that order must hold.
        /// </summary>
        public KdjPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(k_series, true);
            parent_canvas.add_series(d_series);
            parent_canvas.add_series(j_series);
            parent_canvas.add_series(bid_series);
            k_series.name = "K";
            d_series.name = "D";
            j_series.name = "J";
            list_series.Add(k_series);
            list_series.Add(d_series);
            list_series.Add(j_series);

            k_series.series_pen = Weldalio.Sdk.Configs.QuickPens.kdj_k;
            d_series.series_pen = Weldalio.Sdk.Configs.QuickPens.kdj_d;
            j_series.series_pen = Weldalio.Sdk.Configs.QuickPens.kdj_j;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            bid_series.grid_lines_y_ratios = 3;
            bid_series.type = Weldalio.Sdk.auction_type.volume;
            // Stays false until the first resize while visible, so a visibility change before that
            // first sized layout does no recount or replot.
            bool is_size_init = false;

            parent_canvas.IsVisibleChanged += (sender, e) =>
            {
                if (is_size_init && (bool)e.NewValue)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                }
            };

            // Resizes while hidden are ignored, and the next visibility change recomputes the
            // divisions instead.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                    is_size_init = true;
                }
            };

        }
        #endregion

        #region 绘图-pre
        /// <summary>
        /// Returns quietly when the group id is unknown or the group has no main series. A NaN
        /// prev_close clears the y range to NaN and replots the axes, and the remaining axis setup
        /// still runs after it.
        /// </summary>
        public override void update_pre_request_reply_from_main_series()
        {
            GroupGather group_gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group_gather))
            {
                if (group_gather.main_serise == null)
                    return;
                var dic_pre_cache = (group_gather.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;
                if (dic_pre_cache != null && dic_pre_cache.Count > 0)
                {
                    if (double.IsNaN(dic_pre_cache[QuoteFields.prev_close].ValueAs<double>()))
                    {
                        parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                        parent_canvas.axes.replot();
                    }
                    parent_canvas.axis_y.base_value = 0;
                    // Four x divisions and a zero base value are set here. The y range is set
                    // later from the J values.
                    parent_canvas.axes.x_ratios = Misc.average_layout(4);
                    cal_y_axis_count();
                    parent_canvas.axis_x.family = family;
                    // Makes the secondary y axis the same object as the primary one.
                    parent_canvas.axis_ya = parent_canvas.axis_y;
                }
            }
        }
        #endregion


        #region 绘图-request
        /// <summary>
        /// Rebuilds all three lines on every main-series reply. kdj_dic is cleared first so that
        /// times missing from a shorter data set do not linger.
        /// </summary>
        public override void update_request_reply_from_main_series()
        {
            GroupGather group_gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group_gather))
            {
                if (group_gather.main_serise == null)
                    return;
                var trend_group_data_cache_dic = (group_gather.main_serise as TrendBasePack).group_trend_data_cache_dic;
                // Copies the main pane's has_jihe and jihe_area so the plot areas line up. The
                // pointer math in UpdateTitleData and summary_from_position subtracts
                // jihe_area.Width.
                parent_canvas.has_jihe = (group_gather.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                parent_canvas.jihe_area = (group_gather.main_serise as TrendAndMaPack).parent_canvas.jihe_area;

                kdj_dic.Clear();
                var k_series_data = new polyline_series_data();

                // With no data, all three lines share one data object holding a single NaN point
                // at the current time. The title is then refreshed with only the name entry, since
                // kdj_dic is empty.
                if (trend_group_data_cache_dic == null || trend_group_data_cache_dic.data_ex == null || trend_group_data_cache_dic.data_ex.Count <= 0)
                {
                    k_series_data.points.Clear();
                    k_series_data.points.Add(new polyline_point(double.NaN, DateTime.Now));
                    k_series.series_data = k_series_data;
                    d_series.series_data = k_series_data;
                    j_series.series_data = k_series_data;
                    bid_series.series_data = new acuction_series_data();
                    UpdateTitleData();
                    return;
                }
                // Takes the main pane's scales and multi-trend settings so that both panes map the
                // same times to the same x.
                parent_canvas.axis_x.set_scales((group_gather.main_serise as TrendBasePack).trend_asix_scales);
                parent_canvas.axis_x.is_mulity_trend = (group_gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                parent_canvas.axis_x.mulity_count = (group_gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;

                parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());
                var d_series_data = new polyline_series_data();
                var j_series_data = new polyline_series_data();
                List<double> list_Close = new List<double>();
                // One point is made per data item with value 0, in the same order as list_Close.
                // The values are filled in by index after the calculation.
                foreach (var itemData in trend_group_data_cache_dic.data)
                {
                    double Close = itemData.field_values[Weldalio.Sdk.QuoteField.latest].ValueAs<double>();
                    k_series_data.points.Add(new polyline_point(0, itemData.date_time));
                    d_series_data.points.Add(new polyline_point(0, itemData.date_time));
                    j_series_data.points.Add(new polyline_point(0, itemData.date_time));
                    list_Close.Add(Close);
                }
                double[] values = list_Close.ToArray();
                double[] Ks = new double[list_Close.Count], Ds = new double[list_Close.Count], Js = new double[list_Close.Count];

                // The same latest-price array is passed as high, low and close, so the range for
                // each period comes from latest prices alone.
                Weldalio.Sdk.Misc.formulas.kdj(values, values, values, (int)list_param[0], (int)list_param[1], (int)list_param[2], Ks, Ds, Js);
                for (int i = 0; i < list_Close.Count; i++)
                {
                    k_series_data.points[i].value = Ks[i];
                    d_series_data.points[i].value = Ds[i];
                    j_series_data.points[i].value = Js[i];
                    kdj_item_data kdj = new kdj_item_data();
                    kdj.k_value = Ks[i];
                    kdj.d_value = Ds[i];
                    kdj.j_value = Js[i];
                    // Keyed by point time, so a repeated time keeps only the last values.
                    kdj_dic[k_series_data.points[i].date_time] = kdj;
                }

                // The y range follows only the J line, because J swings wider than K and D. NaN
                // points are left out of the low; an empty series or a NaN high falls back to 0.
                double min = Js.Where(v => !double.IsNaN(v)).DefaultIfEmpty(0).Min();
                double max = Js.Length == 0 ? 0 : Js.Max();
                max = double.IsNaN(max) ? 0 : max;
                parent_canvas.axis_y.set_single_range(min, max);

                // Pens are copied back from list_series by index, so pen changes made through
                // list_series take effect on each recalculation.
                k_series.series_pen = list_series[0].series_pen;
                k_series.series_data = k_series_data;
                d_series.series_pen = list_series[1].series_pen;
                d_series.series_data = d_series_data;
                j_series.series_pen = list_series[2].series_pen;
                j_series.series_data = j_series_data;
                bid_series.series_data = new acuction_series_data();
                UpdateTitleData();

            }
        }

        /// <summary>
        /// 计算Y轴个数的核心函数
        /// </summary>
        private void cal_y_axis_count()
        {
            // Gives an even division count, one pair per 60 pixels, at least 1. Example: 200 px
            // gives floor(200/2/30) = 3, times 2 = 6, applied to both axis labels and grid lines.
            uint y_count = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30.0) * 2;
            if (y_count < 1)
                y_count = 1;
            parent_canvas.axes.y_ratios = Misc.average_layout(y_count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_count);
        }
        #endregion




        #region 标题

        /// <summary>
        /// 将数据放在标题上
        /// </summary>
        public void UpdateTitleData()
        {
            // Fills the title bar for the point under the last stored mouse x, or for the newest
            // point when that x maps to no stored time. Any exception ends the method without a
            // title update.
            try
            {
                chart_group_Widget parent_chart_group = this.parent_chart_navi.get_nearest_parent_with_type<chart_group_Widget>();
                // Uses the same ratio formula as summary_from_position, with the pre_mouse_x that
                // it stored.
                double ratio = (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
                var summary_value_list = new List<summary_value>();
                summary_value_list.Add(new summary_value("KDJFS(" + list_param[0].ToString() + ", " + list_param[1].ToString() + ", " + list_param[2].ToString() + ")", "Brush.SecurityName", SeriesMark.none, "", "", false));

                if (kdj_dic.ContainsKey(parent_canvas.axis_x.ratio_to_value(ratio)))
                {
                    var date_time = parent_canvas.axis_x.ratio_to_value(ratio);
                    var axis_index = parent_canvas.axis_x.value_to_index(date_time);
                    // Steps back one axis slot, clamped at 0, to get the comparison point. At
                    // index 0 the point is compared with itself, and all marks are none.
                    axis_index = axis_index - 1 >= 0 ? axis_index - 1 : 0;
                    var date_time_before = parent_canvas.axis_x.index_to_value(axis_index);

                    // If either time lacks values, the title bar is not filled at all.
                    if (!kdj_dic.ContainsKey(date_time) || !kdj_dic.ContainsKey(date_time_before))
                        return;

                    double k_value_now = kdj_dic[date_time].k_value;
                    double d_value_now = kdj_dic[date_time].d_value;
                    double j_value_now = kdj_dic[date_time].j_value;

                    double k_value_before = kdj_dic[date_time_before].k_value;
                    double d_value_before = kdj_dic[date_time_before].d_value;
                    double j_value_before = kdj_dic[date_time_before].j_value;

                    // Marks up or down by strict comparison with the previous point. A NaN on
                    // either side gives none, because both comparisons are false.
                    SeriesMark k_mark = SeriesMark.none;
                    if (k_value_now > k_value_before)
                        k_mark = SeriesMark.up;
                    else if (k_value_now < k_value_before)
                        k_mark = SeriesMark.down;

                    SeriesMark d_mark = SeriesMark.none;
                    if (d_value_now > d_value_before)
                        d_mark = SeriesMark.up;
                    else if (d_value_now < d_value_before)
                        d_mark = SeriesMark.down;

                    SeriesMark j_mark = SeriesMark.none;
                    if (j_value_now > j_value_before)
                        j_mark = SeriesMark.up;
                    else if (j_value_now < j_value_before)
                        j_mark = SeriesMark.down;

                    // Hidden lines are left out, and a NaN value shows as 0.00.
                    if (list_series[0].is_show)
                        summary_value_list.Add(new summary_value("K:" + (double.IsNaN(k_value_now) ? "0.00" : k_value_now.ToString("F2")), "kdj.k",
                            k_mark, k_series.series_pen.Brush.ToString(), "", false));

                    if (list_series[1].is_show)
                        summary_value_list.Add(new summary_value("D:" + (double.IsNaN(d_value_now) ? "0.00" : d_value_now.ToString("F2")), "kdj.d",
                            d_mark, d_series.series_pen.Brush.ToString(), "", false));

                    if (list_series[2].is_show)
                        summary_value_list.Add(new summary_value("J:" + (double.IsNaN(j_value_now) ? "0.00" : j_value_now.ToString("F2")), "kdj.j",
                            j_mark, j_series.series_pen.Brush.ToString(), "", false));
                    // Returns here so that the fill at the end of the method does not run a second
                    // time.
                    parent_chart_group.FillTitleBarContent(summary_value_list, this.GetType());
                    return;
                }
                else if (this.kdj_dic.Any())
                {
                    var date_times = this.kdj_dic.Keys.ToList();
                    var date_time = date_times[date_times.Count - 1];
                    var axis_index = date_times.Count - 2 >= 0 ? date_times.Count - 2 : 0;
                    var date_time_before = date_times[axis_index];
                    if (!kdj_dic.ContainsKey(date_time) || !kdj_dic.ContainsKey(date_time_before))
                        return;

                    double k_value_now = kdj_dic[date_time].k_value;
                    double d_value_now = kdj_dic[date_time].d_value;
                    double j_value_now = kdj_dic[date_time].j_value;

                    double k_value_before = kdj_dic[date_time_before].k_value;
                    double d_value_before = kdj_dic[date_time_before].d_value;
                    double j_value_before = kdj_dic[date_time_before].j_value;

                    SeriesMark k_mark = SeriesMark.none;
                    if (k_value_now > k_value_before)
                        k_mark = SeriesMark.up;
                    else if (k_value_now < k_value_before)
                        k_mark = SeriesMark.down;

                    SeriesMark d_mark = SeriesMark.none;
                    if (d_value_now > d_value_before)
                        d_mark = SeriesMark.up;
                    else if (d_value_now < d_value_before)
                        d_mark = SeriesMark.down;

                    SeriesMark j_mark = SeriesMark.none;
                    if (j_value_now > j_value_before)
                        j_mark = SeriesMark.up;
                    else if (j_value_now < j_value_before)
                        j_mark = SeriesMark.down;

                    if (list_series[0].is_show)
                        summary_value_list.Add(new summary_value("K:" + (double.IsNaN(k_value_now) ? "0.00" : k_value_now.ToString("F2")), "kdj.k",
                            k_mark, k_series.series_pen.Brush.ToString(), "", false));

                    if (list_series[1].is_show)
                        summary_value_list.Add(new summary_value("D:" + (double.IsNaN(d_value_now) ? "0.00" : d_value_now.ToString("F2")), "kdj.d",
                            d_mark, d_series.series_pen.Brush.ToString(), "", false));

                    if (list_series[2].is_show)
                        summary_value_list.Add(new summary_value("J:" + (double.IsNaN(j_value_now) ? "0.00" : j_value_now.ToString("F2")), "kdj.j",
                            j_mark, j_series.series_pen.Brush.ToString(), "", false));
                }
                // Also reached with only the name entry when kdj_dic is empty.
                parent_chart_group.FillTitleBarContent(summary_value_list, this.GetType());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores mouse_x for later UpdateTitleData calls and maps it to a time. Example: jihe
        /// width 0, y-axis width 40 and plot width 400 turn mouse_x 240 into ratio (240-0-40)/400 =
        /// 0.5. A time without values becomes the newest key, unless kdj_dic is empty.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;
            var ratio = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            DateTime date_time = parent_canvas.axis_x.ratio_to_value(ratio);
            if (!kdj_dic.ContainsKey(date_time) && kdj_dic.Count != 0)
                date_time = this.kdj_dic.Last().Key;
            int axis_index = parent_canvas.axis_x.value_to_index(date_time);
            // Axis indexes 1 and 0 both clamp to 0 here.
            axis_index = axis_index - 1 > 0 ? axis_index - 1 : 0;
            DateTime date_time_before = parent_canvas.axis_x.index_to_value(axis_index);
            return summary_from_position(date_time, date_time_before);
        }

        /// <summary>
        /// Returns an empty list unless both times have stored values. Otherwise it returns a name
        /// entry, then K, D and J entries for the visible lines, each marked against
        /// before_date_time.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_date_time))
            { 
                var info_list = new List<KeyValuePair<string, summary_value>>();
                info_list.Add(new KeyValuePair<string, summary_value>("KDJFS(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")", new summary_value("", "Brush.SecurityName", SeriesMark.none, "", "", false)));

                double k = kdj_dic[date_time].k_value;
                double k_before = kdj_dic[before_date_time].k_value;
                SeriesMark k_mark = SeriesMark.none;
                if (k > k_before)
                    k_mark = SeriesMark.up;
                else if (k < k_before)
                    k_mark = SeriesMark.down;

                double d = kdj_dic[date_time].d_value;
                double d_before = kdj_dic[before_date_time].d_value;
                SeriesMark d_mark = SeriesMark.none;
                if (d > d_before)
                    d_mark = SeriesMark.up;
                else if (d < d_before)
                    d_mark = SeriesMark.down;

                double j = kdj_dic[date_time].j_value;
                double j_before = kdj_dic[before_date_time].j_value;
                SeriesMark j_mark = SeriesMark.none;
                if (j > j_before)
                    j_mark = SeriesMark.up;
                else if (j < j_before)
                    j_mark = SeriesMark.down;

                if (list_series[0].is_show)
                    info_list.Add(new KeyValuePair<string, summary_value>("K:", new summary_value(double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2"),
                        "kdj.k", k_mark, k_series.series_pen.Brush.ToString())));
                if (list_series[1].is_show)
                    info_list.Add(new KeyValuePair<string, summary_value>("D:", new summary_value(double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2"),
                        "kdj.d", d_mark, d_series.series_pen.Brush.ToString())));
                if (list_series[2].is_show)
                    info_list.Add(new KeyValuePair<string, summary_value>("J:", new summary_value(double.IsNaN(kdj_dic[date_time].j_value) ? "0.00" : kdj_dic[date_time].j_value.ToString("F2"),
                        "kdj.j", j_mark, j_series.series_pen.Brush.ToString())));

                return info_list;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }
        #endregion


    }

    // 结构名:kdj数据
    public class kdj_item_data
    {
        /// <summary>
        /// One time point's values as stored in kdj_dic. NaN is kept and turned into 0.00 only when
        /// shown.
        /// </summary>
        public double k_value;
        public double d_value;
        public double j_value;
        public double extra_value;
    }
}
