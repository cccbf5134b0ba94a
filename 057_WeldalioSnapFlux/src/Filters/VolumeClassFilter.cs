using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Weldalio.Core;
using Weldalio.Core.Extension;

namespace Weldalio.SnapFlux.Filters
{
    /// <summary>
    /// Drops the pre- and post-market ticks (volume class 8 and 9) from the minute candles, the rule
    /// that the intraday tick dispatchers keep. A snapshot without a volume
    /// class passes.
    /// </summary>
    public class VolumeClassFilter : ISnapFluxFilter
    {
        private readonly ILogger<SnapFluxManager> _logger;

        public VolumeClassFilter(ILogger<SnapFluxManager> logger = null)
        {
            _logger = logger;
        }

        public bool ShouldFilter(Security security, IDictionary<QuoteField, object> values)
        {
            if (!values.TryGetValue(QuoteFields.volclass, out var volClass) || volClass == null)
                return false;
            var value = volClass.ValueAsInt32();
            if (value != 8 && value != 9)
                return false;
            _logger?.LogDebug("VolumeClassFilter: {SecurityCode} volclass={VolClass}", security?.Code, value);
            return true;
        }
    }
}
