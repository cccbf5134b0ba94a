/*
 * Loads and keeps live the intraday trend chart for one security: a one-off pre-request for
 * reference prices, then requests for call-auction and trend data, then push subscriptions that
 * keep them current. do_pre_request runs first and fetches prev_close, pre_settlement and the
 * price limits, which is why the trend field builders drop those two fields. do_other_request then
 * fetches auction and trend data and subscribes to pushes; DoAllSubcribe repeats only the
 * subscription part. When the pack is the main series of a chart group, each field set is widened
 * with the pre-request fields of the group's other trend packs. StopDataFeed and ClearPoints undo
 * the subscriptions and drawn points.
 */
using Weldalio;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.ModuleModel;
using System;
using Weldalio.DataModel.Business;
using static Weldalio.Table.PushJobsExtension;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
namespace Weldalio.Widgets
{
    public sealed partial class TrendAndMaPack : TrendBasePack, IFunctionSettable
    {
        /// <summary>
        /// Loads auction data first, then overlap, multi-day or single-day trend data, and only
        /// then subscribes to pushes, so the push handlers find the initial data already in place.
        /// Every await can finish after the chart has switched to another security. The full_code
        /// checks after each reply make the method return without drawing anything when the reply's
        /// code no longer matches _security.
        /// </summary>
        private async Task do_other_request()
        { // 报价盘口
            if(is_need_bid)
            {
                // The security's auction session comes back as one comma-separated string; its
                // first part is used as the period start and its second as the period end.
                string[] timestamps = Weldalio.Sdk.time_zone_market_info_service.instance.GetNativeAuctiontimeSession(this._security).Split(new char[] { ',' });
                string period_begin = string.Empty;
                string period_end = string.Empty;

                if (timestamps.Length != 0)
                {
                    period_begin = timestamps[0];
                    period_end = timestamps[1];
                }

                // Requests latest price, amount and the second-level bid and ask counts over the
                // session window; a bad reply ends the whole method, so no trend data is requested
                // and no subscription is made either.
                DataResponseV2 new_bid_data_reply = await DataCenterExtension.RequestAuctionV2(NewProtocol.DataCenter, this._security, period_begin, period_end, new QuoteField[] { QuoteFields.latest, QuoteFields.transaction_amount, QuoteFields.bid_count_2, QuoteFields.ask_count_2 });
                if (new_bid_data_reply.IsBad)
                {
                    return;
                }
                AuctionReplyData reply = new AuctionReplyData(new_bid_data_reply);
                // A reply that carries no full_code is accepted as is; only a code that is present
                // and differs from _security is treated as a stale reply.
                if (reply.data_ex.ContainsKey(QuoteFields.full_code))
                {
                    String compare_request_str1 = reply.data_ex[QuoteFields.full_code].ValueAsString();
                    if (compare_request_str1 != _security.ToString())
                    {
                        return;
                    }
                }
                on_bid_replied(reply);

                // Stopping and clearing the old job list before adding a new job keeps a single
                // bid subscription, so on_bid_push is not attached once per reload.
                bid_push_job?.Stop();
                bid_push_job.Clear();
                // Push subscriptions are only opened while the canvas is visible; a hidden chart
                // gets the one-off data but no live updates.
                if (parent_canvas.IsVisible)
                {
                    var bid_fields = get_bid_subscribe_field();
                    var bid_job = DataCenterExtension.SubscribeBidV2(NewProtocol.DataCenter, "bid_push", this._security, bid_fields);
                    if (bid_job != null)
                    {
                        bid_push_job.Add(bid_job);
                        bid_job.Pushed += this.on_bid_push;
                    }
                }
            }

            // An overlap security cannot be drawn together with a multi-day trend. If any overlap
            // is loaded, the count is forced back to 1 and is_show_jihe_area is called again, so
            // the next check picks the single-day path.
            if (this.mulity_day_trend_count > 1 )
            {
                //重叠品种请求
                load_cur_security_over_lap();

                if(this.list_over_lap.Count != 0)
                {
                    mulity_day_trend_count = 1;
                    is_show_jihe_area();
                }
            }

            // This test runs again because the block above may have reset the count. For example,
            // a 3-day view with one overlap loaded becomes 1 and goes to this.request().
            if (this.mulity_day_trend_count > 1 )
            {
                request_mulity_data_once();// 多日分时
            }
            else
            {
                //走势请求
                var trend_reply = await this.request();
                // Same staleness guard as for the auction reply, checked against full_code in the
                // trend reply's extra data.
                if (trend_reply != null && trend_reply.data_ex != null && trend_reply.data_ex.ContainsKey(QuoteFields.full_code))
                {
                    String compare_request_str = trend_reply.data_ex[QuoteFields.full_code].ValueAsString();
                    if (compare_request_str != _security.ToString())
                    {
                        return;
                    }
                }
                if (trend_reply.Donthandle)
                {
                    return;
                }
                on_replied(trend_reply);
            }

            // The trend and quotation subscriptions are always rebuilt here, whichever branch ran
            // above.
            trend_push_job?.Stop();
            trend_push_job.Clear();

            quotation_push_jobs?.Stop();
            quotation_push_jobs.Clear();
            if (parent_canvas.IsVisible)

            {
                // 分时请求
                var fields = get_subscribe_fields();
                var job = DataCenterExtension.SubscribeTrendV2(NewProtocol.DataCenter, "trend_push", _security, fields);
                // A history trend still builds the job but never stores it or attaches on_pushed,
                // so no live points are added to a past day.
                if (job != null && !is_history_trend)
                {
                    trend_push_job.Add(job);
                    job.Pushed += this.on_pushed;
                }

                // prev_close is subscribed on its own job so on_quotation_pushed can update the
                // reference line; futures and spot markets also get pre_settlement.
                List<QuoteField> quotation_fields = new List<QuoteField> { QuoteFields.prev_close };
                if (this._security.Market.IsFutureOrSpot())
                    quotation_fields.Add(QuoteFields.pre_settlement);

                var quotation_job = DataCenterExtension.SubscribeTrendV2(NewProtocol.DataCenter, "", _security, quotation_fields);
                if (quotation_job != null && !is_history_trend)
                {
                    quotation_push_jobs.Add(quotation_job);
                    quotation_job.Pushed += this.on_quotation_pushed;
                }
            }

            // The extra trade and state subscriptions are only made for securities that
            // SecurityToBlock reports as KCB, and only when shown on the quotation page.
            if (SecurityToBlock.instance.IsKCBSecurity(this._security) && is_in_quotation_page)
            {
                kcb_push_job?.Stop();
                kcb_push_job.Clear();
                //一些科创板证券的逻辑
                List<QuoteField> kcb_check_field = new List<QuoteField> { QuoteFields.date_time, QuoteFields.latest, QuoteFields.latest_transaction_volume };
                if (parent_canvas.IsVisible)
                {
                    // A trade-history push with time, latest price and last volume feeds
                    // on_kcb_push.
                    var kcb_job = DataCenterExtension.SubscribeTradeHistoryV2(NewProtocol.DataCenter, this._security, kcb_check_field);
                    if (kcb_job != null)
                    {
                        kcb_push_job.Add(kcb_job);
                        kcb_job.Pushed += this.on_kcb_push;
                    }
                    // A second, real-time subscription carries only time and stop_brand, which
                    // on_kcb_state_push handles.
                    kcb_check_field = new List<QuoteField> { QuoteFields.date_time, QuoteFields.stop_brand };
                    var kcb_state_job = DataCenterExtension.SubscribeRealtimeV2(NewProtocol.DataCenter, this._security, kcb_check_field);
                    if (kcb_state_job != null)
                    {
                        kcb_push_job.Add(kcb_state_job);
                        kcb_state_job.Pushed += this.on_kcb_state_push;
                    }
                }
            }

        }
        /// <summary>
        /// Builds the trend field list for one date and returns the result of BatchRequestTrend.
        /// The per-security fields are copied into the set only when this pack is the main series
        /// of a group. Otherwise the set passed on is empty.
        /// </summary>
        public async Task<TrendReplyData> get_requestor(string mulity_trend_date)
        {
            // transaction_amount is always requested; the next checks add fields by market type.
            var request_fields = new List<Field> { QuoteFields.transaction_amount };
            if (_security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
            {
                request_fields.Add(QuoteFields.lead_index);
            }
            if (need_hlz)
            {
                if (_security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                {
                    request_fields.Add(QuoteFields.rise_trend);
                }
            }
            if (_security.Market.IsOneofBonds())
            {
                request_fields.Add(QuoteFields.index_futures_average);// 三方实时行情服务器暂时不支持该品种,调用此方法 会 200 BAD
            }
            if (_security.Market.IsOneOf(Markets.IndexFuture))
            {
                // Among index futures, lead_index is not requested; only codes whose first
                // character is "T" also ask for QZXCJL.
                if(_security.Code.ToString().Substring(0,1)=="T")
                {
                    request_fields.Add(QuoteFields.QZXCJL);
                }
            }

            // Futures and spot add open interest, its change and the average price line.
            // index_futures_average may already be in the list from the bond branch, which is
            // harmless once the fields go into the set.
            if (this._security.Market.IsFutureOrSpot())
            {
                request_fields.Add(QuoteFields.position);
                request_fields.Add(QuoteFields.position_increase);
                request_fields.Add(QuoteFields.index_futures_average);
            }
            if (_security.Market.IsSpot())
            {
                request_fields.Add(QuoteFields.bid_count);
                request_fields.Add(QuoteFields.ask_count);
            }

            HashSet<QuoteField> all_request_field_set = new HashSet<QuoteField>();
            // For the main series of a group, the fields of every other trend pack in the same
            // group are merged in, so one request serves all of them and the HashSet removes
            // duplicates.
            if (this.m_group_manager_id > 0 && this._is_main_serise_in_group == true)
            {
                foreach (var field in request_fields)
                {
                    // request_fields holds Field items, so each one is cast to QuoteField; a Field
                    // that is not a QuoteField would be added as null.
                    all_request_field_set.Add(field as QuoteField);
                }
                GroupGather gather = null;
                if(ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out gather ))
                {
                    foreach (var series in gather.all_other_serise)
                    {
                        if(series is TrendBasePack)//忽略涨跌排名
                        {
                            // BeatPack members are skipped unless the security is on a foreign
                            // market.
                            if (series is BeatPack && !_security.Market.IsOneOfForeign())
                                continue;
                            var field_list = (series as TrendBasePack).get_pre_request_fields();
                            if(field_list != null)
                            {
                                foreach (var field in field_list)
                                {
                                    all_request_field_set.Add(field);
                                }
                            }
                        }
                    }
                }
            }
            // prev_close and pre_settlement come from do_pre_request and the quotation
            // subscription, so they are taken out of the trend request even when a group member
            // asked for them.
            if (all_request_field_set.Contains(QuoteFields.prev_close))
                all_request_field_set.Remove(QuoteFields.prev_close);
            if (all_request_field_set.Contains(QuoteFields.pre_settlement))
                all_request_field_set.Remove(QuoteFields.pre_settlement);

            return await this.BatchRequestTrend(this._security, mulity_trend_date, all_request_field_set);
        }

        /// <summary>
        /// Resets the chart before drawing a new security's multi-day trend. It empties every main
        /// series and hands each series its data object again, then redraws gridlines and axes.
        /// After that it clears the cached data, repaints through on_update_replied with false, and
        /// reloads all overlaps.
        /// </summary>
        private void ReClearTrend()//清除 多日分时绘制信息 绘制新的证券多日分时
        {
            ma_series_data.points.Clear();
            trend_series_data.points.Clear();
            bid_series_data.points.Clear();
            bid_kcb_Series_data.points.Clear();
            number_data.points.Clear();
            ma_series.series_data = this.ma_series_data;
            trend_series.series_data = this.trend_series_data;
            bid_series.series_data = this.bid_series_data;
            bid_kcb_Series.series_data = bid_kcb_Series_data;
            number_series.series_data = this.number_data;
            parent_canvas.plot_gridlines();
            parent_canvas.plot_axes();
            //清除缓存 清除曲线
            ClearDataCache();
            on_update_replied(_security, false);

            load_all_over_lap(true);
        }

        /// <summary>
        /// Fills bid_kcb_Series_data and a fresh volume cache from trade-history points that fall
        /// inside the KCB series time window, and tracks the highest and lowest latest price seen.
        /// </summary>
        private void CacalDetailReply(TradeHistoryReplyData reply,bool is_trading)
        {
            // double.MaxValue and double.MinValue serve as "not set yet" markers; the first point
            // in the window replaces both, so a reply with no in-window points leaves them at
            // these markers.
            kcb_max = double.MaxValue;                                   //科创板买卖盘
            kcb_min = double.MinValue;

            try
            {
                // A DateTime with Year 1 is the default value, which means the window has not been
                // set yet, so it is initialised before the ticks are read.
                if(bid_kcb_Series.begin_time.Year == 1 || bid_kcb_Series.end_time.Year == 1)
                {
                    InitKcbTimeLine();
                }
                long begin_time_ticks = bid_kcb_Series.begin_time.Ticks;
                long end_time_ticks = bid_kcb_Series.end_time.Ticks;
                bid_kcb_Series.is_trading = is_trading;
                // The volume cache is replaced on every call, but price points are appended to
                // bid_kcb_Series_data without clearing it first.
                cache_kcb_vol_data = new kcb_auction_series_data();
                foreach (var point in reply.data)
                {
                    // Each point must contain latest, date_time and latest_transaction_volume; a
                    // missing key throws and ends the loop through the catch below.
                    double latest = point.values[QuoteFields.latest].ValueAsDouble();
                    Int64 time = point.values[QuoteFields.date_time].ValueAsInt64();
                    double vol = point.values[QuoteFields.latest_transaction_volume].ValueAsDouble();
                    DateTime realtime = Weldalio.Sdk.Misc.converter.to_datetime(time, -28800, false);
                    // Both window bounds are inclusive. A point exactly at begin_time or end_time
                    // is kept.
                    if(begin_time_ticks <= realtime.Ticks && end_time_ticks >=realtime.Ticks)
                    {
                        bid_kcb_Series_data.points.Add(new polyline_point(latest, realtime));
                        cache_kcb_vol_data.points.Add(new polyline_point(vol, realtime));
                        // When the first in-window point has latest 10.5, the MaxValue marker
                        // becomes 10.5; a later 10.8 raises it and a later 10.2 leaves it
                        // unchanged.
                        if (double.MaxValue == kcb_max)
                        {
                            kcb_max = latest;
                        }
                        else if (kcb_max < latest)
                        {
                            kcb_max = latest;
                        }

                        if (double.MinValue == kcb_min)
                        {
                            kcb_min = latest;
                        }
                        else if (kcb_min > latest)
                        {
                            kcb_min = latest;
                        }

                    }

                }

                
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Rebuilds the bid, trend, quotation and KCB push subscriptions without requesting any
        /// snapshot data, using the same rules as the subscription part of do_other_request.
        /// </summary>
        public void DoAllSubcribe()
        {
            // Bid pushes are only needed when is_need_bid is set, which matches the auction
            // request in do_other_request.
            if (is_need_bid)
            {
                bid_push_job?.Stop();
                bid_push_job.Clear();
                if (parent_canvas.IsVisible)
                {
                    var bid_fields = get_bid_subscribe_field();
                    var bid_job = DataCenterExtension.SubscribeBidV2(NewProtocol.DataCenter, "bid_push", this._security, bid_fields);
                    if (bid_job != null)
                    {
                        bid_push_job.Add(bid_job);
                        bid_job.Pushed += this.on_bid_push;
                    }
                }
            }

            trend_push_job?.Stop();
            trend_push_job.Clear();

            quotation_push_jobs?.Stop();
            quotation_push_jobs.Clear();
            if (parent_canvas.IsVisible)

            {
                // 分时请求
                {
                    var fields = get_subscribe_fields();
                    var job = DataCenterExtension.SubscribeTrendV2(NewProtocol.DataCenter, "trend_push", _security, fields);
                    // As in do_other_request, a history trend gets no live trend or quotation
                    // pushes.
                    if (job != null && !is_history_trend)
                    {
                        trend_push_job.Add(job);
                        job.Pushed += this.on_pushed;
                    }
                }

                {
                    List<QuoteField> quotation_fields = new List<QuoteField> { QuoteFields.prev_close };
                    if (this._security.Market.IsFutureOrSpot())
                        quotation_fields.Add(QuoteFields.pre_settlement);

                    var quotation_job = DataCenterExtension.SubscribeTrendV2(NewProtocol.DataCenter, "", _security, quotation_fields);
                    if (quotation_job != null && !is_history_trend)
                    {
                        quotation_push_jobs.Add(quotation_job);
                        quotation_job.Pushed += this.on_quotation_pushed;
                    }
                }
            }

            // Each call stops and clears the KCB jobs before adding new ones, so repeated calls do
            // not stack handlers.
            if (SecurityToBlock.instance.IsKCBSecurity(this._security) && is_in_quotation_page)
            {
                kcb_push_job?.Stop();
                kcb_push_job.Clear();
                //一些科创板证券的逻辑
                List<QuoteField> kcb_check_field = new List<QuoteField> { QuoteFields.date_time, QuoteFields.latest, QuoteFields.latest_transaction_volume };
                if (parent_canvas.IsVisible)
                {
                    var kcb_job = DataCenterExtension.SubscribeTradeHistoryV2(NewProtocol.DataCenter, this._security, kcb_check_field);
                    if (kcb_job != null)
                    {
                        kcb_push_job.Add(kcb_job);
                        kcb_job.Pushed += this.on_kcb_push;
                    }
                    kcb_check_field = new List<QuoteField> { QuoteFields.date_time, QuoteFields.stop_brand };
                    var kcb_state_job = DataCenterExtension.SubscribeRealtimeV2(NewProtocol.DataCenter, this._security, kcb_check_field);
                    if (kcb_state_job != null)
                    {
                        kcb_push_job.Add(kcb_state_job);
                        kcb_state_job.Pushed += this.on_kcb_state_push;
                    }
                }
            }

        }

        /// <summary>
        /// Gives the same field rules as get_requestor but returns the set instead of requesting.
        /// It also adds transaction_volume and has no check for index-future codes. Again the set
        /// is only filled for the main series of a group.
        /// </summary>
        private HashSet<QuoteField> getTrendRequestField()
        {
            var request_fields = new List<QuoteField> { QuoteFields.transaction_volume, QuoteFields.transaction_amount };
            if (_security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
            {
                request_fields.Add(QuoteFields.lead_index);
            }
            if (need_hlz)
            {
                if (_security.Market.IsOneOf(Markets.ShanghaiIndex, Markets.ShenzhenIndex))
                {
                    request_fields.Add(QuoteFields.rise_trend);
                }
            }
            if (_security.Market.IsOneofBonds())
            {
                request_fields.Add(QuoteFields.index_futures_average);// 三方实时行情服务器暂时不支持该品种,调用此方法 会 200 BAD
            }


            if (this._security.Market.IsFutureOrSpot())
            {
                request_fields.Add(QuoteFields.position);
                request_fields.Add(QuoteFields.position_increase);
                request_fields.Add(QuoteFields.index_futures_average);
            }
            if (_security.Market.IsSpot())
            {
                request_fields.Add(QuoteFields.bid_count);
                request_fields.Add(QuoteFields.ask_count);
            }

            HashSet<QuoteField> all_request_field_set = new HashSet<QuoteField>();
            if (this.m_group_manager_id > 0 && this._is_main_serise_in_group == true)
            {
                foreach (var field in request_fields)
                {
                    all_request_field_set.Add(field);
                }
                GroupGather gather = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out gather))
                {
                    foreach (var series in gather.all_other_serise)
                    {
                        if (series is TrendBasePack)//忽略涨跌排名
                        {
                            if (series is BeatPack && !_security.Market.IsOneOfForeign())
                                continue;
                            var field_list = (series as TrendBasePack).get_pre_request_fields();
                            if (field_list != null)
                            {
                                foreach (var field in field_list)
                                {
                                    all_request_field_set.Add(field);
                                }
                            }
                        }
                    }
                }
            }
            // Reference prices are left to the pre-request and quotation push, as in
            // get_requestor.
            if (all_request_field_set.Contains(QuoteFields.prev_close))
                all_request_field_set.Remove(QuoteFields.prev_close);
            if (all_request_field_set.Contains(QuoteFields.pre_settlement))
                all_request_field_set.Remove(QuoteFields.pre_settlement);
            return all_request_field_set ;
        }

        /// <summary>
        /// Gives the pre-request field set, which matches the set built inline in do_pre_request
        /// plus stop_brand for KCB securities. Unlike the trend field builders, BeatPack members
        /// are not skipped here, and prev_close is kept.
        /// </summary>
        private HashSet<QuoteField> getPerRequestField()
        {
            HashSet<QuoteField> all_request_field_set = new HashSet<QuoteField>()
            {
                QuoteFields.security_name,QuoteFields.high, QuoteFields.low, QuoteFields.transaction_volume
            };

            // Futures and spot need both settlement and close references; other markets only need
            // prev_close.
            if (this._security.Market.IsFutureOrSpot())
            {
                all_request_field_set.Add(QuoteFields.pre_settlement);
                all_request_field_set.Add(QuoteFields.prev_close);
            }
            else
            {
                all_request_field_set.Add(QuoteFields.prev_close);
            }
            if (SecurityToBlock.instance.IsKCBSecurity(this._security))
            {
                all_request_field_set.Add(QuoteFields.stop_brand);
            }
            all_request_field_set.Add(QuoteFields.upperlim);
            all_request_field_set.Add(QuoteFields.lowerlim);
            if (this.m_group_manager_id > 0 && this._is_main_serise_in_group == true)
            {

                GroupGather gather = null;

                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out gather))
                {
                    foreach (var series in gather.all_other_serise)
                    {
                        if (series is TrendBasePack)//忽略涨跌排名
                        {
                            var field_list = (series as TrendBasePack).get_pre_request_fields();
                            if (field_list != null)
                            {
                                foreach (var field in field_list)
                                {
                                    all_request_field_set.Add(field);
                                }
                            }
                        }
                    }
                }
            }

            return all_request_field_set;
        }

