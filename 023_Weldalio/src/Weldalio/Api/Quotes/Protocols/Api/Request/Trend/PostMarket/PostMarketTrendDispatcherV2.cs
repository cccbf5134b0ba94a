/*
 * Requests post-market trend data for one security at a time through the V2 data center.
 * TrendDispatcherV2Base calls DoRequest once per security. DoRequest builds a key-value request
 * string from id 264, the security's market and code, a date of "0" and the requested field IDs.
 * It creates trace info for that string and awaits RequestDataV2Async. The security is sent
 * exactly as given.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.DataModel.Statistic;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Trend.PostMarket
{
    internal class PostMarketTrendDispatcherV2 : TrendDispatcherV2Base
    {
        internal PostMarketTrendDispatcherV2()
        {
            OwenerUId = ApiGuids.PostMarketTrend;
        }

        protected override async Task<DataResponseV2> DoRequest(DataCenter dataCenter, Core.Security security, IReadOnlyCollection<Core.QuoteField> fields, IBaseTimeRange timeRange)
        {
            // The date is always "0" here and timeRange is not passed on, so the caller's time
            // range has no effect on this request.
            var response = await RequestPostMarketTrendV2(dataCenter, security, "0", fields);
            return response;
        }



        private async Task<DataResponseV2> RequestPostMarketTrendV2(DataCenter data_center,
                                                               Core.Security security,
                                                               string date,
                                                               IEnumerable<Core.QuoteField> fields)
        {
            string id_kv = "id=264";
            string date_kv = "date=" + date;
            string market_kv = $"market={security.Market}";
            string code_kv = $"code={security.Code}";
            // Every requested field contributes its FieldID under the single datatype key, built
            // by MakeKeyValues.
            string datatype_kv = DataCenterExtension.MakeKeyValues("datatype", from field in fields select field.FieldID.ToString());

            var request_string = DataCenterExtension.JoinKeyValuesV2(id_kv, market_kv, code_kv, date_kv, datatype_kv);

            // The trace info is created from the final request string before sending, and the data
            // center receives it together with that string.
            HqStatisticTraceInfo traceInfo = DataCenterExtension.AddRequestLog(request_string, string.Empty, null);

            var response = await data_center.RequestDataV2Async(request_string, traceInfo);
            return response;
        }
    }
}
