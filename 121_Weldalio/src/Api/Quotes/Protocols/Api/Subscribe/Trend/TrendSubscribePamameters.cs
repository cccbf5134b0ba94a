/*
 * Holds trend subscription parameters. The write-only Security setter replaces Securities with a
 * one-item list holding that security, so setting Security after Securities throws away the
 * earlier collection.
 */
using Weldalio.Core;
using Weldalio.Core.Data;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using System.Collections.Generic;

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
