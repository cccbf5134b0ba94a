/*
 * Requests pre-market trend data the same way the post-market provider does. It differs only in
 * its layer key and in first mapping the incoming security through GetActualSecurityV2.
 * FetchResponseAsync ignores the time range and always uses the default trade-date text from
 * Text62. RequestDataAsync puts the market, code, trade-date and field entries behind the
 * pre-market layer key, joins them, adds a log description and awaits
 * DataCenter.RequestDataV2Async.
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
    /// <summary>
    /// Pre-Market API
    /// </summary>
    internal class PreMarketTrendProvider : TrendDispatcherBase
    {
        internal PreMarketTrendProvider()
        {
            OwenerUId = ApiGuids.PreMarketTrend;
        }

        protected override async Task<DataResponseV2> FetchResponseAsync(DataCenter dc,
                                                                         Security security,
                                                                         IReadOnlyCollection<Weldalio.Core.QuoteField> fields,
                                                                         IBaseTimeRange timeRange)
        {
            // Market and Code in the request come from the resolved security, not the one passed
            // in, so whatever mapping GetActualSecurityV2 applies decides what is queried.
            var actualSecurity = DataCenterExtension.GetActualSecurityV2(security);
            return await RequestDataAsync(dc, actualSecurity, StringTable.Text62(), fields);
        }

        private async Task<DataResponseV2> RequestDataAsync(DataCenter dc,
                                                            Security security,
                                                            string tradeDate,
                                                            IEnumerable<Weldalio.Core.QuoteField> fields)
        {
            #region CreateRequestModel
            // The layer key is the only part of this request that differs from the post-market
            // request; the other entries are built the same way.
            var layer1Key = StringTable.PreMarketLayerKey();
            string TradeDateRequest = string.Concat(StringTable.CachedString1135(), tradeDate);
            var market_issueCodeRequest = string.Format(StringTable.GetString437(), security.Market);
            var market_codeRequest = string.Format(StringTable.GetString793(), security.Code);
            var fieldRequest = DataCenterExtension.MakeKeyValues(StringTable.GetString439(), fields.Select(f => f.FieldID.ToString()));
            var requestArray = DataCenterExtension.JoinKeyValuesV2(new string[]
            {
                layer1Key,
                market_issueCodeRequest,
                market_codeRequest,
                TradeDateRequest,
                fieldRequest
            });
            var desArray = DataCenterExtension.AddRequestLog(requestArray,
                                                                StringTable.Text64(),
                                                                default(DateTime?),
                                                                StringTable.Text64());
            #endregion

            // The result from the data center is returned as is; no checks are made on the
            // response here.
            var task = dc.RequestDataV2Async(requestArray, desArray);
            var result = await task;
            return result;
        }
    }
}
