/*
 * Plain holder of the securities and quote fields for a realtime quote request, with no
 * serialization attributes.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols
{
    internal class RealtimeQuoteParameters : IRealtimeQuoteParameters
    {
        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }
    }
}
