using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Tick subscription of the older distractor API.
    /// </summary>
    public interface ITickMarketSubscribeModel : ISerializer
    {
        IEnumerable<Security> Securities { get; set; }

        IEnumerable<QuoteField> Fields { get; set; }
    }
}
