using App.Parsing;
using App.Text;
using Dispatching;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace RealtimeCalcFields;

/// <summary>
/// 股票池监听V4实现
/// </summary>
internal class StockWatchSubscribeRequest : IStockWatchMarketSubscribeModel, ISubscribeV4, ISubscribe
{
    /// <summary>
    /// 监听市场
    /// </summary>
    public IEnumerable<Market> Markets { get; set; }

    /// <summary>
    /// ServerTag
    /// </summary>
    public string ServerTag { get; set; } = StringTable.GetString757();

    /// <inheritdoc/>
    public string SharedKey => ResponseLookupKeys.KeyTwelve ?? StringTable.Text64();

    /// <inheritdoc/>
    public int ServiceType => 307;

    /// <inheritdoc />
    public ISubscribeOperation SubscribeOperation => new QuoteSubscribeOperation();
}
