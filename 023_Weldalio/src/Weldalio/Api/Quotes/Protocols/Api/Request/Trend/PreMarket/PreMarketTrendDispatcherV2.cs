/*
 * Requests pre-market trend data for one security at a time through the V2 data center. DoRequest
 * is called once per security by TrendDispatcherV2Base. It first maps the security through
 * GetActualSecurityV2. It then builds a key-value request with id 263, the mapped market and code,
 * a date of "0" and the field IDs. Finally it records trace info and awaits RequestDataV2Async.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System.Linq;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Trend.PreMarket
{
    internal class PreMarketTrendDispatcherV2 : TrendDispatcherV2Base
    {
        internal PreMarketTrendDispatcherV2()
        {
            OwenerUId = ApiGuids.PreMarketTrend;
        }

        protected override async Task<DataResponseV2> DoRequest(DataCenter dataCenter, Core.Security security, IReadOnlyCollection<Core.QuoteField> fields, IBaseTimeRange timeRange)
        {

            // Only the outgoing request uses the mapped security; the base class still pairs the
            // response with the original security passed to DoRequest.
            var targetSecurity = security.GetActualSecurityV2();
            // The date is fixed at "0" and timeRange is ignored, matching the post-market
            // dispatcher.
            var response = await RequestPreMarketTrendV2(dataCenter, targetSecurity, "0", fields);
            return response;
        }

        private async Task<DataResponseV2> RequestPreMarketTrendV2(DataCenter data_center,
                                                               Core.Security security,
                                                               string date,
                                                               IEnumerable<Core.QuoteField> fields)
        {
            string id_kv = "id=263";
            string date_kv = "date=" + date;
            string market_kv = $"market={security.Market}";
            string code_kv = $"code={security.Code}";
            string datatype_kv = Weldalio.Core.DataCenterExtension.MakeKeyValues("datatype", from field in fields select field.FieldID.ToString());

            // The key order is id, market, code, date, datatype, and the same order is used by the
            // post-market request.
            var request_string = Weldalio.Core.DataCenterExtension.JoinKeyValuesV2(id_kv, market_kv, code_kv, date_kv, datatype_kv);

            HqStatisticTraceInfo traceInfo = Weldalio.Core.DataCenterExtension.AddRequestLog(request_string, string.Empty, null);

            var response = await data_center.RequestDataV2Async(request_string, traceInfo);
            return response;
        }

    }
}
