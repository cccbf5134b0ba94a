using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Trend request of the older distractor API.
    /// </summary>
    public interface ITrendMarketModel : ISerializer
    {
        IEnumerable<Security> Securities { get; set; }

        IEnumerable<QuoteField> Fields { get; set; }

        long BeginTime { get; set; }

        long EndTime { get; set; }

        int TradeDate { get; set; }
    }
}
