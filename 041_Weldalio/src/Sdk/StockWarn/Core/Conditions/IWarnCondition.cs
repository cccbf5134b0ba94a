using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.Core.Conditions
{
    /// <summary>One kind of condition a rule can hold, registered under its key.</summary>
    public interface IWarnCondition
    {
        string Key { get; }

        /// <summary>How the condition shows in the local catalogue; null keeps it out of the catalogue.</summary>
        LocalConditionInfo CatalogInfo { get; }

        /// <summary>False for conditions the cloud evaluates; those are never evaluated on quotes.</summary>
        bool IsQuoteDriven { get; }

        /// <summary>The value proposed for a new rule, from the security's current quote.</summary>
        string DefaultValue(QuoteSnapshot snapshot, int priceDecimals);

        /// <summary>Which security, feed and fields the condition needs.</summary>
        SubscriptionSpec Describe(WarnRule rule, WarnRuleCondition condition);

        ConditionVerdict Evaluate(WarnRule rule, WarnRuleCondition condition, IConditionContext context);
    }

    /// <summary>The field values a condition is evaluated on.</summary>
    public interface IConditionContext
    {
        bool TryGet(Field field, out object value);
    }
}
