/*
 * Realtime subscription that adds a producer-consumer collection of calculated quote fields and a
 * settable request interval.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Concurrent;

namespace Weldalio.Api.Quotes.Protocols
{
    public interface ISubscribeRealtimeCalcFieldsDispatcher : IRealtimeSubscribeDispatcher
    {
        IProducerConsumerCollection<QuoteField> CalcFields { get; }

        int RequestInterval { get; set; }
    }
}
