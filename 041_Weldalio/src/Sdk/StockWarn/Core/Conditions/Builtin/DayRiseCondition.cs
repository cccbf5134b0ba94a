/*
 * Defines the "c" condition, which fires when the day's rise percentage is at or above the user's
 * threshold. Guard screens out negative rises before Test runs. The suggested default threshold is
 * read from the snapshot through LocalDefaults and formatted one display unit above the current
 * rise.
 */
using Weldalio.Sdk.StockWarn.Core.Abstractions;
using Weldalio.Sdk.StockWarn.Core.Model;
using Weldalio.Core;

namespace Weldalio.Sdk.StockWarn.Core.Conditions.Builtin;

/// <summary>c:日涨幅大于等于。负涨幅不参与判定;默认值为当前涨幅加一个最小单位,非正涨幅时为 1.00。</summary>
public sealed class DayRiseCondition : QuoteConditionBase
{
    public override string Key => "c";
    protected override QuoteField MetricField => QuoteFields.rise_percentage;
    /// <summary>
    /// A negative rise fails Guard, so per the class summary it does not take part in the
    /// judgement.
    /// </summary>
    protected override bool Guard(double metric) => metric >= 0;
    protected override bool Test(double metric, double threshold) => metric >= threshold;
    protected override string DisplayTextKey => "Warn.WarnType.DayRiseOver";
    protected override string UnitKey => "Common.Unit.Percentage";

    public override string DefaultValue(QuoteSnapshot snapshot, int priceDecimals)
    {
        // If the field is missing, bad or NaN, the default is the shared "0.00" fallback.
        return LocalDefaults.TryRead(snapshot, QuoteFields.rise_percentage, out double v) ? GetFormat(v, priceDecimals) : LocalDefaults.Fallback;
    }

    /// <summary>
    /// For example, a rise of 2.35 with 2 decimals gives 2.35 + 0.01, formatted as "2.36". A rise
    /// of 0 or below gives "1.00".
    /// </summary>
    private static string GetFormat(double value, int priceDecimals)
        => value <= 0 ? LocalDefaults.Min
                      : (value + System.Math.Pow(0.1, priceDecimals)).ToString($"F{priceDecimals}");
}
