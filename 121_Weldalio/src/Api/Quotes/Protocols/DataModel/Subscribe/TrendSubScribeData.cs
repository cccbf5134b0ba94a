/*
 * Maps each security to its trend push data; the dictionary starts empty, not null.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Models;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;

public class TrendSubScribeData : IQuoteSubscribeData
{
    public IDictionary<Security, QuoteSecuritySubscribeData> Data { get; set; } = new Dictionary<Security, QuoteSecuritySubscribeData>();
}
