/*
 * Event type with no payload; subscribers react to its publication alone.
 */
using Weldalio.EventAggragetor.Abstraction;

namespace Weldalio.Sdk
{
    public class OpenPermeissionEvent : PubSubEvent
    {
       
    }
}
