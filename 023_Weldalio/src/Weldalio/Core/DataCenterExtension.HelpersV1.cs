using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// What DataCenterExtension.RequestsV1's V1 requests call: the multi-market
    /// stock-name request, the V1 forms of 121's calculator-id passes, the per-market split and
    /// the key=value pair of a subscription payload.
    /// </summary>
    public static partial class DataCenterExtension
    {
        /// <summary>
        /// Names (the given fields) of the given codes in every given market; a market without
        /// codes asks for the whole market.
        /// </summary>
        public static Task<DataResponseV1> RequestStockNameV1Async(this DataCenter data_center,
            IEnumerable<Market> markets, IEnumerable<Security> codeList, IEnumerable<QuoteField> fields,
            DateTime? businessSendTime = null)
        {
            List<Security> codes = (codeList ?? Enumerable.Empty<Security>()).ToList();
            UltiDataSession v = new UltiDataSession();
            v.AddCodeList(UltiDataFormat.Security.CODE_NAME, markets.Distinct().Select(market =>
                (market, codes.Where(security => security.Market == market).Select(security => security.Code.ToString()))));
            v.AddDate(UltiDataFormat.DataTag.FIELDS, fields);
            UltiDataHead head = new UltiDataHead(data_center.SendRealtimeUTID(),
                (short)EBusinessID.B_1880_REQUEST_REETIME_Ex, DataCenter.q1(), 256);
            if (businessSendTime.HasValue)
            {
                head.TimeStamp = businessSendTime.Value;
            }
            return data_center.RequestDataV1Async(v, head);
        }

        /// <summary>The calculator fields 121's special pass adds for these securities.</summary>
        internal static List<QuoteField> ResetSpeicalClaculatorIdsV1(IEnumerable<Security> securities, List<QuoteField> fields)
        {
            return ResetSpeicalClaculatorIds(securities, fields).SelectMany(info => info.request_ids).ToList();
        }

        /// <summary>The calculator fields 121's pass adds for these fields.</summary>
        internal static List<QuoteField> ResetClaculatorIdsV1(List<QuoteField> fields, bool isPush = false)
        {
            return ResetClaculatorIds(fields, isPush).SelectMany(info => info.request_ids).ToList();
        }

        /// <summary>The securities split by market, in their order.</summary>
        private static Dictionary<Market, List<Security>> JoinEnumerable(IEnumerable<Security> securities)
        {
            return securities.GroupBy(security => security.Market).ToDictionary(group => group.Key, group => group.ToList());
        }

        internal static string JoinPair(string key, string value)
        {
            return key + "=" + value;
        }

        /// <summary>A V1 session's own request: the securities it has subscribed, as a code list.</summary>
        internal static UltiDataSession MY(this DataSessionV1 session)
        {
            UltiDataSession v = new UltiDataSession();
            v.AddDate(UltiDataFormat.Security.CODE_NAME, session.GetSubscribedSecurities());
            return v;
        }

        /// <summary>A time range as the V1 request keys of its begin, end and trade date.</summary>
        internal static List<KeyValuePair<string, object>> GetValueList(this IBaseTimeRange timeRange)
        {
            return new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(UltiDataFormat.DataTag.BEGIN_TIME, timeRange.BeginTime),
                new KeyValuePair<string, object>(UltiDataFormat.DataTag.END_TIME, timeRange.EndTime),
                new KeyValuePair<string, object>(UltiDataFormat.DataTag.REQ_DATE, timeRange.TradeDate),
            };
        }
    }

    /// <summary>The options of a V1 session-data request's head: those of the other V1 requests of DataCenterExtension.RequestsV1.</summary>
    internal static class F
    {
        internal const uint m = 8192U;
    }
}
