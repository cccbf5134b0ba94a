/*
 * Forwards publish and subscribe calls to the shared Sdk.AggregatorInstance.EventAggregator, so
 * every caller of this class shares that one aggregator. The only work done here is translating
 * the app's ThreadOption into the Sdk's before subscribing.
 */
using System;
using Weldalio.Sdk;

namespace Weldalio.Context.Misc
{
#pragma warning disable BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    class EventAggregator : Util.Singleton<EventAggregator>, IEventAggregator
#pragma warning restore BitHound_Framework__AnonymousClassDeclaration // Class is instantiated more than once
    {
        /// <summary>
        /// Asks the shared aggregator whether the given delegate is subscribed.
        /// </summary>
        public bool Contains<TPayload>(Action<TPayload> subscriber)
        {
            return Sdk.AggregatorInstance.EventAggregator.Contains(subscriber);
        }

        /// <summary>
        /// The value is handed to the shared aggregator with TPayload as its type argument.
        /// </summary>
        public void Publisher<TPayload>(TPayload value)
        {
            Sdk.AggregatorInstance.EventAggregator.Publisher(value);
        }

        public void Subscribe<TPayload>(Action<TPayload> action)
        {
            Sdk.AggregatorInstance.EventAggregator.Subscribe(action);
        }

        public void Subscribe<TPayload>(Action<TPayload> action, Predicate<TPayload> filter)
        {
            Sdk.AggregatorInstance.EventAggregator.Subscribe(action, filter);
        }

        /// <summary>
        /// Every overload that takes a ThreadOption passes it through ToSdkThreadOption first. As a
        /// result, an undefined value throws before any subscription is made.
        /// </summary>
        public void Subscribe<TPayload>(Action<TPayload> action, ThreadOption threadOption)
        {
            Sdk.AggregatorInstance.EventAggregator.Subscribe(action, ToSdkThreadOption(threadOption));
        }

        public void Subscribe<TPayload>(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            Sdk.AggregatorInstance.EventAggregator.Subscribe(action, keepSubscriberReferenceAlive);
        }

        public void Subscribe<TPayload>(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            Sdk.AggregatorInstance.EventAggregator.Subscribe(action, ToSdkThreadOption(threadOption), keepSubscriberReferenceAlive);
        }

        public void Subscribe<TPayload>(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            Sdk.AggregatorInstance.EventAggregator.Subscribe(action, ToSdkThreadOption(threadOption), keepSubscriberReferenceAlive, filter);
        }

        /// <summary>
        /// The app-side name is UnSubscribe, and it calls the Sdk's Unsubscribe with the same
        /// delegate.
        /// </summary>
        public void UnSubscribe<TPayload>(Action<TPayload> subscriber)
        {
            Sdk.AggregatorInstance.EventAggregator.Unsubscribe(subscriber);
        }

        /// <summary>
        /// PublisherThread, UIThread and BackgroundThread map one to one. Any other value, such as
        /// an integer cast to the enum, throws NotImplementedException.
        /// </summary>
        EventAggragetor.Abstraction.ThreadOption ToSdkThreadOption(ThreadOption op)
        {
            return op switch
            {
                ThreadOption.PublisherThread => EventAggragetor.Abstraction.ThreadOption.PublisherThread,
                ThreadOption.UIThread => EventAggragetor.Abstraction.ThreadOption.UIThread,
                ThreadOption.BackgroundThread => EventAggragetor.Abstraction.ThreadOption.BackgroundThread,
                _ => throw new NotImplementedException(),
            };
        }
    }
}
