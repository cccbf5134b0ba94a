using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Order (order book queue) request.
    /// </summary>
    public interface IOrderQuoteParameter : ISerializer, ISecuritiesHolder, IFieldsHolder, ITimeRangeHolder
    {
        OrderType OrderType { get; set; }

        int SuperTrade { get; set; }
    }
}
