using System;

namespace Weldalio.PPC.InterfaceRequest
{
    /// <summary>
    /// The event bus of the personalized push channel: parsed pushes are published by their type
    /// and reach the handlers subscribed to that type.
    /// </summary>
    public interface IPPCAggragetorEvent
    {
        void Subscribe<TEvent>(Action<TEvent> eventHandler) where TEvent : class;

        void Unsubscribe<TEvent>(Action<TEvent> eventHandlerFunc) where TEvent : class;

        void Publish<TEvent>(TEvent evnt) where TEvent : class;
    }
}
