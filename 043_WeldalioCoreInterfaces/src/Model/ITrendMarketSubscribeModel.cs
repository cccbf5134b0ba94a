using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Trend subscription of the older distractor API.
    /// </summary>
    public interface ITrendMarketSubscribeModel : ISerializer
    {
        IEnumerable<Security> Securities { get; set; }

        IEnumerable<QuoteField> Fields { get; set; }
    }
}
