using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.SnapFlux.Filters
{
    /// <summary>
    /// The manager's first filter: a snapshot
    /// that carries no latest price at all is dropped. A latest that is NaN or the no-change marker
    /// (double.MinValue) passes: the realtime transcoder fills it from the pool.
    /// </summary>
    public class LatestPriceFilter : ISnapFluxFilter
    {
        public bool ShouldFilter(Security security, IDictionary<QuoteField, object> values)
        {
            return !values.TryGetValue(QuoteFields.latest, out var latest) || latest == null;
        }
    }
}
