/*
 * Two payload-free events, one for buying and one for closing.
 */
using Weldalio.EventAggragetor.Abstraction;

namespace Weldalio.Sdk
{
    public class MainCapitalBuyEvent : PubSubEvent
    {
    }

    public class CloseMainCapitalEvent : PubSubEvent
    {
    }
}
