using System;
using System.Collections.Generic;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// Hands an event to everyone who subscribed to its type: a published value reaches each
    /// handler of that type, in the order they subscribed, on the publisher's thread.
    /// </summary>
    public sealed class DistributedEventBus
    {
        public static DistributedEventBus Instance { get; } = new DistributedEventBus();

        private readonly object _lock = new object();
        private readonly Dictionary<Type, List<Delegate>> _handlers = new Dictionary<Type, List<Delegate>>();

        private DistributedEventBus()
        {
        }

        public void Subscribe<T>(Action<T> handler)
        {
            lock (_lock)
            {
                if (!_handlers.TryGetValue(typeof(T), out var list))
                {
                    _handlers[typeof(T)] = list = new List<Delegate>();
                }
                list.Add(handler);
            }
        }

        public void Unsubscribe<T>(Action<T> handler)
        {
            lock (_lock)
            {
                if (_handlers.TryGetValue(typeof(T), out var list))
                {
                    list.Remove(handler);
                }
            }
        }

        public void Publish<T>(T data)
        {
            Delegate[] handlers;
            lock (_lock)
            {
                if (!_handlers.TryGetValue(typeof(T), out var list))
                {
                    return;
                }
                handlers = list.ToArray();
            }
            foreach (Action<T> handler in handlers)
            {
                handler(data);
            }
        }
    }
}
