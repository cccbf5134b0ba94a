/*
 * Holds the markets to subscribe to for stock watch data; Markets starts null.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.StockWatch;

public class StockWatchSubscribeModel : IStockWatchMarketSubscribeModel
{
    public IEnumerable<Market> Markets { get; set; }
}
