/*
 * Public quote-request entry points on DataCenter. The batch overload validates its input and
 * gathers request groups from ResetSpeicalClaculatorIds, ResetClaculatorIds and
 * AdjustClaculatorId. It runs one market-splitting request per group in parallel and flattens the
 * results. The market-splitting overload groups securities with DictByMarket and sends one
 * internal request per market, also in parallel. Sorting, block-name and news-title requests build
 * their own parameter strings and send them directly, each tagged with trace info from
 * GetStatisticInfo.
 */
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Text;

namespace Weldalio.Core
{
    /// <summary>
    /// 行情相关扩展方法
    /// </summary>
    public static partial class DataCenterExtension
    {
        /// <summary>
        /// 【统一接口】请求单个品种的行情V2
        /// 品种无效的时候，返回空列表
        /// </summary>
        public static async Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(
            this DataCenter data_center,
            Security security,
            IEnumerable<QuoteField> quoteFields,
            string functionId,
            DateTime? operationTime = null)
        {
            // An invalid security gives an empty list, not null.
            if (Security.IsNullOrBad(security))
            {
                return new List<DataResponseV2>();
            }

            var list = new List<Security> { security };
            // The call goes through the batch overload with runtime_id left at its default.
            return await data_center.RequestRealtimeV2(list, quoteFields, functionId, operationTime);
        }

        /// <summary>
        /// 【批量接口】请求V2，按请求类型拆分后并行查询，合并全部结果
        /// </summary>
        public static async Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(
            this DataCenter data_center,
            IEnumerable<Security> securities,
            IEnumerable<QuoteField> quoteFields,
            string functionid,
            DateTime? operation_time = null,
            string runtime_id = Dict.F479)
        {
            // This list is returned on every early exit, so callers get an empty sequence rather
            // than null.
            var responses = new List<DataResponseV2>();
            var time = operation_time ?? DateTime.Now;

            // The null checks must come before All, because All throws on a null source.
            if (securities == null || quoteFields == null)
            {
                return responses;
            }

            // Input is rejected only when every security or every field is bad; a mix of good and
            // bad entries is passed on to the grouping helpers.
            if (securities.All(c => Security.IsNullOrBad(c)) || quoteFields.All(c => QuoteField.IsNullOrBad(c)))
            {
                return responses;
            }

            //根据成交量等自增字段是否在初期的字段个数进行查询
            var quote_fields = quoteFields.ToList();
            // Groups are added in a fixed order: special ids, then reset ids, then adjusted ids.
            // Each group carries its own request id and field list, and may carry its own
            // securities.
            var request_list = new List<QuoteFieldRequestInfo>();
            request_list.AddRange(ResetSpeicalClaculatorIds(securities, quote_fields));
            request_list.AddRange(ResetClaculatorIds(input_field_ids: quote_fields, warmup: false));

            //使用分布式predictor要对临界情况做特殊处理
            request_list.AddRange(AdjustClaculatorId(securities, quote_fields));

            // An empty runtime_id is replaced by a new GUID, so all parallel requests in this call
            // share one id.
            runtime_id = string.IsNullOrEmpty(runtime_id) ? Guid.NewGuid().ToString() : runtime_id;
            var tasks = new List<Task<IEnumerable<DataResponseV2>>>();
            foreach (var item in request_list)
            {
                // A group without its own securities falls back to the full input list. Every
                // group uses the same timestamp.
                tasks.Add(data_center.RequestRealtimeV2(item.request_id, item.securities ?? securities, item.request_ids,
                    functionid, time, runtime_id));
            }

            #region 并行执行并获取结果

            // If any task faults, awaiting WhenAll rethrows, and none of the results are merged.
            IEnumerable<DataResponseV2>[] list = await Task.WhenAll(tasks.ToArray());
            foreach (var item in list)
            {
                responses.AddRange(item);
            }

            #endregion

            return responses;
        }

        /// <summary>
        /// 【批量接口】请求V2，按市场拆分后并行查询
        /// </summary>
        public static async Task<IEnumerable<DataResponseV2>> RequestRealtimeV2(
            this DataCenter data_center,
            int requestId,
            IEnumerable<Security> securities,
            IEnumerable<QuoteField> quotefields,
            string functionid,
            DateTime? operation_time = null,
            string runtime_id = Dict.F479)
        {

            // The timestamp is fixed once, so every per-market request records the same time.
            var time = operation_time ?? DateTime.Now;

            //将不同市场的品种分开查询
            var security_dictionary = DictByMarket(securities);
            var tasks = new List<Task<DataResponseV2>>();
            foreach (var pair in security_dictionary)
            {
                // One internal request is made per market, using only that market's codes; the
                // field list is passed unchanged.
                tasks.Add(data_center.RequestRealtimeV2(requestId, pair.Key, pair.Value.Select(c => c.Code),
                    quotefields, functionid, time, runtime_id));
            }

            #region 并行执行并获取结果

            // The result array follows the order of the tasks, which is the enumeration order of
            // the dictionary.
            var list = await Task<DataResponseV2>.WhenAll(tasks.ToArray());

            #endregion

            return list;
        }

