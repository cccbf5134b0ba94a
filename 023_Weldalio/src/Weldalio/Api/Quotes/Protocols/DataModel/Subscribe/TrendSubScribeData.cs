using Weldalio.Core.Interfaces.Interface.Models;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;

/// <summary>
/// K线订阅响应
/// </summary>
public class TrendSubScribeData : IQuoteSubscribeData
{
    /// <summary>
    /// 订阅数据
    /// </summary>
    public IDictionary<Weldalio.Core.Security, QuoteSecuritySubscribeData> Data { get; set; } = new Dictionary<Weldalio.Core.Security, QuoteSecuritySubscribeData>();
}
