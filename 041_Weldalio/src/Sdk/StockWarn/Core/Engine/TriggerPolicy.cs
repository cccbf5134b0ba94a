/*
 * Suppresses repeated triggers. A (rule id, condition key) pair that fired within IntervalSeconds
 * is blocked, and when auction silence is on, every trigger between 9:15 and 9:29 is blocked.
 * TryMark is the check-and-record step callers run before producing a message. Forget and Retain
 * drop records for rules that are gone, so the map does not keep stale ids. The map is guarded by
 * one lock, but the silence check reads the clock outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.Core.Engine;

/// <summary>
/// 触发防抖策略——按 (规则标识, 条件键) 记下最近一次触发时间，间隔内的重复触发被拦下；
/// 另可在集合竞价时段静默。
/// </summary>
public sealed class TriggerPolicy
{
    public const long DefaultIntervalSeconds = 5;

    private readonly IClock _clock;
    private readonly object _gate = new();
    /// <summary>
    /// Holds the Unix second of the last accepted trigger for each pair. Blocked attempts are not
    /// recorded, so they do not extend the quiet window.
    /// </summary>
    private readonly Dictionary<(WarnRuleId, string), long> _lastTrigger
        = new Dictionary<(WarnRuleId, string), long>();

    public TriggerPolicy(IClock clock) => _clock = clock;

    public long IntervalSeconds { get; set; } = DefaultIntervalSeconds;

    /// <summary>集合竞价静默开关：开启时 9:15–9:29 不触发。</summary>
    public bool AuctionSilenceEnabled { get; set; }

    public bool IsSilenced()
    {
        if (!AuctionSilenceEnabled) return false;
        DateTime now = _clock.Now;
        // 9:15 through 9:29 inclusive are silenced, and 9:30 is not. Only the hour and minute of
        // the clock's local Now are checked, not the date.
        return now.Hour == 9 && now.Minute >= 15 && now.Minute <= 29;
    }

    /// <summary>
    /// 原子地检查并登记一次触发。返回 false 表示被防抖或静默拦下——调用方不应出消息。
    /// </summary>
    public bool TryMark(WarnRuleId ruleId, string conditionKey)
    {
        // A silenced attempt returns before touching the map, so it leaves no record.
        if (IsSilenced()) return false;

        var key = (ruleId, conditionKey);
        long now = _clock.UnixSeconds;
        lock (_gate)
        {
            // The comparison is inclusive. With an interval of 5 and the last trigger at 100, a
            // call at 105 is blocked and a call at 106 is accepted and recorded.
            if (_lastTrigger.TryGetValue(key, out long last) && (now - last) <= IntervalSeconds)
                return false;
            _lastTrigger[key] = now;
            return true;
        }
    }

    public void Forget(WarnRuleId ruleId)
    {
        lock (_gate)
        {
            // Matching keys are copied to a list first, because the dictionary cannot be changed
            // while it is being enumerated.
            var stale = _lastTrigger.Keys.Where(k => k.Item1.Equals(ruleId)).ToList();
            foreach (var k in stale) _lastTrigger.Remove(k);
        }
    }

    /// <summary>把给定规则集之外的触发记录全部冲掉。</summary>
    public void Retain(IEnumerable<WarnRuleId> keep)
    {
        // The keep set is built before taking the lock, so the caller's enumerable is read outside
        // the critical section.
        var keep_ = new HashSet<WarnRuleId>(keep);
        lock (_gate)
        {
            var stale = _lastTrigger.Keys.Where(k => !keep_.Contains(k.Item1)).ToList();
            foreach (var k in stale) _lastTrigger.Remove(k);
        }
    }
}
