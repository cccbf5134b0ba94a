using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Stock watch (unusual moves) subscription for markets.
    /// </summary>
    public interface IStockWatchMarketSubscribeModel : ISerializer, IMarketsHolder
    {
    }
}
