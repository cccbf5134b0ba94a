/*
 * Caps calls within a one-second sliding window. A locked queue holds the UTC start time of each
 * admitted call, and stale stamps are dropped on every call. A call is refused once the queue
 * already holds _maxCallsPerSecond entries.
 */
using Weldalio.Core.Protocols;
namespace Weldalio.Api.Quotes.Protocols.Api.Request
{
    public class SlidingWindowLimiter
    {
        private readonly Queue<DateTime> _lastCalls = new();
        private readonly int _maxCallsPerSecond;
        private readonly int _maxQueueSize;
        private readonly string _name;
        private readonly object _lock = new();

        public SlidingWindowLimiter(string name, int maxCallsPerSecond, int maxQueueSize)
        {
            _name = name;
            _maxCallsPerSecond = maxCallsPerSecond;
            _maxQueueSize = maxQueueSize;
        }
        private bool IsOutRange(DateTime time)
        {
            var totall = DateTime.UtcNow - time;

            // A stamp in the future, as after a clock change, also counts as expired.
            if (totall.TotalSeconds >= 1 || totall.TotalSeconds < 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// func runs outside the lock, so a slow call does not hold up other callers.
        /// </summary>
        public async Task<T> CallAsync<T>(Func<Task<T>> func)
        {
            DateTime now = DateTime.UtcNow;
            lock (_lock)
            {
                // 清除过期的调用记录
                while (_lastCalls.Count > 0 && IsOutRange(_lastCalls.Peek()))
                {
                    _lastCalls.Dequeue();
                }
            }

            lock (_lock)
            {
                // 检查队列是否已满
                if (_lastCalls.Count >= _maxCallsPerSecond)
                {
                    Logger.Error("SlidingWindowLimiter:" + _name + " Rate limit exceeded");
                    // A refused call never runs func and returns default(T), which is null for
                    // reference types.
                    return default(T);
                }

                _lastCalls.Enqueue(now);
                // This trim can only fire when _maxQueueSize is below _maxCallsPerSecond.
                if (_lastCalls.Count > _maxQueueSize)
                {
                    _lastCalls.Dequeue();
                }
            }
            // 执行函数并等待结果
            return await func().ConfigureAwait(false);
        }
    }
}
