/*
 * Supplies intraday trend data for TrendDispatcherBase. The override turns the optional time range
 * into a trade-date string and passes it, with the security and fields, to
 * DataCenter.RequestTrendV2.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;

namespace App.Dispatchers2
{
    internal class IntradayTrendProvider : TrendDispatcherBase
    {
        internal IntradayTrendProvider()
        {
            // Ties this provider to the intraday trend entry in ApiGuids.
            OwenerUId = ApiGuids.IntradayTrend;
        }

        protected override async Task<DataResponseV2> FetchResponseAsync(DataCenter dc,
                                                                         Security security,
                                                                         IReadOnlyCollection<Weldalio.Core.QuoteField> fields,
                                                                         IBaseTimeRange timeRange)
        {
            string TradingSessionOrTradeDate = StringTable.Text62();
            // A null range, or a TradeDate of 0, keeps the default text from Text62; any other
            // TradeDate is sent as its decimal text, so 123 becomes "123".
            if (timeRange != null && timeRange.TradeDate != 0)
            {
                TradingSessionOrTradeDate = timeRange.TradeDate.ToString();
            }

            return await dc.RequestTrendV2(
                207,
                security,
                TradingSessionOrTradeDate,
                fields);
        }
    }
}
