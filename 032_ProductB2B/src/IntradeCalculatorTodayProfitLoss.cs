/*
 * Computes today's profit for a position by trying three formulas in order, each needing more
 * inputs than the next; the latest price comes from the dictionary or, failing that, DataPool.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace Product.B2B;

public class IntradeCalculatorTodayProfitLoss : IntradeCalculatorBase
{
    public IntradeCalculatorTodayProfitLoss() : base(IntradeFields.CalcTodayProfitLoss, new Field[] { IntradeFields.BalanceCount, IntradeFields.MarketPrice, IntradeFields.TodayProfitLoss, QuoteFields.latest, QuoteFields.prev_close })
    {
    }

    public override object Calculator(Security security, Dictionary<Field, object> fieldDictionary)
    {
        if (!TryGetDoubleValue(fieldDictionary, QuoteFields.latest, out var latest))
        {
            latest = DataPool.GetValue(security, QuoteFields.latest).ValueAsDouble();
        }

        double today_profit = double.NaN;
        // First choice: (latest − market price) × count + reported today profit, e.g. latest 12,
        // price 11.8, count 500, reported 40 gives 0.2×500+40 = 140.
        if (TryGetDoubleValue(fieldDictionary, IntradeFields.MarketPrice, out var price) &&
            TryGetDoubleValue(fieldDictionary, IntradeFields.TodayProfitLoss, out today_profit) &&
            TryGetDoubleValue(fieldDictionary, IntradeFields.BalanceCount, out var qty) &&
            !double.IsNaN(latest))
        {
            return (latest - price) * qty + today_profit;
        }

        // Second choice, when market price or today profit is unusable: (latest − previous close)
        // × count.
        if (TryGetDoubleValue(fieldDictionary, QuoteFields.prev_close, out var prev_close) &&
            TryGetDoubleValue(fieldDictionary, IntradeFields.BalanceCount, out qty) &&
            !double.IsNaN(latest))
        {
            return (latest - prev_close) * qty;
        }

        // Last resort returns the reported today profit alone; with none, NaN.
        if (TryGetDoubleValue(fieldDictionary, IntradeFields.TodayProfitLoss, out today_profit))
        {
            return today_profit;
        }

        return double.NaN;
    }

    /// <summary>
    /// False when the key is absent, otherwise whatever TryValueAsDouble reports.
    /// </summary>
    private static bool TryGetDoubleValue(Dictionary<Field, object> dictionary, Field key, out double result)
    {
        if (!dictionary.ContainsKey(key))
        {
            result = double.NaN;
            return false;
        }

        return dictionary[key].TryValueAsDouble(out result);
    }
}
