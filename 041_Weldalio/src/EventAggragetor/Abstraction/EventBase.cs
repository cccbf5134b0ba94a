using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Weldalio.EventAggragetor.Abstraction
{
    /// <summary>
    /// Keeps the subscribers of one event and fans a publish out to every live one.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<EventSubscription> _subscriptions = new List<EventSubscription>();

        /// <summary>
        /// Set by the aggregator that creates the event; UIThread subscribers are posted to it.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        protected ICollection<EventSubscription> Subscriptions => _subscriptions;

        protected virtual SubscriptionToken InternalSubscribe(EventSubscription subscription)
        {
            subscription.SubscriptionToken = new SubscriptionToken(Unsubscribe);
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
            return subscription.SubscriptionToken;
        }

        protected virtual void InternalPublish(params object[] arguments)
        {
            foreach (var execute in PruneAndReturnStrategies())
            {
                execute(arguments);
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.SubscriptionToken == token);
            }
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                return _subscriptions.Any(s => s.SubscriptionToken == token);
            }
        }

        protected EventSubscription Find(Delegate subscriber)
        {
            lock (_subscriptions)
            {
                return _subscriptions.FirstOrDefault(s => s.Action.TargetEquals(subscriber));
            }
        }

        private List<Action<object[]>> PruneAndReturnStrategies()
        {
            var strategies = new List<Action<object[]>>();
            lock (_subscriptions)
            {
                for (var i = _subscriptions.Count - 1; i >= 0; i--)
                {
                    var strategy = _subscriptions[i].GetExecutionStrategy();
                    if (strategy == null)
                        _subscriptions.RemoveAt(i);
                    else
                        strategies.Insert(0, strategy);
                }
            }
            return strategies;
        }
    }
}
