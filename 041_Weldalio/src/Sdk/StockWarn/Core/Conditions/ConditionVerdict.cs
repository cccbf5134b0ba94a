/*
 * Result of evaluating one condition: whether it fired, and the price or change value seen at that
 * moment.
 */
using Weldalio.Sdk.StockWarn.Core.Model;

namespace Weldalio.Sdk.StockWarn.Core.Conditions;

/// <summary>条件判决：是否触发 + 本次触发时的价格/涨跌幅数值。</summary>
public readonly struct ConditionVerdict
{
    public ConditionVerdict(bool triggered, double price)
    {
        Triggered = triggered;
        Price = price;
    }

    public bool Triggered { get; }
    public double Price { get; }

    /// <summary>
    /// Not-triggered verdicts always carry 0 as the price, so read Price only when Triggered is
    /// true.
    /// </summary>
    public static ConditionVerdict No => new(false, 0);
    public static ConditionVerdict Yes(double price) => new(true, price);
}
