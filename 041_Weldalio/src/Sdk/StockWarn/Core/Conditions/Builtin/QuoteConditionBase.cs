/*
 * Shared evaluation for conditions driven by a single quote metric. Subclasses supply the key, the
 * metric field, an optional sign Guard and the threshold Test. The base subscribes to the latest
 * price plus that metric, then runs its checks in a fixed order: parse the threshold, read the
 * metric, reject bad or NaN values, apply Guard, then Test. Any failed step gives No.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.Core.Conditions.Builtin
{
    public abstract class QuoteConditionBase : IWarnCondition
    {
        public abstract string Key { get; }

        protected abstract QuoteField MetricField { get; }

        protected virtual bool Guard(double metric) => true;

        protected abstract bool Test(double metric, double threshold);

        protected abstract string DisplayTextKey { get; }
        protected abstract string UnitKey { get; }

        public LocalConditionInfo CatalogInfo
            => new LocalConditionInfo(DisplayTextKey, UnitKey, 0, 1);

        public bool IsQuoteDriven => true;

        public abstract string DefaultValue(QuoteSnapshot snapshot, int priceDecimals);

        public SubscriptionSpec Describe(WarnRule rule, WarnRuleCondition condition)
            => new SubscriptionSpec(rule.Security, FeedKind.Quote, new Field[] { QuoteFields.latest, MetricField }, null);

        public ConditionVerdict Evaluate(WarnRule rule, WarnRuleCondition condition, IConditionContext context)
        {
            // double.TryParse here uses the current culture, and a value it cannot read, such as
            // an empty string, means the rule never fires.
            if (!double.TryParse(condition.Value, out var threshold)) return ConditionVerdict.No;
            if (!context.TryGet(MetricField, out var raw) || raw.IsBad()) return ConditionVerdict.No;

            var metric = raw.ValueAsDouble();
            if (double.IsNaN(metric)) return ConditionVerdict.No;
            if (!Guard(metric)) return ConditionVerdict.No;
            if (!Test(metric, threshold)) return ConditionVerdict.No;

            // If the latest price is missing or bad, the metric value itself is reported as the
            // trigger price.
            double price = metric;
            if (context.TryGet(QuoteFields.latest, out var p) && !p.IsBad())
                price = p.ValueAsDouble();

            return ConditionVerdict.Yes(price);
        }
    }
}
