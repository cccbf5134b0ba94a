/*
 * Keeps a locked history of at most ten securities that held focus long enough, newest first. Push
 * closes out the previous focus by timing it against the new item, and stores it only after at
 * least ten seconds, one entry per code. PushTop pushes a sentinel to end the current focus, then
 * forgets it; Pop, Clear and GetAll act on the stored list.
 */
using System;
using System.Collections.Generic;
using Weldalio.Context;
using Weldalio.Sdk;
using System.Linq;
using Weldalio.Util;

namespace Weldalio.ContextImpl
{
    public class RecentSecurityTracker : Singleton<RecentSecurityTracker>, IRecentSecurityTracker, IWeldalioInterface
    {
        private readonly List<RecentSecurityFocus> _items = new List<RecentSecurityFocus>();

        private const int MaxCount = 10;
        private const int MinDwellTime = 10; // seconds
        private readonly object _lock = new object();

        /// <summary>
        /// The focus still in progress; Push stores it only once a later item ends it.
        /// </summary>
        private RecentSecurityFocus _lastFocus;

        public void PushTop()
        {
            Push(new RecentSecurityFocus { Code = Core.Security.BadSecurity, Timestamp = DateTime.Now });
            _lastFocus = null;
        }

        public void Push(RecentSecurityFocus item)
        {
            if (_lastFocus == null)
            {
                _lastFocus = item;
                return;
            }

            // Focus at t=0s and next push at t=25s give DwellTime 25 and move Timestamp to 25s,
            // when focus left; a push at t=5s gives 5, so the old focus is dropped.
            _lastFocus.DwellTime = (int)(item.Timestamp - _lastFocus.Timestamp).TotalSeconds;
            _lastFocus.Timestamp = item.Timestamp;
            if (_lastFocus.DwellTime < MinDwellTime)
            {
                _lastFocus = item;
                return;
            }

            lock (_lock)
            {
                _items.RemoveAll(x => x.Code == _lastFocus.Code);

                _items.Add(_lastFocus);

                _items.Sort((a, b) =>
                {
                    int cmp = b.Timestamp.CompareTo(a.Timestamp);

                    if (cmp == 0)
                        return b.DwellTime.CompareTo(a.DwellTime);

                    return cmp;
                });

                if (_items.Count > MaxCount)
                    _items.RemoveRange(MaxCount, _items.Count - MaxCount);

                _lastFocus = item;
            }
        }

        public bool Pop(Core.Security code)
        {
            lock (_lock)
            {
                var originalSize = _items.Count;
                _items.RemoveAll(x => x.Code == code);
                return _items.Count < originalSize;
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _items.Clear();
            }
        }

        public IReadOnlyList<RecentSecurityFocus> GetAll()
        {
            lock (_lock)
            {
                return _items.ToList();
            }
        }
    }
}
