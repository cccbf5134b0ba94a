using System;
using System.Collections.Generic;
using System.Threading;
using Weldalio.EventAggragetor.Abstraction;

namespace Weldalio.EventAggragetor
{
    /// <summary>
    /// Creates each event type once and hands the same instance to every caller. UIThread
    /// subscribers of its events run on the synchronization context it was created on.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { SynchronizationContext = _context };
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }
}
