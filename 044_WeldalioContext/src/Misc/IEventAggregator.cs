/*
 * Publish and subscribe keyed by payload type: Publisher sends a TPayload value, and the Subscribe
 * overloads register a handler for that type, optionally with a filter predicate, a ThreadOption
 * and a flag for keeping the subscriber reference alive; Contains and UnSubscribe take the handler
 * delegate.
 */
using System;

namespace Weldalio.Context.Misc
{
    public interface IEventAggregator : IWeldalioInterface
    {
        bool Contains<TPayload>(Action<TPayload> subscriber);
        void Publisher<TPayload>(TPayload value);
        void Subscribe<TPayload>(Action<TPayload> action);
        void Subscribe<TPayload>(Action<TPayload> action, Predicate<TPayload> filter);
        void Subscribe<TPayload>(Action<TPayload> action, ThreadOption threadOption);
        void Subscribe<TPayload>(Action<TPayload> action, bool keepSubscriberReferenceAlive);
        void Subscribe<TPayload>(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive);
        void Subscribe<TPayload>(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter);
        void UnSubscribe<TPayload>(Action<TPayload> subscriber);
    }
}
