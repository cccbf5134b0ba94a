using System;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols.Api.Request {
    /// <summary>
    /// The call that every limiter's caller makes (the same rule as 121's copy of this class): the
    /// expired times are dropped, a call over the per-second limit is logged and answered with
    /// default(T) without running func, otherwise its time is queued (the queue capped at its
    /// limit) and func runs.
    /// </summary>
    public partial class SlidingWindowLimiter {
        public async Task<T> CallAsync<T>(Func<Task<T>> func) {
            var now = DateTime.UtcNow;
            lock(sync) {
                while(ReqeustQueue.Count > 0 && IsExpire(ReqeustQueue.Peek()))
                    ReqeustQueue.Dequeue();

                if(ReqeustQueue.Count >= limit) {
                    Logger.Error("SlidingWindowLimiter:" + _name + " Rate limit exceeded");
                    return default(T);
                }

                ReqeustQueue.Enqueue(now);
                if(ReqeustQueue.Count > queueLimit)
                    ReqeustQueue.Dequeue();
            }
            return await func().ConfigureAwait(false);
        }
    }
}
