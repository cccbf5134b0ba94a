/*
 * Draws a volume pane beneath a trend chart with three series on one canvas: per-minute volume
 * columns built from cumulative totals, auction bars from the main series' bid cache, and a
 * separate auction series shown for securities that SecurityToBlock.IsCYB_KCB accepts. All data
 * comes from caches on the group's main series, found through the ChartGroupManager singleton by
 * m_group_manager_id. update_pre_request_reply_from_main_series sets up the y axis labels.
 * update_request_reply_from_main_series fills the series, copies the main series' axis settings
 * and sets one y range covering the largest value among them. Size and visibility handlers
 * recompute the label count and replot.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization.Component;
using Weldalio.Sdk;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using static Weldalio.Widgets.CandlePack;
using static Weldalio.Widgets.Misc;

using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
    public class VolumePack : TrendBasePack
    {
        /// <summary>
        /// Decides whether bid values count toward the y maximum and set auction_max; the bid
        /// series is filled and attached either way.
        /// </summary>
        public bool is_need_bid = false;//是否显示量比柱状线

        public bool is_need_kcb = false;

        public override List<QuoteField> get_pre_request_fields()
        {
            return pre_request_fields;
        }

        public override List<Field> get_request_fields()
        {
            return request_fields;
        }
        public override string pack_name { get => "成交量"; set { } }
        public override string display_name { get => "成交量"; set { } }

        /// <summary>
        /// Returned by get_pre_request_fields; request_fields stays empty, so get_request_fields
        /// returns an empty list.
        /// </summary>
        readonly List<QuoteField> pre_request_fields = new List<QuoteField>()
        {
            QuoteFields.transaction_volume,
        };
        readonly List<Field> request_fields = new List<Field>();

        //订阅字段
        readonly List<Field> subscription_fields = new List<Field>
        {
            QuoteFields.transaction_volume,
        };

        column_series volume_series = new column_series();
        auction_series bid_series = new auction_series();
        public column_series_data bid_series_data = new column_series_data();
        public column_series_data volume_series_data = new column_series_data();

        public kcb_auction_series kcb_series = new kcb_auction_series() { type = 1 };
        public kcb_auction_series_data kcb_series_data = new kcb_auction_series_data();

        /// <summary>
        /// Copied into bid_series once in the constructor, so a later change does not reach the
        /// series.
        /// </summary>
        public uint grid_line_y_ratio_count = 3;
        public uint grid_line_x_ratio_count = 8;

        public uint axex_x_ratio_count = 8;

        public VolumePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_y.show_base_zero = true;
            parent_canvas.add_series(volume_series, true);
            parent_canvas.add_series(bid_series, false);
            parent_canvas.add_series(kcb_series, false);

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            bid_series.grid_lines_y_ratios = grid_line_y_ratio_count;
            bid_series.type = 1;

            // is_size_init is captured by both handlers below, so a pane that becomes visible is
            // only relaid out after it has had at least one size change while visible.
            bool is_size_init = false;

            parent_canvas.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (parent_chart_navi != null)
                    {
                        // Each time the pane is shown, the owning chart is pointed back at this
                        // pack's security.
                        parent_chart_navi.Security = _security;
                    }

                    if (is_size_init)
                    {
                        cal_y_axis_count();
                        parent_canvas.re_plot_all_serieses();
                    }
                }
            };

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

        /// <summary>
        /// 切换主题色
        /// </summary>
        public override void DoThemeColorChanged()
        {
            bid_series.DoThemeColorChanged();
            volume_series.DoThemeColorChanged();
            kcb_series.DoThemeColorChanged();
        }

        /// <summary>
        /// Empties the bid and volume points; kcb_series_data, which is the main series' own object
        /// after on_kcb_replied, is left as it is.
        /// </summary>
        public override void ClearPoints()
        {
            bid_series_data.points.Clear();
            volume_series_data.points.Clear();
        }

        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            GroupGather value = null;
            if (Weldalio.Widgets.ChartGroupManager.get_instance()
                .m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out value))
            {
                if (value.main_serise == null)
                    return;
                Dictionary<Field, FieldValue> group_pre_request_cache_dic = (value.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;

                if (group_pre_request_cache_dic != null && group_pre_request_cache_dic.Count > 0)
                {
                    #region 绘制Y坐标
                    // Label count follows the current plot height; the same count lays out axis
                    // labels and grid lines.
                    cal_y_axis_count();
                    parent_canvas.axis_y.format_string = "F0";
                    if (Security.IsNullOrBad(_security) == false)
                    {
                        parent_canvas.axis_y.unit_scale = _security.Market.Info.ShareCountPerUnit;
                    }

                    this.parent_canvas.axis_x.family = this.family;
                    this.parent_canvas.axis_ya = this.volume_series.parent_canvas.axis_y;
                    this.parent_canvas.axis_ya.auction_max = double.NaN;

                    parent_canvas.axis_x.show_last = true;
                    #endregion
                }
            }

        }

        public override void update_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
            try
            {
                Weldalio.Widgets.GroupGather value = null;
                if (Weldalio.Widgets.ChartGroupManager.get_instance()
                    .m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out value))
                {
                    if (value.main_serise == null)
                        return;

                    // The auction flags are copied from the main series, which must be a
                    // TrendAndMaPack; any other type makes the cast null and the resulting
                    // exception ends the update in the catch below.
                    parent_canvas.has_jihe = (value.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                    parent_canvas.has_kcb_jihe = (value.main_serise as TrendAndMaPack).parent_canvas.has_kcb_jihe;

                    TrendReplyData trendData = (value.main_serise as TrendBasePack).group_trend_data_cache_dic;
                    AuctionReplyData auction_reply_data = (value.main_serise as TrendBasePack).group_bid_data_cache_dic;
                    // Bid points are built before the trend check, so on a bad trend reply they
                    // are filled and then cleared again below, leaving all three series empty.
                    on_bid_replied(auction_reply_data);


                    TrendReplyData trend_reply = trendData;
                    if (trend_reply == null || trend_reply.IsBad())
                    {
                        parent_canvas.BeginEditMode();
                        try
                        {

                            this.bid_series_data.points.Clear();
                            this.bid_series.series_data = this.bid_series_data;
                            this.kcb_series_data.points.Clear();
                            this.kcb_series.series_data = this.kcb_series_data;
                            this.volume_series_data.points.Clear();
                            this.volume_series.series_data = this.volume_series_data;
                            parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                            //获取模式
                            parent_canvas.axis_x.set_scales((value.main_serise as TrendBasePack).trend_asix_scales);
                        }
                        finally
                        {
                            parent_canvas.EndEditMode();
                        }

                        return;
                    }

                    double kcb_max = 0;
                    // kcb_max stays 0 when the main series has no kcb data; otherwise it is that
                    // data's highest value and joins the y maximum.
                    on_kcb_replied((value.main_serise as TrendBasePack).cache_kcb_vol_data, ref kcb_max);


                    this.volume_series_data.points.Clear();
                    this.volume_series.series_data = this.volume_series_data;
                    parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);

                    // A past day other than the most recent one builds its sessions from the
                    // reply's item times; every other case copies scales and multi-day settings
                    // from the main series. History views turn the session ticks into ratios of
                    // the axis length, get_count() minus one, for both axes and grid lines.
                    if (is_history_trend && !is_history_lastest_day)
                    {
                        List<DateTime> time_list = new List<DateTime>();
                        foreach (TrendReplyDataItem item in trend_reply.data)
                        {
                            time_list.Add(item.date_time);
                        }

                        parent_canvas.axis_x.set_trading_session_collection_by_date_list(time_list);
                        if (time_list.Count > 0)
                        {
                            var ticks = parent_canvas.axis_x.get_trading_session_collection_list(60);
                            parent_canvas.axes.x_ratios = Misc.convert_to_actual_layout(ticks, (double)(parent_canvas.axis_x.get_count() - 1));
                            parent_canvas.grid_lines.x_ratios = Misc.convert_to_actual_layout(ticks, (double)(parent_canvas.axis_x.get_count() - 1));

                        }
                    }
                    else
                    {
                        parent_canvas.axis_x.set_scales((value.main_serise as TrendBasePack).trend_asix_scales);
                        parent_canvas.axis_x.is_mulity_trend = (value.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                        parent_canvas.axis_x.mulity_count = (value.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                        if (is_history_trend)
                        {
                            var ticks = parent_canvas.axis_x.get_trading_session_collection_list(60);

                            parent_canvas.axes.x_ratios = Misc.convert_to_actual_layout(ticks, (double)(parent_canvas.axis_x.get_count() - 1));
                            parent_canvas.grid_lines.x_ratios = Misc.convert_to_actual_layout(ticks, (double)(parent_canvas.axis_x.get_count() - 1));
                        }
                        // Market trading hours replace the sessions only for a single-day view,
                        // where multi-day is off or its count is 1.
                        if ((!parent_canvas.axis_x.is_mulity_trend || parent_canvas.axis_x.mulity_count == 1))
                        {
                            parent_canvas.axis_x.set_trading_session_collection(_security.Market.Info.TradeTime);
                        }

                    }
                

                    // The start total is always zero here and items are not merged per minute, so
                    // the first bar is the first item's whole cumulative total.
                    last_volume = 0;
                    foreach (TrendReplyDataItem item in trend_reply.data)
                    {

                        double currenttransaction_volume = item.field_values[QuoteFields.transaction_volume].ValueAsDouble();
                        double volume = currenttransaction_volume - last_volume;

                        if (double.IsNaN(currenttransaction_volume) == false)
                        {
                            last_volume = currenttransaction_volume;
                        }
                        double close_price = item.field_values[QuoteFields.latest].ValueAsDouble();
                        // A minute without volume leaves last_volume at the last known total, so
                        // the next bar is only the increase since then. A NaN difference with a
                        // known current value falls back to that value.
                        if (double.IsNaN(currenttransaction_volume) == false && double.IsNaN(volume))
                        {
                            volume = last_volume;
                        }


                        volume_series_data.points.Add(new column_point(0, volume, item.date_time, close_price));
                    }

                    parent_canvas.axis_y.show_base_zero = false;
                    // One range covers every series: volume max 5000, bid max 7000 with
                    // is_need_bid set and kcb_max 3000 give 0 to 7000; with is_need_bid off the
                    // bid values are ignored.
                    double max = Math.Max(volume_series_data.get_max(), is_need_bid ? bid_series_data.get_max() : 0);
                    max = Math.Max(kcb_max, max);

                    if (Security.IsNullOrBad(_security) == false)
                    {
                        parent_canvas.axis_y.unit_scale = _security.Market.Info.ShareCountPerUnit;
                    }

                    parent_canvas.axis_y.set_single_range(0d, max);
                    parent_canvas.axis_y.auction_max = is_need_bid ? bid_series_data.get_auction_max() : double.NaN;
                    this.parent_canvas.axis_ya = this.volume_series.parent_canvas.axis_y;

                    parent_canvas.grid_lines.set_axis_count(this.parent_canvas.axis_x.get_count());

                    // History views repeat the label setup of
                    // update_pre_request_reply_from_main_series except the label count and
                    // auction_max.
                    if (is_history_trend)
                    {
                        #region 绘制Y坐标
                        parent_canvas.axis_y.format_string = "F0";
                        if (Security.IsNullOrBad(_security) == false)
                        {
                            parent_canvas.axis_y.unit_scale = _security.Market.Info.ShareCountPerUnit;
                        }

                        this.parent_canvas.axis_x.family = this.family;
                        this.parent_canvas.axis_ya = this.volume_series.parent_canvas.axis_y;

                        parent_canvas.axis_x.show_last = true;
                        #endregion
                    }
                    parent_canvas.BeginEditMode();
                    try
                    {
                        this.volume_series.series_data = this.volume_series_data;
                        this.bid_series.series_data = this.bid_series_data;
                        this.kcb_series.series_data = this.kcb_series_data;

                        // Year 1 marks DateTime's default value, meaning the auction window has
                        // not been read yet; it is read from the market's auction session before
                        // the kcb data is attached again.
                        if (SecurityToBlock.instance.IsCYB_KCB(_security) && parent_canvas.has_kcb_jihe)
                        {
                            if (kcb_series.begin_time.Year == 1 || kcb_series.end_time.Year == 1)
                            {
                                InitKcbTimeLine();
                            }
                            this.kcb_series.series_data = this.kcb_series_data;
                        }
                    }
                    finally
                    {
                        parent_canvas.EndEditMode();
                    }
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// 盘前竞价从行情服务器返回的数据无开始时间和结束时间
        /// </summary>
        private void InitKcbTimeLine()
        {
            // The session string is comma separated and needs at least six parts; the fifth and
            // sixth are taken as begin and end in yyyyMMddHHmm form. With fewer parts the times
            // stay unset, so the next call tries again.
            string[] timeZone = time_zone_market_info_service.instance.GetAuctiontimeSession(_security).Split(',');
            if (timeZone.Length >= 6)
            {
                var BeginTime = timeZone[4];
                var EndTime = timeZone[5];

                try
                {
                    // TryParseExact leaves a default DateTime on failure instead of throwing, so a
                    // bad part keeps Year 1 and the read is repeated later. total_seconds is end
                    // minus begin: 09:15 to 09:25 gives 600.
                    DateTime.TryParseExact(BeginTime, "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dateTimeOfBeginTime);
                    DateTime.TryParseExact(EndTime, "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime dateTimeOfEndTime);

                    var beginTimeTimeSpan = new TimeSpan(dateTimeOfBeginTime.Ticks);
                    var endTimeTimeSpan = new TimeSpan(dateTimeOfEndTime.Ticks);
                    kcb_series.total_seconds = endTimeTimeSpan.Subtract(beginTimeTimeSpan).TotalSeconds;
                    kcb_series.begin_time = dateTimeOfBeginTime;
                    kcb_series.end_time = dateTimeOfEndTime;
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Running cumulative total for the bar loop; kept as a field but reset to zero at the
        /// start of each update.
        /// </summary>
        double last_volume = 0;

        private void cal_y_axis_count()
        {
            // Two labels per whole 60 pixels of plot height: 200 pixels gives floor(200/2/30) = 3,
            // times 2 = 6; below 60 pixels the 0 is raised to 1.
            uint cal_count = (uint)Math.Floor((double)parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (cal_count < 1)
                cal_count = 1;

            parent_canvas.axes.y_ratios = Misc.average_layout(cal_count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(cal_count);
        }

        private string to_datetime_string(DateTime date)
        {
            // Futures markets return "0" only when is_history_lastest_day is set. Other markets
            // return it only when date equals DateTime.Today exactly, so a date carrying a time of
            // day takes the yyyyMMdd form.
            if (Security.Market.IsOneOf(Markets.IndexFuture,
                    Markets.ShangHaiFutures,
                    Markets.DaLianFutures,
                    Markets.ZhengZhouFutures,
                    Markets.ForeignFutures,
                    Markets.SpecialFutures))
            {
                if (is_history_lastest_day == true)
                {
                    return "0";
                }
                else
                {
                    // Year, then month and day each padded to two digits, giving an eight-digit
                    // yyyyMMdd string.
                    return date.Year.ToString()
                        + date.Month.ToString("00")
                        + date.Day.ToString("00");
                }
            }

            if (date == DateTime.Today)
            {
                return "0";
            }
            else
            {
                return date.Year.ToString()
                    + date.Month.ToString("00")
                    + date.Day.ToString("00");
            }
        }
        //盘口成交
        public void on_bid_replied(AuctionReplyData bid_replied)
        {
            // Points are cleared first; a missing or empty table detaches the series by setting
            // its data to null rather than leaving an empty list attached.
            this.bid_series_data.points.Clear();
            if (bid_replied == null || bid_replied.Table == null)
            {
                this.bid_series.series_data = null;
                return;
            }

            if (bid_replied.Table.Rows.Count <= 0)
            {
                this.bid_series.series_data = null;
                return;
            }
            foreach (DataRow row in bid_replied.Table.Rows)
            {
                // Column lookups are repeated for every row; if latest_transaction_volume has no
                // column, the method returns at the first row with no points added.
                var latestVolumeDataColumn = DataResponseV2.QuoteFieldToDataColumn(bid_replied.Table, QuoteFields.latest_transaction_volume);
                if (latestVolumeDataColumn == null)
                {
                    return;
                }
                // A non-double or DBNull cell counts as zero.
                double reserve_cope = 0;
                if (row[latestVolumeDataColumn] is Double)
                {
                    reserve_cope = (double)row[latestVolumeDataColumn];
                }

                DataColumn bid_match_volume_column = DataResponseV2.QuoteFieldToDataColumn(bid_replied.Table, QuoteFields.bid_count_2);
                // Both match counts are optional: a missing column, a non-double cell, NaN or a
                // negative value all give 0.
                double bid_match_volume = 0;
                if (bid_match_volume_column != null)
                {
                    if (row[bid_match_volume_column] is Double)
                    {
                        bid_match_volume = (double)row[bid_match_volume_column];
                    }
                }

                if (double.IsNaN(bid_match_volume) || bid_match_volume < 0)
                    bid_match_volume = 0;

                DataColumn offer_match_volume_column = DataResponseV2.QuoteFieldToDataColumn(bid_replied.Table, QuoteFields.ask_count_2);
                double offer_match_volume = 0;
                if (offer_match_volume_column != null)
                {
                    if (row[offer_match_volume_column] is Double)
                    {
                        offer_match_volume = (double)row[offer_match_volume_column];
                    }
                }
                if (double.IsNaN(offer_match_volume) || offer_match_volume < 0)
                    offer_match_volume = 0;

                // is_index is set when both columns are missing and is not cleared here when they
                // are present again.
                if (offer_match_volume_column == null && bid_match_volume_column == null)
                    bid_series_data.is_index = true;

                // The time cell is unboxed to int as a Unix timestamp; any other boxed type throws
                // InvalidCastException, which the caller's catch absorbs when this runs from
                // update_request_reply_from_main_series.
                DateTime date_time = WeldalioHelper.UnixTimeStampToDateTime((int)row[DataResponseV2.QuoteFieldToDataColumn(bid_replied.Table, QuoteFields.date_time)]);


                this.bid_series_data.points.Add(new column_point(0, reserve_cope, bid_match_volume, offer_match_volume, date_time));
            }
        }

        //盘口成交
        public void on_kcb_replied(kcb_auction_series_data reply, ref double max)
        {
            // A null reply detaches the series and leaves the caller's max unchanged, which is 0
            // when called from update_request_reply_from_main_series.
            if (reply == null)
            {
                this.kcb_series.series_data = null;
                return;
            }

            if (kcb_series.begin_time.Year == 1 || kcb_series.end_time.Year == 1)
            {
                InitKcbTimeLine();
            }

            // The reply object itself becomes the series data, so it is shared with the main
            // series' cache rather than copied; max becomes its highest value.
            this.kcb_series_data = reply;
            max = this.kcb_series_data.highest;

            return;

        }

        /// <summary>
        /// Both overloads return null, so the pack gives no summary for a mouse position or a time.
        /// </summary>
        public override List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_from_position(double mouse_x)
        {

            return null;

        }
        public override List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            return null;
        }

        class time_interval
        {
            DateTime open_time;
            DateTime close_time;

            /// <summary>
            /// Parses both strings with DateTime.Parse under the current culture, which throws
            /// FormatException on text it cannot read.
            /// </summary>
            public time_interval(string open_time_string, string close_time_string)
            {
                open_time = DateTime.Parse(open_time_string);
                close_time = DateTime.Parse(close_time_string);
            }
        }
    }
}
