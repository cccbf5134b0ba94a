/*
 * Draws one line series in a grouped trend chart by borrowing the main series' cached trend
 * replies instead of requesting data of its own. The group manager singleton maps
 * m_group_manager_id to a GroupGather whose main series holds the caches.
 * update_pre_request_reply_from_main_series prepares the axes from the pre-request cache.
 * update_request_reply_from_main_series turns each reply item's out_volume and new_in_volume into
 * points, runs formulas.bbi over them, and stores the results both in bbi_series and in bbi_dic.
 * UpdateTitleData and both summary_from_position overloads read bbi_dic to show the value under
 * the cursor and whether it rose or fell against the previous point.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using Weldalio.Sdk.Misc;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Takes a single integer parameter, default 5, which is passed as the period argument to
    /// formulas.bbi; the pack fills its series only from the caches of its group's main series.
    /// </summary>
    public class BbiPack : TrendBasePack
    {
        public override List<QuoteField> get_pre_request_fields()
        {
            return pre_request_fields;
        }
        public override List<Field> get_request_fields()
        {
            return request_fields;
        }
        public override List<int> get_default_param()
        {
            return new List<int>() { 5 };
        }

        public override List<int> get_default_show()
        {
            return new List<int>() { 1 };
        }
        public override List<string> get_default_color()
        {
            return new List<string>() { "9" };
        }

        public override List<string> get_left_param_name()
        {
            return new List<string>();
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }
        /// <summary>
        /// Accepts only a list of exactly one value inside the inclusive range of list_min_max[0],
        /// which is 1 to 10: {5} passes, while {0}, {11}, an empty list or {3, 4} fail.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 1)
            {
                if (load_list_param[0] >= list_min_max[0].Key)
                {
                    if (load_list_param[0] <= list_min_max[0].Value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public override string pack_name { get { return "多空"; } set { } }
        public override string display_name { get { return "多空"; } set { } }
        /// <summary>
        /// Maps each plotted time to its computed value; it is rebuilt on each data update and
        /// emptied by ClearPoints, and the title bar and summaries look values up here, so a time
        /// missing from it shows no value.
        /// </summary>
        private SortedDictionary<DateTime, double> bbi_dic = new SortedDictionary<DateTime, double>();

        private readonly List<QuoteField> pre_request_fields = new List<QuoteField>() { QuoteFields.latest };
        private readonly List<Field> request_fields = new List<Field>() { QuoteFields.out_volume, QuoteFields.new_in_volume };
        /// <summary>
        /// Inclusive bounds for the single parameter, checked by is_param_correct.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(1, 10) };

        private polyline_series bbi_series = new polyline_series();
        private auction_series bid_series = new auction_series();
        private kcb_auction_series kcb_series = new kcb_auction_series();
        private kcb_auction_series_data kcb_series_data = new kcb_auction_series_data();

        /// <summary>
        /// Registers the three series on the canvas but lists only bbi_series as a user-visible
        /// series, then records the group id and role used later to find the main series.
        /// </summary>
        public BbiPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(this.bbi_series, true);
            parent_canvas.add_series(this.bid_series, false);
            parent_canvas.add_series(this.kcb_series, false);
            this.bbi_series.name = "多空";
            list_series.Add(this.bbi_series);
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            bid_series.grid_lines_y_ratios = 3;
            bid_series.type = 2;

            #region ChartCanvasSetting Size

            // Shared by both handlers below: it stays false until the canvas has been resized
            // while visible, so a visibility change before the first real layout does not compute
            // axis counts from an unsized plot area.
            bool is_size_init = false;

            this.parent_canvas.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (parent_chart_navi != null)
                    {
                        // Pushes this pack's security back to the chart each time the canvas
                        // becomes visible.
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
                if (parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                    is_size_init = true;
                }
            };


            #endregion
        }

        public override void DoThemeColorChanged()
        {
            base.DoThemeColorChanged();
            bbi_series.DoThemeColorChanged();
            bid_series.DoThemeColorChanged();
        }

        /// <summary>
        /// Acts only when the group id is registered and its main series exists; a null or empty
        /// pre-request cache leaves the axes untouched.
        /// </summary>
        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather groupGather;

            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out groupGather))
            {
                if (groupGather.main_serise == null)
                {
                    return;
                }

                Dictionary<Field, FieldValue> group_trend_pre_request_cache_dic = (groupGather.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;

                if (group_trend_pre_request_cache_dic != null && group_trend_pre_request_cache_dic.Count > 0)
                {
                    // The indexer requires prev_close to be present in a non-empty cache; a NaN
                    // previous close clears the y range and replots the axes, but the axis setup
                    // below still runs.
                    if (double.IsNaN(group_trend_pre_request_cache_dic[QuoteFields.prev_close].ValueAsDouble()))
                    {
                        parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                        parent_canvas.axes.replot();
                    }
                    this.parent_canvas.axis_y.base_value = 0;
                    // Four equal x divisions; the y divisions come from the canvas height through
                    // cal_y_axis_count.
                    this.parent_canvas.axes.x_ratios = Misc.average_layout(4);
                    this.cal_y_axis_count();

                    parent_canvas.axis_x.family = family;
                    parent_canvas.axis_ya = parent_canvas.axis_y;
                }
            }
        }

        public override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather groupGather;

            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out groupGather))
            {
                if (groupGather.main_serise == null)
                {
                    return;
                }
                var group_trend_data_cache_dic = (groupGather.main_serise as TrendBasePack).group_trend_data_cache_dic;
                // These copies assume the main series is a TrendAndMaPack; the kcb auction-area
                // flag copied here decides below whether the auction session times are loaded.
                this.parent_canvas.has_jihe = (groupGather.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                this.parent_canvas.jihe_area = (groupGather.main_serise as TrendAndMaPack).parent_canvas.jihe_area;

                this.parent_canvas.has_kcb_jihe = (groupGather.main_serise as TrendAndMaPack).parent_canvas.has_kcb_jihe;

                bbi_dic.Clear();
                polyline_series_data bbi_series_data = new polyline_series_data();

                // Auction session times are loaded once: a DateTime whose Year is 1 is the default
                // value, so after both begin and end are set, later updates skip this block.
                if (SecurityToBlock.instance.IsCYB_KCB(_security) && this.parent_canvas.has_kcb_jihe)
                {
                    if (kcb_series.begin_time.Year == 1 || kcb_series.end_time.Year == 1)
                    {
                        string[] session_info = time_zone_market_info_service.instance.GetAuctiontimeSession(_security).Split(',');

                        // Fields 4 and 5 of the comma-separated session string hold the open and
                        // close times in yyyyMMddHHmm form; with fewer than six fields the times
                        // stay unset and the next update tries again.
                        if (session_info.Length >= 6)
                        {
                            string open_time = session_info[4];
                            string close_time = session_info[5];

                            try
                            {
                                DateTime.TryParseExact(open_time, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out var minTime);
                                DateTime.TryParseExact(close_time, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out var maxTime);

                                TimeSpan minTimeSpan = new TimeSpan(minTime.Ticks);
                                TimeSpan maxTimeSpan = new TimeSpan(maxTime.Ticks);

                                // Session length in seconds, e.g. an open of 09:15 and a close of
                                // 09:25 on the same day gives 600.
                                kcb_series.total_seconds = maxTimeSpan.Subtract(minTimeSpan).TotalSeconds;
                                kcb_series.begin_time = minTime;
                                kcb_series.end_time = maxTime;
                            }
                            catch (Exception kcb_e)
                            {
                            }
                        }
                    }
                }

                // With no cached replies, the line gets a single NaN point stamped with
                // DateTime.Now, the auction series get their data reset, and the x scales still
                // follow the main series before the title is refreshed.
                if (group_trend_data_cache_dic == null || group_trend_data_cache_dic.data_ex == null || group_trend_data_cache_dic.data_ex.Count <= 0)
                {
                    bbi_series_data.points.Clear();
                    bbi_series_data.points.Add(new polyline_point(double.NaN, DateTime.Now));

                    // Series assignments are wrapped in edit mode; the finally makes EndEditMode
                    // run even if an assignment throws.
                    parent_canvas.BeginEditMode();
                    try
                    {
                        this.bbi_series.series_data = bbi_series_data;
                        this.bid_series.series_data = new acuction_series_data();
                        this.kcb_series.series_data = kcb_series_data;

                        parent_canvas.axis_x.set_scales((groupGather.main_serise as TrendBasePack).trend_asix_scales);
                    }finally
                    {
                        parent_canvas.EndEditMode();
                    }
                    
                    UpdateTitleData();
                    return;
                }

                parent_canvas.axis_x.set_scales((groupGather.main_serise as TrendBasePack).trend_asix_scales);
                parent_canvas.axis_x.is_mulity_trend = (groupGather.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                parent_canvas.axis_x.mulity_count = (groupGather.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;

                // Trading sessions come from the market's trade time only for a single-day trend,
                // that is, when it is not multi-day or its count is 1.
                if (!parent_canvas.axis_x.is_mulity_trend || parent_canvas.axis_x.mulity_count == 1)
                {
                    parent_canvas.axis_x.set_trading_session_collection(_security.Market.Info.TradeTime);
                }

                parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());

                List<double> out_volume_list = new List<double>();
                List<double> in_volume_list = new List<double>();

                double last_out_volume = 0;
                double last_in_volume = 0;

                // Only items carrying both fields, with both converting to double, become points,
                // so the points and the two volume lists grow together and index i in each refers
                // to the same reply item.
                foreach (TrendReplyDataItem trend_reply_item in group_trend_data_cache_dic.data)
                {
                    if (trend_reply_item.field_values.ContainsKey(QuoteFields.out_volume) && trend_reply_item.field_values.ContainsKey(QuoteFields.new_in_volume))
                    {
                        double out_volume, new_in_volume;
                        bool out_volume_convert = trend_reply_item.field_values[QuoteFields.out_volume].TryValueAsDouble(out out_volume);
                        bool in_volume_convert = trend_reply_item.field_values[QuoteFields.new_in_volume].TryValueAsDouble(out new_in_volume);

                        if (out_volume_convert && in_volume_convert)
                        {
                            // A value flagged by IsPushNoUpdate is replaced by the previously kept
                            // value; before any value has been kept, that is 0.
                            if (out_volume.IsPushNoUpdate())
                            {
                                out_volume = last_out_volume;
                            }

                            if (new_in_volume.IsPushNoUpdate())
                            {
                                new_in_volume = last_in_volume;
                            }

                            // The point's value starts at 0 and is filled from out_bbi after the
                            // formula runs.
                            bbi_series_data.points.Add(new polyline_point(0, trend_reply_item.date_time));
                            out_volume_list.Add(out_volume);
                            in_volume_list.Add(new_in_volume);

                            last_out_volume = out_volume;
                            last_in_volume = new_in_volume;
                        }
                    }
                }

                double[] out_volumes = out_volume_list.ToArray();
                double[] in_volumes = in_volume_list.ToArray();

                double[] out_bbi = new double[out_volume_list.Count];
                // formulas.bbi receives both volume arrays and the single period parameter, and
                // writes one result per kept item into out_bbi.
                Weldalio.Sdk.Misc.formulas.bbi(out_volumes, in_volumes, list_param[0], out_bbi);

                // Because points were added in the same step as the list entries, points[i]
                // matches out_bbi[i]; if two items share a time, the dictionary keeps the later
                // value.
                for (int i = 0; i < out_volume_list.Count; i++)
                {
                    bbi_series_data.points[i].value = out_bbi[i];
                    bbi_dic[bbi_series_data.points[i].date_time] = bbi_series_data.points[i].value;
                }

                // Empty output gives a 0 to 0 range, and a NaN bound is replaced by 0 below, so
                // the y axis always receives finite numbers.
                double min_value = out_bbi.Length == 0 ? 0 : out_bbi.Min();
                double max_value = out_bbi.Length == 0 ? 0 : out_bbi.Max();


                min_value = double.IsNaN(min_value) ? 0 : min_value;
                max_value = double.IsNaN(max_value) ? 0 : max_value;

                parent_canvas.axis_y.set_single_range(min_value, max_value);
                this.bbi_series.series_pen = this.list_series[0].series_pen;

                parent_canvas.BeginEditMode();
                try
                {
                    this.bbi_series.series_data = bbi_series_data;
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

        /// <summary>
        /// Drops the data of the line and bid series and empties the lookup, so the title bar and
        /// summaries find nothing until the next update.
        /// </summary>
        public override void ClearPoints()
        {
            this.bbi_series.OnlyClearSeries_data();
            this.bid_series.OnlyClearSeries_data();
            bbi_dic.Clear();
        }
        private void cal_y_axis_count()
        {
            // Two y divisions per 60 pixels of plot height: a height of 190 gives floor(190 / 2 /
            // 30) = 3, times 2 = 6, while a height under 60 gives 0, which is raised to 1.
            uint count = (uint)(Math.Floor(parent_canvas.plot_area.Height / 2 / 30)) * 2;
            if (count < 1)
                count = 1;
            this.parent_canvas.axes.y_ratios = Misc.average_layout(count);
            this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(count);
        }

        /// <summary>
        /// Fills the group's title bar with the label and either the value at the mouse position
        /// last saved by summary_from_position or, when that position maps to no stored time, the
        /// latest value. It returns early while the cross line is shown inside the grid, and any
        /// exception, including one from a missing parent, is caught and ignored.
        /// </summary>
        public void UpdateTitleData()
        {
            try
            {
                ChartGroupWidget parent = Weldalio.Sdk.Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);

                if (parent.menu_is_show_cross_line && !parent.is_out_chart_grid())
                {
                    return;
                }

                // Turns the saved mouse x into a ratio across the plot by subtracting the
                // auction-area and y-axis widths; with widths 40 and 60, a plot width of 400 and a
                // mouse x of 300, the ratio is 200 / 400 = 0.5. Outside the grid the ratio is
                // forced to 1, the right end.
                double mouse_x = pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width;
                double ration = mouse_x / parent_canvas.plot_area.Width;
                if (parent.is_out_chart_grid())
                {
                    ration = 1;
                }
                List<summary_value> mark_data_list = new List<summary_value>();
                mark_data_list.Add(new summary_value("多空", BrushKeys.Gray8, SeriesMark.none));
                if (bbi_dic.ContainsKey(parent_canvas.axis_x.ratio_to_value(ration)))
                {
                    DateTime now_date_time = parent_canvas.axis_x.ratio_to_value(ration);
                    int now_index = parent_canvas.axis_x.value_to_index(now_date_time);
                    // The previous point is one axis index back, clamped at 0, so the first index
                    // is compared with itself and gets no up or down mark.
                    now_index = now_index - 1 >= 0 ? now_index - 1 : 0;
                    DateTime before_date_time = parent_canvas.axis_x.index_to_value(now_index);
                    if (!bbi_dic.ContainsKey(now_date_time) || !bbi_dic.ContainsKey(before_date_time))
                        return;
                    // Values are rounded to 2 places before comparing, so 1.234 and 1.231 both
                    // become 1.23 and produce no mark.
                    double date_time_value = Math.Round(bbi_dic[now_date_time], 2);
                    double before_value = Math.Round(bbi_dic[before_date_time], 2);
                    SeriesMark series_mark = SeriesMark.none;
                    if (date_time_value > before_value)
                    {
                        series_mark = SeriesMark.up;
                    }
                    else if (date_time_value < before_value)
                    {
                        series_mark = SeriesMark.down;
                    }
                    // The value entry is added only while the first listed series is shown; a NaN
                    // value prints as 0.00.
                    if (list_series[0].is_show)
                        mark_data_list.Add(new summary_value(double.IsNaN(date_time_value) ? "0.00" : date_time_value.ToString("F2"), "kdj.k", series_mark, bbi_series.series_pen.Brush.ToString()));
                    parent.FillTitleBarContent(mark_data_list, GetType());
                }
                else if (bbi_dic.Any())
                {
                    // Fallback when the cursor time is not stored: it compares the last two keys
                    // of the sorted dictionary, or the single key with itself when only one
                    // exists.
                    List<DateTime> data_list = bbi_dic.Keys.ToList();
                    DateTime now_date_time = data_list[data_list.Count - 1];
                    int now_index = data_list.Count - 2 >= 0 ? data_list.Count - 2 : 0;
                    DateTime before_date_time = data_list[now_index];
                    if (!bbi_dic.ContainsKey(now_date_time) || !bbi_dic.ContainsKey(before_date_time))
                        return;
                    double date_time_value = Math.Round(bbi_dic[now_date_time], 2);
                    double before_value = Math.Round(bbi_dic[before_date_time], 2);
                    SeriesMark series_mark = SeriesMark.none;
                    if (date_time_value > before_value)
                    {
                        series_mark = SeriesMark.up;
                    }
                    else if (date_time_value < before_value)
                    {
                        series_mark = SeriesMark.down;
                    }
                    if (list_series[0].is_show)
                        mark_data_list.Add(new summary_value(double.IsNaN(date_time_value) ? "0.00" : date_time_value.ToString("F2"), "kdj.k", series_mark, bbi_series.series_pen.Brush.ToString()));
                }

                parent.FillTitleBarContent(mark_data_list, GetType());
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Saves mouse_x for UpdateTitleData and maps it to an axis time the same way. When that
        /// time is missing it falls back to the latest stored time, then pairs it with the time one
        /// axis index earlier, clamped to 0.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;

            double mouse_ax = mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width;
            double ration = mouse_ax / parent_canvas.plot_area.Width;

            DateTime date_time = parent_canvas.axis_x.ratio_to_value(ration);
            if (!bbi_dic.ContainsKey(date_time) && bbi_dic.Count != 0)
            {
                date_time = bbi_dic.Last().Key;
            }
            int index = parent_canvas.axis_x.value_to_index(date_time);
            index = index - 1 > 0 ? index - 1 : 0;
            DateTime before_time = parent_canvas.axis_x.index_to_value(index);

            return summary_from_position(date_time, before_time);


        }
        /// <summary>
        /// Returns an empty list unless both times are stored. Otherwise it returns a header entry
        /// plus, while the first series is shown, the value with an up or down mark from comparing
        /// the unrounded values, unlike UpdateTitleData.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            if (bbi_dic.ContainsKey(date_time) && bbi_dic.ContainsKey(before_date_time))
            {
                List<KeyValuePair<string, summary_value>> bbi_value_list = new List<KeyValuePair<string, summary_value>>();
                bbi_value_list.Add(new KeyValuePair<string, summary_value>("多空", new summary_value("", BrushKeys.Gray8, SeriesMark.none)));
                double date_time_value = bbi_dic[date_time];
                double before_value = bbi_dic[before_date_time];
                SeriesMark series_mark = SeriesMark.none;
                if (date_time_value > before_value)
                {
                    series_mark = SeriesMark.up;
                }
                else if (date_time_value < before_value)
                {
                    series_mark = SeriesMark.down;
                }
                if (list_series[0].is_show)
                    bbi_value_list.Add(new KeyValuePair<string, summary_value>("", new summary_value(double.IsNaN(date_time_value) ? "0.00" : date_time_value.ToString("F2"), "kdj.k", series_mark, bbi_series.series_pen.Brush.ToString())));
                return bbi_value_list;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }
    }
}
