/*
 * Requests the intraday trend of one security through RequestTrendV2 with request number 207, as
 * the DataRequestBase variant owned by ApiGuids.IntradayTrend.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using TrendDispatch;
using DataCenter = Weldalio.Core.DataCenter;

namespace TrendRequests
{
    class IntradayTrendRequest : DataRequestBase
    {
        internal IntradayTrendRequest()
        {
            OwenerUId = ApiGuids.IntradayTrend;
        }
        protected override async Task<DataResponseV2> GetTrendAsync(DataCenter dataCenter,Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange)
        {
            // A null time range or a TradeDate of 0 sends "0"; any other TradeDate is sent as its
            // ToString() text.
            string tradeDate = "0";
            if (timeRange != null && timeRange.TradeDate != 0)
                tradeDate = timeRange.TradeDate.ToString();
            var respon = await dataCenter.RequestTrendV2(207, security, tradeDate, fields);
            return respon;
        }
    }
}
