/*
 * Draws a MACD indicator pane that follows the main series of a chart group, found through
 * ChartGroupManager by group id. The pre-request update picks the number format and sets up the
 * axes from the main series' cached pre-request values. The request update reads each point's
 * latest price from the main series' trend reply and computes DIFF, DEA and MACD with the shared
 * formula helper. It feeds the results to two polylines and a zero-based column series and stores
 * them per timestamp in kdj_dic. The title bar and crosshair summary methods read kdj_dic and
 * compare each point with the one before it to choose up or down marks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Controls;
using Weldalio.Core;
namespace Module.Charting
{
    class position_item_data
    {
        public double position { get; set; }
    }
    public class MacdPack : TrendBasePack
    {

        /// <summary>
        /// Pre-request fields for this pack; update_pre_request_reply_from_main_series reads its
        /// values from the main series' cache, not from this list.
        /// </summary>
        private readonly List<Weldalio.Sdk.Field> pre_request_fields = new List<Weldalio.Sdk.Field>
            {
                QuoteFields.prev_close,
                QuoteFields.transaction_volume,
            };
        public override List<Field> get_pre_request_fields()
        {
            return this.pre_request_fields;
        }
        private readonly List<Weldalio.Sdk.Field> request_fields = new List<Weldalio.Sdk.Field>
            {
                QuoteFields.average_price,

            };
        public override List<Field> get_request_fields()
        {
            return this.request_fields;
        }
        private readonly List<Field> subscription_fields = new List<Field>
            {
                 QuoteFields.latest,
            };

        /// <summary>
        /// Number format for axis labels and title-bar values: "F3" by default, switched to "F4"
        /// for foreign markets in update_pre_request_reply_from_main_series. The crosshair DIFF and
        /// DEA values always use "F3".
        /// </summary>
        private string format_string = "F3";



        public override string pack_name => "MACD";
        public override string display_name => "MACD";


        /// <summary>
        /// Inclusive bounds for the three parameters, in order short period, long period and signal
        /// period, as checked by is_param_correct. The defaults 12, 26 and 9 fall inside 5–40,
        /// 10–200 and 2–40.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>()
        {
            new KeyValuePair<int,int>(5,40),
            new KeyValuePair<int,int>(10,200),
            new KeyValuePair<int,int>(2,40)
        };

        /// <summary>
        /// dea_series is registered as the main series of the canvas. diff_series and macd_series
        /// are drawn alongside it, and macd_series draws its columns up or down from zero.
        /// </summary>
        polyline_series dea_series = new polyline_series();
        polyline_series diff_series = new polyline_series();
        column_series macd_series = new column_series() { is_zero_mode = true };
        Weldalio.Sdk.Controls.auction_series bid_series = new Weldalio.Sdk.Controls.auction_series();
        /// <summary>
        /// Computed values keyed by point time, with k_value holding MACD, d_value holding DIFF and
        /// j_value holding DEA. It is rebuilt on every request update and read by the title and
        /// summary methods.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

        /// <summary>
        /// Registers the four series on the canvas and sets pens and names for the two lines. It
        /// stores the group id used later to find the main series, and hooks resize and visibility
        /// events so the y grid is recounted and everything replotted.
        /// </summary>
        public MacdPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            {

                parent_canvas.add_series(dea_series, is_main: true);
                parent_canvas.add_series(diff_series, is_main: false);
                parent_canvas.add_series(macd_series, is_main: false);
                parent_canvas.add_series(bid_series, is_main: false);


                dea_series.series_pen = QuickPens.DataAveLine;
                diff_series.series_pen = QuickPens.DataRealLine;
                diff_series.name = "DIFF";
                dea_series.name = "DEA";

                // DIFF is added before DEA so that list_series[0] and list_series[1], used later
                // for pens, visibility and colour index, refer to DIFF and DEA in that order.
                list_series.Add(diff_series);
                list_series.Add(dea_series);



                m_group_manager_id = group_manager_id;
                _is_main_serise_in_group = is_main_series_in_group;

                bid_series.grid_lines_y_ratios = 3U;
                bid_series.type = 2;
                // Shared by both handlers below. A visibility change replots only after at least
                // one resize has happened while visible, so cal_y_axis_count never runs before the
                // plot area has a real height.
                bool is_size_init = false;
                parent_canvas.IsVisibleChanged += (sender, e) =>
                {
                    // e.NewValue is true when the canvas becomes visible; hiding the canvas does
                    // nothing.
                    if (is_size_init && (bool)e.NewValue)
                    {
                        this.cal_y_axis_count();
                        parent_canvas.re_plot_all_serieses();
                    }
                };

                parent_canvas.SizeChanged += (sender, e) =>
                {
                    // Resizes while hidden are skipped; the visibility handler catches up once
                    // is_size_init is set.
                    if (parent_canvas.IsVisible)
                    {
                        this.cal_y_axis_count();
                        parent_canvas.re_plot_all_serieses();
                        is_size_init = true;
                    }
                };
            }


        }



        public override List<int> get_default_param()
        {
            // Short period, long period and signal period, matching the order of
            // get_left_param_name and list_min_max.
            return new List<int> { 12, 26, 9 };
        }

        public override List<int> get_default_show()
        {
            return new List<int> { 1, 1, 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string> { "15", "7" };
        }


        public override List<string> get_left_param_name()
        {
            return new List<string>() { "短周期", "长周期", "移动平均周期" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return this.list_min_max;
        }

        /// <summary>
        /// Accepts only exactly three values, each within its inclusive bound in list_min_max. For
        /// example, {12, 26, 9} passes, while {4, 26, 9} fails because 4 is below 5, and a list of
        /// two values fails on the count.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3)
            {
                if (load_list_param[0] >= this.list_min_max[0].Key)
                {
                    if (load_list_param[0] <= this.list_min_max[0].Value)
                    {
                        if (load_list_param[1] >= this.list_min_max[1].Key)
                        {
                            if (load_list_param[1] <= this.list_min_max[1].Value)
                            {
                                if (load_list_param[2] >= this.list_min_max[2].Key)
                                {
                                    if (load_list_param[2] <= this.list_min_max[2].Value)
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
        /// 更新刷新group的值
        /// </summary>
        public override void update_pre_request_reply_from_main_series()
        {
            GroupGather pack = null;

            if (this._security.market.IsOneOfForeign)
            {
                this.format_string = "F4";
            }
            else
            {
                this.format_string = "F3";
            }

            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out pack))
            {
                if (pack.main_serise != null)
                {
                    Dictionary<Field, FieldValue> group_pre_values = (pack.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;
                    // A null or empty cache means the main series has no pre-request reply yet, so
                    // the axes are left as they are. The indexers below expect prev_close, high
                    // and low to be present in the cache.
                    if (group_pre_values != null && group_pre_values.Count > 0)
                    {
                        var prev_close = group_pre_values[QuoteFields.prev_close].ValueAs<double>();
                        // With no previous close the y range is set to NaN on both ends and the
                        // axes replotted. Execution still continues with the rest of the setup.
                        if (double.IsNaN(prev_close))
                        {
                            this.parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                            this.parent_canvas.axes.replot();
                        }

                        var high = group_pre_values[QuoteFields.high].ValueAs<double>();
                        var low = group_pre_values[QuoteFields.low].ValueAs<double>();
                        parent_canvas.axis_x.show_last = true;
                        // Splits the x axis into four equal parts; show_last is turned off again
                        // for foreign markets.
                        this.parent_canvas.axes.x_ratios = Misc.average_layout(4U);
                        if (this._security.market.IsOneOfForeign)
                        {
                            parent_canvas.axis_x.show_last = false;
                        }

                        this.cal_y_axis_count();
                        this.parent_canvas.axis_x.family = this.family;
                        // Makes axis_ya take the value of axis_y, so the later format_string
                        // assignments go to both fields.
                        this.parent_canvas.axis_ya = this.parent_canvas.axis_y;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds every series and kdj_dic from the main series' trend reply. Any exception is
        /// caught and dropped, so a failure leaves whatever state had been reached, including a
        /// cleared kdj_dic.
        /// </summary>
        public override void update_request_reply_from_main_series()
        {
            try
            {
                GroupGather pack = null;

                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out pack))
                {
                    if (pack.main_serise == null)
                    {
                        return;
                    }
                    TrendReplyData reply_data = (pack.main_serise as TrendBasePack).group_trend_data_cache_dic;

                    // The extra area settings are copied from the main series so the
                    // mouse-to-ratio arithmetic in the summary methods subtracts the same left
                    // margin as the main chart.
                    this.parent_canvas.has_jihe = (pack.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                    this.parent_canvas.jihe_area = (pack.main_serise as TrendAndMaPack).parent_canvas.jihe_area;

                    // Cleared before any early return so no timestamps from an older reply
                    // survive. On an empty reply it stays empty, and the title then shows only the
                    // header.
                    kdj_dic.Clear();

                    polyline_series_data diff_data = new polyline_series_data();

                    polyline_series_data dea_data = new polyline_series_data();

                    column_series_data macd_data = new column_series_data();

                    // With no data, all three series share one placeholder point whose value is
                    // NaN, dated now, so nothing meaningful is drawn. The title is refreshed
                    // before returning.
                    if (reply_data == null || reply_data.data == null||reply_data.data_ex ==null ||
                        reply_data.data.Count <= 0||reply_data.data_ex.Count<=0)
                    {
                        diff_data.points.Clear();
                        diff_data.points.Add(new polyline_point(double.NaN, DateTime.Now));
                        dea_series.series_data = diff_data;
                        diff_series.series_data = diff_data;
                        macd_series.series_data = diff_data;
                        bid_series.series_data = new acuction_series_data();
                        this.UpdateTitleData();
                        return;
                    }

                    //set_scales需要在下面程序之前，因为要设置图表的显示范围
                    this.parent_canvas.axis_x.set_scales((pack.main_serise as TrendBasePack).trend_asix_scales);
                    parent_canvas.axis_x.is_mulity_trend = (pack.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                    parent_canvas.axis_x.mulity_count = (pack.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                    // Grid line count follows the x axis count, which is only correct after
                    // set_scales above.
                    this.parent_canvas.grid_lines.set_axis_count(this.parent_canvas.axis_x.get_count());

                    // Latest prices in reply order; index i here matches point i in the three
                    // series data objects.
                    List<double> m_values = new List<double>();

                    //遍历时，把数据创建出来
                    foreach (var i in reply_data.data)
                    {
                        var last_real_time = i.field_values[QuoteFields.latest].ValueAs<double>();

                        diff_data.points.Add(new polyline_point(0, i.date_time));
                        dea_data.points.Add(new polyline_point(0, i.date_time));
                        macd_data.points.Add(new column_point(0, 0, i.date_time, ""));
                        m_values.Add(last_real_time);
                    }

                    double[] closes = m_values.ToArray();
                    double[] diff = new double[m_values.Count];
                    double[] dea = new double[m_values.Count];
                    double[] macd = new double[m_values.Count];
                    // The latest-price array is passed as both price inputs, with the short, long
                    // and signal periods from list_param. The helper writes into diff, dea and
                    // macd, which are sized to the number of reply points.
                    Weldalio.Sdk.Misc.formulas.diff_dea_macd(false, closes, closes, this.list_param[0], this.list_param[1], this.list_param[2], diff, dea, macd, null, 3);

                    // Each MACD column runs from 0 to the macd value. If two reply points share a
                    // timestamp, the later one overwrites the earlier one in kdj_dic.
                    for (int i = 0; i < m_values.Count; i++)
                    {
                        diff_data.points[i].value = diff[i];
                        dea_data.points[i].value = dea[i];
                        macd_data.points[i].begin_value = 0;
                        macd_data.points[i].close_price = macd_data.points[i].end_value = macd[i];
                        kdj_item_data data = new kdj_item_data()
                        {
                            k_value = macd[i],
                            d_value = diff[i],
                            j_value = dea[i]
                        };
                        kdj_dic[diff_data.points[i].date_time] = data;
                    }

                    // Makes the y range symmetric around zero, covering the largest absolute value
                    // of all three series. Example: DIFF highest 0.12, DEA lowest -0.30, MACD
                    // highest 0.25 gives absMax 0.30. That becomes ±0.301 for domestic markets, or
                    // ±0.33 for foreign ones after adding a tenth.
                    double max_y = Math.Max(Math.Max(diff_data.highest, dea_data.highest), macd_data.highest);
                    double min_y = Math.Min(Math.Min(diff_data.lowest, dea_data.lowest), macd_data.lowest);
                    double absMax = Math.Max(Math.Abs(max_y), Math.Abs(min_y));
                    // A NaN result becomes 0. Foreign markets then fall back to ±0.001, and
                    // domestic ones get 0.001 added, so the range never has zero height.
                    absMax = double.IsNaN(absMax) ? 0 : absMax;
                    if (_security.market.IsOneOfForeign)
                    {
                        absMax = absMax > 0 ? absMax + absMax / 10 : 0.001;
                    }
                    else
                        absMax += 0.001;
                    parent_canvas.axis_y.base_value = 0;
                    parent_canvas.axis_y.set_single_range(-absMax, absMax);



                    this.parent_canvas.axis_ya.format_string = this.format_string;
                    this.parent_canvas.axis_y.format_string = this.format_string;

                    // Pens are read back from list_series so that colour changes made through
                    // those entries are applied on each rebuild.
                    dea_series.series_pen = list_series[1].series_pen;
                    dea_series.series_data = dea_data;
                    diff_series.series_pen = list_series[0].series_pen;
                    diff_series.series_data = diff_data;

                    macd_series.series_data = macd_data;
                    // The auction series is given empty data on every update.
                    bid_series.series_data = new acuction_series_data();

                    this.UpdateTitleData();
                }
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Fits about one y grid division per 30 pixels of plot height, rounded down to an even
        /// count so zero sits on a line. Example: height 250 gives floor(250 / 2 / 30) = 4, so 8
        /// divisions; height 50 gives 0, clamped to 1.
        /// </summary>
        void cal_y_axis_count()
        {
            uint ratios_count = (uint)(Math.Floor(this.parent_canvas.plot_area.Height / 2 / 30)) * 2;
            if (ratios_count < 1)
            {
                ratios_count = 1;
            }
            this.parent_canvas.axes.y_ratios = Misc.average_layout(ratios_count);
            this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(ratios_count);
        }
        /// <summary>
        /// Fills the group title bar with the MACD header and current values. It uses the last
        /// mouse x stored by summary_from_position, so the title follows the crosshair after a data
        /// refresh. Failures, including a missing chart_group_Widget ancestor, are caught and
        /// dropped.
        /// </summary>
        public void UpdateTitleData()
        {
            try
            {
                var chart_group_widget = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<chart_group_Widget>(this.parent_chart_navi);

                // Turns mouse x into a fraction of the plot width after the left extra area and y
                // axis area. Example: mouse 300, extra area 40, axis 60 and plot width 400 give
                // (300 - 40 - 60) / 400 = 0.5.
                var ratio = (this.pre_mouse_x - this.parent_canvas.jihe_area.Width - this.parent_canvas.axis_y_area.Width) /
                            this.parent_canvas.plot_area.Width;

                var summaries = new List<summary_value>();
                summaries.Add(new summary_value($"MACD({list_param[0]},{list_param[1]},{list_param[2]})", "Brush.SecurityName", SeriesMark.None, "", "", false));

                // When the cursor time has data, that point is shown against the previous x index.
                // Otherwise the fallback below shows the last two stored points.
                if (this.kdj_dic.ContainsKey(this.parent_canvas.axis_x.ratio_to_value(ratio)))
                {
                    var current_date_time = this.parent_canvas.axis_x.ratio_to_value(ratio);
                    //前一个十字星位置
                    var current_index = this.parent_canvas.axis_x.value_to_index(current_date_time);
                    // Clamps at index 0, so at the first point the previous point is the point
                    // itself and every mark comes out as None.
                    current_index = current_index - 1 >= 0 ? current_index - 1 : 0;
                    var pre_date_time = this.parent_canvas.axis_x.index_to_value(current_index);
                    // If the previous index maps to a time with no data, the method returns
                    // without updating the title bar at all.
                    if (!this.kdj_dic.ContainsKey(current_date_time) || !this.kdj_dic.ContainsKey(pre_date_time))
                    {
                        return;
                    }
                    var k_current_val = this.kdj_dic[current_date_time].k_value;
                    var d_current_val = this.kdj_dic[current_date_time].d_value;
                    var j_current_val = this.kdj_dic[current_date_time].j_value;

                    var k_pre_val = this.kdj_dic[pre_date_time].k_value;
                    var d_pre_val = this.kdj_dic[pre_date_time].d_value;
                    var j_pre_val = this.kdj_dic[pre_date_time].j_value;

                    // Each mark is Increasing or Decreasing by comparing current with previous,
                    // and None when they are equal. A NaN on either side also gives None, since
                    // both comparisons are false.
                    SeriesMark k_mark = SeriesMark.None;
                    if (k_current_val > k_pre_val)
                    {
                        k_mark = SeriesMark.Increasing;
                    }
                    else if (k_current_val < k_pre_val)
                    {
                        k_mark = SeriesMark.Decreasing;
                    }
                    SeriesMark d_mark = SeriesMark.None;
                    if (d_current_val > d_pre_val)
                    {
                        d_mark = SeriesMark.Increasing;
                    }
                    else if (d_current_val < d_pre_val)
                    {
                        d_mark = SeriesMark.Decreasing;
                    }

                    SeriesMark j_mark = SeriesMark.None;
                    if (j_current_val > j_pre_val)
                    {
                        j_mark = SeriesMark.Increasing;
                    }
                    else if (j_current_val < j_pre_val)
                    {
                        j_mark = SeriesMark.Decreasing;
                    }
                    // NaN is shown as "0.00". The colour is Rise only for values above zero, so
                    // zero and NaN use Fall.
                    summaries.Add(new summary_value($"MACD:{(double.IsNaN(kdj_dic[current_date_time].k_value) ? "0.00" : kdj_dic[current_date_time].k_value.ToString(format_string))}"
                        , kdj_dic[current_date_time].k_value > 0 ? "Brush.Rise" : "Brush.Fall", k_mark, "", "", false));

                    if (list_series[0].is_show)
                    {
                        summaries.Add(new summary_value($"DIFF:{(double.IsNaN(kdj_dic[current_date_time].d_value) ? "0.00" : kdj_dic[current_date_time].d_value.ToString(format_string))}",
                            "Brush.TrendLine", d_mark, diff_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[1].is_show)
                    {
                        summaries.Add(new summary_value($"DEA:{(double.IsNaN(kdj_dic[current_date_time].j_value) ? "0.00" : kdj_dic[current_date_time].j_value.ToString(format_string))}",
                            "Data.ave_line", j_mark, dea_series.series_pen.Brush.ToString(), "", false));
                    }

                    chart_group_widget.FillTitleBarContent(summaries, this.GetType());
                    return;
                }
                else if (this.kdj_dic.Any())
                {
                    var all_dates = this.kdj_dic.Keys.ToList();
                    var current_date_time = all_dates[all_dates.Count - 1];
                    //前一个十字星位置
                    var current_index = all_dates.Count - 2 >= 0 ? all_dates.Count - 2 : 0;
                    var pre_date_time = all_dates[current_index];
                    if (!this.kdj_dic.ContainsKey(current_date_time) || !this.kdj_dic.ContainsKey(pre_date_time))
                    {
                        return;
                    }
                    var k_current_val = this.kdj_dic[current_date_time].k_value;
                    var d_current_val = this.kdj_dic[current_date_time].d_value;
                    var j_current_val = this.kdj_dic[current_date_time].j_value;

                    var k_pre_val = this.kdj_dic[pre_date_time].k_value;
                    var d_pre_val = this.kdj_dic[pre_date_time].d_value;
                    var j_pre_val = this.kdj_dic[pre_date_time].j_value;

                    SeriesMark k_mark = SeriesMark.None;
                    if (k_current_val > k_pre_val)
                    {
                        k_mark = SeriesMark.Increasing;
                    }
                    else if (k_current_val < k_pre_val)
                    {
                        k_mark = SeriesMark.Decreasing;
                    }
                    SeriesMark d_mark = SeriesMark.None;
                    if (d_current_val > d_pre_val)
                    {
                        d_mark = SeriesMark.Increasing;
                    }
                    else if (d_current_val < d_pre_val)
                    {
                        d_mark = SeriesMark.Decreasing;
                    }
                    SeriesMark j_mark = SeriesMark.None;
                    if (j_current_val > j_pre_val)
                    {
                        j_mark = SeriesMark.Increasing;
                    }
                    else if (j_current_val < j_pre_val)
                    {
                        j_mark = SeriesMark.Decreasing;
                    }
                    summaries.Add(new summary_value($"MACD:{(double.IsNaN(kdj_dic[current_date_time].k_value) ? "0.00" : kdj_dic[current_date_time].k_value.ToString(format_string))}"
                        , kdj_dic[current_date_time].k_value > 0 ? "Brush.Rise" : "Brush.Fall", k_mark, "", "", false));

                    if (list_series[0].is_show)
                    {
                        summaries.Add(new summary_value($"DIFF:{(double.IsNaN(kdj_dic[current_date_time].d_value) ? "0.00" : kdj_dic[current_date_time].d_value.ToString(format_string))}",
                            "Brush.TrendLine", d_mark, diff_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[1].is_show)
                    {
                        summaries.Add(new summary_value($"DEA:{(double.IsNaN(kdj_dic[current_date_time].j_value) ? "0.00" : kdj_dic[current_date_time].j_value.ToString(format_string))}",
                            "Data.ave_line", j_mark, dea_series.series_pen.Brush.ToString(), "", false));
                    }
                }

                // Reached after the fallback branch, and also when kdj_dic is empty, in which case
                // only the MACD header is shown.
                chart_group_widget.FillTitleBarContent(summaries, this.GetType());
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Records mouse_x for UpdateTitleData and converts it to a timestamp the same way. A time
        /// without data snaps to the newest stored point, and an empty kdj_dic yields an empty
        /// list.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;
            var ratio = (mouse_x - this.parent_canvas.jihe_area.Width - this.parent_canvas.axis_y_area.Width) /
                        this.parent_canvas.plot_area.Width;


            var date_time = this.parent_canvas.axis_x.ratio_to_value(ratio);

            if (!this.kdj_dic.ContainsKey(date_time))
            {
                if (this.kdj_dic.Count == 0)
                {
                    return new List<KeyValuePair<string, summary_value>>();
                }
                else
                {
                    date_time = this.kdj_dic.Last().Key;
                }
            }

            //前一个十字星位置
            var current_index = this.parent_canvas.axis_x.value_to_index(date_time);
            // Steps back one x index for the comparison point, clamped at 0.
            current_index = current_index - 1 > 0 ? current_index - 1 : 0;
            var before_date_time = this.parent_canvas.axis_x.index_to_value(current_index);

            return this.summary_from_position(date_time, before_date_time);
        }
        /// <summary>
        /// Returns label and value pairs for the crosshair: a MACD header, then MACD, and DIFF and
        /// DEA when their series are shown. Both timestamps must exist in kdj_dic; otherwise the
        /// list is empty.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            if (this.kdj_dic.ContainsKey(date_time) && this.kdj_dic.ContainsKey(before_date_time))
            {
                var summaries = new List<KeyValuePair<string, summary_value>>();
                summaries.Add(new KeyValuePair<string, summary_value>($"MACD({list_param[0]},{list_param[1]},{list_param[2]})", new summary_value($"", "Brush.SecurityName", SeriesMark.None, "", "", false)));

                var k_current_val = this.kdj_dic[date_time].k_value;
                var k_pre_val = this.kdj_dic[before_date_time].k_value;
                SeriesMark k_mark = SeriesMark.None;
                if (k_current_val > k_pre_val)
                {
                    k_mark = SeriesMark.Increasing;
                }
                else if (k_current_val < k_pre_val)
                {
                    k_mark = SeriesMark.Decreasing;
                }

                var d_current_val = this.kdj_dic[date_time].d_value;
                var d_pre_val = this.kdj_dic[before_date_time].d_value;
                SeriesMark d_mark = SeriesMark.None;
                if (d_current_val > d_pre_val)
                {
                    d_mark = SeriesMark.Increasing;
                }
                else if (d_current_val < d_pre_val)
                {
                    d_mark = SeriesMark.Decreasing;
                }

                var j_current_val = this.kdj_dic[date_time].j_value;
                var j_pre_val = this.kdj_dic[before_date_time].j_value;
                SeriesMark j_mark = SeriesMark.None;
                if (j_current_val > j_pre_val)
                {
                    j_mark = SeriesMark.Increasing;
                }
                else if (j_current_val < j_pre_val)
                {
                    j_mark = SeriesMark.Decreasing;
                }

                summaries.Add(new KeyValuePair<string, summary_value>("MACD:", new summary_value($"{(double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString(format_string))}"
                    , kdj_dic[date_time].k_value > 0 ? "Brush.Rise" : "Brush.Fall", k_mark, "", "", false)));
                if (list_series[0].is_show)
                {
                    // The DIFF and DEA colours come from the palette entry of each series' colour
                    // index rather than from the pen brush used in the title bar.
                    var real = Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(
                        list_series[0].ColorIndex);
                    summaries.Add(new KeyValuePair<string, summary_value>("DIFF:", new summary_value($"{(double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F3"))}",
                        real, d_mark, "", "", false)));
                }
                if (list_series[1].is_show)
                {
                    var ave = Weldalio.Sdk.Controls.IndexedPalette.IndexToBrushKey(
                        list_series[1].ColorIndex);
                    summaries.Add(new KeyValuePair<string, summary_value>("DEA:", new summary_value($"{(double.IsNaN(kdj_dic[date_time].j_value) ? "0.00" : kdj_dic[date_time].j_value.ToString("F3"))}",
                        ave, j_mark, "", "", false)));
                }

                return summaries;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }
    }
}
