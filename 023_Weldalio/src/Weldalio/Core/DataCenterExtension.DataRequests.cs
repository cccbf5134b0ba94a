/*
 * Builds request payloads from cached string-table pieces and sends them through DataCenter's V1,
 * V2 and V3 request methods, passing trace info made by CreateTraceInfo along with each request.
 * The ordering request is more involved. It splits the markets into per-market security groups and
 * sends one sorted, paged query per group in parallel. It then merges the good responses by
 * re-sorting, sums their reported counts and pages the merged securities locally. Most senders
 * default a missing requestTime to the local current time before building trace info.
 */
using Weldalio.Core.DataModel;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using App.Text;
using DataProtocolHandlers;
using Weldalio.New.Internals;

namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {
        /// <summary>
        /// 为了排序功能
        /// </summary>
        internal static async Task<IEnumerable<IResponse>> RequestDataForOrderAsync(this DataCenter dataCenter, IEnumerable<Market> markets, ISortQuoteParmeters sortQuoteParameter)
        {
            // With no markets, no request is sent and an empty result list comes back.
            if (markets == null || !markets.Any())
                return new List<DataOrderResponseV1>();

            List<Task<DataResponseV1>> financeOrders = new List<Task<DataResponseV1>>();

            var financeSecuritys = GroupSecuritiesByMarket(dataCenter, markets);
            // With one market group the server does the paging. With several, each group is asked
            // from offset 0 for SortBegin+SortCount rows, because the global page may come from
            // any market. For example, SortBegin 20 and SortCount 10 give each group offset 0 and
            // limit 30, and the merged rows are later cut with skip 20, take 10.
            var isSingleMarket = financeSecuritys.Count == 1;
            var sortBegin = isSingleMarket ? sortQuoteParameter.SortBegin : 0;
            var sortCount = isSingleMarket ? sortQuoteParameter.SortCount : sortQuoteParameter.SortBegin + sortQuoteParameter.SortCount;
            foreach(var singleMarketSecuritys in financeSecuritys)
            {
                // Each market group gets its own query object, all with the same offset, limit,
                // direction and sort field.
                QuoteQuery desionAdapter = new QuoteQuery();
                desionAdapter.SetOffset(sortBegin);
                desionAdapter.SetLimit(sortCount);
                desionAdapter.SetOrder(sortQuoteParameter.SortDirect);
                desionAdapter.SetSortType(OrderSortType.Sort);
                desionAdapter.SetTotal(sortQuoteParameter.SortField.FieldID);

                financeOrders.Add(RequestOptionArg(dataCenter, singleMarketSecuritys, desionAdapter, StringTable.Text62(), null, StringTable.Text64()));
            }
            // Responses are awaited together and keep the order of the market groups.
            var responseList = (await Task.WhenAll(financeOrders)).ToList();

            IEnumerable<Dictionary<QuoteField, Object>> reversedDatasResultList = null;//最终合并的结果
            int total = 0;
            int count = 0;
            for (int i = 0; i < responseList.Count; i++)
            {
                // Bad responses are skipped, so they add neither rows nor count to the result.
                if (responseList[i].IsBad)
                    continue;
                if (reversedDatasResultList == null)
                {                    
                    reversedDatasResultList = responseList[i].AsListDictionary();                   
                }
                else
                {
                    var tempResult = responseList[i].AsListDictionary();

                    // The new rows are followed by the rows merged so far, and the whole list is
                    // re-sorted. Each pass therefore keeps the accumulated result in sort order.
                    tempResult.AddRange(reversedDatasResultList);

                    reversedDatasResultList = SortMergedResults(tempResult, sortQuoteParameter);

                    tempResult = null;
                }

                // The count is added only when the response carries that field and it parses as an
                // int. Otherwise the total silently leaves this market out.
                if (responseList[i].BuildFieldDictionary().TryGetValue(StringTable.CachedString1082(), out FieldValue countField) && countField.TryValueAsInt32(out count))
                {
                    total += count;
                }
            }

            IEnumerable<Security> securitiesResult = new List<Security>();
            if (reversedDatasResultList != null)
            {
                var allSecurities = reversedDatasResultList.Select(row => SecurityOfRow(row));
                // For several markets, 3 groups returning 30 rows each give 90 merged rows, and
                // skipping SortBegin 20 with SortCount 10 keeps rows 21 to 30. If SortCount is 0
                // or less, all rows after the skip are kept, here 70.
                var skipCount = isSingleMarket ? 0 : sortQuoteParameter.SortBegin;
                var realSortCount = allSecurities.Count() - skipCount;
                if (sortQuoteParameter.SortCount > 0)
                    realSortCount = sortQuoteParameter.SortCount;
                securitiesResult = allSecurities.Skip(skipCount).Take(realSortCount);
            }

            // The result is always a single-element list, even when every response was bad, in
            // which case Securities is empty and Total is 0.
            return new List<DataOrderResponseV1>() { new DataOrderResponseV1{ Securities = securitiesResult, Total = total } };
        }

        public static async Task<DataResponseV3> RequestDataV3WithKeyAsync(this DataCenter dataCenter, bool useFullKey, string suffixKey, string symbol, DateTime? requestTime = null)
        {
            requestTime = requestTime ?? DateTime.Now;
            var baseKey = StringTable.CachedString1083();
            // With useFullKey the payload has three parts: the base key, a full market key and the
            // suffix-based time key. Otherwise it has only the base key and a shorter market key.
            var marketKey = useFullKey ? StringTable.CachedString1085() : StringTable.CachedString1084();
            var timeKey = StringTable.CachedString1086() + suffixKey;
            string payload;
            if (useFullKey)
                payload = JoinWithSeparator(new[] { baseKey, marketKey, timeKey });
            else
                payload = JoinWithSeparator(new[] { baseKey, marketKey });

            var traceInfo = CreateTraceInfo(payload, symbol, requestTime, StringTable.Text64());
            return await dataCenter.RequestDataV3Async(payload, traceInfo);
        }

        public static async Task<DataResponseV2> RequestSecurityDataV2Async(this DataCenter dataCenter, Security target, IEnumerable<QuoteField> fields, string token, DateTime? requestTime = null)
        {
            // A null or bad security returns an empty response and no request is sent.
            if (Security.IsNullOrBad(target))
                return new DataResponseV2();

            requestTime = requestTime ?? DateTime.Now;
            var keyPrefix = StringTable.CachedString1087();
            var marketPart = string.Format(StringTable.GetString437(), target.Market);
            var codePart = string.Format(StringTable.GetString793(), target.Code);
            // Field names, not field ids, are listed in this V2 payload.
            var fieldsPart = JoinFieldList(StringTable.GetString439(), fields.Select(field => field.Name), StringTable.Text345());
            var payload = JoinAll(new[] { keyPrefix, marketPart, codePart, fieldsPart });

            var traceInfo = CreateTraceInfo(payload, token, requestTime, StringTable.Text64());
            return await dataCenter.RequestDataV2Async(payload, traceInfo);
        }

        public static async Task<DataResponseV2> RequestDataV2BySuffixAsync(this DataCenter dataCenter, string suffix, string token, DateTime? requestTime = null)
        {
            var prefix = StringTable.CachedString1088();
            requestTime = requestTime ?? DateTime.Now;
            // The payload is just the prefix plus the suffix key, and the token is used only for
            // the trace info.
            var timeKey = StringTable.CachedString1089() + suffix;
            var payload = JoinAll(new[] { prefix, timeKey });

            var traceInfo = CreateTraceInfo(payload, token, requestTime, StringTable.Text64());
            return await dataCenter.RequestDataV2Async(payload, traceInfo);
        }

        public static async Task<DataResponseV2> RequestDataV2ByCodeAsync(this DataCenter dataCenter, string suffix, string token, string market, DateTime? requestTime = null)
        {
            requestTime = requestTime ?? DateTime.Now;
            var prefix = StringTable.CachedString1088();
            var timeKey = StringTable.CachedString1089() + suffix;
            // Here token goes into the payload as the code key, while market is what reaches the
            // trace info.
            var codeKey = StringTable.CachedString1090() + token;
            var payload = JoinAll(new[] { prefix, timeKey, codeKey });

            var traceInfo = CreateTraceInfo(payload, market, requestTime, StringTable.Text64());
            return await dataCenter.RequestDataV2Async(payload, traceInfo);
        }

        public static async Task<string> HttpGetQuoteStringAsync(this DataCenter dataCenter, string path)
        {
            // The URL is a fixed cached prefix followed by the given path, fetched as a string by
            // the global HTTP helper.
            var url = StringTable.CachedString1091() + path;
            return await Globals.HttpGetStringAsync(url, false);
        }

        public static async Task<DataResponseV1> RequestMarketDataV1Async(this DataCenter dataCenter, Market market, IEnumerable<Security> securities, IEnumerable<QuoteField> fields, BookQuery query, string token, DateTime? requestTime, string key)
        {
            // Empty securities or fields return an empty response without a request. Null
            // arguments are not guarded and would throw at Any().
            if (!securities.Any() || !fields.Any())
                return new DataResponseV1();

            requestTime = requestTime ?? DateTime.Now;
            // The next instance id is truncated to short and shifted into the upper 16 bits before
            // UTID_REALID. The same id is written into the payload and, cast to uint, into the
            // request head.
            int requestId = UltiDataConsts.UTID_REALID((short)InstanceIDProvider.GetNext() << 16);
            var idPart = string.Format(StringTable.GetString447(), requestId);
            // The market id is followed by the security codes, joined with the same separator used
            // for the field list and wrapped between two fixed strings.
            var codesPart = market.OldIdOrNewMarket + StringTable.GetString463() + string.Join(StringTable.Text345(), securities.Select(security => security.Code.ToString())) + StringTable.GetString464();
            var signature = JoinPair(StringTable.GetString589(), codesPart);
            var fieldsPart = JoinFieldList(StringTable.GetString692(), fields.Select(field => field.FieldID.ToString()), StringTable.Text345());
            var tokenPart = JoinPair(StringTable.CachedString1081(), token);
            // The query's own parameters are appended after the four fixed parts, in the order
            // BuildParameters returns them.
            var parts = new List<string> { idPart, signature, fieldsPart, tokenPart }.Concat(query.BuildParameters());
            var payload = JoinWithSeparator(parts.ToArray());
            // Besides the request id, the head carries fixed values and the channel chosen by the
            // query.
            var head = new UltiDataHead((uint)requestId, 9, 1, 0u, query.GetChannel());

            var traceInfo = CreateTraceInfo(payload, token, requestTime, StringTable.Text64());
            return await dataCenter.RequestDataV1Async(payload, head, traceInfo);
        }
    }
}
