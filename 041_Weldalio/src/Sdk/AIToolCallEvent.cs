using Weldalio.EventAggragetor.Abstraction;
using System.ComponentModel;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Carries the sender and property-changing args; Sender is fixed at construction.
    /// </summary>
    public class AIToolCallEvent : PubSubEvent
    {
        public object Sender { get; private set; }
        public PropertyChangingEventArgs EventArgs
        {
            get;
            set;
        }
        public AIToolCallEvent(object sender, PropertyChangingEventArgs args)
        {
            Sender = sender;
            EventArgs = args;
        }
    }
}
