/*
 * Single shared event aggregator, created once when the type initialises.
 */
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.EventAggragetor;

namespace Weldalio.Sdk
{
    public static class AggregatorInstance
    {
        public static IEventAggregator EventAggregator { get; } = new EventAggregator();
    }
}
