/*
 * Holds the parameters of a candle quote request: securities, quote fields, time range, period,
 * adjustment setting and a volume-exclusion flag. The full constructor passes its single security
 * through SetSecurity, while the empty constructor leaves every property at its default for
 * callers to set.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace Api.Quotes.OrdersLevel
{
    internal class CandleQuoteParameters : ICandleQuoteParameters
    {
        public CandleQuoteParameters(Security sec,
            IReadOnlyCollection<QuoteField> fields,
                IBaseTimeRange timeRange)
        {
            this.SetSecurity(sec);
            Fields = fields;
            TimeRange = timeRange;
        }
        public CandleQuoteParameters()
        {
            
        }

        public void SetSecurity(Security sec)
        {
            // Replaces any earlier list instead of appending, so a second call leaves only the
            // newest security.
            Securities = new List<Security>() { sec };
        }

        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        public Period TimePeriod { get; set; }

        public RightStatus AdjustTtype { get; set; }
        public IBaseTimeRange TimeRange { get; set; }

        public bool IsExcludeAdjustVolume { get; set; }
    }
}
