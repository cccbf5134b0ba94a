using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Weldalio.Table.Core.Rendering.Engine.Pool
{
    /// <summary>
    /// A cache whose entries expire a fixed time after they were last used. Past its limit the
    /// expired entries go first, then the least recently used ones.
    /// </summary>
    internal class ExpiringPool<TKey, TValue>
    {
        private readonly ConcurrentDictionary<TKey, Entry> _entries = new ConcurrentDictionary<TKey, Entry>();
        private readonly TimeSpan _timeToLive;
        private readonly int _limit;

        public ExpiringPool(TimeSpan timeToLive, int limit)
        {
            _timeToLive = timeToLive;
            _limit = limit;
        }

        public int Count => _entries.Count;

        public TValue GetOrAdd(TKey key, Func<TKey, TValue> create)
        {
            var now = DateTime.UtcNow;
            if (_entries.TryGetValue(key, out var entry))
            {
                entry.LastUsed = now;
                return entry.Value;
            }

            entry = _entries.GetOrAdd(key, k => new Entry(create(k), now));
            if (_entries.Count > _limit)
            {
                Trim();
            }
            return entry.Value;
        }

        /// <summary>
        /// Removes the entries not used within the time to live.
        /// </summary>
        public void Cleanup()
        {
            var oldest = DateTime.UtcNow - _timeToLive;
            foreach (var pair in _entries)
            {
                if (pair.Value.LastUsed < oldest)
                {
                    _entries.TryRemove(pair.Key, out _);
                }
            }
        }

        public void ClearCache()
        {
            _entries.Clear();
        }

        private void Trim()
        {
            Cleanup();
            int excess = _entries.Count - _limit;
            if (excess <= 0)
            {
                return;
            }
            foreach (var pair in _entries.OrderBy(p => p.Value.LastUsed).Take(excess).ToList())
            {
                _entries.TryRemove(pair.Key, out _);
            }
        }

        private sealed class Entry
        {
            public Entry(TValue value, DateTime lastUsed)
            {
                Value = value;
                LastUsed = lastUsed;
            }

            public TValue Value { get; }

            public DateTime LastUsed { get; set; }
        }
    }
}
