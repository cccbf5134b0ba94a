/*
 * Condition under key "g" with no local behaviour: it asks for no subscription, is not
 * quote-driven, and has a fixed default value of "0.00".
 */
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.Core.Conditions.Builtin
{
    // Never evaluates locally and so never fires.
    public sealed class ReportCondition : IWarnCondition
    {
        public string Key => "g";
        public bool IsQuoteDriven => false;

        public SubscriptionSpec Describe(WarnRule rule, WarnRuleCondition condition)
            => SubscriptionSpec.None;

        public ConditionVerdict Evaluate(WarnRule rule, WarnRuleCondition condition, IConditionContext context)
            => ConditionVerdict.No;

        /// <summary>
        /// Returns null instead of a LocalConditionInfo, unlike the quote-driven conditions.
        /// </summary>
        public LocalConditionInfo CatalogInfo => null;
        public string DefaultValue(QuoteSnapshot snapshot, int priceDecimals) => "0.00";
    }
}
