/*
 * Fires when the day's rise percentage is zero or negative and its absolute size reaches the
 * threshold. For example, -3.2 against a threshold of 3 passes both Guard and Test, while +3.2
 * fails Guard.
 */
using System;
using Weldalio.Core;
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.Core.Conditions.Builtin
{
    public sealed class DayFallCondition : QuoteConditionBase
    {
        public override string Key => "d";
        protected override QuoteField MetricField => QuoteFields.rise_percentage;
        protected override bool Guard(double metric) => metric <= 0;
        protected override bool Test(double metric, double threshold) => Math.Abs(metric) >= threshold;
        protected override string DisplayTextKey => "Warn.WarnType.DayFallOver";
        protected override string UnitKey => "Common.Unit.Percentage";

        public override string DefaultValue(QuoteSnapshot snapshot, int priceDecimals)
        {
            return LocalDefaults.TryRead(snapshot, QuoteFields.rise_percentage, out var v) ? GetFormat(v, priceDecimals) : "0.00";
        }

        private static string GetFormat(double v, int priceDecimals)
        {
            // The default threshold sits one last-decimal step beyond the current fall: with v =
            // -2.5 and priceDecimals = 2, |-2.5 - 0.01| formats as "2.51". A flat or rising day
            // gives "1.00", and an unreadable snapshot gives "0.00".
            return v < 0
                ? Math.Abs(v - Math.Pow(0.1, priceDecimals)).ToString($"F{priceDecimals}")
                : "1.00";
        }
    }
}
