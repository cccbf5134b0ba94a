using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Realtime request of the older distractor API.
    /// </summary>
    public interface IRealtimeMarketModel : ISerializer
    {
        IEnumerable<Security> Securities { get; set; }

        IEnumerable<QuoteField> Fields { get; set; }
    }
}
