/*
 * Carries the result of splitting a stock watch subscription: RequstModels holds what will be
 * requested and UnRequstModels what won't; both start as empty lists, so callers can add to them
 * directly.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.DataModel.Params;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.StockWatch;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.Api.StockWatch
{
    public class StockWatchSubscribeParam : IStockWatchSubscribeParam
    {
        public IList<IStockWatchMarketSubscribeModel> RequstModels { get; set; }        = new List<IStockWatchMarketSubscribeModel>();

        public IList<IStockWatchMarketSubscribeModel> UnRequstModels { get; set; }      = new List<IStockWatchMarketSubscribeModel>();
    }
}
