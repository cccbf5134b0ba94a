/*
 * Carries the securities and quote fields of a realtime request; both properties are settable and
 * start out null.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols
{
    class RealtimeQuoteParameters : IRealtimeQuoteParameters
    {
        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }
    }
}
