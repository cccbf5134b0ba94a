/*
 * Trend request parameters. The write-only Security setter replaces Securities with a new
 * one-element list, discarding any securities assigned before.
 */
using Weldalio.Core;
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend
{
    internal class TrendSubscribePamameters : ITrendQuotePamameters
    {
        public Security Security { set => Securities = new List<Security> { value }; }
        public IReadOnlyCollection<Security> Securities { get; set; }
        public IReadOnlyCollection<QuoteField> Fields { get; set; }
        public IBaseTimeRange TimeRange { get; set; }
    }
}
