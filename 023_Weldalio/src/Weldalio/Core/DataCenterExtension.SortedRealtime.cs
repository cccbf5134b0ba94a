/*
 * Builds text query requests for sorted and realtime market data and sends them through the
 * DataCenter V2 and V3 async request methods, each with an HqStatisticTraceInfo record. Securities
 * are filtered and grouped by market before their codes are written into clauses. The SortArgs
 * overload picks a request path from the type of the sort field. The multi-item overloads start
 * one request per code or market group and await them all together. Every public method replaces a
 * null requestCreateTime with the current local time, so the trace record always carries a
 * creation time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Text;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
    public static partial class DataCenterExtension
    {

        /// <summary>
        /// 带缓存的历史强弱行情数据请求
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="securities"></param>
        /// <param name="begin"></param>
        /// <param name="count"></param>
        /// <param name="sortField"></param>
        /// <param name="sortOrder"></param>
        /// <param name="subheader"></param>
        /// <param name="requestCreateTime"></param>
        /// <returns></returns>
        public static async Task<DataResponseV2> RequestSortedSecuritiesV2(this DataCenter dataCenter, IEnumerable<Security> securities, int begin, int count, QuoteField sortField, SortOrder sortOrder,
            string subheader,
            DateTime? requestCreateTime)
        {
            // This runs before any early return, so the time passed to the trace record reflects
            // when the call began rather than when the string was built.
            requestCreateTime = requestCreateTime ?? DateTime.Now;
            var header = StringTable.GetString782();
            // Securities whose market fails IsGood are dropped, and the rest become a map from
            // market to codes; for example A1 and A2 in market M plus B1 in market N give {M: [A1,
            // A2], N: [B1]}. Duplicate codes are kept as they are.
            var marketCodeDic = securities.Where((x) => x.Market.IsGood()).GroupBy((x) => x.Market).ToDictionary((x) => x.Key, (x) => x.Select((z) => z.Code));
            // An empty input, or one where every market was rejected, returns an empty response
            // without contacting the data center.
            if (marketCodeDic.Count == 0)
            {
                return new DataResponseV2();
            }

            // Each market group becomes one segment: the market key, a fixed prefix, the group's
            // codes joined by a separator, and a fixed suffix. The segments are then joined with a
            // second separator.
            var marketCodes = string.Join(StringTable.GetString587(), marketCodeDic.Select((x) => x.Key + Check.ss("Aru5mmQJ2kHD7UhD4R") + string.Join(Check.ss("3Js3w5jGdEsww93NhrXSpg__"), x.Value) + Check.ss("C7YdvLRjEdUCVkTzHyfChgTPoYZh")));
            var query = StringTable.CachedString1122() + marketCodes;
            // The begin offset, count and sort field id are each formatted into their own clause.
            var beginPart = string.Format(StringTable.GetString785(), begin);
            var countPart = string.Format(StringTable.GetString786(), count);
            var returnFields = string.Format(StringTable.GetString787(), sortField.FieldID);
            // Only SortOrder.Desc selects the first string; every other order value selects the
            // second.
            var orderPart = StringTable.GetString788() + (SortOrder.Desc == sortOrder ? StringTable.GetString695() : StringTable.GetString543());

            var requestString = string.Empty;
            // The condition is true when sortField is found in NczjFields, and only then is the
            // extra key/value pair appended.
            if (!(NczjFields.IndexOf(sortField) < 0))
            {
                var extraPart = JoinPair(StringTable.GetString702(), StringTable.GetString792());
                // The parts are joined in a fixed order, so header and query always come before
                // the paging, field and order clauses.
                requestString = JoinAll(new[] { header, query, beginPart, countPart, returnFields, orderPart, extraPart });
            }
            else
            {
                requestString = JoinAll(new[] { header, query, beginPart, countPart, returnFields, orderPart });
            }

            var statisticInfo = new HqStatisticTraceInfo(requestString, subheader, requestCreateTime, StringTable.Text64());
            // The data center's response is returned unchanged, and no caching happens in this
            // method.
            return await dataCenter.RequestDataV2Async(requestString, statisticInfo);
        }

        /// <summary>
        /// 历史查询带缓存行情数据请求
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="securities"></param>
        /// <param name="sortArgs"></param>
        /// <param name="subheader"></param>
        /// <param name="requestCreateTime"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<DataResponseV2>> RequestSortedSecuritiesV2(this DataCenter dataCenter, IEnumerable<Security> securities, SortArgs sortArgs, string subheader,
            DateTime? requestCreateTime)
        {
            requestCreateTime = requestCreateTime ?? DateTime.Now;
            // Wencai fields take a path that can return several responses. The industry field and
            // every other sort field each produce a single response.
            if (sortArgs.sort_by is IwencaiField)
            {
                return await RequestWencaiSortedSecuritiesV2(dataCenter, securities, sortArgs, subheader, requestCreateTime);
            }
            else if (sortArgs.sort_by.Equals(QuoteFields.industry))
            {
                var temp = await RequestIndustrySortedSecuritiesV2(dataCenter, securities, sortArgs, subheader, requestCreateTime);
                // The single response is wrapped in a one-element list so that every branch
                // returns the same enumerable type.
                return new List<DataResponseV2> { temp };
            }
            else
            {
                // The remaining case converts sort_by with "as QuoteField" and passes the SortArgs
                // paging and order values on to the string-building overload above.
                var temp = await RequestSortedSecuritiesV2(dataCenter, securities, sortArgs.begin, sortArgs.count, sortArgs.sort_by as QuoteField, sortArgs.order, subheader, requestCreateTime);
                return new List<DataResponseV2> { temp };
            }
        }

        /// <summary>
        /// 带缓存的历史+实时行情数据请求
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="market"></param>
        /// <param name="codes"></param>
        /// <param name="fields"></param>
        /// <param name="subheader"></param>
        /// <param name="requestCreateTime"></param>
        /// <returns></returns>
        public static async Task<DataResponseV3> RequestSelectRealtimeV3(this DataCenter dataCenter, Market market, IEnumerable<Code> codes, IEnumerable<Field> fields, string subheader,
            DateTime? requestCreateTime)
        {
            requestCreateTime = requestCreateTime ?? DateTime.Now;
            // A bad or null market, or an empty code sequence, returns an empty DataResponseV3 and
            // sends no request.
            if (market.IsNullOrBad() || !codes.Any())
            {
                return new DataResponseV3();
            }

            // 查询方法和字符串
            var selectMethod = StringTable.CachedString1123();
            var sqlField = StringTable.CachedString1124();
            // The market value is formatted into the code expression, and again at the realtime
            // clause together with the codes.
            var codeExpression = String.Format(StringTable.GetString437(), market);
            var realtimeMethodAndField = StringTable.CachedString1110();
            var separator = StringTable.CachedString1114();
            // Only each field's FieldID goes into the request, joined by the same separator used
            // between codes.
            var fieldArray = JoinFields(StringTable.GetString439(), fields.Select((a) => a.FieldID), StringTable.Text345());
            var realtimeFields = String.Format(StringTable.GetString449(), market, String.Join(StringTable.Text345(), codes));
            var endWithAmount = StringTable.CachedString1115();

            // Eight parts are joined in a fixed order: the select method and SQL field, the code
            // expression, the realtime method, a separator, the field array, the realtime codes,
            // and the closing part.
            var requestString = JoinWithSeparator(new[] { selectMethod, sqlField, codeExpression, realtimeMethodAndField, separator, fieldArray, realtimeFields, endWithAmount });
            var statisticInfo = new HqStatisticTraceInfo(requestString, subheader, requestCreateTime, StringTable.Text64());
            return await dataCenter.RequestDataV3Async(requestString, statisticInfo);
        }

        /// <summary>
        /// 带缓存的历史+实时行情数据请求
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="codes"></param>
        /// <param name="source"></param>
        /// <param name="field"></param>
        /// <param name="requestCreateTime"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<DataResponseV3>> RequestSelectRealtimeV3(this DataCenter dataCenter, IEnumerable<string> codes, string source, string field,
            DateTime? requestCreateTime)
        {
            requestCreateTime = requestCreateTime ?? DateTime.Now;
            var tasks = new List<Task<DataResponseV3>>();
            // Every task is created before any is awaited, so the per-code requests run
            // concurrently, and all of them share source, field and creation time.
            foreach (var code in codes)
            {
                tasks.Add(RequestSelectRealtimeV3(dataCenter, source, code, field, requestCreateTime));
            }
            // Task.WhenAll returns results in the order of codes. If any request fails, awaiting
            // it rethrows, and an empty codes sequence yields an empty array.
            return await Task.WhenAll(tasks);
        }


        /// <summary>
        /// 获取统计行情数据
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="securities"></param>
        /// <param name="fields"></param>
        /// <param name="subheader"></param>
        /// <param name="requestCreateTime"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<DataResponseV3>> RequestStatscalcRealtimeV3(this DataCenter dataCenter, IEnumerable<Security> securities, IEnumerable<Field> fields, string subheader,
            DateTime? requestCreateTime)
        {
            requestCreateTime = requestCreateTime ?? DateTime.Now;
            var marketCodeDic = GroupByMarket(securities);
            var tasks = new List<Task<DataResponseV3>>();
            // One request is started per market group, and each is given only that group's codes.
            foreach (var pair in marketCodeDic)
            {
                tasks.Add(RequestStatscalcRealtimeV3(dataCenter, pair.Key, pair.Value.Select((x) => x.Code), fields, subheader, requestCreateTime));
            }
            // The results follow the enumeration order of the market groups.
            return await Task.WhenAll(tasks.ToArray());
        }

        /// <summary>
        /// 带缓存的排序行情数据请求
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="codes"></param>
        /// <param name="tags"></param>
        /// <param name="sortArgs"></param>
        /// <param name="orders"></param>
        /// <param name="subheader"></param>
        /// <param name="requestCreateTime"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<DataResponseV3>> RequestSortedDataV3(this DataCenter dataCenter, IEnumerable<string> codes, IEnumerable<string> tags, SortArgs sortArgs, List<string> orders, string subheader,
            DateTime? requestCreateTime)
        {
            var responses = new List<DataResponseV3>();
            requestCreateTime = requestCreateTime ?? DateTime.Now;
            var header = StringTable.CachedString1125();
            var codeClause = StringTable.Text64();
            var tagClause = StringTable.Text64();
            var orderClause = StringTable.Text64();
            // Each code is followed by a separator, including the last one, so codes "a" and "b"
            // give "a" + sep + "b" + sep. The tag and order loops below follow the same rule.
            foreach (var code in codes)
            {
                codeClause = string.Concat(codeClause, code, StringTable.Text345());
            }
            foreach (var tag in tags)
            {
                // Tags use a different separator from the one used for codes and orders.
                tagClause = string.Concat(tagClause, tag, StringTable.GetString587());
            }
            foreach (var order in orders)
            {
                orderClause = string.Concat(orderClause, order, StringTable.Text345());
            }

            var codeSection = string.Concat(StringTable.GetString810(), codeClause);
            var tagSection = string.Concat(StringTable.GetString438(), tagClause);
            // The sort field's FieldID is written into two clauses, one naming the sort field and
            // one naming the sort key.
            var sortField = string.Format(StringTable.CachedString1126(), sortArgs.sort_by.FieldID);
            var sortKey = string.Format(StringTable.CachedString1127(), sortArgs.sort_by.FieldID);
            var orderSection = string.Concat(StringTable.CachedString1128(), SortOrder.Desc == sortArgs.order ? StringTable.GetString695() : StringTable.GetString543());
            var beginSection = string.Format(StringTable.GetString785(), sortArgs.begin);
            var countSection = string.Format(StringTable.GetString786(), sortArgs.count);
            var separator = StringTable.CachedString1124();
            var orderGroup = string.Concat(StringTable.GetString790(), orderClause);
            var footerSection = StringTable.CachedString1114();
            var tailSection = StringTable.CachedString1110();
            var endSection = StringTable.CachedString1115();

            // Thirteen parts are joined in a fixed order, with the separator part placed after the
            // order group and before the closing sections.
            var query = JoinWithSeparator(new[] { header, codeSection, tagSection, sortField, sortKey, orderSection, beginSection, countSection, orderGroup, separator, footerSection, tailSection, endSection });
            var statisticInfo = new HqStatisticTraceInfo(query, subheader, requestCreateTime, StringTable.Text64());
            var response = await dataCenter.RequestDataV3Async(query, statisticInfo);
            // Only one query is sent, so the returned list always holds exactly one response,
            // however many codes or tags were given.
            responses.Add(response);
            return responses;
        }
    }
}
