/*
 * Two payload-free event types, one for a buy action and one for closing.
 */
using Weldalio.EventAggragetor.Abstraction;

namespace Weldalio.Sdk
{
    public class AiTopBottomBuyEvent : PubSubEvent
    {
    }

    public class CloseAiTopBottomEvent : PubSubEvent
    {
    }
}