        /// <summary>
        /// Must run before the trend data arrives, because it supplies the reference prices and the
        /// high and low range that on_pre_replied stores. The group caches are dropped first so
        /// data from an earlier security is not reused.
        /// </summary>
        public async Task do_pre_request()
        {
            group_trend_data_cache_dic = null;
            group_bid_data_cache_dic = null;
            if (Security.IsNullOrBad(this._security))
            {
                return;
            }
            // A past day that is not the latest history day needs no real-time snapshot. A single
            // daily candle for that date gives close, volume, amount, high and low, and the method
            // ends there.
            if (is_history_trend && !is_history_lastest_day)
            {
                var list_field = new List<QuoteField> { QuoteFields.date_time, QuoteFields.close, QuoteFields.transaction_volume, QuoteFields.transaction_amount, QuoteFields.high, QuoteFields.low };
                //不需要最新价 之前的走势是从已有数据搞到最新价的 或者从走势数据库 弄走势出来
                var candle_reply = new CandleReplyDataV2(await DataCenterExtension.RequestCandleV2(NewProtocol.DataCenter, this._security, Periods.day, 1, this._history_trend_date.ToString("yyyyMMdd"), list_field, right_opt), Periods.day);

                on_pre_replied(candle_reply);
                return;
            }
            HashSet<QuoteField> all_request_field_set = new HashSet<QuoteField>()
            {
               QuoteFields.security_name,QuoteFields.high, QuoteFields.low, QuoteFields.transaction_volume
            };

            if (this._security.Market.IsFutureOrSpot())
            {
                all_request_field_set.Add(QuoteFields.pre_settlement);
                all_request_field_set.Add(QuoteFields.prev_close);
            }
            else
            {
                all_request_field_set.Add(QuoteFields.prev_close);
            }
            all_request_field_set.Add(QuoteFields.upperlim);
            all_request_field_set.Add(QuoteFields.lowerlim);
            // Group members' pre-request fields are merged here too, so one snapshot covers the
            // whole group.
            if (this.m_group_manager_id > 0 && this._is_main_serise_in_group == true)
            {

                GroupGather gather = null;

                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out gather))
                {
                    foreach (var series in gather.all_other_serise)
                    {
                        if (series is TrendBasePack)//忽略涨跌排名
                        {
                            var field_list = (series as TrendBasePack).get_pre_request_fields();
                            if (field_list != null)
                            {
                                foreach (var field in field_list)
                                {
                                    all_request_field_set.Add(field);
                                }
                            }
                        }
                    }
                }
            }
            var test_response = await DataCenterExtension.RequestRealtimeV2(NewProtocol.DataCenter, this._security, all_request_field_set);
            var reply = new RealtimeReplyData(test_response);
            // The response object is reset right after RealtimeReplyData is built from it, so only
            // reply is used from here on.
            test_response.Reset();
            // A snapshot without an entry for this security ends the method, so neither
            // on_pre_replied nor the info-mine request runs.
            if (!reply.data.ContainsKey(this._security))
            {
                return;
            }
            on_pre_replied(reply);

