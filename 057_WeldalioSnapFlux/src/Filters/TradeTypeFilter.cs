using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Weldalio.Core;
using Weldalio.Core.Extension;

namespace Weldalio.SnapFlux.Filters
{
    /// <summary>
    /// Drops the pre- and post-market trades (trade type 6 or 102, read from Stock_Trade_Type) from
    /// the tick details, as TickDataTranscoder's comment gives the rule. A
    /// snapshot without a trade type passes.
    /// </summary>
    public class TradeTypeFilter : ISnapFluxFilter
    {
        private readonly ILogger<SnapFluxManager> _logger;

        public TradeTypeFilter(ILogger<SnapFluxManager> logger = null)
        {
            _logger = logger;
        }

        public bool ShouldFilter(Security security, IDictionary<QuoteField, object> values)
        {
            if (!values.TryGetValue(QuoteFields.Stock_Trade_Type, out var tradeType) || tradeType == null)
                return false;
            var value = tradeType.ValueAsInt32();
            if (value != 6 && value != 102)
                return false;
            _logger?.LogDebug("TradeTypeFilter: {SecurityCode} trade type={TradeType}", security?.Code, value);
            return true;
        }
    }
}
