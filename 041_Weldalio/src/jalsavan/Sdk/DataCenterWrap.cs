using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The static form of the running DataCenter's quote requests (Weldalio.Sdk.NewProtocol.DataCenter,
    /// 121's DataCenterExtension): each member hands its arguments on to the request of the same name.
    /// Subscriptions are awaited by their callers, so they are made off the calling thread. Request ids
    /// come as uint, as the callers write them.
    /// </summary>
    public static class DataCenterWrap
    {
        private static DataCenter Center => Weldalio.Sdk.NewProtocol.DataCenter;

        public static Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(Security security, IEnumerable<QuoteField> fields)
            => Center.RequestRealtimeV2(security, fields);

        public static Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(IEnumerable<Security> securities, IEnumerable<QuoteField> fields)
            => Center.RequestRealtimeV2(securities, fields);

        public static Task<DataResponseV2> RequestRealtimeV2(uint id, Market market, IEnumerable<Code> codes, IEnumerable<QuoteField> fields)
            => Center.RequestRealtimeV2((int)id, market, codes, fields);

        public static Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(uint id, IEnumerable<Security> securities, IEnumerable<QuoteField> fields)
            => Center.RequestRealtimeV2((int)id, securities, fields);

        public static Task<DataPushJob> SubscribeRealtimeV2(Security security, IEnumerable<QuoteField> fields)
            => Task.Run(() => Center.SubscribeRealtimeV2(security, fields));

        public static Task<IEnumerable<DataPushJob>> SubscribeRealtimeV2(IEnumerable<Security> securities, IEnumerable<QuoteField> fields)
            => Task.Run(() => Center.SubscribeRealtimeV2(securities, fields));

        public static Task<DataPushJob> SubscribeTrendV2(string name, Security security, ICollection<QuoteField> fields)
            => Task.Run(() => Center.SubscribeTrendV2(name, security, fields));

        public static Task<DataPushJob> SubscribeTradeHistoryV2(Security security, IEnumerable<QuoteField> fields)
            => Task.Run(() => Center.SubscribeTradeHistoryV2(security, fields));

        public static Task<DataResponseV2> RequestFuzzySecurityV2(IEnumerable<string> codes)
            => Center.RequestFuzzySecurityV2(codes);

        public static Task<IEnumerable<DataResponseV2>> RequestCandleV2(Security security, Period period, long count, string endTime, IEnumerable<QuoteField> fields, RightArgs rightsArgs)
            => Center.RequestCandleV2(security, period, count, endTime, fields, rightsArgs);

        public static Task<IEnumerable<DataResponseV2>> RequestCandleV2(Security security, Period period, string startTime, string endTime, IEnumerable<QuoteField> fields, RightArgs rightsArgs)
            => Center.RequestCandleV2(security, period, startTime, endTime, fields, rightsArgs);

        public static Task<IEnumerable<DataResponseV2>> RequestCandleV2(Security security, uint period, long count, long endTime, IEnumerable<QuoteField> fields, string right, string rightsOpt)
            => Center.RequestCandleV2(security, period, count, endTime, fields, right, rightsOpt);

        public static Task<DataResponseV2> RequestTrendV2(uint id, Security security, string date, IEnumerable<QuoteField> fields, bool isAutoAddBaseId)
            => Center.RequestTrendV2((int)id, security, date, fields, isAutoAddBaseId);

        public static Task<IEnumerable<DataResponseV2>> RequestTrendV2(Security security, string date, IEnumerable<QuoteField> fields)
            => Center.RequestTrendV2(security, date, fields);

        public static Task<IEnumerable<DataResponseV2>> RequestSortedSecuritiesV2(IEnumerable<Security> securities, SortArgs sortArgs)
            => Center.RequestSortedSecuritiesV2(securities, sortArgs);

        public static Task<DataResponseV2> RequestSortedSecuritiesV2(IEnumerable<Security> securities, int begin, int count, QuoteField sortField, SortOrder sortOrder)
            => Center.RequestSortedSecuritiesV2(securities, begin, count, sortField, sortOrder);

        public static Task<DataResponseV2> RequestSortedCollectionV2(int blockId, SortArgs sortArgs)
            => Center.RequestSortedCollectionV2(blockId, sortArgs);

        public static Task<DataResponseV2> RequestMarketSecurityListV2(Market market, int begin, int count, Field sortField, SortOrder sortOrder)
            => Center.RequestMarketSecurityListV2(market, begin, count, sortField, sortOrder);

        public static Task<DataResponseV2> RequestMarketsSecurityListV2Async(IEnumerable<Market> markets, int begin, int count, Field sortField, SortOrder sortOrder)
            => Center.RequestMarketsSecurityListV2Async(markets, begin, count, sortField, sortOrder);

        public static Task<DataResponseV2> RequestTodayTimeInfoV2(Security security)
            => Center.RequestTodayTimeInfoV2(security);

        public static Task<DataResponseV2> RequestQuerySecuritiesV2(string queryKey)
            => Center.RequestQuerySecuritiesV2(queryKey);

        public static Task<DataResponseV2> RequestQuerySecuritiesWithMarketV2(string queryKey, string needMarket)
            => Center.RequestQuerySecuritiesWithMarketV2(queryKey, needMarket);

        public static Task<IEnumerable<DataResponseV2>> RequestOptionArg(IEnumerable<Security> securities, IEnumerable<QuoteField> fields)
            => Center.RequestOptionArg(securities, fields);

        public static Task<DataResponseV2> RequestTradeHistoryV2(Security security, int endTime, int count, ICollection<QuoteField> fields)
            => Center.RequestTradeHistoryV2(security, endTime, count, fields);

        public static Task<DataResponseV2> RequestRelatedSecuritiesV2(Security security, int begin, int count, QuoteField sortField, SortOrder sortOrder)
            => Center.RequestRelatedSecuritiesV2(security, begin, count, sortField, sortOrder);

        public static Task<DataResponseV2> RequestBelongIndustryNameV2(IEnumerable<Security> securities)
            => Center.RequestBelongIndustryNameV2(securities);

        public static Task<IEnumerable<DataResponseV2>> RequestWencaiRealtime(IEnumerable<Security> securities, IEnumerable<string> fields, IEnumerable<string> indexs, IEnumerable<string> timespan)
            => Center.RequestWencaiRealtime(securities, fields, indexs, timespan);
    }
}
