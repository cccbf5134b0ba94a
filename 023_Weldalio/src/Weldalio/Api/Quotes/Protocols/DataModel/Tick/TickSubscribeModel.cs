/*
 * Minimal tick parameters for a subscription: securities, fields and an optional time range.
 * Setting Security replaces Securities with a one-element list.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Tick
{
    class TickSubscribeModel : ITickQuoteParameter
    {
        public Security Security { set => Securities = new List<Security> { value }; }

        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        public IBaseTimeRange TimeRange { get; set; }
    }
}
