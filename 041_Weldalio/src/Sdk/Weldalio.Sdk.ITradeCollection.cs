/*
 * Exposes, through a getter only, the list of ITradeInterface members.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public interface ITradeCollection
    {
        List<ITradeInterface> TradeInterfaces { get; }
    }
}
