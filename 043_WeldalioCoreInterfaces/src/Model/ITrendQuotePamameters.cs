using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Trend (minute line) request for securities over a time range.
    /// </summary>
    public interface ITrendQuotePamameters : ISerializer, ISecuritiesHolder, IFieldsHolder, ITimeRangeHolder
    {
    }
}