            // The info-mine request only starts when the personal setting holds the exact string
            // "true".
            if (personal_center.instance.GetValue("function_set/information/show_informine_trend") == "true")
            {//开关控制咨询地雷
                info_mine_request_strat();
            }

        }

        /// <summary>
        /// Stops and clears all five push job lists, overlap included, and then clears the cached
        /// data. DoAllSubcribe or do_other_request has to run again to resume live updates.
        /// </summary>
        public override void StopDataFeed()
        {
            bid_push_job?.Stop();
            bid_push_job.Clear();
            quotation_push_jobs?.Stop();
            quotation_push_jobs.Clear();
            trend_push_job?.Stop();
            trend_push_job.Clear();
            overlap_push_job?.Stop();
            overlap_push_job.Clear();
            kcb_push_job?.Stop();
            kcb_push_job.Clear();
            ClearDataCache();
        }

        /// <summary>
        /// Empties every drawn point list and the float dictionary. Overlap series are removed from
        /// the canvas only if the canvas still holds them, and then the overlap list is emptied.
        /// </summary>
        public override void ClearPoints()
        {

            bid_series_data.points.Clear();
            trend_series_data.points.Clear();
            ma_series_data.points.Clear();
            info_mine_series.OnlyClearSeries_data();
            hlz_series_data.points.Clear();
            m_info_mine_series_data.points.Clear();
            bid_kcb_Series_data.points.Clear();
            number_data.points.Clear();
            float_dic.Clear();
            foreach (var over_data in list_over_lap_polyline)
            {
                if (parent_canvas.serieses.Contains(over_data.series))
                {
                    parent_canvas.remove_series(over_data.series);
                }

            }
            list_over_lap_polyline.Clear();
        }

        /// <summary>
        /// Returns a new set of 11 fields on each call, so callers may change it without touching
        /// later subscriptions.
        /// </summary>
        public HashSet<QuoteField> get_bid_subscribe_field()//这里面存在 5档放量数据
        {
            return new HashSet<QuoteField>()
            {
                QuoteFields.latest,
                QuoteFields.transaction_volume,
                QuoteFields.transaction_amount,
                QuoteFields.high,
                QuoteFields.low,
                QuoteFields.full_code,
                QuoteFields.bid_count_2,
                QuoteFields.ask_count_2,
                QuoteFields.lead_index,
                QuoteFields.date_time,
                QuoteFields.latest_transaction_volume
            };
        }
    }
}
