/*
 * Draws a line of today's intraday volume, or turnover amount when packModel is set, against the
 * same times of a comparison day, and shows both values with a change rate in the title bar and
 * crosshair caption. Every update method finds the group's main series through ChartGroupManager
 * by m_group_manager_id and stops when that series is absent.
 * update_pre_request_reply_from_main_series takes the comparison date from daily candles and
 * request_yestoday_data loads that day's intraday trend. Both end in
 * update_request_reply_from_main_series, which rebuilds today's points and kdj_dic. The caption
 * methods read only kdj_dic, keyed by time, with today's value in k_value and the comparison day's
 * in d_value.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using RuntimeMonitor = Weldalio.Common.RuntimeMonitor;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Uses members inherited from TrendBasePack, among them parent_canvas, list_series, packModel,
    /// _security, pre_mouse_x and m_group_manager_id, without declaring them here.
    /// </summary>
    public class YestodayVolumePack : TrendBasePack
    {
        /// <summary>
        /// Asks for prev_close ahead of the main request; update_pre_request_reply_from_main_series
        /// reads it from the main series' pre-request cache to decide whether to blank the y range.
        /// </summary>
        public override List<QuoteField> get_pre_request_fields()
        {
            return pre_request_fields;
        }

        /// <summary>
        /// Returned by reference, so a caller that edits the returned list changes what every later
        /// call returns.
        /// </summary>
        private readonly List<QuoteField> pre_request_fields = new List<QuoteField>
        {
            QuoteFields.prev_close,
        };

        /// <summary>
        /// A new list is built on each call, so edits made by a caller do not carry over to the
        /// next call.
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
        /// Two palette indexes, the same count as the series placed in list_series;
        /// UpdateTitleData's exact-match branch uses palette indexes 10 and 4 for today's and the
        /// comparison day's entries.
        /// </summary>
        public override List<string> get_default_color()
        {
            return new List<string>
            {
                "10",
                "4",
            };
        }

        /// <summary>
        /// Both lines start visible; the caption methods test list_series[0].is_show and
        /// list_series[1].is_show before adding today's and the comparison day's entries.
        /// </summary>
        public override List<int> get_default_show()
        {
            return new List<int>
            {
                1,
                1
            };
        }

        /// <summary>
        /// Returns the list_min_max field, which the constructor leaves empty.
        /// </summary>
        public override List<System.Collections.Generic.KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            return new List<string>
            {

            };
        }

        /// <summary>
        /// Accepts every parameter list, null included, because the argument is never read.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            return true;
        }

        private readonly List<Field> subscription_fields = new List<Field>
        {
	        QuoteFields.latest,
        };

        /// <summary>
        /// Returns an empty list: today's data is not requested by this pack but read from the main
        /// series' group_trend_data_cache_dic.
        /// </summary>
        public override List<Field> get_request_fields()
        {
            return request_fields;
        }

        private readonly List<Field> request_fields = new List<Field>
        {

        };

        /// <summary>
        /// The setters discard any assigned value, so both names stay fixed.
        /// </summary>
        public override string pack_name { get => "成交对比";  set { } }
        public override string display_name { get => "成交对比"; set { } }


        private List<System.Collections.Generic.KeyValuePair<int, int>> list_min_max = new List<System.Collections.Generic.KeyValuePair<int, int>>();
        /// <summary>
        /// Replaced by a new empty acuction_series_data on every redraw path of
        /// update_request_reply_from_main_series.
        /// </summary>
        private auction_series bid_series = new auction_series();
        private kcb_auction_series kcb_series = new kcb_auction_series();
        /// <summary>
        /// The same data object is handed to kcb_series on every redraw; no points are added to it
        /// in this class.
        /// </summary>
        private kcb_auction_series_data kcb_series_data = new kcb_auction_series_data();
        /// <summary>
        /// Comparison-day line; it draws yestoday_series_data, except on the blank paths where it
        /// shares today's one-point NaN data.
        /// </summary>
        private yestoday_polyline_series yestoday_series = new yestoday_polyline_series();
        public polyline_series today_series = new polyline_series();
        /// <summary>
        /// Today's accepted values in arrival order, divided by ShareCountPerUnit in volume mode;
        /// skipped negatives and earlier-day zero points are absent, so it can be shorter than the
        /// drawn point list.
        /// </summary>
        private List<double> today_result = new List<double>();
        /// <summary>
        /// Comparison-day values, index-aligned with yestoday_series_data.points; every method here
        /// clears, fills and trims the two lists together.
        /// </summary>
        private List<double> yestoday_result = new List<double>();
        /// <summary>
        /// Kept across updates: request_yestoday_data fills it, the redraw moves its dates and
        /// trims it, and it is drawn only when some value of either day is not NaN.
        /// </summary>
        private polyline_series_data yestoday_series_data = new polyline_series_data();
        /// <summary>
        /// Time reported to super users; it starts at year 1, so it formats as 00:00 until a full
        /// update sets it.
        /// </summary>
        private DateTime time_bigger_than = new DateTime(1, 1, 1);
        /// <summary>
        /// Sorted by time, so Last() and the final entry of Keys give the latest time, which the
        /// caption fallbacks depend on.
        /// </summary>
        private SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();//主图要显示的关联指标结果

        /// <summary>
        /// Adds all four series to the shared canvas and names the two lines; list_series gets
        /// today first and the comparison day second, and the pens and is_show checks use indexes 0
        /// and 1 in that order.
        /// </summary>
        public YestodayVolumePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_chart_navi.core_chart.canvas.add_series(yestoday_series, true);
            parent_chart_navi.core_chart.canvas.add_series(today_series, false);
            parent_chart_navi.core_chart.canvas.add_series(bid_series, false);
            parent_chart_navi.core_chart.canvas.add_series(kcb_series, false);

            yestoday_series.name = "昨日";
            today_series.name = "今日";
            list_series.Add(today_series);
            list_series.Add(yestoday_series);
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            bid_series.grid_lines_y_ratios = (uint)3;
            bid_series.type = 2;
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_ya.show_unit = true;

            // Captured by both handlers: a visibility change replots only after a resize has run
            // while visible, so becoming visible before any layout does nothing.
            bool is_size_init = false;
            this.parent_canvas.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs e)
            {
                if (is_size_init && (bool)e.NewValue)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                }
            };

            // A resize while visible recomputes the y grid count from the new plot height and
            // redraws all series; a resize while hidden is ignored.
            this.parent_canvas.SizeChanged += delegate (object sender, SizeChangedEventArgs e)
            {
                if (this.parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                    is_size_init = true;
                }
            };

        }

        /// <summary>
        /// Empties today's and the bid series' data, the comparison point list, both value caches
        /// and the caption map; kcb_series, time_bigger_than and the axes keep their state until
        /// the next update.
        /// </summary>
        public override void ClearPoints()
        {
            bid_series.OnlyClearSeries_data();
            today_series.OnlyClearSeries_data();
            yestoday_series_data.points.Clear();
            today_result.Clear();
            yestoday_result.Clear();
            kdj_dic.Clear();
        }

        /// <summary>
        /// Being async void, it returns to the caller at the first await, before the candle reply
        /// arrives.
        /// </summary>
        public override async void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather gg;
            // Without a group entry or a main series nothing is redrawn; the same lookup and null
            // check open every update method.
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gg))
            {
                if (gg.main_serise == null)
                    return;
                // The cast assumes the main series is a TrendBasePack; prev_close is read only
                // when its pre-request cache holds at least one field.
                Dictionary<Field, FieldValue> data = (gg.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;
                if (data != null && data.Count > 0)
                {
                    // An unknown previous close blanks the y range and replots the axes, but the
                    // update still goes on to fetch the comparison day.
                    if (double.IsNaN(data[QuoteFields.prev_close].ValueAsDouble()))
                    {
                        parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                        parent_canvas.axes.replot();
                    }
                    yestoday_series.parent_canvas.axis_y.base_value = 0;
                    yestoday_series.parent_canvas.axes.x_ratios = Misc.average_layout(4);
                    cal_y_axis_count();

                    yestoday_series.parent_canvas.axis_x.family = family;
                    yestoday_series.parent_canvas.axis_ya = yestoday_series.parent_canvas.axis_y;
                    try
                    {
                        // Only the date of the first returned daily candle is used, and only when
                        // more than one candle comes back.
                        var kline_data = new CandleReplyDataV2(await NewProtocol.DataCenter.RequestCandleV2(gg.main_serise.Security, Periods.day, Convert.ToInt64(1), "0", new List<QuoteField> { QuoteFields.date_time, QuoteFields.open }, new RightArgs { Status = RightStatus.None }), Periods.day, null);
                        //查询昨天的数据
                        if (kline_data.data.Count > 1)
                        {
                            string data_time = kline_data.data[0][QuoteFields.date_time].ValueAsString();
                            // request_yestoday_data runs on its own and calls the redraw when its
                            // reply arrives; this method does not wait for it.
                            request_yestoday_data(data_time);
                        }
                        else
                        {
                            // With one candle or none, the comparison day is cleared and today is
                            // redrawn alone, so every kdj_dic entry gets NaN as its d_value.
                            yestoday_result.Clear();
                            yestoday_series_data.points.Clear();
                            update_request_reply_from_main_series(false, true);
                        }
                    }
                    catch (Exception)
                    { }


                }
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it; any exception, the requests' included,
        /// is swallowed by the catch. The data is rebuilt from scratch and then today is redrawn,
        /// which realigns yesterday's dates.
        /// </summary>
        private async void request_yestoday_data(string data_time)
        {
            GroupGather gg;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gg))
            {
                if (gg.main_serise == null)
                    return;
                try
                {
                    // Requests the intraday trend for data_time with volume and amount, then
                    // parses the reply on a worker thread through Task.Run.
                    var rsp_v2 = await NewProtocol.DataCenter.RequestTrendV2(gg.main_serise.Security, data_time, new QuoteField[] { QuoteFields.transaction_volume, QuoteFields.transaction_amount });// 请求数据
                    var data = await Task.Run(() => new TrendReplyData(rsp_v2));
                    // Both caches are cleared only after the reply is parsed, so a failed request
                    // leaves the earlier comparison data in place.
                    yestoday_result.Clear();
                    yestoday_series_data.points.Clear();
                    // Unlike today's points, every item is kept, negative and NaN values included;
                    // each point keeps the comparison day's date until the redraw moves it onto
                    // today's date.
                    foreach (TrendReplyDataItem item in data.data)
                    {
                        double volume = 0;
                        if (packModel)
                        {
                            volume = item.field_values[QuoteFields.transaction_amount].ValueAsDouble();
                            yestoday_result.Add(volume);
                            yestoday_series_data.points.Add(new polyline_point(volume, item.date_time));
                        }
                        else
                        {
                            // In volume mode the raw volume is divided by ShareCountPerUnit, e.g.
                            // 12500 with 100 per unit gives 125.
                            volume = item.field_values[QuoteFields.transaction_volume].ValueAsDouble();
                            yestoday_result.Add(volume / _security.Market.Info.ShareCountPerUnit);
                            yestoday_series_data.points.Add(new polyline_point(volume / _security.Market.Info.ShareCountPerUnit, item.date_time));
                        }
                    }
                    update_request_reply_from_main_series(false, true);
                }
                catch (Exception)
                { }

            }
        }

        /// <summary>
        /// Rebuilds today's line from the main series' cached trend, moves the comparison day onto
        /// today's date and x scales, rebuilds kdj_dic, sets the y range and refreshes the caption;
        /// an exception ends the update with whatever state it had reached.
        /// </summary>
        public override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            try
            {
                // today_result is cleared even when the group lookup fails and the method returns
                // with the series data untouched.
                today_result.Clear();
                GroupGather gg;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gg))
                {
                    if (gg.main_serise == null)
                        return;
                    var data = (gg.main_serise as TrendBasePack).group_trend_data_cache_dic;
                    // These casts need the main series to be a TrendAndMaPack; has_jihe, jihe_area
                    // and has_kcb_jihe are taken from its canvas, and jihe_area's width is later
                    // subtracted when turning a mouse x into a ratio.
                    parent_canvas.has_jihe = (gg.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                    parent_canvas.jihe_area = (gg.main_serise as TrendAndMaPack).parent_canvas.jihe_area;
                    parent_canvas.has_kcb_jihe = (gg.main_serise as TrendAndMaPack).parent_canvas.has_kcb_jihe;
                    kdj_dic.Clear();
                    List<DateTime> t_scales = (gg.main_serise as TrendBasePack).trend_asix_scales;
                    polyline_series_data point_data = new polyline_series_data();
                    // kcb_series times are filled only while unset: a year of 1 is the default
                    // DateTime, so this block runs until both times parse.
                    if (SecurityToBlock.instance.IsCYB_KCB(_security) && parent_canvas.has_kcb_jihe)
                    {
                        if (kcb_series.begin_time.Year == 1 || kcb_series.end_time.Year == 1)
                        {
                            // The session string must split into at least six comma-separated
                            // fields; fields 4 and 5 are parsed as yyyyMMddHHmm.
                            var ss = time_zone_market_info_service.instance.GetAuctiontimeSession(_security).Split(',');
                            if (ss.Length >= 6)
                            {
                                var open_start = ss[4];
                                var open_end = ss[5];
                                try
                                {
                                    // A failed parse leaves the default DateTime with year 1, so
                                    // the next update retries. E.g. a start of 09:15 and an end of
                                    // 09:25 on the same day give total_seconds 600.
                                    DateTime.TryParseExact(open_start, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture,
                                        DateTimeStyles.None, out var begin_time);
                                    DateTime.TryParseExact(open_end, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture,
                                        DateTimeStyles.None, out var end_time);
                                    var begin_time2 = new System.TimeSpan(begin_time.Ticks);
                                    var end_time2 = new System.TimeSpan(end_time.Ticks);
                                    kcb_series.total_seconds = end_time2.Subtract(begin_time2).TotalSeconds;
                                    kcb_series.begin_time = begin_time;
                                    kcb_series.end_time = end_time;
                                }
                                catch (Exception)
                                { }
                            }
                        }
                    }

                    // Missing or bad main data gives both lines one NaN point at the current time,
                    // so the canvas has data but no visible line, and the caption is rebuilt from
                    // the last mouse position.
                    if (data == null || data.IsBad())
                    {
                        // Edit mode wraps the series swaps, and the finally makes EndEditMode run
                        // even if one of them throws.
                        parent_canvas.BeginEditMode();
                        try
                        {
                            point_data.points.Clear();
                            point_data.points.Add(new polyline_point(double.NaN, DateTime.Now));
                            today_series.series_data = point_data;
                            yestoday_series.series_data = point_data;
                            bid_series.series_data = new acuction_series_data();
                            kcb_series.series_data = kcb_series_data;
                            parent_canvas.axis_x.set_scales(t_scales);
                        }
                        finally
                        {
                            parent_canvas.EndEditMode();
                        }
                        UpdateTitleData(false);
                        return;
                    }
                    // The x scales come from the main series; later only comparison points whose
                    // time is one of these scales are kept.
                    parent_canvas.axis_x.set_scales(t_scales);

                    parent_canvas.axis_x.is_mulity_trend = (gg.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                    parent_canvas.axis_x.mulity_count = (gg.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                    // Trading sessions are set only for a single-day axis; with several days the
                    // scales alone shape the x axis.
                    if (!parent_canvas.axis_x.is_mulity_trend
                        || parent_canvas.axis_x.mulity_count == 1)
                    {
                        parent_canvas.axis_x.set_trading_session_collection(_security.Market.Info.TradeTime);
                    }
                    parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());
                    // date stays the default DateTime when no today point is accepted, and that
                    // skips both date rewrites below.
                    DateTime date = new DateTime();
                    // The date of the last cached item marks today; in multi-day mode items on
                    // earlier dates become zero points that keep their x positions.
                    var date_time = data.data[data.data.Count - 1].date_time;
                    var first_date = date_time.Date;
                    foreach (TrendReplyDataItem item in data.data)
                    {
                        if (parent_canvas.axis_x.is_mulity_trend)
                        {
                            date_time = item.date_time;
                            if (first_date == date_time.Date)
                            {
                                double volume = 0;
                                if (packModel)
                                {
                                    FieldValue value = item.field_values[QuoteFields.transaction_amount];
                                    volume = value.ValueAsDouble();
                                    // Negative values are skipped, so point_data and today_result
                                    // hold only accepted values for today.
                                    if (volume >= 0)
                                    {
                                        point_data.points.Add(new polyline_point(volume, item.date_time));
                                        today_result.Add(volume);
                                    }
                                }
                                else
                                {
                                    FieldValue value = item.field_values[QuoteFields.transaction_volume];
                                    volume = value.ValueAsDouble();
                                    if (volume >= 0)
                                    {
                                        point_data.points.Add(new polyline_point(volume / _security.Market.Info.ShareCountPerUnit, item.date_time));
                                        today_result.Add(volume / _security.Market.Info.ShareCountPerUnit);
                                    }
                                }
                            }
                            else
                            {
                                // Zero point for an earlier day: it goes into point_data only,
                                // never into today_result.
                                point_data.points.Add(new polyline_point(0, item.date_time));
                            }
                        }
                        else
                        {
                            // Single-day mode applies the same negative filter to every item, with
                            // no date check.
                            double volume = 0;
                            if (packModel)
                            {
                                FieldValue value = item.field_values[QuoteFields.transaction_amount];
                                volume = value.ValueAsDouble();
                                if (volume >= 0)
                                {
                                    point_data.points.Add(new polyline_point(volume, item.date_time));
                                    today_result.Add(volume);
                                }
                            }
                            else
                            {
                                FieldValue value = item.field_values[QuoteFields.transaction_volume];
                                volume = value.ValueAsDouble();
                                if (volume >= 0)
                                {
                                    point_data.points.Add(new polyline_point(volume / _security.Market.Info.ShareCountPerUnit, item.date_time));
                                    today_result.Add(volume / _security.Market.Info.ShareCountPerUnit);
                                }
                            }
                        }
                    }
                    if (point_data.points.Count > 0)
                        date = point_data.points[point_data.points.Count - 1].date_time.Date;
                    // Moves each comparison point onto today's date and keeps its time of day,
                    // e.g. a point at 10:31 on the comparison day becomes 10:31 today, so it can
                    // match an x scale and a today point.
                    for (int i = 0; i < yestoday_result.Count; i++)
                    {
                        if (date != new DateTime())
                            yestoday_series_data.points[i].date_time = date + yestoday_series_data.points[i].date_time.TimeOfDay;
                    }
                    // count is fixed before any removal; once i passes the shrinking lists the
                    // guard fails, and i climbs to count without further removals.
                    int count = yestoday_result.Count;
                    for (int i = 0; i < count; i++)
                    {
                        // The guard requires at least one element after index i, so the final
                        // point is never removed. Removing at i shifts the next element into slot
                        // i, and the loop steps back to check it too.
                        if (yestoday_series_data.points.Count - 1 > i && yestoday_result.Count - 1 > i && !t_scales.Contains(yestoday_series_data.points[i].date_time))
                        {
                            yestoday_series_data.points.RemoveAt(i);
                            yestoday_result.RemoveAt(i);
                            i--;
                        }
                    }
                    // With no comparison data, each accepted today value gets an entry with NaN as
                    // the other value, so the caption shows 0.00 for that day and a 0.00% rate.
                    if (yestoday_result.Count == 0)
                    {
                        for (int i = 0; i < today_result.Count; i++)
                        {
                            kdj_item_data item = new kdj_item_data();
                            if (i < today_result.Count)
                                item.k_value = today_result[i];
                            item.d_value = double.NaN;
                            // point_data holds every accepted today point. In the multi-day
                            // branch it also holds zero points for earlier days before them, so
                            // today's points are the last today_result.Count entries.
                            kdj_dic.Add(point_data.points[point_data.points.Count - today_result.Count + i].date_time, item);
                        }
                    }
                    else
                    {
                        // This pass rewrites the dates again, because the removal loop above can
                        // shift points into indexes that the first pass already handled. Each key
                        // pairs today's value at the same time with yesterday's value at that
                        // time, so the caption compares the two days point by point.
                        for (int i = 0; i < yestoday_result.Count; i++)
                        {
                            if (date != new DateTime())
                                yestoday_series_data.points[i].date_time = date + yestoday_series_data.points[i].date_time.TimeOfDay;
                            kdj_item_data item = new kdj_item_data();
                            // FirstOrDefault scans all of today's points for each comparison
                            // point; when no today point has that time, k_value keeps whatever
                            // kdj_item_data starts with.
                            var today_point = point_data.points.FirstOrDefault(p => p.date_time == yestoday_series_data.points[i].date_time);
                            if (today_point != null)
                                item.k_value = today_point.value;
                            item.d_value = yestoday_result[i];
                            kdj_dic.Add(yestoday_series_data.points[i].date_time, item);
                        }
                    }
                    // time_bigger_than first takes the time of today's first point; only for super
                    // users is it then moved.
                    time_bigger_than = point_data.points[0].date_time;
                    if (RuntimeMonitor.Current.IsSuperUsers())
                    {
                        // Compares today's latest value with each comparison point and keeps the
                        // last time whose value is lower. E.g. latest 500 against 300 at 09:31,
                        // 600 at 09:32 and 450 at 09:33 gives 09:33.
                        double t_value = point_data.points[point_data.points.Count - 1].value;
                        for (int i = 0; i < yestoday_result.Count; i++)
                        {
                            if (t_value > yestoday_series_data.points[i].value)
                            {
                                time_bigger_than = yestoday_series_data.points[i].date_time;
                            }
                        }
                    }
                    // The non-NaN values of both days decide whether anything can be drawn and set
                    // the top of the shared y range.
                    List<double> no_nan_result = new List<double>();
                    foreach (double item in yestoday_result)
                        if (!double.IsNaN(item))
                            no_nan_result.Add(item);
                    foreach (double item in today_result)
                        if (!double.IsNaN(item))
                            no_nan_result.Add(item);
                    // No values, or only NaN: both lines get one NaN point, and the caption is not
                    // refreshed on this path.
                    if (no_nan_result.Count <= 0)
                    {
                        point_data.points.Clear();
                        point_data.points.Add(new polyline_point(double.NaN, DateTime.Now));
                        parent_canvas.BeginEditMode();
                        try
                        {
                            today_series.series_data = point_data;
                            yestoday_series.series_data = point_data;
                            bid_series.series_data = new acuction_series_data();
                            kcb_series.series_data = kcb_series_data;
                        }
                        finally
                        {
                            parent_canvas.EndEditMode();
                        }
                        return;
                    }
                    // The y range runs from zero to the absolute value of the largest value of
                    // either day, e.g. 120, 300 and 80 give 0 to 300, so both lines share one
                    // scale.
                    double down = Math.Abs(no_nan_result.Min());
                    double up = Math.Abs(no_nan_result.Max());
                    parent_canvas.BeginEditMode();
                    try
                    {
                        today_series.parent_canvas.axis_y.set_single_range(0, up);
                        // The pens come from list_series, index 0 for today and 1 for the
                        // comparison day, in the order set in the constructor.
                        today_series.series_pen = list_series[0].series_pen;
                        today_series.series_data = point_data;
                        yestoday_series.series_pen = list_series[1].series_pen;
                        yestoday_series.series_data = yestoday_series_data;
                        bid_series.series_data = new acuction_series_data();
                        kcb_series.series_data = kcb_series_data;
                    }
                    finally
                    {
                        parent_canvas.EndEditMode();
                    }

                    // true makes the caption use the latest today point rather than the mouse
                    // position.
                    UpdateTitleData(true);
                }
            }
            catch (Exception)
            { }
        }
        private void get_yestoday_volume_data(double[] result_rsilow, double[] result_rsimid)
        {
        }

        /// <summary>
        /// Picks an even number of y grid divisions, about one per 30 pixels of height: 250 pixels
        /// gives floor(250/2/30) = 4, times 2 is 8; below 60 pixels the result is 0 and is raised
        /// to 1.
        /// </summary>
        void cal_y_axis_count()
        {
            uint count = (uint)(Math.Floor(parent_canvas.plot_area.Height / 2 / 30)) * 2;
            if (count < 1)
                count = 1;
            parent_canvas.axes.y_ratios = Misc.average_layout(count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(count);
        }

        /// <summary>
        /// Fills the title bar from kdj_dic: with is_new_data true the time is that of the latest
        /// today point, with false it comes from the stored pre_mouse_x on the x axis.
        /// </summary>
        public void UpdateTitleData(bool is_new_data)
        {
            try
            {
                // The nearest ChartGroupWidget ancestor receives the finished entries through
                // FillTitleBarContent.
                var per = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);
                double mouse_x_ratio = 0;
                DateTime date_time = new DateTime();
                if (!is_new_data)
                {
                    //--由于留白，需要减去后才能判断当前是否从指标数据中换行，返回-跟随十字线值显示
                    mouse_x_ratio = (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;

                    // The ratio is not clamped here; a resulting time that is not a kdj_dic key
                    // falls to the latest-entry branch below.
                    date_time = parent_canvas.axis_x.ratio_to_value(mouse_x_ratio);
                }
                else
                {
                    if (today_series.series_data is polyline_series_data)
                    {
                        if ((today_series.series_data as polyline_series_data).points.Count > 0)
                            date_time = (today_series.series_data as polyline_series_data).points.Last().date_time;
                    }
                }

                List<summary_value> temp_summary_values = new List<summary_value>();
                temp_summary_values.Add(new summary_value("成交对比  ", BrushKeys.Gray8, SeriesMark.NONE));
                // An exact key match shows both values and the rate at that time; super users also
                // see time_bigger_than as hours and minutes.
                if (kdj_dic.ContainsKey(date_time))
                {
                    string today_str = get_kdj_value(kdj_dic[date_time].k_value);
                    string yestoday_str = get_kdj_value(kdj_dic[date_time].d_value);
                    summary_value t_summary = get_bhl(kdj_dic[date_time].k_value, kdj_dic[date_time].d_value);
                    if (packModel)
                    {
                        if (list_series[0].is_show)
                        {
                            temp_summary_values.Add(new summary_value("今日总额: " + today_str, IndexedPalette.IndexToBrushKey(10), SeriesMark.NONE, today_series.series_pen.Brush.ToString()));
                        }
                        if (list_series[1].is_show)
                        {
                            temp_summary_values.Add(new summary_value("昨日总额: " + yestoday_str, IndexedPalette.IndexToBrushKey(4), SeriesMark.NONE, yestoday_series.series_pen.Brush.ToString()));
                        }
                    }
                    else
                    {
                        if (list_series[0].is_show)
                        {
                            temp_summary_values.Add(new summary_value("今日总量: " + today_str, IndexedPalette.IndexToBrushKey(10), SeriesMark.NONE, today_series.series_pen.Brush.ToString()));
                        }
                        if (list_series[1].is_show)
                        {
                            temp_summary_values.Add(new summary_value("昨日总量: " + yestoday_str, IndexedPalette.IndexToBrushKey(4), SeriesMark.NONE, yestoday_series.series_pen.Brush.ToString()));
                        }
                    }
                    if (RuntimeMonitor.Current.IsSuperUsers())
                    {
                        temp_summary_values.Add(new summary_value("成交量大于昨天的 " + time_bigger_than.ToString("HH:mm"), IndexedPalette.IndexToBrushKey(7), SeriesMark.NONE, yestoday_series.series_pen.Brush.ToString()));
                    }
                    temp_summary_values.Add(t_summary);
                    per.FillTitleBarContent(temp_summary_values, GetType());
                    return;
                }
                // Fallback: the comparison value comes from the greatest key and today's value
                // from the time of the last drawn today point, so the two differ in time when the
                // comparison day reaches past today's last point.
                if (kdj_dic.Any() && today_series.series_data != null)
                {
                    var key_list = kdj_dic.Keys.ToList(); ;
                    DateTime t_date = key_list[key_list.Count - 1];
                    double today_value = kdj_dic[t_date].k_value;
                    double yestoday_value = kdj_dic[t_date].d_value;
                    var points = (today_series.series_data as polyline_series_data).points;
                    DateTime last_time = points[points.Count - 1].date_time;
                    string today_str = get_kdj_value(kdj_dic[last_time].k_value);
                    string yestoday_str = get_kdj_value(kdj_dic[t_date].d_value);
                    summary_value t_summary = get_bhl(kdj_dic[last_time].k_value, kdj_dic[t_date].d_value);
                    if (packModel)
                    {
                        if (list_series[0].is_show)
                        {
                            temp_summary_values.Add(new summary_value("今日总额: " + today_str, BrushKeys.DataUnchanged, SeriesMark.NONE, today_series.series_pen.Brush.ToString()));
                        }
                        if (list_series[1].is_show)
                        {
                            temp_summary_values.Add(new summary_value("昨日总额: " + yestoday_str, IndexedPalette.IndexToBrushKey(7), SeriesMark.NONE, yestoday_series.series_pen.Brush.ToString()));
                        }
                    }
                    else
                    {
                        if (list_series[0].is_show)
                        {
                            temp_summary_values.Add(new summary_value("今日总量: " + today_str, BrushKeys.DataUnchanged, SeriesMark.NONE, today_series.series_pen.Brush.ToString()));
                        }
                        if (list_series[1].is_show)
                        {
                            temp_summary_values.Add(new summary_value("昨日总量: " + yestoday_str, IndexedPalette.IndexToBrushKey(7), SeriesMark.NONE, yestoday_series.series_pen.Brush.ToString()));
                        }
                    }
                    if (RuntimeMonitor.Current.IsSuperUsers())
                    {
                        temp_summary_values.Add(new summary_value("成交量大于昨天的 " + time_bigger_than.ToString("HH:mm"), IndexedPalette.IndexToBrushKey(7), SeriesMark.NONE, yestoday_series.series_pen.Brush.ToString()));
                    }
                    temp_summary_values.Add(t_summary);

                }
                // Reached after the fallback and when kdj_dic is empty, in which case only the
                // title entry is shown.
                per.FillTitleBarContent(temp_summary_values, GetType());
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Turns a mouse x into a plot ratio by subtracting the jihe_area and y axis widths, e.g. x
        /// 300 with widths 0 and 60 on a 480 wide plot gives 0.5; the x is saved in pre_mouse_x for
        /// UpdateTitleData.
        /// </summary>
        public override List<System.Collections.Generic.KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;
            //--由于留白，需要减去后才能判断当前是否从指标数据中换行，返回-跟随十字线值显示
            double mouse_x_ratio = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;

            // Left of the plot there is no caption; right of it the ratio is clamped to the last
            // x.
            if (mouse_x_ratio < 0)
                return new List<System.Collections.Generic.KeyValuePair<string, summary_value>>();
            if (mouse_x_ratio > 1)
                mouse_x_ratio = 1;
            DateTime date_time = parent_canvas.axis_x.ratio_to_value(mouse_x_ratio);
            // Times past today's last point snap back to it, so hovering over the rest of the day
            // shows the latest values.
            if (today_series.series_data is polyline_series_data)
            {
                if ((today_series.series_data as polyline_series_data).points.Count > 0)
                    if (date_time > (today_series.series_data as polyline_series_data).points.Last().date_time)
                        date_time = (today_series.series_data as polyline_series_data).points.Last().date_time;
            }
            // A time with no entry, such as an earlier day's zero point, falls back to the latest
            // key.
            if (!kdj_dic.ContainsKey(date_time) && kdj_dic.Count != 0)
                date_time = kdj_dic.Last().Key;
            return summary_from_position(date_time, date_time);
        }

        /// <summary>
        /// Looks up date_time in kdj_dic; without an entry it returns dashes for both days and the
        /// rate, and lists both day entries whatever their is_show is.
        /// </summary>
        public override List<System.Collections.Generic.KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            List<System.Collections.Generic.KeyValuePair<string, summary_value>> ret = new List<System.Collections.Generic.KeyValuePair<string, summary_value>>();
            if (kdj_dic.ContainsKey(date_time))
            {
                string today_str = get_kdj_value(kdj_dic[date_time].k_value);
                string yestoday_str = get_kdj_value(kdj_dic[date_time].d_value);
                summary_value t_summary = get_bhl(kdj_dic[date_time].k_value, kdj_dic[date_time].d_value);
                ret.Add(new System.Collections.Generic.KeyValuePair<string, summary_value>("成交对比  ", new summary_value("", BrushKeys.Gray8, SeriesMark.NONE)));
                if (packModel)
                {
                    if (list_series[0].is_show)
                    {
                        ret.Add(new System.Collections.Generic.KeyValuePair<string, summary_value>("今日总额: ", new summary_value(today_str, "", SeriesMark.NONE, today_series.series_pen.Brush.ToString())));
                    }
                    if (list_series[1].is_show)
                    {
                        ret.Add(new System.Collections.Generic.KeyValuePair<string, summary_value>("昨日总额: ", new summary_value(yestoday_str, "", SeriesMark.NONE, yestoday_series.series_pen.Brush.ToString())));
                    }
                }
                else
                {
                    if (list_series[0].is_show)
                    {
                        ret.Add(new System.Collections.Generic.KeyValuePair<string, summary_value>("今日总量: ", new summary_value(today_str, "", SeriesMark.NONE, today_series.series_pen.Brush.ToString())));
                    }
                    if (list_series[1].is_show)
                    {
                        ret.Add(new System.Collections.Generic.KeyValuePair<string, summary_value>("昨日总量: ", new summary_value(yestoday_str, "", SeriesMark.NONE, yestoday_series.series_pen.Brush.ToString())));
                    }
                }
                ret.Add(new System.Collections.Generic.KeyValuePair<string, summary_value>("", t_summary));

                return ret;
            }
            ret.Add(new System.Collections.Generic.KeyValuePair<string, summary_value>("成交对比  ", new summary_value("", BrushKeys.Gray8, SeriesMark.NONE)));
            if (packModel)
            {
                ret.Add(new System.Collections.Generic.KeyValuePair<string, summary_value>("今日总额: ", new summary_value("--", "", SeriesMark.NONE, today_series.series_pen.Brush.ToString())));
                ret.Add(new System.Collections.Generic.KeyValuePair<string, summary_value>("昨日总额: ", new summary_value("--", "", SeriesMark.NONE, yestoday_series.series_pen.Brush.ToString())));
            }
            else
            {
                ret.Add(new System.Collections.Generic.KeyValuePair<string, summary_value>("今日总量: ", new summary_value("--", "", SeriesMark.NONE, today_series.series_pen.Brush.ToString())));
                ret.Add(new System.Collections.Generic.KeyValuePair<string, summary_value>("昨日总量: ", new summary_value("--", "", SeriesMark.NONE, yestoday_series.series_pen.Brush.ToString())));
            }

            ret.Add(new System.Collections.Generic.KeyValuePair<string, summary_value>("", new summary_value("变化率: --", BrushKeys.DataUnchanged, SeriesMark.NONE)));
            return ret;
        }

        /// <summary>
        /// Above 100000000 the value is divided by 100000000 and marked 亿, above 10000 divided by
        /// 10000 and marked 万, both with two decimals; otherwise it is truncated to an integer:
        /// 123456789 gives 1.23亿, 56789 gives 5.68万, 9999.7 gives 9999. NaN and double.MinValue
        /// show 0.00.
        /// </summary>
        private string get_kdj_value(double value)
        {
            if (double.IsNaN(value) || value == double.MinValue)
                return "0.00";
            if (value > 100000000)
                return (value / 100000000).ToString("F2") + "亿";
            if (value > 10000)
                return (value / 10000).ToString("F2") + "万";
            return ((int)value).ToString("F0");
        }

        /// <summary>
        /// Rate of today against the comparison day in percent: 120 against 100 gives 20.00% with
        /// DataRise, 80 against 100 gives -20.00% with DataFall. A zero, NaN or double.MinValue on
        /// either side gives 0.00% with DataUnchanged, and equal values give 0.00% with DataFall,
        /// since only a positive rate takes DataRise.
        /// </summary>
        private summary_value get_bhl(double k_value, double d_value)
        {
            if (d_value == 0 || k_value == 0 || double.IsNaN(k_value) || double.IsNaN(d_value)
                || k_value == double.MinValue || d_value == double.MinValue)
                return new summary_value("变化率: 0.00%", BrushKeys.DataUnchanged, SeriesMark.NONE);

            double bhl = ((k_value - d_value) / d_value) * 100;
            if (double.IsNaN(bhl))
                return new summary_value("变化率: --", BrushKeys.DataUnchanged, SeriesMark.NONE);
            if (bhl > 0)
                return new summary_value("变化率: " + bhl.ToString("F2") + "%", BrushKeys.DataRise, SeriesMark.NONE);

            return new summary_value("变化率: " + bhl.ToString("F2") + "%", BrushKeys.DataFall, SeriesMark.NONE);
        }
    }
}
