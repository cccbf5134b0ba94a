/*
 * Holds stock-watch subscribe models split into those to send and those not sent, and both lists
 * start empty so callers can add to them directly.
 */
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.Api.StockWatch
{
    public class StockWatchSubscribeParam : IStockWatchSubscribeParam
    {
        public IList<IStockWatchMarketSubscribeModel> RequstModels { get; set; } = new List<IStockWatchMarketSubscribeModel>();

        public IList<IStockWatchMarketSubscribeModel> UnRequstModels { get; set; } = new List<IStockWatchMarketSubscribeModel>();
    }
}
