/*
 * Turns quote subscriptions and their pushes into cached chart data for the handler's current
 * security and its overlap securities. The push-job builders create subscriptions. They return
 * null when the security is bad or there is nothing to subscribe. RequestAuctionData fetches
 * call-auction snapshots and stores them as bidReplyData (opening) or auctionCloseReplyData
 * (closing). Each auction push is then filtered, deduplicated and appended to the matching
 * snapshot, and CalculateAuctionPushedData turns it into a float-window point in FloatWindowDic,
 * failing while that snapshot is missing or empty. Trend and realtime pushes go to trendReplyData,
 * and overlap pushes go to the existing entries of OverlapTrendReplyDataDic.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Sdk;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization
{
    using Weldalio.Api.Quotes.Protocols.Factory;
    using Weldalio.Core.Interfaces.DataAccess.Business;
    using Weldalio.Core.Protocols;
    using Weldalio.DataModel.Business;
    using Weldalio.Sdk.Apm;

    public partial class TrendDataHandler : BaseDataHandler, ITrendInnerDataProvider, ITrendOuterDataProvider, ITrendLimitDataProvider
    {
        #region Trend推送
        #region 推送
        /// <summary>
        /// Builds an intraday trend subscription for the fields GetSubscribeFields picks for the
        /// security; a null or bad security yields null instead of a job, so callers must handle
        /// null.
        /// </summary>
        internal virtual IPushWrapper<IQuoteSubscribeData> GetTrendRequestPushJob(Security reqSecurity)
        {
            if (Security.IsNullOrBad(reqSecurity))
            {
                return null;
            }
            var requestFields = GetSubscribeFields(reqSecurity);
            var trendParam = DataAccessor.ParameterFactory.Trend.Create(reqSecurity, requestFields);
            return DataAccessor.SubscribeIntradayTrend(trendParam);
        }

        internal virtual IPushWrapper<IRealtimeSubScribeData> GetTrendRealtimePushJob(Security reqSecurity)
        {
            if (Security.IsNullOrBad(reqSecurity))
            {
                return null;
            }
            var subscribeFields = GetRealtimeSubscribeFields(reqSecurity);
            // An empty realtime field set yields no subscription rather than one that subscribes
            // to nothing.
            if (subscribeFields.Count <= 0)
            {
                return null;
            }

            var realtimeParam = DataAccessor.ParameterFactory.Realtime.Create(reqSecurity, subscribeFields);
            return DataAccessor.SubscribeRealtime(realtimeParam);
        }

        internal virtual DataPushJob GetAuctionPushJob(Security sec)
        {
            // Only securities that FutureHelper reports as auction-capable get an auction
            // subscription; others get null.
            if (Security.IsNullOrBad(sec) || !FutureHelper.IsAuctionSupportedBySecurity(sec))
            {
                return null;
            }

            // The level-1 prices and counts plus the level-2 counts are what
            // TryGetValueFromPushData needs later to judge whether a push carries a new auction
            // state; CalculateAuctionPushedData filters on the same nine fields.
            var set = new HashSet<QuoteField>
            {
                QuoteFields.latest,
                QuoteFields.date_time,

                // 用于显示卖买盘
                QuoteFields.bid_count_2,
                QuoteFields.ask_count_2,

                QuoteFields.bid_count_1,
                QuoteFields.ask_count_1,

                QuoteFields.ask_price_1,
                QuoteFields.bid_price_1,
                QuoteFields.latest_transaction_volume
            };
            return Weldalio.Sdk.NewProtocol.DataCenter.SubscribeRealtimeV2(sec, set);
        }

        /// <summary>
        /// Adapts a raw V2 response into an AuctionPushDataV2 with one item for the current
        /// security and hands it to the typed overload; returns false when the response has no data
        /// for that security or no usable timestamp.
        /// </summary>
        public bool CalculateAuctionPushedData(DataResponse rsp_v2)
        {
            // 数据过滤
            var set = new HashSet<QuoteField>
            {
                QuoteFields.latest,
                QuoteFields.date_time,

                QuoteFields.ask_price_1,
                QuoteFields.bid_price_1,

                QuoteFields.bid_count_1,
                QuoteFields.ask_count_1,

                // 用于显示卖买盘
                QuoteFields.bid_count_2,
                QuoteFields.ask_count_2,
                QuoteFields.latest_transaction_volume
            };

            // Restricts the response to the nine auction fields before the current security's
            // values are looked up.
            var pushV2 = new GenericSubscribePushData(rsp_v2 as DataResponseV2, set);
            var helper = pushV2.find_data_by_security(security);
            if (helper != null)
            {
                // The timestamp comes from the item's date_time, else from the response's Extr
                // extra data; without either the push is dropped, and a zero or negative value
                // also ends in false at the final return.
                long timeStamp = 0;
                if (helper.ContainsKey(QuoteFields.date_time))
                {
                    timeStamp = helper[QuoteFields.date_time].ValueAsInt64();
                }
                else if (pushV2.ExtraData != null && pushV2.ExtraData.ContainsKey(QuoteFields.Extr))
                {
                    timeStamp = pushV2.ExtraData[QuoteFields.Extr].ValueAsInt64();
                }
                else
                {
                    return false;
                }

                if (timeStamp > 0)
                {
                    var timeStampDT = timeStamp.UnixTimeStampToDateTime();
                    // Keys are cast to QuoteField and each value is wrapped in a FieldValue, so
                    // the item has the same shape as the items of a typed push.
                    var pushItem = new AuctionPushDataItemV2(timeStampDT, helper.ToDictionary(x => (QuoteField)x.Key, y => new FieldValue(y.Value)));
                    var aucV2 = new AuctionPushDataV2(new List<AuctionPushDataItemV2> { pushItem })
                    {
                        // Setting FullCode to the current security lets the overload's security
                        // check pass.
                        FullCode = security
                    };
                    return CalculateAuctionPushedData(aucV2);
                }

            }
            return false;
        }

        /// <summary>
        /// Returns true only when the push falls in the opening or closing auction window, the
        /// matching cached snapshot has a last entry with a date_time, and the pushed latest price
        /// is positive; the resulting point is stored in FloatWindowDic under that entry's time.
        /// </summary>
        public bool CalculateAuctionPushedData(AuctionPushDataV2 reply)
        {
            if (reply == null || reply.data.Count == 0)
            {
                return false;
            }
            // A null FullCode is accepted; only a push that names a different security is
            // rejected.
            if (reply.FullCode != null && !reply.FullCode.Equals(this.security))
            {
                return false;
            }

            // The auction min and max are reset to the opposite extremes on every push, before any
            // check below can return.
            this._auctionMin = double.MaxValue;
            this._auctionMax = double.MinValue;

            if (reply.data == null || reply.data.Count == 0)
            {
                return false;
            }

            // Only the first item's time decides which auction window the whole push belongs to.
            var time = reply.data[0].date_time;

            ICallAuctionReplyData curReplyData;
            bool isClose = false;
            if (IsInAuctionStandardTradeTimeDuration(time))
            {
                // 标准交易时段
                _ = AuctionLeadIndexData;
                _ = AuctionSeriesData;
                curReplyData = this.bidReplyData;
            }
            else if (IsInCloseAuctionTradeTimeDuration(time))
            {
                _ = AuctionCloseLeadIndexData;
                _ = AuctionCloseSeriesData;
                curReplyData = this.auctionCloseReplyData;
                isClose = true;
            }
            else
            {
                return false;
            }

            // The time is turned back into a Unix timestamp so it can be compared with the Int64
            // date_time of the last cached entry.
            long timeStamp = time.DateTimeToUnixTimeStamp();
            // Caching runs before the checks below, so a push can be stored even when this method
            // later returns false, e.g. for a zero latest price.
            this.CachePushAuctionDataAsync(reply, curReplyData, timeStamp);

            if (curReplyData == null || curReplyData.ListDictionary.Count == 0)
            {
                return false;
            }
            // The float-window point is stamped with the last cached entry's time, which is this
            // push's time unless the push was not cached.
            if (!curReplyData.ListDictionary.Last().TryGetValue(QuoteFields.date_time, out var dateTime))
            {
                return false;
            }
            DateTime timeUtc = dateTime.ValueAsInt64().UnixTimeStampToDateTime();
            FloatWindowDataSet floatData = new FloatWindowDataSet { date_time = timeUtc };

            // Field values are unwrapped to raw objects for TrySetFloatData, which fills floatData
            // and returns the latest price; double.MinValue and any value not above zero both end
            // in false.
            Dictionary<Field, object> dic = reply.data[0].field_values.ToDictionary(x => (Field)x.Key, y => (object)y.Value.value);
            var doubleAux = double.NaN;
            bool isHkAccessType = this.security.Market.IsOneOfHongkong();
            var latest = TrySetFloatData(dic, floatData, isHkAccessType, isClose, ref doubleAux, true);
            if (latest == double.MinValue) { return false; }

            if (latest <= 0)
            {
                return false;
            }

            // Upserts the point under its time, so a second push with the same timestamp replaces
            // the first; the first point for a security creates its inner dictionary.
            if (this.FloatWindowDic.TryGetValue(security, out Dictionary<DateTime, FloatWindowDataSet> x))
            {
                if (x == null)
                {
                    x = new Dictionary<DateTime, FloatWindowDataSet>();
                }
                if (x.ContainsKey(floatData.date_time))
                {
                    x[floatData.date_time] = floatData;
                }
                else
                {
                    x.Add(floatData.date_time, floatData);
                }
            } else
            {
                FloatWindowDic.Add(security, new()
                {
                    { floatData.date_time, floatData }
                });
            }
            
            return true;
        }

        /// <summary>
        /// Fetches the opening or closing call-auction snapshot and stores it as the cache that
        /// auction pushes extend; auction-incapable securities and a missing auction time span end
        /// the call with nothing stored.
        /// </summary>
        internal virtual async Task RequestAuctionData(Security reqSecurity, bool isClose = false)
        {
            if (FutureHelper.IsAuctionSupportedBySecurity(reqSecurity))
            {
                ICallAuctionParameters parameters;
                if (isClose)
                {
                    // Hong Kong markets request a different field set from other markets; the
                    // closing request carries ZPWPPL where the opening one carries the level-2
                    // counts.
                    QuoteField[] requestFields = reqSecurity.Market.IsOneOfHongkong()
                            ? new[]
                               {
                                    QuoteFields.latestVolume,
                                    QuoteFields.QZXCJL,
                                    QuoteFields.UsaAfterPrice
                               }
                            : new[]
                            {
                                QuoteFields.latest,
                                QuoteFields.latest_transaction_volume,
                                QuoteFields.ZPWPPL
                            };
                    // The true argument asks for the closing auction's time span, which bounds the
                    // requested range.
                    var sp = time_zone_market_info_service.instance.GetAuctionTimeSpan(reqSecurity, true);
                    if (sp == null)
                    {
                        return;
                    }
                    var range = ParamFactory.Builders.CreateTimeRange().From(sp.start).To(sp.stop).Build();
                    parameters = Weldalio.Core.DataCenter.DataAccessor.ParameterFactory.CallAuction.CreateClosingAuction(reqSecurity, requestFields, range);
                }
                else
                {
                    QuoteField[] requestFields = reqSecurity.Market.IsOneOfHongkong()
                            ? new[]
                               {
                                    QuoteFields.latestVolume,
                                    QuoteFields.QZXCJL,
                                    QuoteFields.UsaAfterPrice
                               }
                            : new[]
                            {
                                QuoteFields.latest,
                                QuoteFields.latest_transaction_volume,
                                QuoteFields.bid_count_2,
                                QuoteFields.ask_count_2,
                            };
                    var sp = time_zone_market_info_service.instance.GetAuctionTimeSpan(reqSecurity);
                    if (sp == null)
                    {
                        return;
                    }
                    var range = ParamFactory.Builders.CreateTimeRange().From(sp.start).To(sp.stop).Build();
                    parameters = Weldalio.Core.DataCenter.DataAccessor.ParameterFactory.CallAuction.CreateOpeningAuction(reqSecurity, requestFields, range);
                }
                // The security is checked before the request and again after the await, because
                // the handler's security can change while the request is outstanding and a stale
                // snapshot must not replace the current one.
                if (!reqSecurity.Equals(security))
                {
                    return;
                }
                var rep = await Weldalio.Core.DataCenter.DataAccessor.RequestCallAuctionDataAsync(parameters);
                // A failed or null reply, or a reply for a security that is no longer current,
                // never reaches the handler below.
                if (rep == null || rep.ErrorCode != BussinessResponseCode.Succeeded)
                {
                    return;
                }
                if (!reqSecurity.Equals(security))
                {
                    return;
                }

                // The caller's await completes only once the cached snapshot field has been
                // replaced.
                await Task.Run(() => AuctionReplyDataHandle(isClose, rep));
            }
        }
        /// <summary>
        /// Replaces rather than merges, so any pushes already appended to the old snapshot are
        /// dropped with it.
        /// </summary>
        private void AuctionReplyDataHandle(bool isCloseAuction, ICallAuctionReplyData iReplyData)
        {
            if (isCloseAuction)
            {
                auctionCloseReplyData = iReplyData;
            }
            else
            {
                bidReplyData = iReplyData;
            }
        }
        #endregion
        #endregion

        public IXAxisHandler XAxisDataHandler => BaseXAxisHandler;

        public double AuctionWidth => GetAuctionWidth();

        /// <summary>
        /// 集合竞价推送数据缓存，仅用于数据整理，不能用于能行判断，分时图集合竞价时直接使用分时图自身的数据集合
        /// </summary>
        private void CachePushAuctionDataAsync(AuctionPushDataV2 reply, ICallAuctionReplyData replyData, long time)
        {
            // Exceptions from the per-item caching are logged and reported to APM instead of
            // propagating, and CalculateAuctionPushedData goes on with whatever was cached.
            try
            {
                if (replyData == null || reply.data.Count == 0)
                {
                    return;
                }
                // The same fixed field list is offered for each item; date_time is added
                // separately from the time argument.
                var list = new List<QuoteField>
                {
                    QuoteFields.bid_price_1,
                    QuoteFields.ask_price_1,
                    QuoteFields.ask_count_1,
                    QuoteFields.bid_count_1,
                    QuoteFields.ask_count_2,
                    QuoteFields.bid_count_2,
                    QuoteFields.latest_transaction_volume
                };
                // Every item gets the same timestamp, the first item's time passed in by the
                // caller.
                foreach (var pushDatum in reply.data)
                {
                    TryGetValueFromPushData(pushDatum, replyData, list, time, security);
                }
            }
            catch (Exception e)
            {
                Weldalio.Core.Protocols.Logger.Error($"{nameof(TrendDataHandler)} -> CachePushAuctionData -> 集合竞价CachedData 异常{e}", true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(TrendDataHandler),
                    Business = nameof(CachePushAuctionDataAsync),
                    Message = "集合竞价CachedData异常"
                }, e);
            }
        }

        /// <summary>
        /// Appends one pushed auction item to the cached snapshot, replaces the snapshot's last
        /// entry with a merge, or drops the item as carrying no new state.
        /// </summary>
        private static void TryGetValueFromPushData(AuctionPushDataItemV2 pushData, ICallAuctionReplyData replyData, List<QuoteField> listFields, long time, Security security)
        {
            var dicItem = new Dictionary<Field, object>();
            // The key holds the raw long time, whereas the last entry's date_time may be a
            // FieldValue, hence the two-way read below.
            dicItem[QuoteFields.date_time] = time;
            foreach (QuoteField matchFields in listFields)
            {
                if (pushData.field_values.TryGetValue(matchFields, out FieldValue value)
                    && value.TryValueAsDouble(out _)) dicItem[matchFields] = value;
            }
            
            // date_time plus at least four parsable fields are needed; e.g. a push carrying only
            // latest_transaction_volume and the two level-1 prices gives a count of 4 and is
            // dropped.
            if (dicItem.Count < 5)
            {
                return;
            }

            Dictionary<Field, object> localLastItem = replyData.ListDictionary.LastOrDefault();


            // With no cached entry, or one without date_time, the item is appended without any of
            // the duplicate checks.
            if (localLastItem != null && localLastItem.TryGetValue(QuoteFields.date_time, out var localLastItemTime))
            {
                var localTime = localLastItemTime is FieldValue localTimeObj ? localTimeObj.ValueAsInt64() : localLastItemTime.ValueAsInt64();
                if (TryGetDoubleValueFromDic(dicItem, QuoteFields.bid_count_1, out double bidLevel1ForItem)
                    && TryGetDoubleValueFromDic(dicItem, QuoteFields.ask_count_1, out double askLevel1ForItem)
                    && TryGetDoubleValueFromDic(dicItem, QuoteFields.bid_price_1, out double bidPriceForItem)
                    && TryGetDoubleValueFromDic(dicItem, QuoteFields.ask_price_1, out double askPriceForItem))
                {
                    // A bid and ask price that differ, e.g. 10.01 and 10.02, mean the item is
                    // discarded.
                    if (bidPriceForItem != askPriceForItem)
                    {
                        //  当卖价不等于买价时，推送数据无效
                        return;
                    }
                    else
                    {
                        // The imbalance is summarised as minus the bid count when ask is at least
                        // bid, else the ask count; e.g. ask 300 and bid 200 give diff 100 and
                        // -200, while ask 150 and bid 200 give diff -50 and 150.
                        var diffForItem = askLevel1ForItem - bidLevel1ForItem;
                        var diffUsingForItem = diffForItem >= 0 ? -bidLevel1ForItem : askLevel1ForItem; // 范围[ -bidLevel1ForItem, askLevel1ForItem]
                        if (TryGetDoubleValueFromDic(localLastItem, QuoteFields.bid_count_1, out var bidLevel1ForLast)
                            && TryGetDoubleValueFromDic(localLastItem, QuoteFields.ask_count_1, out var askLevel1ForLast)
                            && TryGetDoubleValueFromDic(localLastItem, QuoteFields.bid_price_1, out var bidPriceForLast))
                        {
                            var diff = askLevel1ForLast - bidLevel1ForLast; // 当两条数据卖买一档数量差值相等
                            var diffUsing = diff >= 0 ? -bidLevel1ForLast : askLevel1ForLast; // 范围[ -bidLevel1ForLast, askLevel1ForLast］
                            // Equal imbalance and equal matching price mark a candidate duplicate;
                            // it is dropped when both level-2 counts are positive and equal, e.g.
                            // 500 and 500, each falling back to ask_count_2 when bid_count_2 is
                            // not positive.
                            if (diff == diffForItem && diffUsing == diffUsingForItem && bidPriceForLast == bidPriceForItem) // 并且买价也相等
                            {
                                double bidLevel2ForItem = 0;
                                if (!TryGetDoubleValueFromDic(dicItem, QuoteFields.bid_count_2, out bidLevel2ForItem))
                                {
                                    TryGetDoubleValueFromDic(dicItem, QuoteFields.ask_count_2, out bidLevel2ForItem);
                                }
                                double bidLevel2ForLast = 0;
                                if (!TryGetDoubleValueFromDic(localLastItem, QuoteFields.bid_count_2, out bidLevel2ForLast))
                                {
                                    TryGetDoubleValueFromDic(localLastItem, QuoteFields.ask_count_2, out bidLevel2ForLast);
                                }
                                if (bidLevel2ForItem > 0 && bidLevel2ForLast > 0 && bidLevel2ForItem == bidLevel2ForLast)
                                {
                                    return;
                                }

                                // The imbalance terms are already equal inside this branch, so for
                                // Hong Kong markets every candidate duplicate is dropped whatever
                                // its level-2 counts.
                                if (security.Market.IsOneOfHongkong()
                                    && diff == diffForItem && diffUsing == diffUsingForItem)
                                {
                                    // 港股两次的卖买一档数量、差值都相等时，第二次数据无效
                                    return;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without positive level-1 counts and prices the item is not cached.
                    return;
                }

                // 港股CAS匹配阶段会出现同一时间的多条数据，此处本地缓存用最后数据更新
                if (security.Market.IsOneOfHongkong()
                    && time == localTime
                    && replyData.ListDictionary.Count > 0)
                {
                    // Merging keeps every key of the last entry and lets the new item's values
                    // win, so fields missing from the new push survive.
                    dicItem = localLastItem.Concat(dicItem).GroupBy(kv => kv.Key).ToDictionary(g => g.Key, g => g.Last().Value);

                    replyData.ListDictionary[^1] = dicItem;
                    return;
                }
            }

            replyData.ListDictionary.Add(dicItem);
        }

        /// <summary>
        /// Zero, negative and unconvertible values count as absent, so a level-1 count of 0 fails
        /// every check that uses this helper.
        /// </summary>
        public static bool TryGetDoubleValueFromDic(Dictionary<Field, object> dicItem, QuoteField field, out double result)
        {
            result = double.NaN;
            return dicItem.TryGetValue(field, out object value) && TryGetDoubleValue(value, out result) && result > 0;
        }

        /// <summary>
        /// Trend推送数据处理
        /// </summary>
        internal void CalculateTrendPushedData(Security curSecurity, IList<Dictionary<QuoteField, object>> data)
        {
            if (data.Count == 0)
            {
                return;
            }

            // Pushes for a security other than the current one are ignored, e.g. ones still
            // arriving after a switch.
            if (!curSecurity.Equals(security))
            {
                return;
            }

            CacheTrendPushedData(data, trendReplyData, this.security);
        }

        /// <summary>
        /// Realtime推送数据处理
        /// </summary>
        internal void CalculateRealtimePushedData(IDictionary<Security, IDictionary<QuoteField, object>> reply)
        {
            if (reply.Count == 0)
            {
                return;
            }

            // Only the current security's entry of a multi-security reply is cached.
            if (!reply.TryGetValue(security, out var data))
            {
                return;
            }

            CacheRealtimePushedData(data, trendReplyData, this.security);
        }

        /// <summary>
        /// 叠加品种推送数据处理
        /// </summary>
        internal void CalculateOverlapPushedData(Security security, IList<Dictionary<QuoteField, object>> data)
        {
            if (data.Count == 0)
            {
                return;
            }

            // Pushes for overlap securities without a cached series are dropped; the parameter
            // shadows the security field.
            if (OverlapTrendReplyDataDic.TryGetValue(security, out var value))
            {
                CacheOverlapRealtimePushedData(data, value ,security);
            }
        }
        /// <summary>
        /// Folds the first pushed row of an overlap security into its cached series: the row's time
        /// is aligned to an x-axis scale, then either a new item is added or the latest price of
        /// the item at that time is overwritten.
        /// </summary>
        private void CacheOverlapRealtimePushedData(IList<Dictionary<QuoteField, object>> reply, TrendReplyData cachedData, Security sec)
        {
            try
            {

                var data = reply[0];
                // A missing latest key throws KeyNotFoundException, which the catch below logs.
                var latest = data[QuoteFields.latest].ValueAsDouble();
                // NaN, zero and double.MinValue all mean there is no valid price.
                if (double.IsNaN(latest) || latest == 0 || latest == double.MinValue)
                {
                    return;
                }

                var dt = DateTime.UtcNow;
                // A DateTime date_time is used as is; otherwise the Extr Unix timestamp is
                // converted, and any other date_time type ends the push with an error log.
                if (data.TryGetValue(QuoteFields.date_time, out var t) && t is DateTime dateTime)
                {
                    dt = dateTime;
                }
                else if (data.ContainsKey(QuoteFields.Extr))
                {
                    dt = data[QuoteFields.Extr].ValueAsInt64().UnixTimeStampToDateTime();
                }
                else
                {
                    Weldalio.Core.Protocols.Logger.Error($"{nameof(CacheOverlapRealtimePushedData)} Unsupported date_time type: {t}", true);
                    return;
                }

                // Where IsNewTime holds, the time moves to the next whole minute, e.g. 10:30:25
                // becomes 10:31:00; if that lands on minute 1, e.g. 13:01:00 from 13:00:20, and
                // the axis has no index for it, it falls back to 13:00:00.
                if (time_zone_market_info_service.instance.IsNewTime(sec))
                {
                    dt = dt.AddSeconds(-dt.Second).AddMinutes(1);
                    if (dt.Minute == 1 && trendXAxisHandler.GetXAxis().value_to_index(dt) < 0)
                    {
                        dt = dt.AddMinutes(-1);
                    }
                }
                else
                {
                    // Otherwise the seconds are dropped, e.g. 10:30:25 becomes 10:30:00.
                    dt = dt.AddSeconds(-dt.Second);
                }

                // Times that are not one of the axis scales are dropped.
                if (!BaseXAxisHandler.GetScales().Contains(dt))
                {
                    return;
                }

                // Outside trade time the push updates the last cached item instead; with nothing
                // cached it is dropped.
                if (!IsInTradeTime(sec, dt))
                {
                    if (cachedData.data.Count > 0)
                    {
                        dt = cachedData.data.Last().date_time;
                    }
                    else { return; }

                }

                DateTime lastFloatWindowdateTimeUtc = DateTime.MinValue;
                // Overlap pushes are only cached once FloatWindowDic holds an entry for the
                // security.
                FloatWindowDic.TryGetValue(sec, out var floatWindowDic);
                if (floatWindowDic == null) { return; }

                foreach (var item in floatWindowDic)
                {
                    if (item.Key < dt && item.Key > lastFloatWindowdateTimeUtc)
                    {
                        lastFloatWindowdateTimeUtc = item.Key;
                    }
                }

                // Pushes only extend a series that already holds data; they never start one.
                if (cachedData == null || cachedData.data.Count == 0)
                {
                    return;
                }

                // A time not yet in the series adds a new item with all pushed fields; a known
                // time only has its latest price replaced.
                if (cachedData.data.Select(f => f.date_time).OrderBy(f => f).Select(f => f).ToList().IndexOf(dt) == -1)
                {
                    cachedData.data.Add(new TrendReplyDataItem(dt, data.ToDictionary(p => p.Key, p => new FieldValue(p.Value)), true));

                    Weldalio.Core.Protocols.Logger.Info("叠加品种Add Item" + dt.ToString("HH:mm:ss"), true);
                }
                else
                {
                    // Only the first item with that exact time is updated.
                    foreach (var item in cachedData.data)
                    {
                        if (item.date_time == dt)
                        {
                            item.field_values[QuoteFields.latest] = new FieldValue(data[QuoteFields.latest]);
                            break;
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                // Only the message is logged; the full exception goes to the APM report.
                Weldalio.Core.Protocols.Logger.Error("TrendDataHandler -> CacheOverlapRealtimePushedData -> " + exception.Message, true);
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo()
                {
                    WidgetName = nameof(TrendDataHandler),
                    Business = nameof(CacheOverlapRealtimePushedData),
                    Message = "叠加品种实时推送数据"
                }, exception);
            }
        }
    }
}
