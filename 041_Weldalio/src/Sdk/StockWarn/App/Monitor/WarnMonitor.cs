using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Conditions;
using Weldalio.Sdk.StockWarn.Core.Conditions.Builtin;
using Weldalio.Sdk.StockWarn.Core.Engine;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.App.Monitor
{
    /// <summary>
    /// 盯盘引擎：为启用规则的条件订阅行情，每笔行情并入该股快照后逐条件判定，
    /// 经触发策略（防抖、集合竞价静默）放行的结果交给回调。
    /// Remote conditions are not registered here, so the cloud alone evaluates them.
    /// </summary>
    public sealed class WarnMonitor
    {
        /// <summary>Fields the warn window and service read from a snapshot besides the conditions' own.</summary>
        private static readonly Field[] DisplayFields =
        {
            QuoteFields.security_name, QuoteFields.latest, QuoteFields.prev_close, QuoteFields.upperlim, QuoteFields.lowerlim,
        };

        private readonly IQuoteFeed _feed;
        private readonly ConditionRegistry _registry;
        private readonly TriggerPolicy _policy;
        private readonly IClock _clock;
        private readonly Action<WarnEvent> _onTriggered;
        private readonly object _gate = new object();

        private IReadOnlyList<WarnRule> _rules = new List<WarnRule>();
        private IDisposable _subscription;
        private bool _stopped;

        public WarnMonitor(IQuoteFeed feed, ConditionRegistry registry, TriggerPolicy policy, IClock clock, Action<WarnEvent> onTriggered)
        {
            _feed = feed;
            _registry = registry;
            _policy = policy;
            _clock = clock;
            _onTriggered = onTriggered;
            // After a market change or reconnect the pushes are gone; the same rules subscribe again.
            _feed.Reset += () => _ = ResubscribeAsync();
        }

        /// <summary>The last quote seen per security, merged field by field.</summary>
        public QuoteSnapshotStore Snapshots { get; } = new QuoteSnapshotStore();

        /// <summary>
        /// Replaces the watched rules: the old subscription is dropped, the enabled rules' fields
        /// are subscribed, and the current quotes are evaluated at once, so a condition already met
        /// fires without waiting for the next push. Debounce records of rules no longer present are
        /// forgotten.
        /// </summary>
        public Task UpdateRulesAsync(IReadOnlyList<WarnRule> rules)
        {
            lock (_gate)
            {
                _rules = rules ?? new List<WarnRule>();
                _stopped = false;
            }
            _policy.Retain(rules?.Select(r => r.Id) ?? Enumerable.Empty<WarnRuleId>());
            return ResubscribeAsync();
        }

        public void Stop()
        {
            lock (_gate)
            {
                _stopped = true;
                _subscription?.Dispose();
                _subscription = null;
            }
        }

        public IReadOnlyList<ConditionDescriptor> LocalConditionCatalog() => _registry.LocalCatalog();

        /// <summary>The registered condition's default value on the security's snapshot; "0.00" for an unknown key.</summary>
        public string LocalDefaultValue(Security security, string conditionKey, int priceDecimals)
        {
            var condition = _registry.Get(conditionKey);
            return condition == null ? LocalDefaults.Fallback : condition.DefaultValue(Snapshots.Read(security), priceDecimals);
        }

        /// <summary>Reads the security's quote once into its snapshot, with every field a condition or the window needs.</summary>
        public async Task EnsureQuoteAsync(Security security)
        {
            if (Security.IsNullOrBad(security)) return;
            var probe = new WarnRule { Security = security };
            var fields = _registry.All
                .SelectMany(c => c.Describe(probe, new WarnRuleCondition(c.Key, string.Empty)).Fields)
                .Concat(DisplayFields)
                .Distinct()
                .ToList();
            foreach (var tick in await _feed.QueryAsync(FeedKind.Quote, new[] { security }, fields).ConfigureAwait(false))
                Snapshots.Merge(tick);
        }

        private async Task ResubscribeAsync()
        {
            IReadOnlyList<WarnRule> rules;
            lock (_gate)
            {
                _subscription?.Dispose();
                _subscription = null;
                if (_stopped) return;
                rules = _rules;
            }

            var specs = rules.Where(r => r.Enabled)
                .SelectMany(r => r.Conditions.Select(c => (Condition: _registry.Get(c.Key), Rule: r, Value: c)))
                .Where(x => x.Condition != null && x.Condition.IsQuoteDriven)
                .Select(x => x.Condition.Describe(x.Rule, x.Value))
                .Where(s => !s.IsEmpty && Security.IsGood(s.Security))
                .ToList();
            if (specs.Count == 0) return;

            var securities = specs.Select(s => s.Security).Distinct().ToList();
            var fields = specs.SelectMany(s => s.Fields).Distinct().ToList();
            var subscription = _feed.Subscribe(FeedKind.Quote, securities, fields, OnTick);
            lock (_gate)
            {
                // Rules changed or the monitor stopped while subscribing: this subscription is stale.
                if (_stopped || !ReferenceEquals(rules, _rules))
                {
                    subscription.Dispose();
                    return;
                }
                _subscription = subscription;
            }

            foreach (var tick in await _feed.QueryAsync(FeedKind.Quote, securities, fields).ConfigureAwait(false))
                OnTick(tick);
        }

        private void OnTick(QuoteTick tick)
        {
            var snapshot = Snapshots.Merge(tick);
            List<WarnRule> rules;
            lock (_gate)
            {
                if (_stopped) return;
                rules = _rules.Where(r => r.Enabled && r.Security == tick.Security).ToList();
            }

            var context = new SnapshotContext(snapshot);
            foreach (var rule in rules)
            {
                foreach (var condition in rule.Conditions)
                {
                    var warnCondition = _registry.Get(condition.Key);
                    if (warnCondition == null || !warnCondition.IsQuoteDriven) continue;
                    var verdict = warnCondition.Evaluate(rule, condition, context);
                    if (!verdict.Triggered || !_policy.TryMark(rule.Id, condition.Key)) continue;
                    _onTriggered?.Invoke(new WarnEvent
                    {
                        RuleId = rule.Id,
                        ConditionKey = condition.Key,
                        Security = rule.Security,
                        SecurityName = rule.SecurityName,
                        TriggeredPrice = verdict.Price,
                        TriggerMode = rule.TriggerMode,
                        // The text the rule shows: a remote condition's own, else the local comment.
                        Text = condition.IndexText ?? rule.LocalMeta?.Comment,
                        Time = _clock.Now,
                    });
                }
            }
        }

        private sealed class SnapshotContext : IConditionContext
        {
            private readonly QuoteSnapshot _snapshot;

            public SnapshotContext(QuoteSnapshot snapshot) => _snapshot = snapshot;

            public bool TryGet(Field field, out object value) => _snapshot.TryGet(field, out value);
        }
    }

    /// <summary>The last value of each field per security, as the feed delivered them.</summary>
    public sealed class QuoteSnapshotStore
    {
        private readonly Dictionary<Security, Dictionary<Field, object>> _values = new Dictionary<Security, Dictionary<Field, object>>();

        /// <summary>A copy of the security's values; QuoteSnapshot.Empty when none came yet.</summary>
        public QuoteSnapshot Read(Security security)
        {
            lock (_values)
            {
                return security != null && _values.TryGetValue(security, out var fields)
                    ? new QuoteSnapshot(security, new Dictionary<Field, object>(fields))
                    : QuoteSnapshot.Empty;
            }
        }

        /// <summary>
        /// A push may carry only some fields: the others keep their last value. Returns the merged
        /// snapshot.
        /// </summary>
        internal QuoteSnapshot Merge(QuoteTick tick)
        {
            lock (_values)
            {
                if (!_values.TryGetValue(tick.Security, out var fields))
                    _values[tick.Security] = fields = new Dictionary<Field, object>();
                foreach (var pair in tick.Values ?? new Dictionary<Field, object>())
                    fields[pair.Key] = pair.Value;
                return new QuoteSnapshot(tick.Security, new Dictionary<Field, object>(fields));
            }
        }
    }
}
