/*
 * Handles live market-data pushes for a trend chart pack and turns the stored results into
 * title-bar text and hover summaries. Push callbacks receive a DataResponse on the calling thread,
 * wrap it in a reply object and marshal it to the WPF dispatcher. The *_doneUI handlers then
 * append points to the auction series, widen the min/max trackers and fill the float_dic_auction
 * or float_dic_constant dictionaries. After that they reset the y axis and call on_update_replied
 * for a single-day chart, or on_mulity_update_replied when mulity_day_trend_count is not 1.
 * UpdateTopBarInfo and summary_from_position read float_dic, float_dic_constant and the overlay
 * list to build the text shown for a time or mouse position.
 */
using Weldalio.Common;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using ICSharpCode.AvalonEdit.Document;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Input;
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 走势叠加自选品种
    /// </summary> 
    public sealed partial class TrendAndMaPack : TrendBasePack, IFunctionSettable
    {
        #region 字段
        /// 图组布局
        public ChartGroupWidget p_chart_Widget
        {
            // Resolves the nearest ChartGroupWidget ancestor of parent_chart_navi on the first
            // read and caches it. If that lookup returns null, the next read searches again; the
            // setter replaces the cached value directly.
            get
            {
                if (_p_chart_Widget == null)
                {
                    _p_chart_Widget = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);
                }
                return _p_chart_Widget;
            }
            set
            {
                _p_chart_Widget = value;
            }
        }
        #endregion

        /// <summary>
        /// Uses only the first entry of reply.data. Empty replies and pushes for any security other
        /// than _security are ignored before any state changes.
        /// </summary>
        public void on_bid_push_doneUI(AuctionPushDataV2 reply)
        {
            if (reply == null || reply.data.Count == 0)
            {
                return;
            }

            // 只处理 _security 的数据
            if (!reply.FullCode.Equals(_security))
            {
                return;
            }

            // A NaN price is replaced by the y-axis base value, so the point is drawn on the base
            // line. double.MinValue counts as missing and ends the handler before the trackers,
            // series or caches are touched.
            double latest_value = reply.data[0].field_values[QuoteFields.latest].ValueAsDouble();
            if (double.IsNaN(latest_value))
            {
                latest_value = this.parent_canvas.axis_y.base_value;
            }

            if (latest_value == double.MinValue)
            {
                return;
            }


            // bid_max and bid_min only ever widen. For example, a max of 10.2 and a push of 10.5
            // give 10.5, and a later 10.3 leaves it at 10.5.
            if (latest_value > bid_max)
            {
                bid_max = latest_value;
            }

            if (latest_value < bid_min)
            {
                bid_min = latest_value;
            }


            // add the point to series_data
            if (!bid_series_data.points.Contains(new polyline_point(latest_value, reply.data[0].date_time)))
            {
                // A point is added only when the list does not already contain an equal point, and
                // the float item is built only for new points. The axis reset and notification
                // below still run for a repeated point.
                bid_series_data.points.Add(new polyline_point(latest_value, reply.data[0].date_time));

                // The item always carries time and price. Transaction volume and the two count
                // fields are copied only when the push contains them, so absent fields keep the
                // item's defaults.
                float_item_data item = new float_item_data { date_time = reply.data[0].date_time, lastest_price = latest_value };
                if (reply.data[0].field_values.ContainsKey(QuoteFields.latest_transaction_volume))
                {
                    item.transaction_volume = reply.data[0].field_values[QuoteFields.latest_transaction_volume].ValueAsDouble();
                }

                if (reply.data[0].field_values.ContainsKey(QuoteFields.bid_count_2))
                {
                    item.set_extra_data(QuoteFields.bid_count_2, new FieldValue(reply.data[0].field_values[QuoteFields.bid_count_2].ValueAsDouble()));
                }

                if (reply.data[0].field_values.ContainsKey(QuoteFields.ask_count_2))
                {
                    item.set_extra_data(QuoteFields.ask_count_2, new FieldValue(reply.data[0].field_values[QuoteFields.ask_count_2].ValueAsDouble()));
                }

                // An entry already stored under the same time is replaced, so each time holds the
                // latest item.
                if (float_dic_auction.ContainsKey(item.date_time))
                {
                    float_dic_auction[item.date_time] = item;
                }
                else
                {
                    float_dic_auction.Add(item.date_time, item);
                }
            }


            // The y range is recomputed from the updated bid_max/bid_min using half of row_max,
            // before the series is reassigned.
            reset_axis_y_range(row_max / 2);

            // applay the new series_data
            bid_series.series_data = bid_series_data;

            // The raw reply is cached first, and the chart is then notified with the update flag
            // set.
            cache_push_biddata(reply);
            on_update_replied(this.Security, true);
        }
     
        /// <summary>
        /// 处理科创板集合竞价回调     
        /// </summary>
        public void on_kcb_push(DataPushJob push_job, DataResponse replied)
        {
            // Dispatcher.Invoke is synchronous, so the push thread waits until on_kcb_push_doneUI
            // has finished on the UI thread.
            TradeHistoryReplyData reply = new TradeHistoryReplyData(replied as DataResponseV2);
            Application.Current.Dispatcher.Invoke(new Action<TradeHistoryReplyData>(on_kcb_push_doneUI), reply);
        }

        /// <summary>
        /// Acts only when the first entry carries a latest price. NaN and double.MinValue follow
        /// the same rules as the bid handler, and kcb_max/kcb_min widen the same way.
        /// </summary>
        public void on_kcb_push_doneUI(TradeHistoryReplyData reply)
        {
            if (reply == null || reply.data == null || reply.data.Count == 0)
            {
                return;
            }

            if (reply.data[0].values.ContainsKey(QuoteFields.latest))
            {
                double latest_value = reply.data[0].values[QuoteFields.latest].ValueAsDouble();
                if (double.IsNaN(latest_value))
                {
                    latest_value = this.parent_canvas.axis_y.base_value;
                }

                if (latest_value == double.MinValue)
                {
                    return;
                }

                if (latest_value > kcb_max)
                {
                    kcb_max = latest_value;
                }

                if (latest_value < kcb_min)
                {
                    kcb_min = latest_value;
                }

                // A Year of 1 means begin_time or end_time still holds default(DateTime).
                // InitKcbTimeLine must set them before the range check below can accept anything.
                if (bid_kcb_Series.begin_time.Year == 1 || bid_kcb_Series.end_time.Year == 1)
                {
                    InitKcbTimeLine();
                }

                // The ticks are read after the possible initialisation, so the check uses the
                // initialised bounds.
                var beginTicks = bid_kcb_Series.begin_time.Ticks;
                var endTicks = bid_kcb_Series.end_time.Ticks;

                if (reply.data[0].values.ContainsKey(QuoteFields.latest_transaction_volume) && reply.data[0].values.ContainsKey(QuoteFields.date_time))
                {
                    var vol = reply.data[0].values[QuoteFields.latest_transaction_volume].ValueAsDouble();

                    // The push time is truncated to its minute for the range check, e.g. 09:14:37
                    // becomes 09:14:00. A minute before begin_time or after end_time makes the
                    // handler return with no point added. The stored point itself uses
                    // reply.data[0].date_time.
                    DateTime dtime = converter.to_datetime(reply.data[0].values[QuoteFields.date_time].ValueAsInt64(), -28800, false);
                    DateTime Minutetime = new DateTime(dtime.Year, dtime.Month, dtime.Day, dtime.Hour, dtime.Minute, 0);

                    if (beginTicks  > Minutetime.Ticks || endTicks < Minutetime.Ticks)
                    {
                        return;
                    }

                    // add the point to series_data
                    if (!bid_kcb_Series_data.points.Contains(new polyline_point(latest_value, reply.data[0].date_time)))
                    {
                        bid_kcb_Series_data.points.Add(new polyline_point(latest_value, reply.data[0].date_time));

                        // The volume series is created on first use. Each accepted price point
                        // gets a matching volume point at the same time.
                        if (cache_kcb_vol_data == null)
                        {
                            cache_kcb_vol_data = new kcb_auction_series_data();
                        }

                        cache_kcb_vol_data.points.Add(new polyline_point(vol, reply.data[0].date_time));

                        float_item_data item = new float_item_data { date_time = reply.data[0].date_time, transaction_volume = reply.data[0].values[QuoteFields.latest_transaction_volume].ValueAsDouble(), lastest_price = reply.data[0].values[QuoteFields.latest].ValueAsDouble() };

                        // The auction session string is split on commas and needs at least six
                        // parts. Parts 4 and 5 are parsed as yyyyMMddHHmm window bounds. A failed
                        // parse leaves a bound at DateTime.MinValue, so a failed end bound admits
                        // nothing. Only items inside the inclusive window reach
                        // float_dic_constant, which is what GetKCBAuctionSummaryInfoByRatio reads.
                        var times = time_zone_market_info_service.instance.GetAuctiontimeSession(this._security).Split(',');

                        if (times.Length >= 6)
                        {
                            DateTime beginDate;
                            DateTime.TryParseExact(times[4], "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out beginDate);

                            DateTime endDate;
                            DateTime.TryParseExact(times[5], "yyyyMMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out endDate);

                            if (reply.data[0].date_time <= endDate && reply.data[0].date_time >= beginDate)
                            {
                                float_dic_constant[reply.data[0].date_time] = item;
                            }
                        }
                    }

                    // The axis reset, series reassignment and notification run only when the push
                    // carried both volume and date_time and its minute fell inside the time line.
                    reset_axis_y_range(row_max / 2);

                    // applay the new series_data
                    bid_kcb_Series.series_data = bid_kcb_Series_data;

                    on_update_replied(Security, true);
                }
            }
        }


        /// <summary>
        /// 处理停牌状态更改     
        /// </summary>
        /// <param name="push_job"></param>
        /// <param name="rsp_v2"></param>
        private void on_kcb_state_push(DataPushJob push_job, DataResponse rsp_v2)
        {
            // Pushes whose changed set does not include this Security are ignored. Only date_time
            // and stop_brand are extracted from the response.
            if (!(rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(this.Security))
            {
                return;
            }
            List<QuoteField> Fields = new List<QuoteField> { QuoteFields.date_time, QuoteFields.stop_brand };
            var GerenricPushData = new Weldalio.Api.Quotes.GenericSubscribePushData(rsp_v2 as DataResponseV2, Fields);
            var TrendDataDic = GerenricPushData.find_data_by_security(this.Security);

            if (TrendDataDic == null)
            {
                return;
            }
            object stop_brand;
            bool is_trading;

            // is_trading starts as true. A first character of 'D', 'B' or 'E' in stop_brand
            // switches it to false. A missing field or an empty string leaves the series state
            // untouched and sends no UI update.
            if (TrendDataDic.ContainsKey(QuoteFields.stop_brand) && TrendDataDic.TryGetValue(QuoteFields.stop_brand, out stop_brand))
            {
                is_trading = true;

                string state = stop_brand.ValueAsString();

                if (!String.IsNullOrEmpty(state))
                {
                    var sign = state[0];
                    switch (sign)
                    {
                        case 'D'://cases of stop-brand
                        case 'B':
                        case 'E':
                            is_trading = false;
                            break;
                        default:
                            break;
                    }

                    // The flag is set on the calling thread, and set again inside the dispatcher
                    // delegate. That delegate then refreshes with the update flag false and hands
                    // the raw sign character to the parent chart widget.
                    bid_kcb_Series.is_trading = is_trading;

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        bid_kcb_Series.is_trading = is_trading;

                        update_replied(Security, false);
                        this.parent_chart_Widget.UpdateActionStateByStopBrand(sign);
                    }));
                }

            }
            return;
        }

        #region 走势社区推送和刷新
        /// <summary>
        /// Merges pushed realtime fields into the trend cache row for the push's minute. The
        /// timestamp comes from the date_time field or, failing that, from ExtraData under Extr;
        /// with neither present the push is dropped.
        /// </summary>
        private void on_realtime_pushed(DataPushJob push_job, DataResponse rsp_v2)
        {
            if (!(rsp_v2 as DataResponseV2).AsPushChanged().ContainsKey(this.Security))
            {
                return;
            }
            var GerenricPushData = new Weldalio.Api.Quotes.GenericSubscribePushData(rsp_v2 as DataResponseV2, realtime_subscribe_fields);
            var TrendDataDic = GerenricPushData.find_data_by_security(this.Security);
            if (TrendDataDic == null)
            {
                return;
            }

            var time_convert_arg = Helpers.GetTimeConvertArg(this._security, _showExchangeTime, this._security);
            if (TrendDataDic.ContainsKey(QuoteFields.date_time))
            {
                time_convert_arg.TimeStamp = TrendDataDic[QuoteFields.date_time].ValueAsInt64();
            }
            else if (GerenricPushData.ExtraData.ContainsKey(QuoteFields.Extr))
            {
                time_convert_arg.TimeStamp = GerenricPushData.ExtraData[QuoteFields.Extr].ValueAsInt64();
            }
            else
            {
                return;
            }

            var DateTime = WeldalioHelper.PushTimeStampToDateTime(time_convert_arg);
            DateTime date_key;
            // On IsNewTime markets the seconds are removed and the key moves forward one minute,
            // so 09:30:25 becomes 09:31:00. If that lands on minute :01 and the x axis has no
            // index for it, the key steps back to :00. On other markets only the seconds are
            // removed, so 09:30:25 becomes 09:30:00.
            if (time_zone_market_info_service.instance.IsNewTime(this._security))
            {
                date_key = DateTime.AddSeconds(-DateTime.Second).AddMinutes(1);
                if (date_key.Minute == 1 && parent_canvas.axis_x.value_to_index(date_key) < 0)
                    date_key = date_key.AddMinutes(-1);
            }
            else
            {
                date_key = DateTime.AddSeconds(-DateTime.Second);
            }
            // Without a usable cache the fields are not stored anywhere and no refresh is queued.
            if (this.group_trend_data_cache_dic == null || this.group_trend_data_cache_dic.IsBad())
            {
                return;
            }
            // A matching cache row is updated in place. When no row matches, a new dictionary is
            // registered in realtime_field_dic under the key and the fields are written there.
            var item = group_trend_data_cache_dic.data.FirstOrDefault(tItem => tItem.date_time.Equals(date_key));
            var td_dic_to_update = item == null ? new Dictionary<QuoteField, FieldValue>() : item.field_values;
            if (item == null)
            {
                realtime_field_dic[date_key] = td_dic_to_update;
            }
            foreach (var pair in TrendDataDic.ConvertToFieldValueDic())
            {
                // Only fields listed in realtime_subscribe_fields are copied; anything else in the
                // push is ignored.
                if (pair.Key is QuoteField && realtime_subscribe_fields.Contains(pair.Key))
                {
                    td_dic_to_update[((pair.Key as QuoteField))] = pair.Value;
                }
            }
            // BeginInvoke at ApplicationIdle queues the refresh without blocking the push thread,
            // so it runs only once the UI is idle.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                if (mulity_day_trend_count == 1)
                {
                    on_update_replied(this.Security,true);
                }
                else
                {
                    on_mulity_update_replied(true);
                }
            }));
        }

        #endregion


        #region 走势数据判定
        /// <summary>
        /// Returns true exactly when the security's market supports a lead index.
        /// </summary>
        private bool is_need_lead_line(Security m_security)
        {
            if (m_security.Market.CanSupportLeadIndex())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A position of double.MinValue counts as missing and is filled from the float_dic entry
        /// at pretime when that entry exists; otherwise field_values is left unchanged.
        /// </summary>
        private void handle_noUpdate(DateTime now_time, DateTime pretime, Dictionary<QuoteField, FieldValue> field_values)
        {
            if (field_values.ContainsKey(QuoteFields.position))
            {
                if (field_values[QuoteFields.position].ValueAsDouble() == double.MinValue && float_dic.ContainsKey(pretime))
                {
                    field_values[QuoteFields.position] = new FieldValue(float_dic[pretime].position);
                }
            }
        }

        /// <summary>
        /// Returns true when the pushed cumulative volume is smaller than the
        /// sum_transaction_volume stored at now_time, or at pretime when now_time has no entry. For
        /// example, a stored 12000 and a pushed 11800 gives true. A volume of double.MinValue is
        /// never filtered, and with neither time stored the result is false.
        /// </summary>
        private bool filter(DateTime now_time, DateTime pretime, Dictionary<QuoteField, FieldValue> field_values)
        {
            double volume = 0;
            FieldValue value;
            field_values.TryGetValue(QuoteFields.transaction_volume, out value);
            volume = value.ValueAsDouble();
            if (float_dic.ContainsKey(now_time))
            {
                if (volume < float_dic[now_time].sum_transaction_volume && volume != double.MinValue)
                    return true;
                return false;


            }
            else
            {
                if (float_dic.ContainsKey(pretime))
                {
                    if (volume < float_dic[pretime].sum_transaction_volume && volume != double.MinValue)
                        return true;
                    return false;
                }
                else
                {
                    return false;
                }
            }

        }

        #endregion

        #region 处理推送  图组已经收到数据
        /// <summary>
        /// 5日推送不设置昨收价
        /// </summary>
        /// <param name="push_job"></param>
        /// <param name="replied"></param>
        public void on_quotation_pushed(DataPushJob push_job, DataResponse replied)
        {
            // The reply is built without a time-convert argument, and Invoke blocks the push
            // thread until the UI handler returns.
            TrendPushDataV2 reply = new TrendPushDataV2(replied as DataResponseV2);
            Application.Current.Dispatcher.Invoke(new Action<TrendPushDataV2>(on_quotation_pushed_done_ui), reply);
        }

        /// <summary>
        /// Futures, spot and option markets use pre_settlement as the base, and all others use
        /// prev_close; a push lacking that field is ignored. If the axis base is still NaN and a
        /// valid value arrives, the data feed is stopped and the other requests are issued. The
        /// base value is written only for single-day charts. Any exception inside is swallowed.
        /// </summary>
        public void on_quotation_pushed_done_ui(TrendPushDataV2 reply)
        {
            var firstField= reply.find_data_by_security(_security);

            if (firstField != null)
            {
                try
                {
                    QuoteField key = _security.Market.IsFutureOrSpot() || _security.Market.IsOption() ? QuoteFields.pre_settlement : QuoteFields.prev_close;
                    if (!firstField.ContainsKey(key))
                    {
                        return;
                    }
                    var prev = firstField[key].ValueAsDouble();
                    if (double.IsNaN(this.parent_canvas.axis_y.base_value) && !double.IsNaN(prev))
                    {
                        this.StopDataFeed();//收到推送关掉自动推送
                        do_other_request();//成功请求到昨收价之后再次请求

                    }
                    //5日走势不用设置昨收价
                    if (mulity_day_trend_count == 1)
                    {
                        this.parent_canvas.axis_y.base_value = prev;
                    }
                }
                catch (Exception ex)
                { }
            }

            
        }
        /// <summary>
        /// The time-convert argument follows _showExchangeTime, so the reply's timestamps are
        /// converted before they reach the UI handler.
        /// </summary>
        public void on_pushed(DataPushJob push_job, DataResponse replied)
        {
            var time_convert_arg = Helpers.GetTimeConvertArg(this._security, _showExchangeTime, this._security);
            TrendPushDataV2 reply = new TrendPushDataV2(replied as DataResponseV2,time_convert_arg);
            Application.Current.Dispatcher.Invoke(new Action<TrendPushDataV2>(on_pushed_done_ui), reply);
        }
        /// <summary>
        /// An exception thrown by the security comparison is swallowed and processing continues.
        /// Every push is cached, but redraws are throttled to one per 0.7 s measured from
        /// PrePushTickCount. For example, pushes at 0, 0.5 and 0.9 s redraw at 0 and 0.9, and the
        /// 0.5 s data waits in the cache.
        /// </summary>
        public void on_pushed_done_ui(TrendPushDataV2 reply)
        {
            if (reply.data.Count == 0)
            {
                return;
            }

            // 只处理 _security 的数据
            try
            {
                if (!reply.FullCode.Equals(_security))
                {
                    return;
                }
            }
            catch (Exception ex)
            {
            }
            this.cache_realtime_PushData(reply, reply.FullCode);

            if ((DateTime.Now - PrePushTickCount).TotalSeconds <= 0.7)
            {
                return;
            }
            PrePushTickCount = DateTime.Now;
            if (mulity_day_trend_count == 1)
            {
                on_update_replied(reply.FullCode, true);
            }
            else
            {
                on_mulity_update_replied(true);
            }
        }

        /// <summary>
        /// 更新ChartGroup顶部报价条,但是仅更新叠加的其他股票信息
        /// </summary>
        /// <param name="date_key"></param>
        /// <param name="p_chart_Widget"></param>
        private void over_lap_top_bar_update(DateTime date_key, ChartGroupWidget p_chart_Widget)
        {
            // Overlays without polyline series data are skipped, as are those whose value at
            // date_key is negative or NaN; the !(x >= 0) test catches NaN. Multi-day charts take a
            // per-day base from over_mulity_date_basevalue keyed by yyyyMMdd; a zero or NaN base
            // leaves the percent text empty. For example, 10.5 against a base of 10 gives
            // "+5.00%", padded to seven characters. The slot i counts only overlays that are
            // shown, while the key suffix uses the overlay's position in list_over_lap, so the two
            // differ once any overlay is skipped.
            int i = 0;
            foreach (var TA in this.list_over_lap)
            {
                if (TA.data == null || TA.data.series_data == null)
                {
                    continue;
                }
                if (!(TA.data.series_data is polyline_series_data))
                {
                    continue;
                }
                var polyline_series_data = TA.data.series_data as polyline_series_data;
                var latest_value = get_value_form_series_data(date_key, polyline_series_data);
                if (!(latest_value >= 0))
                {
                    continue;
                }

                double source_percent = 0.0;
                string string_percent = string.Empty;
                if (this.mulity_day_trend_count == 1)
                {
                    source_percent = (latest_value - TA.base_value) / TA.base_value * 100;
                    string_percent = source_percent.ToString("F2") + "%";
                }
                else
                {
                    if (TA.over_mulity_date_basevalue.ContainsKey(date_key.ToString("yyyyMMdd")))
                    {
                        var valid_baseValue = TA.over_mulity_date_basevalue[date_key.ToString("yyyyMMdd")];
                        if (valid_baseValue != 0 && !double.IsNaN(valid_baseValue))
                        {
                            source_percent = (latest_value - valid_baseValue) / valid_baseValue * 100;
                            string_percent = source_percent.ToString("F2") + "%";
                        }
                    }
                    else
                    {
                        source_percent = (latest_value - TA.base_value) / TA.base_value * 100;
                        string_percent = source_percent.ToString("F2") + "%";
                    }
                }
                if (source_percent > 0)
                {
                    string_percent = "+" + string_percent;
                }
                string_percent = string_percent.PadLeft(7);

                TitleBarDataNotifyEventArgs args;
                args = new TitleBarDataNotifyEventArgs();
                args.IndexListDataDic.Add(new KeyValuePair<string, FieldValue>("name" + this.list_over_lap.IndexOf(TA).ToString(), new FieldValue("【" + TA._name + "】")));
                args.IndexListDataDic.Add(new KeyValuePair<string, FieldValue>("latest" + this.list_over_lap.IndexOf(TA).ToString(), new FieldValue(latest_value.ToString("F2"))));
                args.IndexListDataDic.Add(new KeyValuePair<string, FieldValue>("rise_percentage" + this.list_over_lap.IndexOf(TA).ToString(), new FieldValue(string_percent)));
                p_chart_Widget.FillOverLapTitleBarContent(null, args, i, TA._se);
                i++;
            }
        }

        /// <summary>
        /// 更新ChartGroup顶部报价条
        /// </summary>
        /// <param name="date_key"></param>
        public void UpdateTopBarInfo(DateTime date_key)
        {
            // Nothing is shown unless float_dic has an entry at exactly date_key. Prices are
            // formatted with the y axis's format string.
            float_item_data value = null;
            if (!float_dic.TryGetValue(date_key, out value))
            {
                return;
            }

            string fmtStr = parent_canvas.axis_y.format_string;

            TitleBarDataNotifyEventArgs args = new TitleBarDataNotifyEventArgs();
            // HK_DAY also appears in the second condition but matches here first. Average price is
            // omitted for the listed index markets, hs300_index and foreign markets, and a NaN
            // average displays as "--".
            if (this.p_chart_Widget.chart_style_type == ChartGroupType.FIVE_TREND || this.p_chart_Widget.chart_style_type == ChartGroupType.DAY || this.p_chart_Widget.chart_style_type == ChartGroupType.TREND_AND_MA || this.p_chart_Widget.chart_style_type == ChartGroupType.HK_DAY)
            {
                args.FieldDataDic.Add(QuoteFields.latest, new FieldValue(float_dic[date_key].lastest_price.ToString(fmtStr)));
                //指数没有均价
                if (!_security.Market.IsOneOf(Markets.UsaIndex)
                    && !_security.Equals(releated_securites.hs300_index)
                    && !_security.Market.IsOneOf(Markets.JalsavanIndex, Markets.JalsavanTreeIndustry)
                    && !_security.Market.IsOneOfForeign())
                    args.FieldDataDic.Add(QuoteFields.average_price, new FieldValue(double.IsNaN(float_dic[date_key].average_price) ? "--" : float_dic[date_key].average_price.ToString(fmtStr)));

            }
            else if (this.p_chart_Widget.chart_style_type == ChartGroupType.FIVE_DAY || this.p_chart_Widget.chart_style_type == ChartGroupType.MULITY_MA || this.p_chart_Widget.chart_style_type == ChartGroupType.HK_DAY)
            {

                // In this branch only MULITY_MA gets the leading label. Volume is divided by the
                // market's ShareCountPerUnit, so 25000 with a unit of 100 shows 250; a volume of
                // double.MinValue is passed on as NaN.
                if (this.p_chart_Widget.chart_style_type != ChartGroupType.FIVE_DAY)
                {
                    args.FieldDataDic.Add(QuoteFields.zero, new FieldValue("分时"));
                }
                args.FieldDataDic.Add(QuoteFields.latest, new FieldValue(float_dic[date_key].lastest_price.ToString(fmtStr)));
                args.FieldDataDic.Add(QuoteFields.rise_percentage, new FieldValue(
                    make_summary_value("rise_precent", float_dic[date_key].rise_precent)));
                args.FieldDataDic.Add(QuoteFields.transaction_volume, new FieldValue(
                    make_summary_value("transaction_volume", float_dic[date_key].transaction_volume == double.MinValue ? double.NaN : float_dic[date_key].transaction_volume / _security.Market.Info.ShareCountPerUnit)));
            }
            // The main security's fields are filled first, and the overlays are appended after
            // them.
            p_chart_Widget.FillTitleBarContent(null, this.GetType(), args);

            over_lap_top_bar_update(date_key, p_chart_Widget);
        }

        /// <summary>
        /// 获取ChartGroup顶部报价条价格
        /// </summary>
        /// <param name="mouse_x"></param>
        /// <returns></returns>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            // The areas are tested in order: auction area, closing-auction area shifted by the
            // grid offset, second auction area, plot area, then the regions beyond the plot edges.
            // The first match wins. Inside an auction area, x becomes a ratio of its width; with
            // Left 40 and Width 60, a mouse at 70 gives 0.5. A missing auction series or a time of
            // DateTime.MinValue yields an empty list.
            if (mouse_x >= this.parent_canvas.jihe_area.Left && mouse_x <= this.parent_canvas.jihe_area.Right)
            {
                var jihe_ratio_x = (mouse_x - this.parent_canvas.jihe_area.Left) / this.parent_canvas.jihe_area.Width;
                var show_prev_nation_average = Weldalio.Core.SecurityExtension.GetSecurityIndexList().Contains(_security);
                var auctionSeries = (this.parent_canvas.serieses.Where(s => s is auction_series).FirstOrDefault()) as auction_series;
                if (auctionSeries == null)
                {
                    return new List<KeyValuePair<string, summary_value>>();
                }
                var cur_mouse_datetime = auctionSeries.CalculateCurDateTimeByRatioX(jihe_ratio_x);
                if (cur_mouse_datetime == DateTime.MinValue)
                {
                    return new List<KeyValuePair<string, summary_value>>();
                }
                return GetAuctionSummaryInfoByRatio(cur_mouse_datetime, show_prev_nation_average);
            }
            else if (mouse_x > this.parent_canvas.AuctionCloseArea.Left + this.parent_canvas.grid_lines.GetAuctionCloseOffset() && mouse_x <= this.parent_canvas.AuctionCloseArea.Right + this.parent_canvas.grid_lines.GetAuctionCloseOffset())
            {
                var jihe_ratio_x = (mouse_x - this.parent_canvas.AuctionCloseArea.Left - this.parent_canvas.grid_lines.GetAuctionCloseOffset()) / this.parent_canvas.AuctionCloseArea.Width;
                var show_prev_nation_average = Weldalio.Core.SecurityExtension.GetSecurityIndexList().Contains(_security);
                var auctionSeries = (this.parent_canvas.serieses.Where(s => s is auction_series).FirstOrDefault()) as auction_series;
                if (auctionSeries == null)
                {
                    return new List<KeyValuePair<string, summary_value>>();
                }
                var cur_mouse_datetime = auctionSeries.CalculateCurDateTimeByRatioX(jihe_ratio_x, true);
                if (cur_mouse_datetime == DateTime.MinValue)
                {
                    return new List<KeyValuePair<string, summary_value>>();
                }
                return GetAuctionSummaryInfoByRatio(cur_mouse_datetime, show_prev_nation_average);
            }
            else if (mouse_x >= this.parent_canvas.KCB_jihe_area.Left && mouse_x <= this.parent_canvas.KCB_jihe_area.Right)
            {
                var jihe_ratio_x = (mouse_x - this.parent_canvas.KCB_jihe_area.Left) / this.parent_canvas.KCB_jihe_area.Width;

                return GetKCBAuctionSummaryInfoByRatio(jihe_ratio_x);
            }
            else if (mouse_x <= this.parent_canvas.plot_area.Right && mouse_x > this.parent_canvas.plot_area.Left)
            {
                // The plot is treated as starting after the auction area and y-axis widths. With
                // widths 50 and 60, a plot width of 500 and a mouse at 360, the ratio is
                // (360-110)/500 = 0.5. The resulting time has its seconds removed.
                var x_ratio_in_mainArea = (mouse_x - this.parent_canvas.jihe_area.Width - this.parent_canvas.axis_y_area.Width) / this.parent_canvas.plot_area.Width;
                var date = this.parent_canvas.axis_x.ratio_to_value(x_ratio_in_mainArea);
                DateTime date_key = date.AddSeconds(-this.parent_canvas.axis_x.ratio_to_value(x_ratio_in_mainArea).Second);
                return summary_from_position(date_key, date_key);
            }
            else if (mouse_x >= this.parent_canvas.plot_area.Right)
            {
                // Beyond the right edge the summary is pinned to the axis's last time, and beyond
                // the left edge to its first time, or nothing when the axis is empty.
                DateTime date_key = this.parent_canvas.axis_x.get_last_DateTime();
                return summary_from_position(date_key, date_key);
            }
            else if (mouse_x <= this.parent_canvas.plot_area.Left)
            {
                if (this.parent_canvas.axis_x.get_count() > 0)
                {
                    DateTime date_key = this.parent_canvas.axis_x.get_list_times()[0];
                    return summary_from_position(date_key, date_key);
                }
                else
                {
                    return new List<KeyValuePair<string, summary_value>>();
                }
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Picks the last float_dic_constant entry, in the collection's enumeration order, whose
        /// time is not after the mouse time; with none found, an empty list is returned. Volume is
        /// divided by 100 and rounded away from zero, so 12350 becomes 123.5 and then 124.
        /// </summary>
        private List<KeyValuePair<string, summary_value>> GetKCBAuctionSummaryInfoByRatio(double xRatio)
        {
            var series = this.parent_canvas.serieses.Where(s => s is kcb_auction_series).FirstOrDefault() as kcb_auction_series;
            if (series == null)
            {
                return new List<KeyValuePair<string, summary_value>>();
            }
            var curMouseTime = series.CalculateCurDateTimeByRatioX(xRatio);
            var prev_close_val = this.parent_canvas.axis_y.base_value;
            var selectedKcbKvp = this.float_dic_constant.Where(f => f.Key <= curMouseTime).LastOrDefault();
            var selectedKcbTimeVal = selectedKcbKvp.Value;
            if (selectedKcbTimeVal != null)
            {
                var d = new summary_value(selectedKcbTimeVal.date_time.ToString("HH:mm:ss"), BrushKeys.DataUnchanged, SeriesMark.NONE, selectedKcbTimeVal.date_time.ToString());
                d.date = selectedKcbTimeVal.date_time;

                return new List<KeyValuePair<string, summary_value>>()
                    {
                         new KeyValuePair<string, summary_value>("时间", d),
                        new KeyValuePair<string, summary_value>("最新价", make_summary_value("lastest_price",selectedKcbTimeVal.lastest_price)),
                        new KeyValuePair<string, summary_value>("成交量", make_summary_value("transaction_volume",Math.Round(selectedKcbTimeVal.transaction_volume/100,0,MidpointRounding.AwayFromZero) )),
                    };
            }
            else
            {
                return new List<KeyValuePair<string, summary_value>>();
            }
        }
        #endregion
    }

}//end of namespace
