/*
 * Carries a realtime quote subscription's securities, requested fields and shared key as settable
 * properties; SubscribeOperation has only a getter and no initializer or constructor, so it stays
 * null.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;

namespace Dispatching
{
    internal class RealtimeSubscribeParameters : IRealtimeQuoteParameters, ISerializer, ISecuritiesHolder, IFieldsHolder, ISubscribe
    {
        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        public string SharedKey { get; set; }

        public ISubscribeOperation SubscribeOperation { get; }
    }
}
