/*
 * Carries the securities and the quote fields of a realtime quote request as read-only
 * collections. Neither property has an initial value, so both stay null until they are assigned.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using System.Collections.Generic;
using System.Diagnostics;

namespace App.Dispatchers
{
    internal class RealtimeQuoteParameters : IRealtimeQuoteParameters, ISerializer
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IReadOnlyCollection<Security> securities;

        public IReadOnlyCollection<Security> Securities { get => securities; set => securities = value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IReadOnlyCollection<QuoteField> fields;

        public IReadOnlyCollection<QuoteField> Fields { get => fields; set => fields=value; }
    }
}
