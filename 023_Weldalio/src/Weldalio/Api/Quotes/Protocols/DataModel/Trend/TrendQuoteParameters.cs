/*
 * Parameters for a trend quote request. BeginTime, EndTime and TradeDate are read-only views of
 * TimeRange.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Trend
{
    class TrendQuoteParameters : ITrendQuotePamameters
    {
        public Security Security { set => Securities = new List<Security> { value }; }

        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        /// <summary>
        /// Each of these reads 0 while TimeRange is null. They change only when TimeRange is
        /// assigned.
        /// </summary>
        public long BeginTime => TimeRange?.BeginTime ?? 0;

        public long EndTime => TimeRange?.EndTime ?? 0;

        public long TradeDate => TimeRange?.TradeDate ?? 0;

        public IBaseTimeRange TimeRange { get; set; }
    }
}
