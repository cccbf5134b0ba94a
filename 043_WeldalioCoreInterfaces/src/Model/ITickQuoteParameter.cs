using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Tick (trade by trade) request for securities over a time range.
    /// </summary>
    public interface ITickQuoteParameter : ISerializer, ISecuritiesHolder, IFieldsHolder, ITimeRangeHolder
    {
    }
}
