/*
 * Counts AI data-access calls per scope and category for the current UTC day, and refuses a call
 * once a caller-supplied daily limit is passed. One lazily built instance holds a concurrent map
 * from a (scope, yyyyMMdd date, category) key to a counter cell. TryConsume increments the cell
 * atomically, and GetUsed and GetStatus read it. A new day needs no reset, because a new date
 * string yields new keys. Cells created more than two days ago are removed by a background loop
 * every six hours, and inline by TryConsume once 24 hours have passed since the last sweep.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// 每日配额计数器 - 线程安全实现，按 history/sort/news 分桶计数，并周期性清理过期记录。
    /// </summary>
    internal sealed class AiDailyQuotaCounter
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode builds the single instance on the first
        /// read of Instance, which also starts the background cleanup loop.
        /// </summary>
        private static readonly Lazy<AiDailyQuotaCounter> _instance = new(() => new AiDailyQuotaCounter());
        private const int CleanupIntervalHours = 24;

        public static AiDailyQuotaCounter Instance => _instance.Value;

        private readonly ConcurrentDictionary<QuotaKey, CounterCell> _counters = new();
        private string _currentDate = DateTime.UtcNow.ToString("yyyyMMdd");
        private DateTime _lastCleanupTime = DateTime.UtcNow;

        private AiDailyQuotaCounter()
        {
            _ = Task.Run(CleanupLoopAsync);
        }

        /// <summary>
        /// 尝试消费配额
        /// </summary>
        public bool TryConsume(string scope, QuotaCategory category, int limit, out int remaining)
        {
            TryCleanup();

            var key = new QuotaKey(scope, _currentDate, category);
            // Under a race GetOrAdd may run the factory more than once, but only one cell is
            // stored and returned to every caller, so all increments reach the same counter.
            var cell = _counters.GetOrAdd(key, static _ => new CounterCell());
            // The count still rises when the limit is already reached. For example, with limit 3
            // the fourth call gets count 4 and remaining Math.Max(0, 3 - 4) = 0, and it returns
            // false.
            var count = Interlocked.Increment(ref cell.Count);
            remaining = Math.Max(0, limit - count);
            if (count > limit)
            {
                Logger.Warning($"[AiDataAccess] Daily quota exceeded: scope={scope}, category={category}, count={count}, limit={limit}", true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取已使用的配额
        /// </summary>
        public int GetUsed(string scope, QuotaCategory category)
        {
            // The date comes from the clock rather than _currentDate, so just after UTC midnight
            // this reads the new day's key, which gives 0 if it is unused.
            var key = new QuotaKey(scope, DateTime.UtcNow.ToString("yyyyMMdd"), category);
            return _counters.TryGetValue(key, out var cell)
                ? Volatile.Read(ref cell.Count)
                : 0;
        }

        /// <summary>
        /// 获取当前配额状态
        /// </summary>
        public (int used, int remaining, int limit) GetStatus(string scope, QuotaCategory category, int limit)
        {
            var used = GetUsed(scope, category);
            return (used, Math.Max(0, limit - used), limit);
        }

        /// <summary>
        /// 重置指定 Scope 的配额
        /// </summary>
        public void Reset(string scope)
        {
            // Removes only this scope's keys for the current date, so the next TryConsume starts a
            // fresh cell at count 1.
            foreach (QuotaCategory category in Enum.GetValues(typeof(QuotaCategory)))
            {
                var key = new QuotaKey(scope, _currentDate, category);
                _counters.TryRemove(key, out _);
            }
        }

        /// <summary>
        /// 根据 API 名称获取配额分类
        /// </summary>
        public static QuotaCategory GetCategoryFromApi(string api)
        {
            if (AiDataAccessPolicy.IsHistoryApi(api))
            {
                return QuotaCategory.History;
            }
            else if (AiDataAccessPolicy.IsSortApi(api))
            {
                return QuotaCategory.Sort;
            }
            else if (AiDataAccessPolicy.IsNewsApi(api))
            {
                return QuotaCategory.News;
            }
            // The checks run in the order history, sort, news, so the first match wins, and an API
            // matching none falls back to the History bucket.
            return QuotaCategory.History;
        }

        /// <summary>
        /// 清理过期的配额记录（超过2天的记录）
        /// </summary>
        private void TryCleanup()
        {
            var currentDate = DateTime.UtcNow.ToString("yyyyMMdd");

            if (_currentDate != currentDate)
            {
                _currentDate = currentDate;
            }

            // The background loop also resets _lastCleanupTime, so its six-hourly sweeps usually
            // keep this inline sweep from running.
            if ((DateTime.UtcNow - _lastCleanupTime).TotalHours < CleanupIntervalHours)
            {
                return;
            }

            // 执行清理
            CleanupOldEntries();
        }

        /// <summary>
        /// 清理过期记录
        /// </summary>
        private void CleanupOldEntries()
        {
            // Age is judged by the cell's CreatedAt, not by the Date in its key.
            var cutoffDate = DateTime.UtcNow.AddDays(-2);
            var keysToRemove = new System.Collections.Generic.List<QuotaKey>();

            foreach (var kvp in _counters)
            {
                if (kvp.Value.CreatedAt < cutoffDate)
                {
                    keysToRemove.Add(kvp.Key);
                }
            }

            foreach (var key in keysToRemove)
            {
                _counters.TryRemove(key, out _);
            }

            _lastCleanupTime = DateTime.UtcNow;

            if (keysToRemove.Count > 0)
            {
                Logger.Info($"[AiDataAccess] Cleaned up {keysToRemove.Count} expired quota entries", true);
            }
        }

        private async Task CleanupLoopAsync()
        {
            while (!CancellationToken.None.IsCancellationRequested)
            {
                try
                {
                    // CleanupIntervalHours / 4d = 24 / 4.0 = 6 hours between sweeps.
                    // CancellationToken.None is never cancelled, so the loop runs for the life of
                    // the process.
                    await Task.Delay(TimeSpan.FromHours(CleanupIntervalHours / 4d));
                    CleanupOldEntries();
                }
                catch
                {
                    // 忽略后台清理异常，避免任务崩溃
                }
            }
        }

        private readonly struct QuotaKey : IEquatable<QuotaKey>
        {
            public string Scope { get; }

            public string Date { get; }

            public QuotaCategory Category { get; }

            public QuotaKey(string scope, string date, QuotaCategory category)
            {
                Scope = scope;
                Date = date;
                Category = category;
            }

            public bool Equals(QuotaKey other)
                => Scope == other.Scope && Date == other.Date && Category == other.Category;

            public override bool Equals(object? obj)
                => obj is QuotaKey other && Equals(other);

            public override int GetHashCode()
                => HashCode.Combine(Scope, Date, Category);

            public override string ToString() => $"{Scope}:{Date}:{Category}";
        }

        private sealed class CounterCell
        {
            /// <summary>
            /// This is a field, not a property, so Interlocked.Increment and Volatile.Read can take
            /// it by ref.
            /// </summary>
            public int Count;
            public readonly DateTime CreatedAt = DateTime.UtcNow;
        }

        /// <summary>
        /// 配额分类
        /// </summary>
        public enum QuotaCategory
        {
            History, // AIfind history
            Sort,    // AIfind sort / sortPublic
            News,    // AIfind news
        }
    }
}
