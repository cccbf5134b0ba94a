/*
 * Builds and sends one quote request for a single market. The request id, market, codes and
 * de-duplicated field ids become parameter text, are joined into one content string and are passed
 * to DataCenter.RequestDataV2Async along with trace info from GetStatisticInfo. The method is
 * private and is reached through the public overload that splits securities by market, which calls
 * it once per market.
 */
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using App.Text;

namespace Weldalio.Core
{
    //【统一接口】数据中心统一后的RequestDataV2快捷方法
    /// <summary>
    /// 行情相关扩展方法
    /// </summary>
    public static partial class DataCenterExtension
    {
        #region Quotes
        /// <summary>
        /// 【统一接口】请求单个市场多个品种的行情V2
        /// 市场无效或没有代码的时候，返回空的DataResponseV2
        /// </summary>
        private static async Task<DataResponseV2> RequestRealtimeV2(
            this DataCenter data_center,
            int requestId,
            Market market,
            IEnumerable<Code> codes,
            IEnumerable<QuoteField> fields,
            string functionId,
            DateTime? operation_time,
            string runtime_id)
        {
            // A bad market or an empty code list returns an empty response at once, so no request
            // is sent.
            if (Market.IsNullOrBad(market) || !codes.Any())
            {
                return new DataResponseV2();
            }

            var time = operation_time ?? DateTime.Now;

            // 推荐用归一化代码查询
            string id = JoinPair(StringTable.Text276(), requestId.ToString());
            string market_id = JoinPair(StringTable.Text81(), market.ToString());
            string parameter = GetParameter(StringTable.GetString444(), codes.Select(c => c.ToString()), StringTable.Text345());
            // Duplicates are removed only for the requested field list; the range check below
            // still reads the original fields sequence.
            var distinct = fields.Distinct();
            string requested_fields =
                GetParameter(StringTable.GetString439(), distinct.Select(c => c.FieldID.ToString()), StringTable.Text345());

            string content = JoinAll(new[] { id, market_id, parameter, requested_fields });

            // 部分字段(79-106)需要附加参数才能返回
            if (requestId == 202 && fields.Count() <= NczjFields.Count)
            {
                // This is reached only when requestId is 202 and the field count does not exceed
                // NczjFields.Count; it keeps fields with integer values 79 through 106, so 79 and
                // 106 match while 78 and 107 do not.
                var list = fields.Where(c => (int)c <= 106 && (int)c > 78);
                if (list.Any())
                {
                    var total_parameter = JoinPair(StringTable.GetString702(), StringTable.GetString792());
                    // Content is rebuilt in the same order as before, with the extra pair added
                    // last.
                    content = JoinAll(new[] { id, market_id, parameter, requested_fields, total_parameter });
                }
            }

            // Trace info is built from the final content, so it includes the extra pair when that
            // pair was added.
            HqStatisticTraceInfo statistic_info = GetStatisticInfo(content, functionId, time, runtime_id);

            var response = await data_center.RequestDataV2Async(content, statistic_info);
            return response;
        }
        #endregion

    }
}
