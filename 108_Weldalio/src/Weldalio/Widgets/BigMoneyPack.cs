/*
 * Plots two lines on a trend chart: the sum of the BIGBUYMONEY1, BIGBUYMONEY2, P_BIGBUYMONEY1 and
 * P_BIGBUYMONEY2 values at each trend point, and the same sums for the date of a requested daily
 * candle. It also shows both values and their percentage change in the title bar and the cursor
 * summary. update_pre_request_reply_from_main_series finds that date and hands it to
 * request_yestoday_data, which loads that day's trend and stores its sums. request_yestoday_data
 * then calls update_request_reply_from_main_series, which builds today's line from the cached
 * trend data of the group's main series. The prior-day points are moved onto today's date, kept
 * only where they fall on the time axis, and paired with today's values in kdj_dic.
 * UpdateTitleData and summary_from_position read kdj_dic by time, and the group is found through
 * ChartGroupManager by m_group_manager_id.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.DataVisualization.Component;
using RuntimeMonitor = Weldalio.Common.RuntimeMonitor;

namespace Weldalio.Widgets
{
    public class BigMoneyPack : TrendBasePack
    {
        #region 变量 和 属性 和 初始化
        /// <summary>
        /// The four fields whose sum forms each plotted value, both for today's points and for the
        /// prior-day request.
        /// </summary>
        private readonly List<QuoteField> pre_request_fields = new List<QuoteField>()
        {
            QuoteFields.BIGBUYMONEY1,
            QuoteFields.BIGBUYMONEY2,
            QuoteFields.P_BIGBUYMONEY1,
            QuoteFields.P_BIGBUYMONEY2,
        };
        public override List<QuoteField> get_pre_request_fields()
        {
            return pre_request_fields;
        }

        /// <summary>
        /// Stays empty, so get_request_fields asks for no extra fields.
        /// </summary>
        private readonly List<Field> request_fields = new List<Field>()
        {
        };

        public override List<int> get_default_param()
        {
            return new List<int>() { 9, 3, 3 };
        }

        public override List<string> get_default_color()
        {
            return new List<string>() { "15", "7" };
        }

        public override List<int> get_default_show()
        {
            return new List<int>() { 1, 1 };

        }
        /// <summary>
        /// Never filled here, so get_list_min_max returns an empty list.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>();
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return this.list_min_max;
        }


        public override List<string> get_left_param_name()
        {
            return new List<string>()
            {
            };
        }

        /// <summary>
        /// Accepts every parameter list without looking at it, including null.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            return true;
        }

        public override List<Field> get_request_fields()
        {
            return request_fields;
        }

        private readonly List<Field> subscription_fields = new List<Field>() { (Field)QuoteFields.latest };
        /// <summary>
        /// Series with the canvas's auction-area drawing. bid_series is given empty auction data
        /// when nothing can be drawn, and kcb_series gets its begin and end times from the market's
        /// auction session.
        /// </summary>
        private auction_series bid_series = new auction_series();
        private kcb_auction_series kcb_series = new kcb_auction_series();
        private kcb_auction_series_data kcb_series_data = new kcb_auction_series_data();

        /// <summary>
        /// sell_series draws the prior-day sums held in sell_series_data, and buy_series draws
        /// today's sums.
        /// </summary>
        private yestoday_polyline_series sell_series = new yestoday_polyline_series();
        public polyline_series buy_series = new polyline_series();
        /// <summary>
        /// today_result and yestoday_result hold the sums in the same order as the points of their
        /// lines, so index i in a list matches point i.
        /// </summary>
        private List<double> today_result = new List<double>();
        private List<double> yestoday_result = new List<double>();
        private polyline_series_data sell_series_data = new polyline_series_data();
        /// <summary>
        /// The time of day shown in the extra line for super users. It starts at the default
        /// DateTime until the first successful draw.
        /// </summary>
        DateTime time_bigger_than = new DateTime(1, 1, 1);

        /// <summary>
        /// Keyed by the rebased time of each prior-day point. k_value holds today's sum and d_value
        /// the prior-day sum. Being sorted, its last key is the latest time.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();

        public override string pack_name
        {
            get
            {
                return "大单买入";
            }
            set
            {
            }
        }
        public override string display_name
        {
            get
            {
                return "大单买入";
            }
            set
            {
            }
        }
        /// <summary>
        /// Registers four series on the shared canvas. list_series gets buy_series at index 0 and
        /// sell_series at index 1, and later code relies on those positions for pens and is_show
        /// flags.
        /// </summary>
        public BigMoneyPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_chart_navi.core_chart.canvas.add_series(sell_series, true);
            parent_chart_navi.core_chart.canvas.add_series(buy_series, false);
            parent_chart_navi.core_chart.canvas.add_series(bid_series, false);
            parent_chart_navi.core_chart.canvas.add_series(kcb_series, false);
            sell_series.name = "卖出";
            buy_series.name = "买入";
            this.list_series.Add(buy_series);
            this.list_series.Add(sell_series);


            // The id is the key used to find this pack's group in ChartGroupManager on every
            // update.
            m_group_manager_id = group_manager_id;
            this._is_main_serise_in_group = is_main_series_in_group;
            bid_series.grid_lines_y_ratios = 3;
            bid_series.type = 2;



            this.parent_canvas.axis_y.show_unit = true;
            this.parent_canvas.axis_ya.show_unit = true;

            // On resize the grid count depends on plot height, so it is recomputed and everything
            // is replotted, but only while the canvas is visible.
            this.parent_canvas.SizeChanged += (sender, e) =>
            {
                if (this.parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    this.parent_canvas.re_plot_all_serieses();
                }
            };
        }
        #endregion

        /// <summary>
        /// Drops the points of both lines, both sum lists and kdj_dic, so the title and summary
        /// fall back to "--" until the next draw.
        /// </summary>
        public override void ClearPoints()
        {
            bid_series.OnlyClearSeries_data();

            buy_series.OnlyClearSeries_data();
            this.sell_series_data.points.Clear();
            today_result.Clear();
            yestoday_result.Clear();
            kdj_dic.Clear();
        }

        #region 用主周期请求回来的数据 算各子周期数据
        /// <summary>
        /// Prepares the axes from the main series' pre-request cache, then starts the prior-day
        /// load. request_yestoday_data is started without being awaited, so this method returns
        /// before the prior-day data arrives.
        /// </summary>
        public async override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather widgets;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out widgets))
            {
                if (widgets.main_serise == null)
                {
                    return;
                }

                Dictionary<Field, FieldValue> cache_dic = (widgets.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;
                // A null or empty cache skips all setup and the prior-day request.
                if (cache_dic?.Count > 0)
                {
                    // A NaN prev_close clears the y range to NaN and redraws the axes before the
                    // rest of the setup.
                    if (double.IsNaN(cache_dic[QuoteFields.prev_close].ValueAsDouble()))
                    {
                        this.parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                        this.parent_canvas.axes.replot();
                    }

                    this.sell_series.parent_canvas.axis_y.base_value = 0;

                    this.sell_series.parent_canvas.axes.x_ratios = Misc.average_layout(4);

                    cal_y_axis_count();
                    this.sell_series.parent_canvas.axis_x.family = this.family;
                    // axis_ya is set to the same object as axis_y, so both sides of the chart
                    // share one scale.
                    this.sell_series.parent_canvas.axis_ya = this.sell_series.parent_canvas.axis_y;

                    

                    try
                    {
                        // Requests a single daily candle with only date_time and open. Its
                        // date_time string becomes the date of the trend data loaded for the
                        // prior-day line.
                        CandleReplyDataV2 data = new CandleReplyDataV2(
                            await DataCenterExtension.RequestCandleV2(NewProtocol.DataCenter, widgets.main_serise.Security,
                            Periods.day, 1, "0", new List<QuoteField>() { QuoteFields.date_time,QuoteFields.open }, new RightArgs() { Status = default }), Periods.day, null);
                        // With no candle returned, no prior-day load starts. Any request failure
                        // is swallowed, so the chart keeps whatever it already shows.
                        if (data.data.Count > 0)
                        {
                            string data_time = data.data[0][QuoteFields.date_time].ValueAsString();
                            request_yestoday_data(data_time);
                        }
                    }
                    catch (Exception)
                    {

                    }

                }
            }
        }

        /// <summary>
        /// Loads the trend for data_time, sums the four fields for every item, and redraws. Items
        /// are not filtered here, so negative or NaN sums keep their slot and both lists stay
        /// aligned by index.
        /// </summary>
        private async void request_yestoday_data(string data_time)
        {
            GroupGather gather;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise == null)
                {
                    return;
                }

                try
                {
                    var rsp_v2 = await DataCenterExtension.RequestTrendV2(NewProtocol.DataCenter, gather.main_serise.Security, data_time, new List<QuoteField>() {
            QuoteFields.BIGBUYMONEY1, QuoteFields.BIGBUYMONEY2, QuoteFields.P_BIGBUYMONEY1, QuoteFields.P_BIGBUYMONEY2 });

                    // The reply is parsed in a Task.Run call before the shared lists are cleared
                    // and rebuilt.
                    TrendReplyData data = await Task.Run(() => { return new TrendReplyData(rsp_v2); });

                    yestoday_result.Clear();
                    sell_series_data.points.Clear();

                    foreach (TrendReplyDataItem item in data.data)
                    {

                        double v1_1 = item.field_values[QuoteFields.BIGBUYMONEY1].ValueAsDouble();
                        double v1_2 = item.field_values[QuoteFields.BIGBUYMONEY2].ValueAsDouble();
                        double v2_1 = item.field_values[QuoteFields.P_BIGBUYMONEY1].ValueAsDouble();
                        double v2_2 = item.field_values[QuoteFields.P_BIGBUYMONEY2].ValueAsDouble();

                        yestoday_result.Add(v1_1 + v1_2 + v2_1 + v2_2);
                        sell_series_data.points.Add(new polyline_point(v1_1 + v1_2 + v2_1 + v2_2, item.date_time));
                    }

                    // Redraws through the main update so the new prior-day points get rebased and
                    // paired with today's values.
                    this.update_request_reply_from_main_series(false, true);


                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Rebuilds today's line from the main series' trend cache, lines the prior-day points up
        /// with it, fills kdj_dic, sets the y range and refreshes the title. Until
        /// request_yestoday_data has filled yestoday_result, kdj_dic stays empty and the title
        /// shows only its header.
        /// </summary>
        public override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            try
            {
                today_result.Clear();
                GroupGather widgets;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out widgets))
                {
                    if (widgets.main_serise == null)
                    {
                        return;
                    }

                    TrendReplyData reply_data = (widgets.main_serise as TrendBasePack).group_trend_data_cache_dic;

                    #region   //设置 K 线图位置
                    // The auction-area flags and width are copied from the group's main series.
                    // This assumes the main series is a TrendAndMaPack; any other type makes this
                    // line throw, and the catch below shows the no-data state.
                    this.parent_canvas.has_jihe = (widgets.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                    this.parent_canvas.jihe_area = (widgets.main_serise as TrendAndMaPack).parent_canvas.jihe_area;
                    this.parent_canvas.has_kcb_jihe = (widgets.main_serise as TrendAndMaPack).parent_canvas.has_kcb_jihe;

                    #endregion

                    this.kdj_dic.Clear();


                    List<DateTime> scale_list = (widgets.main_serise as TrendBasePack).trend_asix_scales;


                    polyline_series_data line_data_sell = new polyline_series_data();
                    // The auction session times are read only for securities that IsCYB_KCB
                    // accepts and only when the canvas has that auction area. They are reread
                    // while either stored time still has year 1.
                    if(Sdk.SecurityToBlock.instance.IsCYB_KCB(this._security) && this.parent_canvas.has_kcb_jihe)
                    {
                        if (this.kcb_series.begin_time.Year == 1 || this.kcb_series.end_time.Year == 1)
                        {
                            //获取集合竞价的开盘和收盘时间
                            var collection_session = Weldalio.Sdk.time_zone_market_info_service.instance.GetAuctiontimeSession(this._security);
                            var expsession = collection_session.Split(',');
                            // The session string must split into at least six comma-separated
                            // parts, and parts 4 and 5 are the begin and end times.
                            if (expsession.Length >= 6)
                            {
                                var begin = expsession[4];
                                var end = expsession[5];
                                try
                                {
                                    // A failed TryParseExact yields DateTime.MinValue, whose year
                                    // is 1, so a bad value is tried again on the next update. Two
                                    // times ten minutes apart give total_seconds of 600.
                                    DateTime.TryParseExact(begin, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime result_begin);
                                    DateTime.TryParseExact(end, "yyyyMMddHHmm", System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime result_end);
                                    TimeSpan beginSpan = new TimeSpan(result_begin.Ticks);
                                    TimeSpan endSpan = new TimeSpan(result_end.Ticks);
                                    this.kcb_series.total_seconds = endSpan.Subtract(beginSpan).TotalSeconds;

                                    this.kcb_series.begin_time = result_begin;
                                    this.kcb_series.end_time = result_end;
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }


                    // With no usable trend data, both lines get a single NaN point at the current
                    // time, so nothing is drawn. The axis still gets the main series' scales.
                    if (reply_data == null || reply_data.IsBad())
                    {
                        line_data_sell.points.Clear();
                        line_data_sell.points.Add(new polyline_point(double.NaN, DateTime.Now));

                        // EndEditMode runs in finally, so it is reached even if a series
                        // assignment throws.
                        this.parent_canvas.BeginEditMode();
                        try
                        {
                            buy_series.series_data = line_data_sell;
                            sell_series.series_data = line_data_sell;
                            bid_series.series_data = new acuction_series_data();
                            kcb_series.series_data = kcb_series_data;


                            parent_canvas.axis_x.set_scales(scale_list);
                        }
                        finally
                        {
                            this.parent_canvas.EndEditMode();
                        }

                        UpdateTitleData(false);
                        return;
                    }

                    //设置坐标轴
                    parent_canvas.axis_x.set_scales(scale_list);
                    parent_canvas.axis_x.is_mulity_trend = (widgets.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                    parent_canvas.axis_x.mulity_count = (widgets.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                    // Trading sessions are set on the x axis only for a single-day trend, either
                    // because multi-day mode is off or because its count is 1.
                    if (!parent_canvas.axis_x.is_mulity_trend || parent_canvas.axis_x.mulity_count == 1)
                    {
                        parent_canvas.axis_x.set_trading_session_collection(this._security.Market.Info.TradeTime);
                    }
                    this.parent_canvas.grid_lines.set_axis_count(this.parent_canvas.axis_x.get_count());
                    DateTime null_time = new DateTime();
                    // This throws when the reply has no items, and the outer catch then shows the
                    // no-data state.
                    DateTime trend_data_day = reply_data.data[reply_data.data.Count - 1].date_time.Date;
                    foreach (TrendReplyDataItem item in reply_data.data)
                    {
                        // In multi-day mode items are split into the latest day and earlier days.
                        // Both kinds are summed into the same line and today_result.
                        if (parent_canvas.axis_x.is_mulity_trend)
                        {
                            //当日数据
                            if (item.date_time.Date == trend_data_day)
                            {
                                double v1_1 = item.field_values[QuoteFields.BIGBUYMONEY1].ValueAsDouble();
                                double v1_2 = item.field_values[QuoteFields.BIGBUYMONEY2].ValueAsDouble();
                                double v2_1 = item.field_values[QuoteFields.P_BIGBUYMONEY1].ValueAsDouble();
                                double v2_2 = item.field_values[QuoteFields.P_BIGBUYMONEY2].ValueAsDouble();

                                // Points with a negative BIGBUYMONEY1 are left out of the line.
                                // Otherwise fields 100, 50, 30 and 20 give a plotted value of 200.
                                if (v1_1 < 0)
                                {
                                    continue;
                                }

                                line_data_sell.points.Add(new polyline_point(v1_1 + v1_2 + v2_1 + v2_2, item.date_time));
                                today_result.Add(v1_1 + v1_2 + v2_1 + v2_2);
                            }
                            //前一日数据
                            else
                            {

                                double v1_1 = item.field_values[QuoteFields.BIGBUYMONEY1].ValueAsDouble();
                                double v1_2 = item.field_values[QuoteFields.BIGBUYMONEY2].ValueAsDouble();
                                double v2_1 = item.field_values[QuoteFields.P_BIGBUYMONEY1].ValueAsDouble();
                                double v2_2 = item.field_values[QuoteFields.P_BIGBUYMONEY2].ValueAsDouble();

                                if (v1_1 < 0)
                                {
                                    continue;
                                }

                                line_data_sell.points.Add(new polyline_point(v1_1 + v1_2 + v2_1 + v2_2, item.date_time));
                                today_result.Add(v1_1 + v1_2 + v2_1 + v2_2);

                            }
                        }
                        else
                        {
                            double v1_1 = item.field_values[QuoteFields.BIGBUYMONEY1].ValueAsDouble();
                            double v1_2 = item.field_values[QuoteFields.BIGBUYMONEY2].ValueAsDouble();
                            double v2_1 = item.field_values[QuoteFields.P_BIGBUYMONEY1].ValueAsDouble();
                            double v2_2 = item.field_values[QuoteFields.P_BIGBUYMONEY2].ValueAsDouble();

                            if (v1_1 < 0)
                            {
                                continue;
                            }

                            line_data_sell.points.Add(new polyline_point(v1_1 + v1_2 + v2_1 + v2_2, item.date_time));
                            today_result.Add(v1_1 + v1_2 + v2_1 + v2_2);
                        }


                    }



                    // The day is taken again from the last point kept, since the last reply items
                    // may have been skipped for a negative BIGBUYMONEY1.
                    if (line_data_sell.points.Count > 0)
                    {
                        trend_data_day = line_data_sell.points[line_data_sell.points.Count - 1].date_time.Date;
                    }
                    for (int i = 0; i < yestoday_result.Count; i++)
                    {
                        if (trend_data_day != null_time && yestoday_result.Count > 0)
                        {
                            // Rebasing keeps the time of day and swaps in today's date, so a
                            // prior-day point at 10:30 lands on today's 10:30 axis position. The
                            // points are changed in place, and repeated updates give the same
                            // result.
                            this.sell_series_data.points[i].date_time = trend_data_day + this.sell_series_data.points[i].date_time.TimeOfDay;
                        }
                    }
                    int count = yestoday_result.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (this.sell_series_data.points.Count > i && yestoday_result.Count > i)
                        {
                            // Points must match an axis scale exactly, or they are removed from
                            // both lists together so the indices stay aligned. After a removal i
                            // stays put, so the point shifted into slot i is checked next. The
                            // guard skips the leftover iterations once the list has shrunk.
                            // Removed points stay gone until request_yestoday_data reloads.
                            if (!scale_list.Contains(this.sell_series_data.points[i].date_time))
                            {
                                this.sell_series_data.points.RemoveAt(i);
                                yestoday_result.RemoveAt(i);
                                i--;
                            }
                        }
                    }


                    for (int i = 0; i < yestoday_result.Count; i++)
                    {
                        if (trend_data_day != null_time && yestoday_result.Count > 0)
                        {
                            this.sell_series_data.points[i].date_time = trend_data_day + this.sell_series_data.points[i].date_time.TimeOfDay;
                        }


                        kdj_item_data kdj_item = new kdj_item_data()
                        {
                        };

                        // Pairing is by position, not by time. With 3 kept today points and 240
                        // prior-day points, entries 0 to 2 get a today value and the rest keep
                        // k_value as constructed.
                        if (i < today_result.Count)
                        {
                            kdj_item.k_value = today_result[i];
                        }
                        kdj_item.d_value = yestoday_result[i];
                        // Add throws if two prior-day points rebase to the same time. The outer
                        // catch then clears kdj_dic and shows the no-data state.
                        this.kdj_dic.Add(this.sell_series_data.points[i].date_time, kdj_item);
                    }



                    // This throws when no today point was kept, and the catch then shows the
                    // no-data state.
                    time_bigger_than = line_data_sell.points[0].date_time;
                    // For super users the loop keeps the time of the last prior-day point below
                    // today's latest sum. With a latest sum of 500 and prior values 100, 300, 600
                    // and 400, it ends on the fourth point's time.
                    if (RuntimeMonitor.Current.IsSuperUsers())
                    {
                        //上金额超过昨天
                        double last_result = line_data_sell.points[line_data_sell.points.Count - 1].value;
                        for (int i = 0; i < yestoday_result.Count; i++)
                        {

                            if (last_result > this.sell_series_data.points[i].value)
                            {
                                time_bigger_than = this.sell_series_data.points[i].date_time;
                            }

                        }
                    }


                    // NaN sums from both days are left out. If none remain, both lines are blanked
                    // without a title refresh.
                    List<double> today_compare_all_value = new List<double>();
                    foreach (double value in yestoday_result)
                    {
                        if (double.IsNaN(value))
                        {
                            continue;
                        }
                        today_compare_all_value.Add(value);
                    }
                    foreach (double value in today_result)
                    {
                        if (double.IsNaN(value))
                        {
                            continue;
                        }
                        today_compare_all_value.Add(value);
                    }
                    if (today_compare_all_value.Count <= 0)
                    {
                        line_data_sell.points.Clear();
                        line_data_sell.points.Add(new polyline_point(double.NaN, DateTime.Now));

                        this.parent_canvas.BeginEditMode();
                        try
                        {
                            buy_series.series_data = line_data_sell;
                            sell_series.series_data = line_data_sell;
                            bid_series.series_data = new acuction_series_data();
                            kcb_series.series_data = kcb_series_data;

                        }
                        finally
                        {
                            this.parent_canvas.EndEditMode();
                        }
                        return;
                    }
                    double min = Math.Abs(today_compare_all_value.Min());
                    double max = Math.Abs(today_compare_all_value.Max());


                    // The y axis runs from zero up to the absolute value of the largest sum, so it
                    // is anchored at zero rather than at the smallest value.
                    var abs_max = max;
                    var abs_min = 0;

                    this.parent_canvas.BeginEditMode();
                    try
                    {
                        this.buy_series.parent_canvas.axis_y.set_single_range(abs_min, abs_max);
                        // list_series[0] and list_series[1] are the constructor's buy_series and
                        // sell_series.
                        buy_series.series_pen = this.list_series[0].series_pen;
                        buy_series.series_data = line_data_sell;
                        sell_series.series_pen = this.list_series[1].series_pen;
                        sell_series.series_data = this.sell_series_data;

                    }
                    finally
                    {
                        this.parent_canvas.EndEditMode();
                    }

                    //填充上方的图表数据
                    UpdateTitleData(true);

                }
            }
            catch (Exception)
            {
                this.kdj_dic.Clear();
                polyline_series_data empty_data = new polyline_series_data();
                empty_data.points.Add(new polyline_point(double.NaN, DateTime.Now));
                this.parent_canvas.BeginEditMode();
                try
                {
                    buy_series.series_data = empty_data;
                    sell_series.series_data = empty_data;
                }
                finally
                {
                    this.parent_canvas.EndEditMode();
                }
                UpdateTitleData(false);
            }
        }
        #endregion
        #region 获取昨日成交量数据
        private void get_yestoday_volume_data(double[] result_rsilow, double[] result_rsimid)
        {

        }
        #endregion
        /// <summary>
        /// Uses about one y grid division per 30 pixels, rounded down to an even count. A height of
        /// 200 gives 200/2/30 = 3.33, floored to 3, doubled to 6. A height under 60 gives 0, which
        /// is raised to 1.
        /// </summary>
        private void cal_y_axis_count()
        {
            double jiange = 30;
            uint jhh = (uint)Math.Floor(this.parent_canvas.plot_area.Height / 2 / jiange) * 2;
            if (jhh < 1)
            {
                jhh = 1;
            }
            this.parent_canvas.axes.y_ratios = Misc.average_layout(jhh);
            this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(jhh);
        }

        #region
        /// <summary>
        /// Fills the group's title bar for either the cursor time or the latest point. Any failure,
        /// such as no ChartGroupWidget parent, is swallowed and the title is left unchanged.
        /// </summary>
        public void UpdateTitleData(bool is_new_data)
        {
            try
            {
                ChartGroupWidget parent_group = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(this.parent_chart_navi);

                double rs_ratio = 0;
                DateTime current = new DateTime();
                // For refreshes without new data, the time comes from the last cursor x saved by
                // summary_from_position. This path has no range clamping, so an out-of-range time
                // falls through to the latest-entry branch.
                if (!is_new_data)
                {
                    rs_ratio = (pre_mouse_x - this.parent_canvas.jihe_area.Width - this.parent_canvas.axis_y_area.Width) / this.parent_canvas.plot_area.Width;
                    current = parent_canvas.axis_x.ratio_to_value(rs_ratio);
                }
                else
                {
                    if (this.buy_series.series_data is polyline_series_data && (this.buy_series.series_data as polyline_series_data).points.Count > 0)
                    {
                        current = (this.buy_series.series_data as polyline_series_data).points.Last().date_time;

                    }
                }

                List<summary_value> all_summary_value = new List<summary_value>();



                all_summary_value.Add(new summary_value("大单对比  ", BrushKeys.Gray8, SeriesMark.None, "", "", false));

                // An exact time match uses that entry for both values and the change rate.
                if (this.kdj_dic.ContainsKey(current))
                {
                    string todayText = get_kdj_value(this.kdj_dic[current].k_value);
                    string yesterdayText = get_kdj_value(this.kdj_dic[current].d_value);
                    summary_value bhl = get_bhl(this.kdj_dic[current].k_value, this.kdj_dic[current].d_value);
                    
                    if (this.list_series[0].is_show)
                    {
                        all_summary_value.Add(new summary_value("今日金额: " + todayText, BrushKeys.DataUnchanged, SeriesMark.None, this.buy_series.series_pen.Brush.ToString()));
                    }
                    
                    if (this.list_series[1].is_show)
                    {
                        all_summary_value.Add(new summary_value("昨日金额: " + yesterdayText, IndexedPalette.IndexToBrushKey(7), SeriesMark.None, this.sell_series.series_pen.Brush.ToString()));
                    }
                    

                    if (RuntimeMonitor.Current.IsSuperUsers())
                    {
                        all_summary_value.Add(new summary_value("成交量大于昨天的 " + time_bigger_than.ToString("HH:mm"), IndexedPalette.IndexToBrushKey(7), SeriesMark.None, this.sell_series.series_pen.Brush.ToString()));
                    }
                    all_summary_value.Add(bhl);
                    parent_group.FillTitleBarContent(all_summary_value, this.GetType());
                    return;
                }
                else
                {
                    // Without a match, the latest entry supplies the prior-day value. Today's
                    // value comes from the last point of buy_series when that time is a key. With
                    // an empty kdj_dic, only the header is shown.
                    if (this.kdj_dic.Any())
                    {
                        List<DateTime> key = this.kdj_dic.Keys.ToList();
                        DateTime last_key = key[key.Count - 1];
                        var today_value = this.kdj_dic[last_key].k_value;
                        var yestoday_vlaue = this.kdj_dic[last_key].d_value;

                        // Today's value is read at the time of today's last plotted point, and the
                        // prior day's at the last dictionary key. If that time is not a key, the
                        // last entry's today value is used instead.
                        List<polyline_point> points = (this.buy_series.series_data as polyline_series_data).points;
                        DateTime lastest_date_time = points[points.Count - 1].date_time;
                        double lastest_k_value = this.kdj_dic.TryGetValue(lastest_date_time, out kdj_item_data lastest_item) ? lastest_item.k_value : today_value;

                        string todayText = get_kdj_value(lastest_k_value);
                        string yesterdayText = get_kdj_value(this.kdj_dic[last_key].d_value);

                        summary_value bhl = get_bhl(lastest_k_value, this.kdj_dic[last_key].d_value);

                        if (this.list_series[0].is_show)
                        {
                            all_summary_value.Add(new summary_value("今日总量: " + todayText, BrushKeys.DataUnchanged, SeriesMark.None, this.buy_series.series_pen.Brush.ToString()));
                        }
                        if (this.list_series[1].is_show)
                        {
                            all_summary_value.Add(new summary_value("昨日总量: " + yesterdayText, IndexedPalette.IndexToBrushKey(7), SeriesMark.None, this.sell_series.series_pen.Brush.ToString()));
                        }
                        if (RuntimeMonitor.Current.IsSuperUsers()) 
                        {
                            all_summary_value.Add(new summary_value("成交量大于昨天的 " + time_bigger_than.ToString("HH:mm"), IndexedPalette.IndexToBrushKey(7), SeriesMark.None, this.sell_series.series_pen.Brush.ToString()));
                        }
                        all_summary_value.Add(bhl);

                    }
                }


                parent_group.FillTitleBarContent(all_summary_value, this.GetType());
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region 获取Summary
        /// <summary>
        /// Maps the cursor x to a time after removing the auction-area and y-axis widths. With
        /// widths 0 and 60, a plot width of 600 and x = 360, the ratio is 0.5. The x is saved for
        /// UpdateTitleData.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;
            double rs_ratio = (mouse_x - this.parent_canvas.jihe_area.Width - this.parent_canvas.axis_y_area.Width) / this.parent_canvas.plot_area.Width;
            // A cursor left of the plot gives an empty summary, and one right of it is clamped to
            // the end.
            if (rs_ratio < 0)
            {
                return new List<KeyValuePair<string, summary_value>>();
            }
            if (rs_ratio > 1)
            {
                rs_ratio = 1;
            }
            DateTime current = parent_canvas.axis_x.ratio_to_value(rs_ratio);

            if (this.buy_series.series_data is polyline_series_data && (this.buy_series.series_data as polyline_series_data).points.Count > 0)
            {
                // Times after today's last point are pulled back to it. A time missing from
                // kdj_dic falls back to the latest key.
                if (current > (this.buy_series.series_data as polyline_series_data).points.Last().date_time)
                {
                    current = (this.buy_series.series_data as polyline_series_data).points.Last().date_time;
                }
            }

            if (!this.kdj_dic.ContainsKey(current))
            {
                if (this.kdj_dic.Count != 0)
                {
                    current = this.kdj_dic.Last().Key;
                }
            }

            return summary_from_position(current, current);
        }

        /// <summary>
        /// Builds the cursor summary from the kdj_dic entry at date_time. Without one, every value
        /// shows "--".
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            List<KeyValuePair<string, summary_value>> list_summary = new List<KeyValuePair<string, summary_value>>();

            if (this.kdj_dic.ContainsKey(date_time))
            {

                string todayText = get_kdj_value(this.kdj_dic[date_time].k_value);
                string yesterdayText = get_kdj_value(this.kdj_dic[date_time].d_value);
                summary_value bhl = get_bhl(this.kdj_dic[date_time].k_value, this.kdj_dic[date_time].d_value);
                list_summary.Add(new KeyValuePair<string, summary_value>("大单对比  ", new summary_value("", BrushKeys.Gray8, SeriesMark.None, "", "", false)));

                if (this.list_series[0].is_show)
                {
                    list_summary.Add(new KeyValuePair<string, summary_value>("今日金额: ", new summary_value(todayText, BrushKeys.DataUnchanged, SeriesMark.None, "", "", false)));
                }
                if (this.list_series[1].is_show)
                {
                    list_summary.Add(new KeyValuePair<string, summary_value>("昨日金额: ", new summary_value(yesterdayText, IndexedPalette.IndexToBrushKey(7), SeriesMark.None, "", "", false)));
                }
                list_summary.Add(new KeyValuePair<string, summary_value>("", bhl));
                if (RuntimeMonitor.Current.IsSuperUsers())
                {
                    list_summary.Add(new KeyValuePair<string, summary_value>("成交量大于昨天的 " + time_bigger_than.ToString("HH:mm"), new summary_value("", IndexedPalette.IndexToBrushKey(7), SeriesMark.None, "", "", false)));
                }


                return list_summary;
            }
            else
            {
                list_summary.Add(new KeyValuePair<string, summary_value>("成交对比  ", new summary_value("", BrushKeys.Gray8, SeriesMark.None, "", "", false)));

                list_summary.Add(new KeyValuePair<string, summary_value>("今日总量: ", new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.None, "", "", false)));
                list_summary.Add(new KeyValuePair<string, summary_value>("昨日总量: ", new summary_value("--", IndexedPalette.IndexToBrushKey(7), SeriesMark.None, "", "", false)));
                list_summary.Add(new KeyValuePair<string, summary_value>("", new summary_value("变化率: --", BrushKeys.DataUnchanged, SeriesMark.None, "", "", false)));
            }

            return list_summary;
        }
        #endregion

        #region 从数据中
        /// <summary>
        /// Formats a sum for display. NaN or double.MinValue shows "0.00". Values above 10000 are
        /// divided by 10000 and shown with two decimals and the 万 suffix, so 1234567 gives
        /// "123.46万". Smaller values are truncated, so 9876.5 gives "9876".
        /// </summary>
        private string get_kdj_value(double value)
        {
            if (double.IsNaN(value) || value == double.MinValue)
            {
                return "0.00";
            }
            if (value > 10000)
            {

                return (((value / 10000).ToString("F2"))) + "万";
            }
            else
            {
                return ((int)(value)).ToString("F0");
            }
        }

        /// <summary>
        /// Returns the percentage change of today's value over the prior-day value. k = 150 and d =
        /// 100 give 50.00% with the rise brush. A zero change or a fall uses the fall brush. A
        /// zero, NaN or double.MinValue on either side gives "0.00%" with the unchanged brush.
        /// </summary>
        private summary_value get_bhl(double k_value, double d_value)
        {
            if (d_value == 0 || k_value == 0 || double.IsNaN(k_value) || double.IsNaN(d_value) || k_value == double.MinValue || d_value == double.MinValue)
            {
                return new summary_value("变化率: 0.00%", BrushKeys.DataUnchanged, SeriesMark.None, "", "", false);
            }
            double bhl = ((k_value - d_value) / d_value) * 100;
            if (double.IsNaN(bhl))
            {
                return new summary_value("变化率: --", BrushKeys.DataUnchanged, SeriesMark.None, "", "", false);
            }
            if (bhl > 0)
            {
                return new summary_value("变化率: " + bhl.ToString("F2") + "%", BrushKeys.DataRise, SeriesMark.None, "", "", false);
            }
            return new summary_value("变化率: " + bhl.ToString("F2") + "%", BrushKeys.DataFall, SeriesMark.None, "", "", false);
        }
        #endregion
    }
}
