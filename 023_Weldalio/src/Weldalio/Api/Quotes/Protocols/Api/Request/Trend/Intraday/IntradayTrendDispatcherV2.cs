/*
 * Handles intraday trend requests by passing the security, the requested fields and an optional
 * trade date to the data center's V2 trend request, then returning its response unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Request.Trend.Intraday
{
    internal class IntradayTrendDispatcherV2 : TrendDispatcherV2Base
    {
        internal IntradayTrendDispatcherV2()
        {
            OwenerUId = ApiGuids.IntradayTrend;
        }

        protected override async Task<DataResponseV2> DoRequest(DataCenter dataCenter, Security security, IReadOnlyCollection<QuoteField> fields, Weldalio.Core.Interfaces.Model.IBaseTimeRange timeRange)
        {
            // The trade day stays "0" when no time range is given or its trade date is zero;
            // otherwise the date's number is sent as text.
            string tradeDay = "0";
            if (timeRange != null && timeRange.TradeDate != 0)
                tradeDay = timeRange.TradeDate.ToString();
            var response = await dataCenter.RequestTrendV2(207, security, tradeDay, fields, true, "", null);

            return response;
        }
    }
}
