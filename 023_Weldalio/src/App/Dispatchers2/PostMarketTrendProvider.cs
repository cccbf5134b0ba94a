/*
 * Requests post-market trend data by building an array of key-value request strings and sending it
 * through DataCenter.RequestDataV2Async. FetchResponseAsync ignores the supplied time range and
 * always passes the default trade-date text from Text62, so every call uses the same date setting.
 * RequestDataAsync builds the parts in a fixed order: layer key, market, code, trade date and
 * field list. It joins them, attaches a log description, and then awaits the data center.
 */
using System;
using System.Threading.Tasks;

using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;
using System.Linq;

namespace App.Dispatchers2
{
    internal class PostMarketTrendProvider : TrendDispatcherBase
    {
        internal PostMarketTrendProvider()
        {
            OwenerUId = ApiGuids.PostMarketTrend;
        }

        protected override async Task<DataResponseV2> FetchResponseAsync(DataCenter dc,
                                                                         Security security,
                                                                         IReadOnlyCollection<Weldalio.Core.QuoteField> fields,
                                                                         IBaseTimeRange timeRange)
        {
            // Unlike the intraday provider, which reads TradeDate, this override leaves timeRange
            // unused.
            return await RequestDataAsync(dc, security, StringTable.Text62(), fields);
        }

        private async Task<DataResponseV2> RequestDataAsync(DataCenter dc,
                                                            Security security,
                                                            string tradeDate,
                                                            IEnumerable<Weldalio.Core.QuoteField> fields)
        {
            var layer1Key = StringTable.PostMarketLayerKey();
            string TradeDateRequest = string.Concat(StringTable.CachedString1135(), tradeDate);
            var market_issueCodeRequest = string.Format(StringTable.GetString437(), security.Market);
            var market_codeRequest = string.Format(StringTable.GetString793(), security.Code);
            // Each field is reduced to its FieldID as text, and all of them are grouped under the
            // single key from GetString439.
            var fieldRequest = DataCenterExtension.MakeKeyValues(StringTable.GetString439(), fields.Select(f => f.FieldID.ToString()));
            var requestArray = DataCenterExtension.JoinKeyValuesV2(new string[]
            {
                layer1Key,
                market_issueCodeRequest,
                market_codeRequest,
                TradeDateRequest,
                fieldRequest
            });
            // The log description uses Text64 for both text arguments and passes no timestamp.
            var desArray = DataCenterExtension.AddRequestLog(requestArray,
                                                                StringTable.Text64(),
                                                                default(DateTime?),
                                                                StringTable.Text64());

            // The joined request array and its log description are sent to the data center
            // together.
            var task = dc.RequestDataV2Async(requestArray, desArray);
            var result = await task;
            return result;
        }
    }
}
