/*
 * Draws a three-line band indicator (BBIBOLL, UPR, DWN) on a sub-chart that follows the main trend
 * series of its chart group. The two reply handlers find the main series through ChartGroupManager
 * by m_group_manager_id. The pre-request handler prepares the axes from the cached previous close.
 * The request handler feeds the cached latest prices through formulas.get_bollfs_data, plots the
 * three resulting lines and stores each date's values in kdj_dic. UpdateTitleData and both
 * summary_from_position overloads read only kdj_dic, so they show just the header until a request
 * reply has filled it.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk.Misc;

namespace Weldalio.Widgets
{
    public class BollfsPack : TrendBasePack
    {
        /////////////////////////////////////////////////////////////////////////////////////////// 请求数据
        private readonly List<QuoteField> pre_request_fields = new List<QuoteField>
            {
                QuoteFields.prev_close,
            };
        public override List<QuoteField> get_pre_request_fields()
        {
            return pre_request_fields;
        }

        /// <summary>
        /// Stays empty, because the trend prices come from the group's main series cache rather
        /// than from a request of this pack.
        /// </summary>
        private readonly List<Field> request_fields = new List<Field>();
        public override List<Field> get_request_fields()
        {
            return request_fields;
        }

        public override List<int> get_default_param()
        {
            // These two values become list_param[0] and list_param[1]; they go to
            // formulas.get_bollfs_data and appear in the title as "BOLL(11, 6)".
            return new List<int> { 11, 6};
        }

        public override List<int> get_default_show()
        {
            // One show flag for each of the three lines, in the same order as list_series: middle,
            // upper, lower.
            return new List<int> { 1, 1, 1 };
        }

        public override List<string> get_default_color()
        {
            return new List<string> {"10","0","6" };
        }

        /// <summary>
        /// Inclusive bounds for the two parameters, by position; is_param_correct checks each
        /// parameter against its entry here.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>
        {
            new KeyValuePair<int,int>(1,100),
            new KeyValuePair<int,int>(1,100)
        };
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string>();
        }
        /// <summary>
        /// Accepts exactly two parameters, each within its inclusive list_min_max range of 1 to
        /// 100. For example {11, 6} passes, while {0, 6}, {11, 101} or a list of three values all
        /// return false.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 2)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                        return true;
                }
            }

            return false;
        }

        /////////////////////////////////////////////////////////////////////////////////////////// 绘制副图

        private polyline_series bbi_series = new polyline_series();
        /// <summary>
        /// Each date's upper band value is also copied into kdj_dic as d_value.
        /// </summary>
        private polyline_series upr_series = new polyline_series();
        /// <summary>
        /// Each date's lower band value is also copied into kdj_dic as j_value.
        /// </summary>
        private polyline_series dwn_series = new polyline_series();


        /// <summary>
        /// Added to the canvas but always given empty auction data in this pack; its type and grid
        /// ratio are set in the constructor.
        /// </summary>
        private auction_series bid_series = new auction_series();
        private kcb_auction_series kcb_series = new kcb_auction_series();
        /// <summary>
        /// A single shared data object, assigned to kcb_series on every reply path, so its contents
        /// carry over between updates.
        /// </summary>
        private kcb_auction_series_data kcb_series_data = new kcb_auction_series_data();

        /// <summary>
        /// Keyed by bar time in sorted order, holding the middle value in k_value, the upper value
        /// in d_value and the lower value in j_value. The title bar and the hover summaries read
        /// the band values only from here.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();
        public BollfsPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            // All five series go onto the same canvas, and bbi_series is the only one added with
            // true. Only the three lines go into list_series, whose index order 0, 1, 2 is used
            // everywhere else for pens and is_show.
            this.parent_chart_navi.core_chart.canvas.add_series(this.bbi_series, true);
            this.parent_chart_navi.core_chart.canvas.add_series(this.upr_series, false);
            this.parent_chart_navi.core_chart.canvas.add_series(this.dwn_series, false);
            this.parent_chart_navi.core_chart.canvas.add_series(this.bid_series, false);
            this.parent_chart_navi.core_chart.canvas.add_series(this.kcb_series, false);
            bbi_series.name = "BBIBOLL";
            upr_series.name = "UPR";
            dwn_series.name = "DWN";
            list_series.Add(bbi_series);
            list_series.Add(upr_series);
            list_series.Add(dwn_series);

            this.m_group_manager_id = group_manager_id;
            this._is_main_serise_in_group = is_main_series_in_group;

            bid_series.grid_lines_y_ratios = 3;
            bid_series.type = 2;

            // Shared by both handlers below: it stays false until a size change has happened while
            // the canvas was visible, so a visibility change alone does not replot an unmeasured
            // canvas.
            bool is_size_init = false;
            this.parent_canvas.IsVisibleChanged += (sender, e) =>
            {
                // Each time the canvas becomes visible it pushes this pack's security back to the
                // chart, and it replots only if a size has already been measured.
                if ((bool)e.NewValue)
                {
                    if (parent_chart_navi != null)
                    {
                        parent_chart_navi.Security = _security;
                    }
                    if (is_size_init)
                    {
                        cal_y_axis_count();
                        parent_canvas.re_plot_all_serieses();
                    }
                }
            };
            this.parent_canvas.SizeChanged += (sender, e) =>
            {
                // Resizes that happen while the canvas is hidden are ignored. The next size change
                // while it is visible recomputes the grid and sets is_size_init.
                if (this.parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                    is_size_init = true;
                }
                
            };
        }

        public override void ClearPoints()
        {
            // Empties the per-date values together with the data of all five series, so a title or
            // summary after this shows only the header until the next reply.
            this.kdj_dic.Clear();
            this.bbi_series.OnlyClearSeries_data();
            this.dwn_series.OnlyClearSeries_data();
            this.upr_series.OnlyClearSeries_data();
            this.bid_series.OnlyClearSeries_data();
            this.kcb_series.OnlyClearSeries_data();
        }

        public override string pack_name
        {
            get
            {
                return "BOLL";
            }
            set { }
        }

        public override string display_name
        {
            get
            {
                return "BOLL";
            }
            set { }
        }

        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            // A pack whose group id is not registered, or whose group has no main series yet,
            // returns without touching the axes.
            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise == null)
                    return;
                Dictionary<Field, FieldValue> pre_data = (gather.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;
                if (pre_data != null && pre_data.Count > 0)
                {
                    // A NaN previous close clears the y range to NaN and replots the axes before
                    // the common axis setup below. Both the indexer and the cast assume the cache
                    // holds prev_close and the main series is a TrendBasePack.
                    if(double.IsNaN(pre_data[QuoteFields.prev_close].ValueAsDouble()))
                    {
                        parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                        parent_canvas.axes.replot();
                    }
                    this.bbi_series.parent_canvas.axis_y.base_value = 0;
                    // The x axis is split into four equal parts, and axis_ya is made to point at
                    // the same axis object as axis_y.
                    bbi_series.parent_canvas.axes.x_ratios = Misc.average_layout(4);
                    cal_y_axis_count();
                    bbi_series.parent_canvas.axis_x.family = family;
                    bbi_series.parent_canvas.axis_ya = bbi_series.parent_canvas.axis_y;
                }
            }
        }

        public override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise == null)
                    return;

                // Prices are read from the main series' cache, not requested by this pack; the
                // auction area flags are copied from the main series so both charts lay out the
                // same left area.
                TrendReplyData data = (gather.main_serise as TrendBasePack).group_trend_data_cache_dic;

                this.parent_canvas.has_jihe = (gather.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                this.parent_canvas.jihe_area = (gather.main_serise as TrendAndMaPack).parent_canvas.jihe_area;
                this.parent_canvas.has_kcb_jihe = (gather.main_serise as TrendAndMaPack).parent_canvas.has_kcb_jihe;
                // The per-date values are cleared first, so any early return below leaves the
                // title and the summaries showing only the header.
                this.kdj_dic.Clear();

                polyline_series_data dt = new polyline_series_data();

                if (Sdk.SecurityToBlock.instance.IsCYB_KCB(_security) && this.parent_canvas.has_kcb_jihe)
                {
                    // A year of 1 means the time still holds the default DateTime, so the auction
                    // window is parsed only once. If parsing fails, TryParseExact leaves the
                    // default value and the next reply tries again.
                    if (this.kcb_series.begin_time.Year == 1 || this.kcb_series.end_time.Year == 1)
                    {
                        string[] times = time_zone_market_info_service.instance.GetAuctiontimeSession(_security).Split(new char[] { ',' });
                        // Fields 4 and 5 of the comma-separated session string hold the window
                        // start and end in yyyyMMddHHmm form. A window from 15:05 to 15:30 on the
                        // same day gives total_seconds of 1500.
                        if (times.Length >= 6)
                        {
                            string beginText = times[4];
                            string endText = times[5];

                            try
                            {
                                DateTime beginTime;
                                DateTime.TryParseExact(beginText, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out beginTime);

                                DateTime endTime;
                                DateTime.TryParseExact(endText, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out endTime);

                                TimeSpan beginSpan = new TimeSpan(beginTime.Ticks);
                                TimeSpan endSpan = new TimeSpan(endTime.Ticks);
                                this.kcb_series.total_seconds = endSpan.Subtract(beginSpan).TotalSeconds;
                                this.kcb_series.begin_time = beginTime;
                                this.kcb_series.end_time = endTime;
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
                // With missing or bad data, each of the three lines gets a single NaN point at the
                // current time. This keeps the series populated but draws nothing, and the title
                // bar is refreshed with just its header.
                if (data == null || data.IsBad())
                {
                    dt.points.Clear();

                    dt.points.Add(new polyline_point(double.NaN, DateTime.Now));
                    // BeginEditMode and EndEditMode bracket the assignments, and the finally block
                    // makes sure edit mode is closed even if an assignment throws.
                    parent_canvas.BeginEditMode();
                    try
                    {

                        this.bbi_series.series_data = dt;
                        this.upr_series.series_data = dt;
                        this.dwn_series.series_data = dt;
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

                parent_canvas.axis_x.set_scales((gather.main_serise as TrendBasePack).trend_asix_scales);
                parent_canvas.axis_x.is_mulity_trend = (gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                parent_canvas.axis_x.mulity_count = (gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                // The trading session of the security's market is applied only for a single-day
                // trend; a multi-day axis keeps the scales copied from the main series.
                if (!this.parent_canvas.axis_x.is_mulity_trend || this.parent_canvas.axis_x.mulity_count == 1)
                {
                    parent_canvas.axis_x.set_trading_session_collection(this._security.Market.Info.TradeTime);
                }
                parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());
                polyline_series_data upr_dt = new polyline_series_data();
                polyline_series_data dwn_dt = new polyline_series_data();

                List<double> list = new List<double>();
                double pre_close = 0;
                // Each reply item yields one point per line, dated like the item and filled in
                // once the formula has run. An item reported as IsPushNoUpdate reuses the previous
                // item's price; if it is the first item, that price is 0, because pre_close starts
                // at 0.
                foreach (TrendReplyDataItem item in data.data)
                {
                    double value = item.field_values[QuoteFields.latest].ValueAsDouble();

                    if (value.IsPushNoUpdate())
                    {
                        value = pre_close;
                    }
                    dt.points.Add(new polyline_point(0, item.date_time));
                    upr_dt.points.Add(new polyline_point(0, item.date_time));
                    dwn_dt.points.Add(new polyline_point(0, item.date_time));
                    list.Add(value);
                    pre_close = value;
                }

                double[] MidValue = new double[list.Count];
                double[] UprValue = new double[list.Count];
                double[] DwnValue = new double[list.Count];

                // The three output arrays have the same length as the price list, so index i in
                // each of them matches reply item i and the points built above.
                formulas.get_bollfs_data(list.ToArray(), MidValue, UprValue,DwnValue, list_param[0],list_param[1]);

                for (int i = 0; i < list.Count; i++)
                {
                    dt.points[i].value = MidValue[i];
                    upr_dt.points[i].value = UprValue[i];
                    dwn_dt.points[i].value = DwnValue[i];

                    kdj_item_data bandItem = new kdj_item_data
                    {
                        k_value = MidValue[i],
                        d_value = UprValue[i],
                        j_value = DwnValue[i]
                    };
                    // Assigning by key means a repeated bar time keeps only the values from its
                    // last occurrence.
                    this.kdj_dic[dt.points[i].date_time] = bandItem;
                }

                List<double> values = new List<double>();

                foreach (double value in MidValue)
                {
                    if (!double.IsNaN(value))
                    {
                        values.Add(value);
                    }
                }

                // When every middle value is NaN, the middle data is assigned to all three lines
                // and the y range is left unchanged, so only the header reaches the title.
                if (values.Count <= 0)
                {
                    parent_canvas.BeginEditMode();
                    try
                    {
                        this.bbi_series.series_data = dt;
                        this.upr_series.series_data = dt;
                        this.dwn_series.series_data = dt;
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

                var midValues = from it in MidValue
                            where !double.IsNaN(it)
                            select it;
                var upperValues = from it in UprValue
                            where !double.IsNaN(it)
                            select it;
                var lowerValues = from it in DwnValue
                            where !double.IsNaN(it)
                            select it;

                // The y range spans the non-NaN middle values and is widened by the non-NaN upper
                // maximum and lower minimum. For example, a middle of 10 to 12 with an upper
                // maximum of 13 and a lower minimum of 9 gives a range of 9 to 13.
                double max = midValues.Max();
                double min = midValues.Min();

                if (lowerValues.Any())
                    max = Math.Max(max, upperValues.Max());

                if (lowerValues.Any())
                    min = Math.Min(min, lowerValues.Min());

                this.bbi_series.parent_canvas.axis_y.set_single_range(min, max);
                parent_canvas.BeginEditMode();
                try
                {
                    // Each line's pen is taken from its list_series entry before its new data is
                    // assigned, so colour and data change together inside one edit.
                    this.bbi_series.series_pen = list_series[0].series_pen;
                    this.bbi_series.series_data = dt;
                    this.upr_series.series_pen = list_series[1].series_pen;
                    this.upr_series.series_data = upr_dt;
                    this.dwn_series.series_pen = list_series[2].series_pen;
                    this.dwn_series.series_data = dwn_dt;
                    this.bid_series.series_data = new acuction_series_data();
                    this.kcb_series.series_data = kcb_series_data;
                }
                finally
                {
                    parent_canvas.EndEditMode();
                }
                
                UpdateTitleData();
            }
        }

        private void cal_y_axis_count()
        {
            // Fits one horizontal grid division per 30 pixels of plot height, rounded down to an
            // even count. A 200-pixel height gives floor(3.33) * 2 = 6 divisions, while anything
            // under 60 pixels gives 0 and is raised to 1.
            uint cols = (uint)Math.Floor(this.parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (cols < 1)
                cols = 1;

            this.parent_canvas.axes.y_ratios = Misc.average_layout(cols);
            this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(cols);
        }

        public void UpdateTitleData()
        {
            try
            {
                ChartGroupWidget chart_group = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(this.parent_chart_navi);
                // Converts the last mouse x from summary_from_position into a 0 to 1 position
                // across the plot area by removing the auction area and y axis widths. With x =
                // 300, widths of 0 and 60 and a plot width of 480, the ratio is 0.5.
                double ratio = (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
                // While the cross-line menu is shown and the pointer is inside the grid, this
                // method leaves the title bar alone; once the pointer is outside the grid, ratio 1
                // pins the reading to the right edge of the axis.
                if (chart_group.menu_is_show_cross_line && !chart_group.is_out_chart_grid())
                    return;

                if (chart_group.is_out_chart_grid())
                {
                    ratio = 1;
                }

                List<summary_value> list = new List<summary_value>();
                list.Add(new summary_value("BOLL(" + list_param[0] + ", " + list_param[1] + ")", BrushKeys.Gray8, SeriesMark.normal));
                // When the date under the ratio has values, it is compared with the date one axis
                // index earlier, clamped at index 0. If that earlier date has no stored values,
                // the method returns without filling the title bar.
                if (this.kdj_dic.ContainsKey(this.parent_canvas.axis_x.ratio_to_value(ratio)))
                {
                    DateTime cur_dt = this.parent_canvas.axis_x.ratio_to_value(ratio);
                    int cur_index = this.parent_canvas.axis_x.value_to_index(cur_dt);
                    cur_index = cur_index - 1 >= 0 ? cur_index - 1 : 0;
                    DateTime pre_dt = this.parent_canvas.axis_x.index_to_value(cur_index);
                    if (!this.kdj_dic.ContainsKey(cur_dt) || !this.kdj_dic.ContainsKey(pre_dt))
                        return;

                    double cur_k_value = this.kdj_dic[cur_dt].k_value;
                    double cur_d_value = this.kdj_dic[cur_dt].d_value;
                    double cur_j_value = this.kdj_dic[cur_dt].j_value;

                    double pre_k_value = this.kdj_dic[pre_dt].k_value;
                    double pre_d_value = this.kdj_dic[pre_dt].d_value;
                    double pre_j_value = this.kdj_dic[pre_dt].j_value;

                    SeriesMark k_normal = SeriesMark.normal;
                    // A line is marked up or down only by a strict comparison with the previous
                    // date, so equal values, or a NaN on either side, give the normal mark.
                    if (cur_k_value > pre_k_value)
                    {
                        k_normal = SeriesMark.up;
                    }
                    else if (cur_k_value < pre_k_value)
                    {
                        k_normal = SeriesMark.down;
                    }

                    SeriesMark d_normal = SeriesMark.normal;
                    if (cur_d_value > pre_d_value)
                    {
                        d_normal = SeriesMark.up;
                    }
                    else if (cur_d_value < pre_d_value)
                    {
                        d_normal = SeriesMark.down;
                    }

                    SeriesMark j_normal = SeriesMark.normal;
                    if (cur_j_value > pre_j_value)
                    {
                        j_normal = SeriesMark.up;
                    }
                    else if (cur_j_value < pre_j_value)
                    {
                        j_normal = SeriesMark.down;
                    }

                    string boll_str = this.get_boll_value(this.kdj_dic[cur_dt].k_value);
                    string upr_str = this.get_upr_dwn_value(this.kdj_dic[cur_dt].d_value);
                    string dwn_str = this.get_upr_dwn_value(this.kdj_dic[cur_dt].j_value);

                    // A line appears only if it is shown and its value is neither NaN nor
                    // double.MinValue, because the formatters return null for those values.
                    if (this.list_series[0].is_show && string.IsNullOrEmpty(boll_str) != true)
                    {
                        list.Add(new summary_value("BBIBOLL:" + boll_str, "boll.mid", k_normal, this.bbi_series.series_pen.Brush.ToString()));
                    }

                    if (this.list_series[1].is_show && string.IsNullOrEmpty(upr_str) != true)
                    {
                        list.Add(new summary_value("UPR:" + upr_str, "boll.upper", d_normal, this.upr_series.series_pen.Brush.ToString()));
                    }

                    if (this.list_series[2].is_show && string.IsNullOrEmpty(dwn_str) != true)
                    {
                        list.Add(new summary_value("DWN:" + dwn_str, "boll.lower", j_normal, this.dwn_series.series_pen.Brush.ToString()));
                    }

                    chart_group.FillTitleBarContent(list, this.GetType(), null);
                    return;
                }
                else if (this.kdj_dic.Any())
                {
                    List<DateTime> times = this.kdj_dic.Keys.ToList();
                    DateTime cur_dt = times[times.Count - 1];
                    int index = times.Count - 2 >= 0 ? times.Count - 2 : 0;
                    DateTime pre_dt = times[index];
                    if (!this.kdj_dic.ContainsKey(cur_dt) || !this.kdj_dic.ContainsKey(pre_dt))
                        return;

                    double cur_k_value = this.kdj_dic[cur_dt].k_value;
                    double cur_d_value = this.kdj_dic[cur_dt].d_value;
                    double cur_j_value = this.kdj_dic[cur_dt].j_value;

                    double pre_k_value = this.kdj_dic[pre_dt].k_value;
                    double pre_d_value = this.kdj_dic[pre_dt].d_value;
                    double pre_j_value = this.kdj_dic[pre_dt].j_value;

                    SeriesMark k_normal = SeriesMark.normal;
                    if (cur_k_value > pre_k_value)
                    {
                        k_normal = SeriesMark.up;
                    }
                    else if (cur_k_value < pre_k_value)
                    {
                        k_normal = SeriesMark.down;
                    }

                    SeriesMark d_normal = SeriesMark.normal;
                    if (cur_d_value > pre_d_value)
                    {
                        d_normal = SeriesMark.up;
                    }
                    else if (cur_d_value < pre_d_value)
                    {
                        d_normal = SeriesMark.down;
                    }

                    SeriesMark j_normal = SeriesMark.normal;
                    if (cur_j_value > pre_j_value)
                    {
                        j_normal = SeriesMark.up;
                    }
                    else if (cur_j_value < pre_j_value)
                    {
                        j_normal = SeriesMark.down;
                    }

                    string boll_str = this.get_boll_value(this.kdj_dic[cur_dt].k_value);
                    string upr_str = this.get_upr_dwn_value(this.kdj_dic[cur_dt].d_value);
                    string dwn_str = this.get_upr_dwn_value(this.kdj_dic[cur_dt].j_value);

                    if (this.list_series[0].is_show && string.IsNullOrEmpty(boll_str) != true)
                    {
                        list.Add(new summary_value("BBIBOLL:" + boll_str, "boll.mid", k_normal, this.bbi_series.series_pen.Brush.ToString()));
                    }

                    if (this.list_series[1].is_show && string.IsNullOrEmpty(upr_str) != true)
                    {
                        list.Add(new summary_value("UPR:" + upr_str, "boll.upper", d_normal, this.upr_series.series_pen.Brush.ToString()));
                    }

                    if (this.list_series[2].is_show && string.IsNullOrEmpty(dwn_str) != true)
                    {
                        list.Add(new summary_value("DWN:" + dwn_str, "boll.lower", j_normal, this.dwn_series.series_pen.Brush.ToString()));
                    }
                }
                // This call is reached when neither branch above returned or when kdj_dic is
                // empty, in which case it shows the "BOLL(p0, p1)" header alone. An exception
                // anywhere in the method ends it without updating the title bar.
                chart_group.FillTitleBarContent(list, this.GetType(), null);
            }
            catch (Exception)
            {

            }
        }
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            // The mouse x is kept in pre_mouse_x so that UpdateTitleData can later convert the
            // same position.
            pre_mouse_x = mouse_x;
            double ratio = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            DateTime cur_dt = this.parent_canvas.axis_x.ratio_to_value(ratio);
            // A position with no stored values falls back to the newest stored date. The
            // comparison date is the axis index just before it, and index 1 or lower gives index
            // 0.
            if (!this.kdj_dic.ContainsKey(cur_dt) && this.kdj_dic.Count != 0)
            {
                cur_dt = this.kdj_dic.Last().Key;
            }
            int cur_index = this.parent_canvas.axis_x.value_to_index(cur_dt);
            cur_index = cur_index - 1 > 0 ? cur_index - 1 : 0;
            DateTime pre_dt = this.parent_canvas.axis_x.index_to_value(cur_index);
            return this.summary_from_position(cur_dt, pre_dt);
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {

            // If either date has no stored values the result is an empty list, not even the
            // header; otherwise the header comes first, followed by each shown line whose value
            // formats to text.
            if (this.kdj_dic.ContainsKey(date_time) && this.kdj_dic.ContainsKey(before_date_time))
            {
                List<KeyValuePair<string, summary_value>> list = new List<KeyValuePair<string, summary_value>>();
                list.Add(new KeyValuePair<string, summary_value>("BOLL(" + list_param[0] + ", " + list_param[1] + ")", new summary_value("", BrushKeys.Gray8, SeriesMark.normal)));
                double cur_k_value = this.kdj_dic[date_time].k_value;
                double pre_k_value = this.kdj_dic[before_date_time].k_value;
                SeriesMark k_normal = SeriesMark.normal;
                if (cur_k_value > pre_k_value)
                {
                    k_normal = SeriesMark.up;
                }
                else if (cur_k_value < pre_k_value)
                {
                    k_normal = SeriesMark.down;
                }


                double cur_d_value = this.kdj_dic[date_time].d_value;
                double pre_d_value = this.kdj_dic[before_date_time].d_value;
                SeriesMark d_normal = SeriesMark.normal;
                if (cur_d_value > pre_d_value)
                {
                    d_normal = SeriesMark.up;
                }
                else if (cur_d_value < pre_d_value)
                {
                    d_normal = SeriesMark.down;
                }

                double cur_j_value = this.kdj_dic[date_time].j_value;
                double pre_j_value = this.kdj_dic[before_date_time].j_value;
                SeriesMark j_normal = SeriesMark.normal;
                if (cur_j_value > pre_j_value)
                {
                    j_normal = SeriesMark.up;
                }
                else if (cur_j_value < pre_j_value)
                {
                    j_normal = SeriesMark.down;
                }

                string boll_str = this.get_boll_value(this.kdj_dic[date_time].k_value);
                string upr_str = this.get_upr_dwn_value(this.kdj_dic[date_time].d_value);
                string dwn_str = this.get_upr_dwn_value(this.kdj_dic[date_time].j_value);

                if (this.list_series[0].is_show && string.IsNullOrEmpty(boll_str) != true)
                {
                    list.Add(new KeyValuePair<string, summary_value>("BBIBOLL:", new summary_value(boll_str, "boll.mid", k_normal, this.bbi_series.series_pen.Brush.ToString())));
                }

                if (this.list_series[1].is_show && string.IsNullOrEmpty(upr_str) != true)
                {
                    list.Add(new KeyValuePair<string, summary_value>("UPR:", new summary_value(upr_str, "boll.upper", d_normal, this.upr_series.series_pen.Brush.ToString())));
                }

                if (this.list_series[2].is_show && string.IsNullOrEmpty(dwn_str) != true)
                {
                    list.Add(new KeyValuePair<string, summary_value>("DWN:", new summary_value(dwn_str, "boll.lower", j_normal, this.dwn_series.series_pen.Brush.ToString())));
                }

                return list;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        private string get_boll_value(double value)
      {
          // NaN and double.MinValue are returned as null, which callers skip; anything else is
          // shown with two decimals, so 12.3456 becomes "12.35".
          if (double.IsNaN(value) || value == double.MinValue)
              return null;
          return value.ToString("F2");

      }

      private string get_upr_dwn_value(double value)
      {
          if (double.IsNaN(value) || value == double.MinValue)
              return null;
          // Positive values get an explicit plus sign while zero and negatives do not: 1.5 becomes
          // "+1.50", 0 becomes "0.00" and -0.25 becomes "-0.25".
          if (value > 0)
              return "+" + value.ToString("F2");
          return value.ToString("F2");
      }

    }
    public class qzx_item_data
    {
        public double position { get; set; }
    }
}
