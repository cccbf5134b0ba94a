/*
 * V4 stock watch subscription over a set of markets, with service type 307 and the stock watch
 * server tag.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.StockWatch;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.StockWatch;

internal class StockWatchSubscribeModelV4 : IStockWatchMarketSubscribeModel, ISubscribeV4
{
    public IEnumerable<Market> Markets { get; set; }
    /// <summary>
    /// Falls back to an empty string if the data class definition is null.
    /// </summary>
    public string SharedKey => DataClassDefinition.StockWatch ?? "";
    public int ServiceType => 307;
    /// <summary>
    /// Each read builds a new operation object.
    /// </summary>
    public ISubscribeOperation SubscribeOperation => new SubscribeStockWatchV4Operation();
    public string ServerTag { get; set; } = ProtocolV4TagsDefines.StockWatch;
}
