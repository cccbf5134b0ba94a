/*
 * Extension methods on DataCenter that fetch quote data, either as cached values mixed with
 * realtime responses or as single-security queries. RequestData and RequestDataV2 let
 * DistributeCacheService split the requested securities and fields into cached values and realtime
 * groups. They then start one realtime request per group concurrently and return the cached part
 * next to the flattened realtime responses. The previous-day, appraisal and growth-expectation
 * queries each join string-table fragments with the security's market and code into one field
 * expression. They send that expression through RequestDataV2Async with trace info from
 * NewStatisticInfo. RequestGroupedRealtimeV1 splits each group further by key group and by field
 * kind, issuing one V1 market request per non-empty pair.
 */
using App.Text;
using DataProtocolHandlers;
using Weldalio.Api.Quotes.Cache;
using Weldalio.Core.DataModel.Cache;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace Weldalio.Core
{
    /// <summary>
    /// DataCenter 的拓展方法
    /// </summary>
    public static partial class DataCenterExtension
    {
        /// <summary>
        /// 请求超速行情和普通行情同时返回
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="securities"></param>
        /// <param name="fields"></param>
        /// <param name="refer"></param>
        /// <param name="pushTime"></param>
        /// <returns></returns>
        public static async Task<DataResponseWithCacheInfo> RequestData(this DataCenter dataCenter, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, string refer = null, DateTime? pushTime = null)
        {
            // Both collections start empty rather than null, so every early return below hands
            // back a response callers can enumerate without null checks.
            var dataResponse = new DataResponseWithCacheInfo()
            {
                CacheResponse = new Dictionary<Security, Dictionary<Field, object>>(),
                RealTimeResponse = new List<DataResponseV1>()
            };
            // A missing push time becomes the local current time; it is forwarded to every
            // realtime group request.
            pushTime = pushTime == null ? DateTime.Now : pushTime;
            refer = string.IsNullOrEmpty(refer) ? StringTable.CachedString1092() : refer;
            // Null inputs return the empty response, and so does an empty securities or fields
            // list, since All is true on an empty sequence. The next check also returns early when
            // every security is bad or every field name is a key of DataCenter.Availables, and
            // then not even cached values come back.
            if (securities == null || fields == null) return dataResponse;
            //全部都是缓存行情
            if (securities.All(s => Security.IsNullOrBad(s)) || fields.All(f => DataCenter.Availables.ContainsKey(f.Name)))
            {
                return dataResponse;
            }
            //解析缓存字段和超时行情字段，并进行请求
            var requestRealTimeDispatchInfo = DistributeCacheService.GetRealTimeDisPatchInfo(securities, fields);
            var withCacheCommonKey = Guid.NewGuid().ToString();
            var tasks = new List<Task<IEnumerable<DataResponseV1>>>();
            // One concurrent task is started per realtime group, each with the securities and
            // fields the dispatch info assigned to it.
            foreach (var realTimeDispatchInfo in requestRealTimeDispatchInfo.RealTimeInfos)
            {
                // The V1 path passes fixed trace tag, request id and batch id strings and the
                // caller's pushTime.
                tasks.Add(RequestGroupedRealtimeV1(dataCenter, realTimeDispatchInfo.Securities, realTimeDispatchInfo.Reqfields,
                    StringTable.Text379(), StringTable.Text62(),
                    pushTime, StringTable.Text64()));
            }
            // Task.WhenAll keeps task order, so the flattened list follows the order of
            // RealTimeInfos; if any group request faults, the await rethrows and no partial result
            // is returned.
            var responses = await Task.WhenAll(tasks.ToArray());
            var realTimeResponse = new List<DataResponseV1>();
            foreach (var res in responses)
            {
                realTimeResponse.AddRange(res);
            }
            // The cache part is taken from the dispatch info only after all realtime requests have
            // finished, and it replaces the initial empty dictionary.
            dataResponse.CacheResponse = requestRealTimeDispatchInfo.CacheInfos;
            dataResponse.RealTimeResponse = realTimeResponse;
            return dataResponse;
        }
        /// <summary>
        /// 请求超速行情和普通行情同时返回
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="securities"></param>
        /// <param name="fields"></param>
        /// <param name="refer"></param>
        /// <param name="pushTime"></param>
        /// <returns></returns>
        public static async Task<DataResponseV2WithCacheInfo> RequestDataV2(this DataCenter dataCenter, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, string refer = null, DateTime? pushTime = null)
        {
            // Mirrors RequestData step for step with V2 response types; only the default refer
            // string and what is passed to each group request differ.
            var dataResponse = new DataResponseV2WithCacheInfo()
            {
                CacheResponse = new Dictionary<Security, Dictionary<Field, object>>(),
                RealTimeResponse = new List<DataResponseV2>()
            };
            pushTime = pushTime == null ? DateTime.Now : pushTime;
            // A null or empty refer falls back to a string-table value before it is forwarded.
            refer = string.IsNullOrEmpty(refer) ? StringTable.CachedString1093() : refer;
            if (securities == null || fields == null) return dataResponse;
            //全部都是缓存行情
            if (securities.All(s => Security.IsNullOrBad(s)) || fields.All(f => DataCenter.Availables.ContainsKey(f.Name)))
            {
                return dataResponse;
            }
            //解析缓存字段和超时行情字段，并进行请求
            var requestRealTimeDispatchInfo = DistributeCacheService.GetRealTimeDisPatchInfo(securities, fields);
            var withCacheCommonKey = Guid.NewGuid().ToString();
            var tasks = new List<Task<IEnumerable<DataResponseV2>>>();
            foreach (var realTimeDispatchInfo in requestRealTimeDispatchInfo.RealTimeInfos)
            {
                // Unlike the V1 path, the caller's refer and the per-call key are forwarded, with
                // pushTime, to every group request.
                tasks.Add(RequestRealtimeV2(dataCenter, realTimeDispatchInfo.Securities, realTimeDispatchInfo.Reqfields, refer, pushTime, withCacheCommonKey));
            }
            // As in RequestData, results keep group order, and a faulted group makes the whole
            // call throw.
            var responses = await Task.WhenAll(tasks.ToArray());
            var realTimeResponse = new List<DataResponseV2>();
            foreach (var res in responses)
            {
                realTimeResponse.AddRange(res);
            }
            dataResponse.CacheResponse = requestRealTimeDispatchInfo.CacheInfos;
            dataResponse.RealTimeResponse = realTimeResponse;
            return dataResponse;
        }

        /// <summary>
        /// 查询前一日数据
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="security">证券信息</param>
        /// <param name="refer">调用方</param>
        /// <param name="pushTime"></param>
        /// <returns></returns>
        public static async Task<DataResponseV2> RequestPreviousDayData(this DataCenter dataCenter, Security security, string refer = null, DateTime? pushTime = null)
        {
            // A null or bad security returns an empty response without any request; refer is
            // passed on as given, possibly null, because no default is applied here.
            if (Security.IsNullOrBad(security)) return new DataResponseV2();
            pushTime = pushTime == null ? DateTime.Now : pushTime;
            // The expression is built from six parts in fixed order: head fields, data fields, the
            // formatted market and code, the one-day-back time and an extra part, all combined by
            // JoinAll.
            var headFields = StringTable.CachedString1094();
            var dataFields = StringTable.CachedString1093();
            var market = string.Format(StringTable.GetString437(), security.Market);
            var code = string.Format(StringTable.GetString793(), security.Code);
            // The time value is Unix seconds minus 86400, one day back; for example 1,000,000
            // seconds now gives 913,600. DateTime.UtcNow is used, so the epoch offset does not
            // depend on the local zone.
            var time = string.Format(StringTable.CachedString1096(), (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds - 86400d);
            var extra = StringTable.CachedString1095();
            var fieldsExpress = JoinAll(new string[] { headFields, dataFields, market, code, time, extra });
            //请求数据
            var statisticTraceInfo = NewStatisticInfo(fieldsExpress, refer, pushTime, StringTable.Text64());
            var res = await dataCenter.RequestDataV2Async(fieldsExpress, statisticTraceInfo);
            return res;
        }

        /// <summary>
        /// 查询专家评级数据
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="security">证券信息</param>
        /// <param name="refer">调用方</param>
        /// <param name="pushTime"></param>
        /// <returns></returns>
        public static async Task<DataResponseV2> RequestPowerAppraiseData(this DataCenter dataCenter, Security security, string refer = null, DateTime? pushTime = null)
        {
            // Here the push time is defaulted before the security check; the result is the same,
            // since a bad security returns before the push time is used.
            pushTime = pushTime == null ? DateTime.Now : pushTime;
            if (Security.IsNullOrBad(security)) return new DataResponseV2();
            // Five parts in fixed order: appraisal fields, market, code, an expert part and an
            // aggregate part; unlike RequestPreviousDayData there is no time part.
            var appraiseFields = StringTable.CachedString1098();
            var market = string.Format(StringTable.GetString437(), security.Market);
            var code = string.Format(StringTable.GetString793(), security.Code);
            var expert = StringTable.CachedString1097();
            var aggregate = StringTable.CachedString1100();
            var fieldsExpress = JoinAll(new string[] { appraiseFields, market, code, expert, aggregate });
            //请求数据
            var statisticTraceInfo = NewStatisticInfo(fieldsExpress, refer, pushTime, StringTable.Text64());
            var res = await dataCenter.RequestDataV2Async(fieldsExpress, statisticTraceInfo);
            return res;
        }

        /// <summary>
        /// 查询终值估算
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="security">证券信息</param>
        /// <param name="refer">调用方</param>
        /// <param name="pushTime"></param>
        /// <returns></returns>
        public static async Task<DataResponseV2> RequestPowerGrowthExpectData(this DataCenter dataCenter, Security security, string refer = null, DateTime? pushTime = null)
        {
            // Same flow as the other single-security queries, with the shortest expression: only
            // the fields and the formatted market and code.
            if (Security.IsNullOrBad(security)) return new DataResponseV2();
            pushTime = pushTime == null ? DateTime.Now : pushTime;
            var appraiseFields = StringTable.CachedString1101();
            var market = string.Format(StringTable.GetString437(), security.Market);
            var code = string.Format(StringTable.GetString793(), security.Code);

            var fieldsExpress = JoinAll(new string[] { appraiseFields, market, code });
            //请求数据
            var statisticTraceInfo = NewStatisticInfo(fieldsExpress, refer, pushTime, StringTable.Text64());
            var res = await dataCenter.RequestDataV2Async(fieldsExpress, statisticTraceInfo);
            return res;
        }

        /// <summary>
        /// The grouped V1 realtime request of RealtimeQuoteV1Dispatcher: the batch id is the given Guid and
        /// the begin time the request's send time; trace tag and request id are those RequestData sends.
        /// </summary>
        internal static Task<IEnumerable<DataResponseV1>> RequestRealtimeV1(this DataCenter dataCenter, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, Guid batchId, DateTime? begintime)
            => RequestGroupedRealtimeV1(dataCenter, securities, fields, StringTable.Text379(), StringTable.Text62(), begintime, batchId.ToString());
        /// <summary>
        /// 按市场和字段分组请求实时行情
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="securities"></param>
        /// <param name="quoteFields"></param>
        /// <param name="traceTag"></param>
        /// <param name="requestId"></param>
        /// <param name="requestTime"></param>
        /// <param name="batchId"></param>
        /// <returns></returns>
        internal static async Task<IEnumerable<DataResponseV1>> RequestGroupedRealtimeV1(this DataCenter dataCenter, IEnumerable<Security> securities, IEnumerable<QuoteField> quoteFields, string traceTag, string requestId, DateTime? requestTime, string batchId)
        {
            // The list starts empty and is returned as is on every early exit, so callers never
            // get null.
            var responses = new List<DataResponseV1>();
            requestTime = requestTime == null ? DateTime.Now : requestTime;
            // The same guards as in RequestData repeat here, including the empty-sequence case,
            // because RequestRealtimeV1 reaches this method directly without them.
            if (securities == null || quoteFields == null) return responses;
            if (securities.All(s => Security.IsNullOrBad(s)) || quoteFields.All(f => DataCenter.Availables.ContainsKey(f.Name)))
            {
                return responses;
            }
            // JoinEnumerable yields keyed groups of securities; each Key is passed to
            // RequestMarketDataV1Async together with that group's Value.
            var securitiesByMarket = JoinEnumerable(securities);
            var quoteFieldList = quoteFields.ToList();
            // The field list is copied before the extra fields from ResetSpeicalClaculatorIdsV1,
            // which also sees the securities, and from ResetClaculatorIdsV1 are appended, so the
            // caller's sequence stays unchanged.
            quoteFieldList.AddRange(ResetSpeicalClaculatorIdsV1(securities, quoteFieldList));
            quoteFieldList.AddRange(ResetClaculatorIdsV1(quoteFieldList, false));
            // Fields are split by whether their name is a key of DataCenter.Availables. Except
            // drops duplicates in the remaining group and Distinct below drops them in the
            // calculated one. Both queries are lazy, but the list is not changed after this point.
            var calculatedFields = quoteFieldList.Where(f => DataCenter.Availables.ContainsKey(f.Name));
            var remainingFields = quoteFieldList.Except(calculatedFields);
            var fieldGroups = new List<IEnumerable<QuoteField>>() { calculatedFields, remainingFields };
            // An empty batch id gets a fresh Guid, so all requests of this call share one batch id
            // either way.
            batchId = string.IsNullOrEmpty(batchId) ? Guid.NewGuid().ToString() : batchId;
            var tasks = new List<Task<DataResponseV1>>();
            // One packet is built here, and the same instance goes to every request: channel,
            // timestamp and deadline are zero, the trace tag is the symbol, and the bid and ask
            // arrays have four slots each.
            var requestPacket = new BookQuery();
            requestPacket.SetChannel((ushort)0);
            requestPacket.SetTimestamp(0L);
            requestPacket.SetDeadline(0L);
            requestPacket.SetSymbol(traceTag);
            requestPacket.BidLevels = new Priority[4];
            requestPacket.AskLevels = new Priority[4];
            // There are at most two requests per key group. For example, two key groups with both
            // calculated and other fields give four requests, while fields all outside Availables
            // give two, since empty field groups are skipped.
            foreach (var marketGroup in securitiesByMarket)
            {
                foreach (var fieldGroup in fieldGroups)
                {
                    if (fieldGroup == null || !(fieldGroup.Count() > 0)) continue;
                    tasks.Add(RequestMarketDataV1Async(dataCenter, marketGroup.Key, marketGroup.Value, fieldGroup.Distinct(), requestPacket, requestId, requestTime, batchId));
                }
            }
            // Results keep task order, key group first and the calculated group before the
            // remaining one; a faulted request makes the whole await throw.
            var results = await Task.WhenAll(tasks.ToArray());
            responses.AddRange(results);
            return responses;
        }

    }
}
