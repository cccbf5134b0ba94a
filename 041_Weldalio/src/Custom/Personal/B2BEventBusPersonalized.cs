using Weldalio.PPC.InterfaceRequest;
using System;

namespace Weldalio.Custom.Personal
{
    /// <summary>
    /// Personalized event bus class.
    /// </summary>
    public class B2BEventBusPersonalized : IPPCAggragetorEvent
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public B2BEventBusPersonalized()
        {

        }

        /// <summary>
        /// Subscribe event
        /// </summary>
        /// <typeparam name="TEvent">Event type</typeparam>
        /// <param name="eventHandler">Event execution function</param>
        public void Subscribe<TEvent>(Action<TEvent> eventHandler) where TEvent : class
        {
          
        }

        /// <summary>
        /// Unsubscribe event.
        /// </summary>
        /// <typeparam name="TEvent">Event type</typeparam>
        /// <param name="eventHandlerFunc">Event execution function</param>
        public void Unsubscribe<TEvent>(Action<TEvent> eventHandlerFunc) where TEvent : class
        {
          
        }
        /// <summary>
        /// Publish event
        /// </summary>
        public void Publish<TEvent>(TEvent evnt) where TEvent : class
        {

        }
    }
}