        /// <summary>
        /// 请求单字段行情排序时使用
        /// 品种无效的时候，返回空的DataResponseV2
        /// </summary>
        public static async Task<DataResponseV2> RequestRealtimeV2(
            this DataCenter data_center,
            Security security,
            int index,
            int count,
            QuoteField quoteName,
            SortOrder ordering,
            string functionId,
            DateTime? operation_time = null)
        {
            var time = operation_time ?? DateTime.Now;

            // An invalid security returns an empty response before any parameter text is built.
            if (Security.IsNullOrBad(security))
            {
                return new DataResponseV2();
            }

            string id = StringTable.GetString782();

            string parameters = string.Format(StringTable.CachedString1102(), security);

            string begin = string.Format(StringTable.GetString785(), index);

            string count_text = string.Format(StringTable.GetString786(), count);

            string field_ids = string.Format(StringTable.GetString787(), quoteName.FieldID);

            // Desc selects one suffix text; any other ordering value selects the other.
            string boolean = StringTable.GetString788() + (ordering == SortOrder.Desc ? StringTable.GetString695() : StringTable.GetString543());

            string input = string.Empty;
            // A field found in NczjFields gets the same extra pair that the internal quote request
            // appends.
            if (NczjFields.IndexOf(quoteName) >= 0)
            {
                var extra_param = JoinPair(StringTable.GetString702(), StringTable.GetString792());
                input = JoinAll(new[]
                {
                    id, parameters, begin, count_text, field_ids, boolean, extra_param
                });
            }
            else
            {
                input = JoinAll(new[]
                {
                    id, parameters, begin, count_text, field_ids, boolean
                });
            }

            HqStatisticTraceInfo statistic_info =
                GetStatisticInfo(input, functionId, time, Dict.F479);
            // The input is wrapped in a one-element JoinAll before sending, while the trace info
            // uses the unwrapped input.
            var response = await data_center.RequestDataV2Async(JoinAll(new[] { input }), statistic_info);

            return response;
        }

        /// <summary>
        /// 【统一接口】请求V2，查询品种所属板块名称
        /// 品种无效的时候，返回空的DataResponseV2
        /// </summary>
        public static async Task<DataResponseV2> RequestSecurityBlockNamesV2(this DataCenter data_center,
            Security security,
            string functionId,
            DateTime? operation_time = null)
        {
            var time = operation_time ?? DateTime.Now;

            if (Security.IsNullOrBad(security))
            {
                return new DataResponseV2();
            }

            string product = StringTable.CachedString1012();
            string version = StringTable.CachedString1103();
            string market = string.Format(StringTable.GetString437(), security.Market);
            string code = string.Format(StringTable.GetString793(), security.Code);
            // Parameters are joined in a fixed order: product, version, market, then code.
            string input = JoinAll(new[] { product, version, market, code });

            HqStatisticTraceInfo statistic_info =
                GetStatisticInfo(input, functionId, time, Dict.F479);

            var response = await data_center.RequestDataV2Async(input, statistic_info);
            return response;
        }

        /// <summary>
        /// 【统一接口】请求V2，分布式Predictor查询公告及新闻具体内容
        /// 品种无效的时候，返回空的DataResponseV2
        /// </summary>
        public static async Task<DataResponseV2> RequestNewsTitleV2(this DataCenter data_center,
            Security security, InfoType type,
            string runtime_id = Dict.F479, DateTime? operation_time = null)
        {
            if (Security.IsNullOrBad(security))
            {
                return new DataResponseV2();
            }

            var time = operation_time ?? DateTime.Now;

            // info_tree is requested only while it is null; once loaded it is reused by later
            // calls. It is awaited before the list request, so the tree is in place first.
            info_tree = info_tree ?? await data_center.RequestInfoTreeV2(runtime_id, time);
            var response = await data_center.RequestSecurityInfoListV2(
                security, type, DateTime.MinValue, 0, runtime_id, time);

            // Only the info-list response is returned; the tree response is kept in info_tree, not
            // returned.
            return response;
        }


    }
}
