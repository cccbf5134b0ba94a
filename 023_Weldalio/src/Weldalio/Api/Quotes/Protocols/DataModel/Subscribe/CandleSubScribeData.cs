/*
 * Candle subscription payload that maps each security to its subscribe data; lookups rely on
 * Security's own equality, and the map starts empty.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;


namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe
{
    public class CandleSubScribeData : IQuoteSubscribeData
    {
        /// <summary>
        /// 数据内容
        /// </summary>
        public IDictionary<Security, QuoteSecuritySubscribeData> Data { get; set; } =
            new Dictionary<Security, QuoteSecuritySubscribeData>();
    }
}
