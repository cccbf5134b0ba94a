/*
 * A payload-free event plus two generic events whose payload type T callers choose.
 */
using Weldalio.EventAggragetor.Abstraction;

namespace Weldalio.Sdk
{
    public class ShowBubbleEvent : PubSubEvent
    {
    }

    public class ReadingStatusEvent<T> : PubSubEvent<T>
    {
    }

    public class DefaultSelectedTab<T> : PubSubEvent<T>
    {
    }
}
