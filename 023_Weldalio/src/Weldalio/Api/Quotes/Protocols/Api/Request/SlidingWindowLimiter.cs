/*
 * Keeps the state for a named limiter over a one-second window: a per-second call limit, a queue
 * size limit, a lock object and a queue of request timestamps. IsExpire decides whether a
 * timestamp still lies inside that window.
 */
#region

using System;
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core.Protocols;

#endregion

namespace Weldalio.Api.Quotes.Protocols.Api.Request {
    public partial class SlidingWindowLimiter {
        private readonly int limit;
        private readonly int queueLimit;
        private readonly string _name;
        private readonly object sync = new object();
        private readonly Queue<DateTime> ReqeustQueue = new Queue<DateTime>();
        /// <summary>
        /// Returns true when the given time is at least one second before the current UTC time, or
        /// lies in the future. For example, 1.5 seconds ago gives true and 0.3 seconds ago gives
        /// false.
        /// </summary>
        private bool IsExpire(DateTime utcNow) {
            var diff = DateTime.UtcNow - utcNow;
            var sec  = diff.TotalSeconds;

            if(sec >= 1 || sec < 0)
                return true;

            return false;
        }
        public SlidingWindowLimiter(string name, int maxCallsPerSecond, int maxQueueSize) {
            _name = name;
            limit = maxCallsPerSecond;
            queueLimit = maxQueueSize;
        }
    }
}
