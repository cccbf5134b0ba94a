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
        /// <summary>The kind of tool call (a ToolCallType name), as the tools set it.</summary>
        public string EventType { get; set; }

        public AIToolCallEvent(object sender, PropertyChangingEventArgs args)
        {
            Sender = sender;
            EventArgs = args;
        }
    }
}
