/*
 * Lets callers publish, subscribe, unsubscribe and test subscriptions by payload type alone: each
 * method fetches PubSubEvent<TPayload> from the given aggregator and forwards to it. Publisher and
 * subscriber must use the same aggregator and the exact same TPayload, since PubSubEvent of a base
 * type and of a derived type are distinct events.
 */
using System;
using Weldalio.EventAggragetor.Abstraction;
using Weldalio.EventAggragetor;

namespace Weldalio.Sdk
{
    public static class IEventAggregatorExtension
    {
        public static bool Contains<TPayload>(this IEventAggregator eventAggregator, Action<TPayload> subscriber)
        {
            return eventAggregator.GetEvent<PubSubEvent<TPayload>>().Contains(subscriber);
        }

        public static void Publisher<TPayload>(this IEventAggregator eventAggregator, TPayload value)
        {
            // The null-conditional call skips publishing if GetEvent returns null; the other
            // methods have no such guard.
            eventAggregator.GetEvent<PubSubEvent<TPayload>>()?.Publish(value);
        }

        /// <summary>
        /// The Subscribe overloads mirror those of PubSubEvent&lt;TPayload&gt; and return its
        /// SubscriptionToken unchanged; options not given are left to that event's own defaults.
        /// </summary>
        public static SubscriptionToken Subscribe<TPayload>(
            this IEventAggregator eventAggregator,
            Action<TPayload> action)
        {
            return eventAggregator.GetEvent<PubSubEvent<TPayload>>().Subscribe(action);
        }

        public static SubscriptionToken Subscribe<TPayload>(
            this IEventAggregator eventAggregator,
            Action<TPayload> action,
            Predicate<TPayload> filter)
        {
            return eventAggregator.GetEvent<PubSubEvent<TPayload>>().Subscribe(action, filter);
        }

        public static SubscriptionToken Subscribe<TPayload>(
            this IEventAggregator eventAggregator,
            Action<TPayload> action,
            ThreadOption threadOption)
        {
            return eventAggregator.GetEvent<PubSubEvent<TPayload>>().Subscribe(action, threadOption);
        }

        public static SubscriptionToken Subscribe<TPayload>(
            this IEventAggregator eventAggregator,
            Action<TPayload> action,
            bool keepSubscriberReferenceAlive)
        {
            return eventAggregator.GetEvent<PubSubEvent<TPayload>>().Subscribe(action, keepSubscriberReferenceAlive);
        }

        public static SubscriptionToken Subscribe<TPayload>(
            this IEventAggregator eventAggregator,
            Action<TPayload> action,
            ThreadOption threadOption,
            bool keepSubscriberReferenceAlive)
        {
            return eventAggregator.GetEvent<PubSubEvent<TPayload>>().Subscribe(action, threadOption, keepSubscriberReferenceAlive);
        }

        /// <summary>
        /// Most complete overload: thread option, reference lifetime and filter predicate all pass
        /// through as given.
        /// </summary>
        public static SubscriptionToken Subscribe<TPayload>(
            this IEventAggregator eventAggregator,
            Action<TPayload> action,
            ThreadOption threadOption,
            bool keepSubscriberReferenceAlive,
            Predicate<TPayload> filter)
        {
            return eventAggregator.GetEvent<PubSubEvent<TPayload>>().Subscribe(action, threadOption, keepSubscriberReferenceAlive, filter);
        }

        /// <summary>
        /// Removes by delegate rather than by SubscriptionToken.
        /// </summary>
        public static void Unsubscribe<TPayload>(this IEventAggregator eventAggregator, Action<TPayload> subscriber)
        {
            eventAggregator.GetEvent<PubSubEvent<TPayload>>().Unsubscribe(subscriber);
        }
    }
}
