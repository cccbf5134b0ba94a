/*
 * Two mirrored conditions on the BLOCK_ACCER quote field. The rise form needs a metric of zero or
 * more that reaches the threshold, and the fall form needs zero or less whose absolute value
 * reaches it. With a metric of -1.5 and a threshold of 1, only the fall form fires. A metric of
 * exactly 0 passes both guards, so a threshold of 0 makes both fire.
 */
using System;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.Core.Conditions.Builtin
{
    public sealed class FastRiseCondition : QuoteConditionBase
    {
        public override string Key => "e";
        protected override QuoteField MetricField => QuoteFields.BLOCK_ACCER;
        protected override bool Guard(double metric) => metric >= 0;
        protected override bool Test(double metric, double threshold) => metric >= threshold;
        protected override string DisplayTextKey => "Warn.WarnType.5MinRiseOver";
        protected override string UnitKey => "Common.Unit.Percentage";

        /// <summary>
        /// Gives "1.00" once the snapshot has data and "0.00" when it is null or empty; the fall
        /// form uses the same rule.
        /// </summary>
        public override string DefaultValue(QuoteSnapshot snapshot, int priceDecimals)
            => snapshot == null || snapshot.IsEmpty ? "0.00" : "1.00";
    }

    public sealed class FastFallCondition : QuoteConditionBase
    {
        public override string Key => "f";
        protected override QuoteField MetricField => QuoteFields.BLOCK_ACCER;
        protected override bool Guard(double metric) => metric <= 0;
        protected override bool Test(double metric, double threshold) => Math.Abs(metric) >= threshold;
        protected override string DisplayTextKey => "Warn.WarnType.5MinFallOver";
        protected override string UnitKey => "Common.Unit.Percentage";

        public override string DefaultValue(QuoteSnapshot snapshot, int priceDecimals)
            => snapshot == null || snapshot.IsEmpty ? "0.00" : "1.00";
    }
}
