/*
 * Draws three relative-strength lines in a chart pane that follows a group's main series. When the
 * main series has new data, update_request_reply_from_main_series takes each point's latest price
 * from that series' cache and passes them with list_param's three periods to the formulas helper.
 * The three arrays it fills become the polyline series and the time-keyed kdj_dic, and the y range
 * is set from them. UpdateTitleData and both summary_from_position overloads read kdj_dic to show
 * each line's value at a time, with a rise or fall mark against the previous axis point. Canvas
 * visibility and size handlers recount the y grid bands and replot.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Weldalio.Widgets
{
    public class RsiPack : TrendBasePack
    {
        /// <summary>
        /// Only the previous close is asked for up front; update_pre_request_reply_from_main_series
        /// later reads it by this same key from the main series' cache.
        /// </summary>
        private readonly List<QuoteField> pre_request_fields = new List<QuoteField>
        {
            QuoteFields.prev_close
        };

        /// <summary>
        /// Stays empty, so get_request_fields returns no fields of its own; the line values come
        /// from the main series' cached trend data instead.
        /// </summary>
        private readonly List<Field> request_fields = new List<Field>();

        /// <summary>
        /// 参数范围
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>()
                {
                    new KeyValuePair<int, int>(2,200),
                    new KeyValuePair<int, int>(2,200),
                    new KeyValuePair<int, int>(2,200)
                };

        /// <summary>
        /// Holds only the latest-price field, the same field every data item is read by when the
        /// lines are built.
        /// </summary>
        private readonly List<Field> subscription_fields = new List<Field> { QuoteFields.latest as Field };

        public override List<QuoteField> get_pre_request_fields()
        {
            return pre_request_fields;
        }

        /// <summary>
        /// One default period per line, in the same order as the series named RSI1, RSI2 and RSI3.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int>() { 6, 12, 24 };
        }

        public override List<int> get_default_show()
        {
            return new List<int>() { 1, 1, 1 };
        }

        /// <summary>
        /// One color entry per line, in the same order as the default periods.
        /// </summary>
        public override List<string> get_default_color()
        {
            return new List<string>() { "4", "6", "10" };
        }

        /// <summary>
        /// Returns the field itself rather than a copy, so a caller that edits the list also
        /// changes the bounds is_param_correct checks.
        /// </summary>
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string>() { "移动平均周期", "移动平均周期", "移动平均周期" };
        }

        /// <summary>
        /// Accepts exactly three periods, each inside its own inclusive bound pair from
        /// list_min_max. For example {6, 12, 24} passes, while {1, 12, 24}, {6, 12, 201} or a
        /// two-item list returns false. A null list throws, because Count is read without a check.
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

        public override List<Field> get_request_fields()
        {
            return request_fields;
        }

        /// <summary>
        /// Empties the time-keyed value map and calls OnlyClearSeries_data on the three lines and
        /// both auction series. The series are not removed from the canvas here, so the next data
        /// reply can fill them again.
        /// </summary>
        public override void ClearPoints()
        {
            kdj_dic.Clear();

            rsi6_series.OnlyClearSeries_data();
            rsi24_series.OnlyClearSeries_data();
            rsi12_series.OnlyClearSeries_data();

            bid_series.OnlyClearSeries_data();

            this.kcb_series.OnlyClearSeries_data();
        }

        /// <summary>
        /// The 6/12/24 in these names match only the default periods; the periods actually used
        /// come from list_param.
        /// </summary>
        private polyline_series rsi6_series = new polyline_series();
        private polyline_series rsi12_series = new polyline_series();
        private polyline_series rsi24_series = new polyline_series();

        /// <summary>
        /// Fixed name; the setter throws away any value given to it.
        /// </summary>
        public override string pack_name { get => "RSI"; set { } }
        public override string display_name { get => "RSI"; set { } }

        /// <summary>
        /// Values of the three lines per point time, filled in
        /// update_request_reply_from_main_series: k_value holds the first line, d_value the second
        /// and j_value the third. The keys are sorted by time, so the last key is the newest point,
        /// which the title and hover code fall back to.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

        /// <summary>
        /// Both auction series get empty or shared data on every reply. kcb_series also has its
        /// session times set for securities that IsCYB_KCB selects.
        /// </summary>
        private auction_series bid_series = new auction_series();
        private kcb_auction_series kcb_series = new kcb_auction_series();

        /// <summary>
        /// One data object handed to kcb_series on every reply path; this class never fills it.
        /// </summary>
        kcb_auction_series_data kcb_series_data = new kcb_auction_series_data();

        /// <summary>
        /// Last mouse x seen by summary_from_position. UpdateTitleData reuses it to pick the same
        /// time again after new data arrives.
        /// </summary>
        double pre_mouse_x;
        double pre_mouse_y;
        /// <summary>
        /// Registers all five series with the chart canvas, passing true as the second argument
        /// only for the first line. The three lines are added to list_series in order, so
        /// list_series[0..2] match list_param[0..2] and the title rows. The group id and
        /// main-series flag tie this pack to the ChartGroupManager entry that both reply handlers
        /// look up.
        /// </summary>
        public RsiPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_chart_navi.core_chart.canvas.add_series(rsi6_series, true);
            parent_chart_navi.core_chart.canvas.add_series(rsi12_series, false);
            parent_chart_navi.core_chart.canvas.add_series(rsi24_series, false);
            parent_chart_navi.core_chart.canvas.add_series(bid_series, false);
            parent_chart_navi.core_chart.canvas.add_series(kcb_series, false);
            // The display names follow list_series order, not the periods.
            rsi6_series.name = "RSI1";
            rsi12_series.name = "RSI2";
            rsi24_series.name = "RSI3";

            // The order matters: pens in the data update, and is_show in the title and summary
            // code, are read by these indexes.
            list_series.Add(rsi6_series);
            list_series.Add(rsi12_series);
            list_series.Add(rsi24_series);

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            bid_series.grid_lines_y_ratios = (uint)3;
            bid_series.type = 2;

            // Shared by both handlers. It becomes true only after a resize seen while visible, so
            // becoming visible recounts and replots only once the canvas has had a real size.
            bool is_size_init = false;
            parent_canvas.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (this.parent_chart_navi != null)
                    {
                        // Pushes this pack's security back to the chart whenever the pane becomes
                        // visible again.
                        this.parent_chart_navi.Security = this._security;
                    }
                    if (is_size_init)
                    {
                        cal_y_axis_count();
                        parent_canvas.re_plot_all_serieses();
                    }
                }
            };

            // Resizes while the canvas is hidden are ignored; the next resize while visible
            // recounts the y grid from the new height.
            parent_canvas.SizeChanged += (object sender, SizeChangedEventArgs e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                    is_size_init = true;
                }
            };
        }

        /// <summary>
        /// Runs on the main series' pre-request reply and returns quietly if the group, its main
        /// series or its cached pre-request values are missing. A NaN previous close sets NaN y
        /// bounds and replots the axes, but the method still goes on. It then sets a zero base
        /// value, four even x ratios, a fresh y grid count and this pack's family.
        /// </summary>
        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather gather_ = null;
            if (!ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather_))
            {
                return;
            }

            if (gather_.main_serise == null)
            {
                return;
            }

            Dictionary<Field, FieldValue> group_trend_pre_request_cache_dic = (gather_.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;
            if (group_trend_pre_request_cache_dic == null || group_trend_pre_request_cache_dic.Count <= 0)
            {
                return;
            }

            // The cache is non-empty here and must hold prev_close, since the indexer is read
            // without TryGetValue.
            double base_value = group_trend_pre_request_cache_dic[QuoteFields.prev_close].ValueAsDouble();
            if (double.IsNaN(base_value))
            {
                this.parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                parent_canvas.axes.replot();
            }

            rsi6_series.parent_canvas.axis_y.base_value = 0;
            rsi6_series.parent_canvas.axes.x_ratios = Misc.average_layout((uint)4);
            this.cal_y_axis_count();
            rsi6_series.parent_canvas.axis_x.family = this.family;
            // After this, axis_ya refers to the same axis object as axis_y.
            rsi6_series.parent_canvas.axis_ya = rsi6_series.parent_canvas.axis_y;
        }

        /// <summary>
        /// Rebuilds all three lines from the main series' cached trend data. First it looks up the
        /// group, copies auction-area settings from the main pane, clears kdj_dic and sets the kcb
        /// session times once. Bad or missing data then gives a single NaN point. Otherwise it
        /// copies the x scales, computes the values, fills kdj_dic, sets the y range and assigns
        /// the data in one edit block. Every path that draws ends with UpdateTitleData.
        /// </summary>
        public override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather gather_ = null;
            if (!ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather_))
            {
                return;
            }

            if (gather_.main_serise == null)
            {
                return;
            }

            var data = (gather_.main_serise as TrendBasePack).group_trend_data_cache_dic;

            // The auction-area flags and the jihe_area width come from the main pane.
            // summary_from_position and UpdateTitleData subtract that width when turning mouse x
            // into a time. These lines need the main series to be a TrendAndMaPack.
            parent_canvas.has_jihe = (gather_.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
            parent_canvas.jihe_area = (gather_.main_serise as TrendAndMaPack).parent_canvas.jihe_area;

            parent_canvas.has_kcb_jihe = (gather_.main_serise as TrendAndMaPack).parent_canvas.has_kcb_jihe;

            // Cleared before any early return, so after a bad-data reply the title and hover
            // readouts find no stored values.
            kdj_dic.Clear();

            polyline_series_data rsi6_series_data = new polyline_series_data();

            if (SecurityToBlock.instance.IsCYB_KCB(_security))
            {
                if (parent_canvas.has_kcb_jihe)
                {
                    // Year 1 is DateTime's default value, meaning the session times were never
                    // set. Once set, they are kept for later replies.
                    if (kcb_series.begin_time.Year == 1 || kcb_series.end_time.Year == 1)
                    {
                        // The session string is split on commas, and items 4 and 5 are used as
                        // start and end in yyyyMMddHHmm form. With fewer than six items the times
                        // stay unset.
                        var periods = time_zone_market_info_service.instance.GetAuctiontimeSession(_security).Split(',');
                        if (periods.Length >= 6)
                        {
                            var start = periods[4];
                            var end = periods[5];
                            try
                            {
                                // TryParseExact does not throw on bad text. A failed parse leaves
                                // DateTime.MinValue, so Year is still 1 and parsing is tried again
                                // on the next reply.
                                DateTime.TryParseExact(start, "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out var start_time);
                                DateTime.TryParseExact(end, "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out var end_time);

                                // Ticks give the session length; for example, a start at 09:15 and
                                // an end at 09:25 on the same day yield 600 total seconds.
                                var start_time_span = new TimeSpan(start_time.Ticks);
                                var end_time_span = new TimeSpan(end_time.Ticks);

                                kcb_series.total_seconds = end_time_span.Subtract(start_time_span).TotalSeconds;
                                kcb_series.begin_time = start_time;
                                kcb_series.end_time = end_time;
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
            }

            // No usable data: all three lines share one NaN point stamped with the current time,
            // and the bid series gets a new empty data object.
            if (data == null || data.IsBad())
            {
                rsi6_series_data.points.Clear();
                rsi6_series_data.points.Add(new polyline_point(double.NaN, DateTime.Now));
                // Edit mode wraps all series assignments; the finally block makes EndEditMode run
                // even if an assignment throws.
                parent_canvas.BeginEditMode();
                try
                {
                    rsi6_series.series_data = rsi6_series_data;
                    rsi12_series.series_data = rsi6_series_data;
                    rsi24_series.series_data = rsi6_series_data;

                    bid_series.series_data = new acuction_series_data();

                    this.kcb_series.series_data = kcb_series_data;
                }
                finally
                {
                    parent_canvas.EndEditMode();
                }

                // The title still refreshes. kdj_dic is empty here, so only the parameter header
                // appears, unless the cross-line check returns first.
                UpdateTitleData();
                return;
            }
            // The x scales and multi-day settings come from the main series. The trading session
            // is applied only for a single-day view, meaning not multi-trend or a count of one.
            parent_canvas.axis_x.set_scales((gather_.main_serise as TrendBasePack).trend_asix_scales);
            parent_canvas.axis_x.is_mulity_trend = (gather_.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
            parent_canvas.axis_x.mulity_count = (gather_.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
            if (!parent_canvas.axis_x.is_mulity_trend || parent_canvas.axis_x.mulity_count == 1)
            {
                parent_canvas.axis_x.set_trading_session_collection(this._security.Market.Info.TradeTime);
            }
            // The grid line count follows the x axis count that was just set.
            parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());

            var rsi12_series_data = new polyline_series_data();
            var rsi24_series_data = new polyline_series_data();
            var line_data = new List<double>();
            // One placeholder point per data item keeps the three lines aligned by index with
            // line_data; the values are written after the formula runs.
            foreach (var item in data.data)
            {
                // The latest price of each point is the only input to the formula.
                var value = item.field_values[QuoteFields.latest].ValueAsDouble();

                rsi6_series_data.points.Add(new polyline_point(0, item.date_time));
                rsi12_series_data.points.Add(new polyline_point(0, item.date_time));
                rsi24_series_data.points.Add(new polyline_point(0, item.date_time));

                line_data.Add(value);
            }

            var values = line_data.ToArray();
            var rsi6 = new double[line_data.Count];
            var rsi12 = new double[line_data.Count];
            var rsi24 = new double[line_data.Count];

            // The periods go in the same order as the arrays, so rsi6 pairs with list_param[0],
            // rsi12 with [1] and rsi24 with [2]. The arrays are read back by index afterward, and
            // NaN entries are handled below.
            Sdk.Misc.formulas.get_rsi_data(values, rsi6, rsi12, rsi24, list_param[0], list_param[1], list_param[2]);

            // Copies the values into the points and into kdj_dic by point time. A repeated time
            // overwrites the earlier map entry, while both points stay in the series.
            for (int i = 0; i < line_data.Count; i++)
            {
                rsi6_series_data.points[i].value = rsi6[i];
                rsi12_series_data.points[i].value = rsi12[i];
                rsi24_series_data.points[i].value = rsi24[i];

                kdj_item_data kdj = new kdj_item_data() { k_value = rsi6[i], d_value = rsi12[i], j_value = rsi24[i] };
                kdj_dic[rsi6_series_data.points[i].date_time] = kdj;
            }

            // Only the slow line's values are checked at first. If it has no number at all, the y
            // range is left as it was.
            var rsi_list = new List<double>();
            foreach (var value in rsi24)
            {
                if (!double.IsNaN(value))
                {
                    rsi_list.Add(value);
                }
            }

            // No valid slow value yet: each series gets its own line's data without rescaling,
            // and the title still refreshes.
            if (rsi_list.Count <= 0)
            {
                parent_canvas.BeginEditMode();
                try
                {
                    this.rsi6_series.series_data = rsi6_series_data;
                    this.rsi12_series.series_data = rsi12_series_data;
                    this.rsi24_series.series_data = rsi24_series_data;

                    this.bid_series.series_data = new acuction_series_data();

                    this.kcb_series.series_data = kcb_series_data;
                }
                finally
                {
                    parent_canvas.EndEditMode();
                }

                UpdateTitleData();
                return;
            }
            // Axis floor is 60% of the smallest valid value of the three lines and the ceiling 140%
            // of the largest; any ceiling above 1 is then pinned to 100. Example: values 40..70 give
            // a range of 24 to 100, so only an all-sub-unit day keeps the 1.4 ceiling.
            rsi_list.AddRange(rsi6.Concat(rsi12).Where(value => !double.IsNaN(value)));
            // Math.Abs is applied before scaling. For example, a minimum of 20 gives a floor of
            // 12, and a maximum of 80 gives 112, which the check below pins to 100.
            var min_value = Math.Abs(rsi_list.Min()) * 0.6;
            var max_value = Math.Abs(rsi_list.Max()) * 1.4;
            if (max_value > 1)
            {
                max_value = 100;
            }
            this.rsi6_series.parent_canvas.axis_y.set_single_range(min_value, max_value);

            parent_canvas.BeginEditMode();
            try
            {
                // Each line takes the pen of the list_series entry at its own index before its
                // data is assigned.
                this.rsi6_series.series_pen = this.list_series[0].series_pen;
                this.rsi6_series.series_data = rsi6_series_data;
                this.rsi12_series.series_pen = this.list_series[1].series_pen;
                this.rsi12_series.series_data = rsi12_series_data;
                this.rsi24_series.series_pen = this.list_series[2].series_pen;
                this.rsi24_series.series_data = rsi24_series_data;

                // The bid series is reset to a new empty data object on every path.
                this.bid_series.series_data = new acuction_series_data();

                this.kcb_series.series_data = kcb_series_data;
            }
            finally
            {
                parent_canvas.EndEditMode();
            }

            UpdateTitleData();
        }

        /// <summary>
        /// Chooses an even number of y grid bands, about one per 30 pixels of plot height. A height
        /// of 150 gives floor(150 / 2 / 30) = 2, doubled to 4. Any height under 60 gives 0, which
        /// is raised to 1. The same layout goes to both the axes and the grid lines.
        /// </summary>
        void cal_y_axis_count()
        {
            uint y_count = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (y_count < 1)
            {
                y_count = 1;
            }

            parent_canvas.axes.y_ratios = Misc.average_layout(y_count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_count);
        }

        /// <summary>
        /// Fills the group's title bar with the parameter header and a value and direction row for
        /// each shown line. The time comes from the last stored mouse x; a pointer outside the
        /// chart grid uses ratio 1, the right edge. If the cross-line menu is on and the pointer is
        /// inside, it returns without touching the title. A time with no stored values falls back
        /// to the last two keys of kdj_dic, and any exception is swallowed.
        /// </summary>
        public void UpdateTitleData()
        {
            try
            {
                var chart_group_widget = parent_chart_navi.get_nearest_parent_with_type<ChartGroupWidget>();

                // Turns mouse x into a 0..1 position across the plot by removing the auction-area
                // and y-axis widths. For example, x = 260 with widths 40 and 20 over a 400-wide
                // plot gives 0.5.
                double ratio = (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;

                if (chart_group_widget.menu_is_show_cross_line && !chart_group_widget.is_out_chart_grid())
                {
                    return;
                }

                if (chart_group_widget.is_out_chart_grid())
                {
                    ratio = 1d;
                }

                var summary = new List<summary_value>();
                summary.Add(new summary_value("RSI(" + list_param[0].ToString() + ", " + list_param[1].ToString() + ", " + list_param[2].ToString() + ")", BrushKeys.Gray8, SeriesMark.none, "", "", false));

                if (kdj_dic.ContainsKey(parent_canvas.axis_x.ratio_to_value(ratio)))
                {
                    DateTime highlight_time = parent_canvas.axis_x.ratio_to_value(ratio);
                    int highlight_index = parent_canvas.axis_x.value_to_index(highlight_time);

                    // The previous axis index, clamped so the first point compares against index
                    // 0.
                    highlight_index = highlight_index - 1 < 0 ? 0 : highlight_index - 1;

                    DateTime before_time = parent_canvas.axis_x.index_to_value(highlight_index);

                    // Both times must have stored values; otherwise the title is left unchanged.
                    if (!kdj_dic.ContainsKey(highlight_time) || !kdj_dic.ContainsKey(before_time))
                    {
                        return;
                    }

                    var cur_rsi6 = kdj_dic[highlight_time].k_value;
                    var cur_rsi12 = kdj_dic[highlight_time].d_value;
                    var cur_rsi24 = kdj_dic[highlight_time].j_value;

                    var before_rsi6 = kdj_dic[before_time].k_value;
                    var before_rsi12 = kdj_dic[before_time].d_value;
                    var before_rsi24 = kdj_dic[before_time].j_value;

                    // The mark is bid when the line rose since the previous point, offer when it
                    // fell, and none when equal or when either value is NaN, because every NaN
                    // comparison is false.
                    SeriesMark mark = SeriesMark.none;
                    if (cur_rsi6 > before_rsi6)
                    {
                        mark = SeriesMark.bid;
                    }
                    else if (cur_rsi6 < before_rsi6)
                    {
                        mark = SeriesMark.offer;
                    }

                    SeriesMark mark2 = SeriesMark.none;
                    if (cur_rsi12 > before_rsi12)
                    {
                        mark2 = SeriesMark.bid;
                    }
                    else if (cur_rsi12 < before_rsi12)
                    {
                        mark2 = SeriesMark.offer;
                    }

                    SeriesMark mark3 = SeriesMark.none;
                    if (cur_rsi24 > before_rsi24)
                    {
                        mark3 = SeriesMark.bid;
                    }
                    else if (cur_rsi24 < before_rsi24)
                    {
                        mark3 = SeriesMark.offer;
                    }

                    // Rows appear only for lines whose list_series entry is shown. NaN prints as
                    // 0.00 and other values with two decimals; the boll.* style keys are passed as
                    // they stand.
                    if (list_series[0].is_show)
                    {
                        summary.Add(new summary_value($"RSI{list_param[0].ToString()}" + " " + (double.IsNaN(kdj_dic[highlight_time].k_value) ? "0.00" : kdj_dic[highlight_time].k_value.ToString("F2")), "boll.mid", mark, rsi6_series.series_pen.Brush.ToString(), "", false));
                    }

                    if (list_series[1].is_show)
                    {
                        summary.Add(new summary_value($"RSI{list_param[1].ToString()}" + " " + (double.IsNaN(kdj_dic[highlight_time].d_value) ? "0.00" : kdj_dic[highlight_time].d_value.ToString("F2")), "boll.upper", mark2, rsi12_series.series_pen.Brush.ToString(), "", false));
                    }

                    if (list_series[2].is_show)
                    {
                        summary.Add(new summary_value($"RSI{list_param[2].ToString()}" + " " + (double.IsNaN(kdj_dic[highlight_time].j_value) ? "0.00" : kdj_dic[highlight_time].j_value.ToString("F2")), "boll.lower", mark3, rsi24_series.series_pen.Brush.ToString(), "", false));
                    }

                    chart_group_widget.FillTitleBarContent(summary, GetType());
                }
                else
                {
                    // Fallback when the mouse time has no data: it uses the newest key and the one
                    // before it. With a single key both are the same, so every mark is none. With
                    // an empty map only the header row is sent.
                    if (kdj_dic.Any())
                    {
                        var key_list = kdj_dic.Keys.ToList();
                        var highlight_time = key_list[key_list.Count - 1];
                        var before_index = key_list.Count - 2 < 0 ? 0 : key_list.Count - 2;
                        var before_time = key_list[before_index];

                        if (!kdj_dic.ContainsKey(highlight_time) || !kdj_dic.ContainsKey(before_time))
                        {
                            return;
                        }

                        var cur_rsi6 = kdj_dic[highlight_time].k_value;
                        var cur_rsi12 = kdj_dic[highlight_time].d_value;
                        var cur_rsi24 = kdj_dic[highlight_time].j_value;

                        var before_rsi6 = kdj_dic[before_time].k_value;
                        var before_rsi12 = kdj_dic[before_time].d_value;
                        var before_rsi24 = kdj_dic[before_time].j_value;

                        SeriesMark mark = SeriesMark.none;
                        if (cur_rsi6 > before_rsi6)
                        {
                            mark = SeriesMark.bid;
                        }
                        else if (cur_rsi6 < before_rsi6)
                        {
                            mark = SeriesMark.offer;
                        }

                        SeriesMark mark2 = SeriesMark.none;
                        if (cur_rsi12 > before_rsi12)
                        {
                            mark2 = SeriesMark.bid;
                        }
                        else if (cur_rsi12 < before_rsi12)
                        {
                            mark2 = SeriesMark.offer;
                        }

                        SeriesMark mark3 = SeriesMark.none;
                        if (cur_rsi24 > before_rsi24)
                        {
                            mark3 = SeriesMark.bid;
                        }
                        else if (cur_rsi24 < before_rsi24)
                        {
                            mark3 = SeriesMark.offer;
                        }

                        if (list_series[0].is_show)
                        {
                            summary.Add(new summary_value($"RSI{list_param[0].ToString()}" + " " + (double.IsNaN(kdj_dic[highlight_time].k_value) ? "0.00" : kdj_dic[highlight_time].k_value.ToString("F2")), "boll.mid", mark, rsi6_series.series_pen.Brush.ToString(), "", false));
                        }

                        if (list_series[1].is_show)
                        {
                            summary.Add(new summary_value($"RSI{list_param[1].ToString()}" + " " + (double.IsNaN(kdj_dic[highlight_time].d_value) ? "0.00" : kdj_dic[highlight_time].d_value.ToString("F2")), "boll.upper", mark2, rsi12_series.series_pen.Brush.ToString(), "", false));
                        }

                        if (list_series[2].is_show)
                        {
                            summary.Add(new summary_value($"RSI{list_param[2].ToString()}" + " " + (double.IsNaN(kdj_dic[highlight_time].j_value) ? "0.00" : kdj_dic[highlight_time].j_value.ToString("F2")), "boll.lower", mark3, rsi24_series.series_pen.Brush.ToString(), "", false));
                        }
                    }
                    chart_group_widget.FillTitleBarContent(summary, GetType());
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 从坐标定位生成要显示的文本
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            // Stores x for UpdateTitleData, then maps it to an axis time with the same width
            // subtraction. If that time has no values, it snaps to the newest stored time; Last()
            // on the sorted map gives the largest key. The previous time is the axis index before
            // it, floored at 0, and both times go to the overload below.
            pre_mouse_x = mouse_x;

            double ratio = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;

            DateTime highlight_time = parent_canvas.axis_x.ratio_to_value(ratio);

            if (!kdj_dic.ContainsKey(highlight_time) && kdj_dic.Count != 0)
            {
                highlight_time = kdj_dic.Last().Key;
            }
            int highlight_index = parent_canvas.axis_x.value_to_index(highlight_time);

            highlight_index = highlight_index - 1 > 0 ? highlight_index - 1 : 0;

            DateTime before_time = parent_canvas.axis_x.index_to_value(highlight_index);

            return summary_from_position(highlight_time, before_time);
        }

        /// <summary>
        /// Returns the header and one row per shown line, with the label as the key and the value
        /// text in the summary_value, unlike the title bar's combined text. Returns an empty list
        /// unless both times are stored in kdj_dic.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_date_time))
            {
                var summary = new List<KeyValuePair<string, summary_value>>();

                // The header row carries the three periods in its key and an empty value.
                summary.Add(new KeyValuePair<string, summary_value>("RSI(" + list_param[0].ToString() + ", " + list_param[1].ToString() + ", " + list_param[2].ToString() + ")", new summary_value("", BrushKeys.Gray8, SeriesMark.none, "", "", false)));

                var cur_rsi6 = kdj_dic[date_time].k_value;
                var cur_rsi12 = kdj_dic[date_time].d_value;
                var cur_rsi24 = kdj_dic[date_time].j_value;

                var before_rsi6 = kdj_dic[before_date_time].k_value;
                var before_rsi12 = kdj_dic[before_date_time].d_value;
                var before_rsi24 = kdj_dic[before_date_time].j_value;

                SeriesMark mark = SeriesMark.none;
                if (cur_rsi6 > before_rsi6)
                {
                    mark = SeriesMark.bid;
                }
                else if (cur_rsi6 < before_rsi6)
                {
                    mark = SeriesMark.offer;
                }

                SeriesMark mark2 = SeriesMark.none;
                if (cur_rsi12 > before_rsi12)
                {
                    mark2 = SeriesMark.bid;
                }
                else if (cur_rsi12 < before_rsi12)
                {
                    mark2 = SeriesMark.offer;
                }

                SeriesMark mark3 = SeriesMark.none;
                if (cur_rsi24 > before_rsi24)
                {
                    mark3 = SeriesMark.bid;
                }
                else if (cur_rsi24 < before_rsi24)
                {
                    mark3 = SeriesMark.offer;
                }

                if (list_series[0].is_show)
                {
                    // For example, list_param[0] = 6 and a stored 52.314 give the key "RSI6 " with
                    // the text "52.31"; a NaN gives "0.00".
                    summary.Add(new KeyValuePair<string, summary_value>("RSI" + list_param[0].ToString() + " ", new summary_value(double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2"), "boll.mid", mark, rsi6_series.series_pen.Brush.ToString(), "", false)));
                }

                if (list_series[1].is_show)
                {
                    summary.Add(new KeyValuePair<string, summary_value>("RSI" + list_param[1].ToString() + " ", new summary_value(double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2"), "boll.upper", mark2, rsi12_series.series_pen.Brush.ToString(), "", false)));
                }

                if (list_series[2].is_show)
                {
                    summary.Add(new KeyValuePair<string, summary_value>("RSI" + list_param[2].ToString() + " ", new summary_value(double.IsNaN(kdj_dic[date_time].j_value) ? "0.00" : kdj_dic[date_time].j_value.ToString("F2"), "boll.lower", mark3, rsi24_series.series_pen.Brush.ToString(), "", false)));
                }

                return summary;
            }

            return new List<KeyValuePair<string, summary_value>>();
        }
    }
}
