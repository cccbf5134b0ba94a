/*
 * Routes typed publish and subscribe calls to one static EventAggregator, so every instance of
 * this class shares the same subscribers; each payload type maps to its own PubSubEvent<TEvent>.
 */
using Weldalio.EventAggragetor;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.PPC.InterfaceRequest;
using System;

namespace Weldalio.Custom.Personal
{
    public class EventBusPersonalized : IPPCAggragetorEvent
    {
        private static readonly EventAggregator _eventBus = new EventAggregator();

        public EventBusPersonalized()
        {

        }
        /// <summary>
        /// Handlers run on a background thread, and false is passed for keeping the subscriber
        /// reference alive.
        /// </summary>
        public void Subscribe<TEvent>(Action<TEvent> eventHandler) where TEvent : class
        {
            _eventBus.GetEvent<PubSubEvent<TEvent>>().Subscribe(eventHandler, ThreadOption.BackgroundThread, false);
        }

        public void Unsubscribe<TEvent>(Action<TEvent> eventHandlerFunc) where TEvent : class
        {
            _eventBus.GetEvent<PubSubEvent<TEvent>>().Unsubscribe(eventHandlerFunc);
        }

        public void Publish<TEvent>(TEvent evnt) where TEvent : class
        {
            _eventBus.GetEvent<PubSubEvent<TEvent>>().Publish(evnt);
        }
    }
}
