using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Candle period of a request or subscription.
    /// </summary>
    public interface IPeriodHolder
    {
        Period TimePeriod { get; set; }
    }
}
