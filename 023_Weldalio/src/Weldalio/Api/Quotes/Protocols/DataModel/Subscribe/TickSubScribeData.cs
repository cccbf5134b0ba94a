using Weldalio.Core.Interfaces.Interface.Models;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;

/// <summary>
/// 逐笔成交订阅响应
/// </summary>
public class TickSubScribeData : IQuoteSubscribeData
{
    /// <inheritdoc />
    public IDictionary<Weldalio.Core.Security, QuoteSecuritySubscribeData> Data { get; set; } = new Dictionary<Weldalio.Core.Security, QuoteSecuritySubscribeData>();
}
