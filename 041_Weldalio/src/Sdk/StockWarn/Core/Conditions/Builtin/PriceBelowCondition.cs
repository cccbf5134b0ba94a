/*
 * Defines the "b" condition, which compares the latest price against the threshold with <=. Its
 * default threshold is the current price minus one unit in the last shown decimal place, or "0.00"
 * when the price cannot be read.
 */
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Core;

namespace Weldalio.Sdk.StockWarn.Core.Conditions.Builtin;

/// <summary>b:现价小于。</summary>
public sealed class PriceBelowCondition : QuoteConditionBase
{
    public override string Key => "b";
    protected override QuoteField MetricField => QuoteFields.latest;
    protected override bool Test(double metric, double threshold) => metric <= threshold;
    protected override string DisplayTextKey => "Common.SecurityLowerTo";
    protected override string UnitKey => "Common.Unit.Yuan";

    public override string DefaultValue(QuoteSnapshot snapshot, int priceDecimals)
    {
        return LocalDefaults.TryRead(snapshot, QuoteFields.latest, out double v) ? GetFormat(v, priceDecimals) : LocalDefaults.Fallback;
    }

    /// <summary>
    /// For example, latest 10.5 with 2 decimals gives 10.5 - 0.01, formatted as "10.49". At 0
    /// decimals the step is a whole unit.
    /// </summary>
    private static string GetFormat(double v, int priceDecimals) => (v - System.Math.Pow(10, -priceDecimals)).ToString("F" + priceDecimals);
}
