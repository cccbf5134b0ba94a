/*
 * Draws an intraday MACD pane that follows the main trend series of the same chart group. It reads
 * that series' cached replies and computes DIFF, DEA and MACD from the latest prices. It then
 * plots them as two lines and zero-based columns on a y range symmetric about zero.
 * update_pre_request_reply_from_main_series sets the number format and axis layout;
 * update_request_reply_from_main_series fills the series and kdj_dic. UpdateTitleData and
 * summary_from_position read kdj_dic at the timestamp under the mouse, and the constructor's
 * visibility and size handlers recount y gridlines and replot.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Quotes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Module.Charting {
    public class TrendAndBigTradePack : TrendBasePack {

        /// <summary>
        /// Returned as-is to the base class by get_pre_request_fields; the value
        /// update_pre_request_reply_from_main_series reads from the main series' cache is
        /// prev_close, and it also indexes high and low there.
        /// </summary>
        private readonly List<Field> pre_request_fields = new List<Field> { QuoteFields.prev_close, QuoteFields.transaction_volume };
        private readonly List<Field> request_fields = new List<Field> { QuoteFields.average_price };
        private readonly List<Field> subscription_fields = new List<Field> { QuoteFields.latest };
        /// <summary>
        /// Number format for axis labels and title or hover values;
        /// update_pre_request_reply_from_main_series sets it to F4 for foreign markets and F3
        /// otherwise.
        /// </summary>
        private string format_string = "F3";
        /// <summary>
        /// Inclusive min/max per parameter, in the same order as get_default_param and
        /// get_left_param_name; the defaults 12, 26, 9 fall inside 5–40, 10–200 and 2–40.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(5, 40), new KeyValuePair<int, int>(10, 200), new KeyValuePair<int, int>(2, 40) };
        /// <summary>
        /// Filled with DEA values (top_data); diff_series gets DIFF (bottom_data) and macd_series
        /// gets the MACD columns.
        /// </summary>
        private polyline_series dea_series = new polyline_series();
        private polyline_series diff_series = new polyline_series();
        private column_series macd_series = new column_series { is_zero_mode = true };
        /// <summary>
        /// This class only ever assigns an empty acuction_series_data to this series, after
        /// configuring its grid ratio and type in the constructor.
        /// </summary>
        private auction_series bid_series = new auction_series();

        /// <summary>
        /// Rebuilt on every request reply, one entry per point time. k_value holds MACD, d_value
        /// DIFF and j_value DEA. Being sorted by time, Last() and the final key are the latest
        /// point, which the summary fallbacks rely on.
        /// </summary>
        private SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

        public override List<Field> get_pre_request_fields() {
            return pre_request_fields;
        }
        public override List<Field> get_request_fields() {
            return request_fields;
        }
        public override string pack_name {
            get { return "MACD"; }
        }
        public override string display_name {
            get { return "MACD"; }
        }

        public override List<int> get_default_param() {
            return new List<int> { 12, 26, 9 };
        }
        public override List<int> get_default_show() {
            return new List<int> { 1, 1, 1 };
        }
        public override List<string> get_default_color() {
            return new List<string> { "15", "7" };
        }
        public override List<string> get_left_param_name() {
            return new List<string> { "短周期", "长周期", "移动平均周期" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max() {
            return list_min_max;
        }
        /// <summary>
        /// Needs exactly three values, each inside its inclusive range: {12, 26, 9} passes, {4, 26,
        /// 9} fails because 4 &lt; 5, and a two-item list fails on the count check.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param) {
            if (load_list_param.Count == 3) {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value) {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value) {
                        if (load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Registers the four series on the canvas, sets pens and names, stores the group id used
        /// to find the main series, and hooks canvas events for y-axis layout.
        /// </summary>
        public TrendAndBigTradePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi) {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(dea_series, true);
            parent_canvas.add_series(diff_series, false);
            parent_canvas.add_series(macd_series, false);
            parent_canvas.add_series(bid_series, false);

            dea_series.series_pen = QuickPens.DataAveLine;
            diff_series.series_pen = QuickPens.DataRealLine;
            diff_series.name = "DIFF";
            dea_series.name = "DEA";
            // Order matters: later code treats list_series[0] as DIFF and list_series[1] as DEA
            // for pens and visibility checks.
            list_series.Add(diff_series);
            list_series.Add(dea_series);

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // 大单主动买卖序列
            bid_series.grid_lines_y_ratios = 3;
            bid_series.type = auction_series_type.guyin_pan;

            // Captured by both handlers below. The visibility handler replots only once a size
            // change has happened while visible, so the first layout comes from SizeChanged.
            bool is_size_init = false;   // 在显示指标后，初始化一次图表

            parent_canvas.IsVisibleChanged += (sender, e) => {
                if (is_size_init && (bool)e.NewValue) {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                }
            };

            // Height changes alter how many y divisions fit, so the count is recomputed before the
            // replot; hidden canvases are skipped.
            parent_canvas.SizeChanged += (sender, e) => {
                if (parent_canvas.IsVisible) {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                    is_size_init = true;
                }
            };
        }

        /// <summary>
        /// The format is chosen before the group lookup, so it changes even if no group or main
        /// series is found. Until the main series' pre-request cache has entries, nothing else is
        /// touched.
        /// </summary>
        public override void update_pre_request_reply_from_main_series() {
            GroupGather series_gather = null;
            if (_security.market.IsOneOfForeign) {
                format_string = "F4";
            } else {
                format_string = "F3";
            }

            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out series_gather)) {
                if (series_gather.main_serise == null)
                    return;

                // 处理预备数据到达之前，可能会出现未知值（数据初始化时也会调用此句，传过来的数据是空值）
                Dictionary<Field, FieldValue> dictionary = ((TrendBasePack)series_gather.main_serise).group_trend_pre_request_cache_dic;
                if (dictionary != null && dictionary.Count > 0) {
                    Dictionary<Field, FieldValue> new_field_values = dictionary;

                    double prev_close = new_field_values[QuoteFields.prev_close].ValueAs<double>();   // 取得昨日收盘价
                    // A NaN previous close clears the y range and replots axes. Execution still
                    // continues with the axis setup below.
                    if (double.IsNaN(prev_close)) {
                        parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                        parent_canvas.axes.replot();
                    }
                    double upper_limit = new_field_values[QuoteFields.high].ValueAs<double>();
                    double lower_limit = new_field_values[QuoteFields.low].ValueAs<double>();

                    parent_canvas.axis_x.show_last = true;
                    // Passes 4 to Misc.average_layout for the x divisions, with the last x label
                    // shown except for foreign markets.
                    parent_canvas.axes.x_ratios = Misc.average_layout(4);
                    // 定义港股最后一个刻度不显示，防止最后一根K线方框超出plot范围
                    if (_security.market.IsOneOfForeign) {
                        parent_canvas.axis_x.show_last = false;
                    }

                    // Y divisions depend on the current plot height; see cal_y_axis_count.
                    cal_y_axis_count();
                    parent_canvas.axis_x.family = family;
                    // Points axis_ya at axis_y; both later receive the same format string.
                    parent_canvas.axis_ya = parent_canvas.axis_y;
                }
            }
        }

        /// <summary>
        /// Recomputes the whole indicator from the main series' cached trend reply. It copies the
        /// x-axis setup, builds one point per reply item, runs the MACD formula, fits a symmetric y
        /// range and refreshes the title bar. The main series is cast to TrendAndMaPack here, so a
        /// main series of another type throws InvalidCastException.
        /// </summary>
        public override void update_request_reply_from_main_series() {
            GroupGather series_gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out series_gather)) {
                if (series_gather.main_serise == null)
                    return;
                TrendReplyData cache_dic = ((TrendBasePack)series_gather.main_serise).group_trend_data_cache_dic;

                // 为了平时分时图时是否加载集合竞价的statement
                if (is_need_actuion) {
                    parent_canvas.has_jihe = ((TrendAndMaPack)series_gather.main_serise).parent_canvas.has_jihe;
                }

                // Cleared before both branches so an empty reply leaves no stale values for the
                // title or hover summary.
                kdj_dic.Clear();

                polyline_series_data top_data = new polyline_series_data();
                // An empty or missing reply gives every line series the same one-point NaN data
                // stamped with the current time, replacing earlier data; the title bar is not
                // refreshed on this path.
                if (cache_dic == null || cache_dic.data == null || cache_dic.data_ex == null || cache_dic.data.Count <= 0 || cache_dic.data_ex.Count <= 0) {
                    top_data.points.Clear();
                    top_data.points.Add(new polyline_point(double.NaN, DateTime.Now));
                    dea_series.series_data = top_data;
                    diff_series.series_data = top_data;
                    macd_series.series_data = top_data;
                    bid_series.series_data = new acuction_series_data();
                    return;
                } else {
                    polyline_series_data bottom_data = new polyline_series_data();
                    column_series_data macd_data = new column_series_data();
                    // Scales and multi-day settings are copied from the main series so these
                    // points line up in time with the main pane.
                    parent_canvas.axis_x.set_scales(((TrendBasePack)series_gather.main_serise).trend_asix_scales);
                    parent_canvas.axis_x.is_mulity_trend = ((TrendAndMaPack)series_gather.main_serise).parent_canvas.axis_x.is_mulity_trend;
                    parent_canvas.axis_x.mulity_count = ((TrendAndMaPack)series_gather.main_serise).parent_canvas.axis_x.mulity_count;
                    parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());

                    // 由主序列（分时或走势）的request回复数据初始化数据缓存池
                    List<double> price_list = new List<double>();
                    // Placeholder points of value 0 are created at each item's time, while
                    // price_list is filled in the same order. Index i therefore refers to the same
                    // moment in every array used below.
                    foreach (var item in cache_dic.data) {
                        double price = item.field_values[QuoteFields.latest].ValueAs<double>();
                        top_data.points.Add(new polyline_point(0, item.date_time));
                        bottom_data.points.Add(new polyline_point(0, item.date_time));
                        macd_data.points.Add(new column_point(0, 0, item.date_time, ""));
                        price_list.Add(price);
                    }

                    double[] price_arry = price_list.ToArray();
                    double[] out_diff = new double[price_list.Count];
                    double[] out_dea = new double[price_list.Count];
                    double[] out_macd = new double[price_list.Count];

                    // The same price array is passed for both price inputs; list_param supplies
                    // short period, long period and moving-average period in that order, and the
                    // three output arrays have one slot per price.
                    Weldalio.Sdk.Misc.formulas.diff_dea_macd(false, price_arry, price_arry, list_param[0], list_param[1], list_param[2], out_diff, out_dea, out_macd, null, 3);
                    // DEA goes to the top line and DIFF to the bottom line, while each MACD column
                    // spans 0 to its value. Points sharing a timestamp overwrite each other in
                    // kdj_dic, so the later one wins.
                    for (int i = 0; i < price_list.Count; i++) {
                        top_data.points[i].value = out_dea[i];
                        bottom_data.points[i].value = out_diff[i];
                        macd_data.points[i].begin_value = 0;
                        macd_data.points[i].close_price = macd_data.points[i].end_value = out_macd[i];

                        kdj_item_data k = new kdj_item_data();
                        k.k_value = out_macd[i];
                        k.d_value = out_diff[i];
                        k.j_value = out_dea[i];
                        kdj_dic[top_data.points[i].date_time] = k;
                    }

                    // Example: DEA highest 0.05, DIFF lowest −0.08, MACD within those, gives
                    // max_macd 0.05, min_macd −0.08 and max_abs 0.08. A domestic market then gets
                    // a range of ±0.081 and a foreign one ±0.088. If the result is NaN, max_abs
                    // becomes 0, so both cases pad it to ±0.001 and the range never collapses to
                    // zero width.
                    double max_macd = Math.Max(Math.Max(top_data.highest, bottom_data.highest), macd_data.highest);
                    double min_macd = Math.Min(Math.Min(top_data.lowest, bottom_data.lowest), macd_data.lowest);
                    double max_abs = Math.Max(Math.Abs(max_macd), Math.Abs(min_macd));
                    max_abs = double.IsNaN(max_abs) ? 0 : max_abs;

                    if (_security.market.IsOneOfForeign) {
                        max_abs += max_abs > 0 ? (max_abs / 10) : 0.001;
                    } else {
                        max_abs += 0.001;
                    }

                    parent_canvas.axis_y.base_value = 0;
                    parent_canvas.axis_y.set_single_range(-max_abs, max_abs);

                    parent_canvas.axis_ya.format_string = format_string;
                    parent_canvas.axis_y.format_string = format_string;

                    // Pens are taken from list_series entries 1 and 0, matching the DEA/DIFF order
                    // set in the constructor.
                    dea_series.series_pen = list_series[1].series_pen;
                    dea_series.series_data = top_data;
                    diff_series.series_pen = list_series[0].series_pen;
                    diff_series.series_data = bottom_data;
                    macd_series.series_data = macd_data;

                    bid_series.series_data = new acuction_series_data();

                    // Runs after kdj_dic is refilled so the title bar shows values from the new
                    // data at the last mouse position.
                    UpdateTitleData();
                }
            }
        }

        /// <summary>
        /// Gives roughly one y division per 30 pixels in each half of the plot, kept even so zero
        /// stays on a gridline. A height of 200 gives floor(100/30)=3, doubled to 6; a height of 50
        /// gives 0, which is raised to 1.
        /// </summary>
        private void cal_y_axis_count() {
            uint count = (uint)Math.Floor(((parent_canvas.plot_area.Height / 2) / 30));
            count = count * 2;
            if (count < 1) {
                count = 1;
            }
            parent_canvas.axes.y_ratios = Misc.average_layout(count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(count);
        }



        /// <summary>
        /// Fills the chart group's title bar with MACD, DIFF and DEA at the time under pre_mouse_x,
        /// the last x passed to summary_from_position. Each value gets a rise or fall mark against
        /// the previous axis point; with no matching time it falls back to the last two kdj_dic
        /// entries. Any exception is swallowed, leaving the title unchanged.
        /// </summary>
        public void UpdateTitleData() {
            try {
                chart_group_Widget chart_group = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);
                // Converts the mouse x into a fraction of plot width after removing the auction
                // area and y axis widths: x 260, widths 40 and 20, plot 400 gives 200/400 = 0.5.
                double proportion = (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
                if (kdj_dic.ContainsKey(parent_canvas.axis_x.ratio_to_value(proportion))) {
                    DateTime current_value = parent_canvas.axis_x.ratio_to_value(proportion);
                    int index_value = parent_canvas.axis_x.value_to_index(current_value);
                    // The previous index is clamped at 0, so on the first point previous and
                    // current coincide and every mark is Non.
                    index_value = index_value - 1 >= 0 ? index_value - 1 : 0;
                    DateTime pre_value = parent_canvas.axis_x.index_to_value(index_value);
                    if (!kdj_dic.ContainsKey(current_value) || !kdj_dic.ContainsKey(pre_value)) {
                        return;
                    }

                    double current_k = kdj_dic[current_value].k_value;
                    double current_d = kdj_dic[current_value].d_value;
                    double current_j = kdj_dic[current_value].j_value;

                    double pre_k = kdj_dic[pre_value].k_value;
                    double pre_d = kdj_dic[pre_value].d_value;
                    double pre_j = kdj_dic[pre_value].j_value;

                    SeriesMark resultk_mark = SeriesMark.Non;
                    if (current_k > pre_k)
                        resultk_mark = SeriesMark.Increase;
                    else if (current_k < pre_k)
                        resultk_mark = SeriesMark.Decrease;

                    SeriesMark resultd_mark = SeriesMark.Non;
                    if (current_d > pre_d)
                        resultd_mark = SeriesMark.Increase;
                    else if (current_d < pre_d)
                        resultd_mark = SeriesMark.Decrease;

                    SeriesMark resultj_mark = SeriesMark.Non;
                    if (current_j > pre_j)
                        resultj_mark = SeriesMark.Increase;
                    else if (current_j < pre_j)
                        resultj_mark = SeriesMark.Decrease;

                    List<summary_value> result_list = new List<summary_value>();

                    result_list.Add(new summary_value("MACD(" + this.list_param[0] + "," + this.list_param[1] + "," + this.list_param[2] + ")", "Brush.SecurityName", SeriesMark.Non));
                    // NaN is shown as "0.00" whatever the format. The brush is Rise only for
                    // values above zero, so zero and NaN both use Fall.
                    result_list.Add(new summary_value("MACD:" + (double.IsNaN(kdj_dic[current_value].k_value) ? "0.00" : kdj_dic[current_value].k_value.ToString(format_string)), kdj_dic[current_value].k_value > 0 ? "Brush.Rise" : "Brush.Fall", resultk_mark));

                    // DIFF and DEA rows appear only while their series are marked shown, and carry
                    // each series' pen brush as text.
                    if (this.list_series[0].is_show)
                        result_list.Add(new summary_value("DIFF:" + (double.IsNaN(kdj_dic[current_value].d_value) ? "0.00" : kdj_dic[current_value].d_value.ToString(format_string)), "Brush.TrendLine", resultd_mark, this.diff_series.series_pen.Brush.ToString()));

                    if (this.list_series[1].is_show)
                        result_list.Add(new summary_value("DEA:" + (double.IsNaN(kdj_dic[current_value].j_value) ? "0.00" : kdj_dic[current_value].j_value.ToString(format_string)), "Data.ave_line", resultj_mark, this.dea_series.series_pen.Brush.ToString()));


                    chart_group.FillTitleBarContent(result_list, GetType());
                } else {
                    // The fallback compares the last two times in kdj_dic; with a single entry
                    // both indexes are 0 and all marks stay Non.
                    if (kdj_dic.Any()) {

                        List<DateTime> last_dt = kdj_dic.Keys.ToList();
                        DateTime current_value = last_dt[last_dt.Count - 1];
                        int index_value = last_dt.Count - 2 >= 0 ? last_dt.Count - 2 : 0;
                        DateTime pre_value = last_dt[index_value];

                        if (!kdj_dic.ContainsKey(current_value) || !kdj_dic.ContainsKey(pre_value)) {
                            return;
                        }

                        double current_k = kdj_dic[current_value].k_value;
                        double current_d = kdj_dic[current_value].d_value;
                        double current_j = kdj_dic[current_value].j_value;

                        double pre_k = kdj_dic[pre_value].k_value;
                        double pre_d = kdj_dic[pre_value].d_value;
                        double pre_j = kdj_dic[pre_value].j_value;

                        SeriesMark resultk_mark = SeriesMark.Non;
                        if (current_k > pre_k)
                            resultk_mark = SeriesMark.Increase;
                        else if (current_k < pre_k)
                            resultk_mark = SeriesMark.Decrease;

                        SeriesMark resultd_mark = SeriesMark.Non;
                        if (current_d > pre_d)
                            resultd_mark = SeriesMark.Increase;
                        else if (current_d < pre_d)
                            resultd_mark = SeriesMark.Decrease;

                        SeriesMark resultj_mark = SeriesMark.Non;
                        if (current_j > pre_j)
                            resultj_mark = SeriesMark.Increase;
                        else if (current_j < pre_j)
                            resultj_mark = SeriesMark.Decrease;

                        List<summary_value> result_list = new List<summary_value>();

                        result_list.Add(new summary_value("MACD(" + this.list_param[0] + "," + this.list_param[1] + "," + this.list_param[2] + ")", "Brush.SecurityName", SeriesMark.Non));
                        result_list.Add(new summary_value("MACD:" + (double.IsNaN(kdj_dic[current_value].k_value) ? "0.00" : kdj_dic[current_value].k_value.ToString(format_string)), kdj_dic[current_value].k_value > 0 ? "Brush.Rise" : "Brush.Fall", resultk_mark));

                        if (this.list_series[0].is_show)
                            result_list.Add(new summary_value("DIFF:" + (double.IsNaN(kdj_dic[current_value].d_value) ? "0.00" : kdj_dic[current_value].d_value.ToString(format_string)), "Brush.TrendLine", resultd_mark, this.diff_series.series_pen.Brush.ToString()));

                        if (this.list_series[1].is_show)
                            result_list.Add(new summary_value("DEA:" + (double.IsNaN(kdj_dic[current_value].j_value) ? "0.00" : kdj_dic[current_value].j_value.ToString(format_string)), "Data.ave_line", resultj_mark, this.dea_series.series_pen.Brush.ToString()));

                        chart_group.FillTitleBarContent(result_list, GetType());
                    }
                }

            } catch (Exception) {

            }
        }


        /// <summary>
        /// Stores mouse_x for UpdateTitleData and returns label/value pairs for the time under the
        /// cursor. It uses the latest kdj_dic entry when that time has no value. An empty kdj_dic
        /// yields an empty list; marks here are always Non.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x) {
            pre_mouse_x = mouse_x;
            double proportion = ((double)mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            DateTime selected_value = parent_canvas.axis_x.ratio_to_value(proportion);

            if (!kdj_dic.ContainsKey(selected_value) && kdj_dic.Count != 0) {
                selected_value = kdj_dic.Last().Key;
            }

            if (kdj_dic.ContainsKey(selected_value)) {
                List<KeyValuePair<string, summary_value>> result_list = new List<KeyValuePair<string, summary_value>>();

                result_list.Add(new KeyValuePair<string, summary_value>("MACD(" + this.list_param[0] + "," + this.list_param[1] + "," + this.list_param[2] + ")", new summary_value("", "Brush.SecurityName", SeriesMark.Non)));
                result_list.Add(new KeyValuePair<string, summary_value>("MACD:", new summary_value((double.IsNaN(kdj_dic[selected_value].k_value) ? "0.00" : kdj_dic[selected_value].k_value.ToString(format_string)), kdj_dic[selected_value].k_value > 0 ? "Brush.Rise" : "Brush.Fall", SeriesMark.Non)));

                if (this.list_series[0].is_show)
                    result_list.Add(new KeyValuePair<string, summary_value>("DIFF:", new summary_value((double.IsNaN(kdj_dic[selected_value].d_value) ? "0.00" : kdj_dic[selected_value].d_value.ToString(format_string)), "Brush.TrendLine", SeriesMark.Non, this.diff_series.series_pen.Brush.ToString())));

                if (this.list_series[1].is_show)
                    result_list.Add(new KeyValuePair<string, summary_value>("DEA:", new summary_value((double.IsNaN(kdj_dic[selected_value].j_value) ? "0.00" : kdj_dic[selected_value].j_value.ToString(format_string)), "Data.ave_line", SeriesMark.Non, this.dea_series.series_pen.Brush.ToString())));

                return result_list;
            }
            return new List<KeyValuePair<string, summary_value>>();

        }

        /// <summary>
        /// Returns null rather than an empty list, so callers must handle null for time-range
        /// summaries.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time) {
            return null;
        }


    }



}
