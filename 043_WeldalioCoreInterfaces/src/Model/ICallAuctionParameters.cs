using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Call auction request: opening or closing auction, current or history.
    /// </summary>
    public interface ICallAuctionParameters : ISerializer, ISecuritiesHolder, IFieldsHolder, ITimeRangeHolder
    {
    }
}
