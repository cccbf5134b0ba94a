/*
 * Static registry mapping each computed field to its calculator, filled with the undealt-count,
 * profit-loss and today-profit-loss calculators on first use; callers check a field, fetch its
 * input fields, then compute.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Product.B2B;

public static class IntradeCalculatorCenter
{
    private static readonly Dictionary<Field, IIntradeCalculatorInterface> calcs;
    static IntradeCalculatorCenter()
    {
        calcs = new Dictionary<Field, IIntradeCalculatorInterface>();
        RegisterCalculator(new IntradeCalculatorUndealCount());
        RegisterCalculator(new IntradeCalculatorProfitLoss());
        RegisterCalculator(new IntradeCalculatorTodayProfitLoss());
    }

    public static void RegisterCalculator(IIntradeCalculatorInterface calc)
    {
        // Indexer assignment, so registering a second calculator for the same field replaces the
        // first.
        calcs[calc.GetCalcField()] = calc;
    }

    public static bool IsCalclatorId(Field id)
    {
        return calcs.ContainsKey(id);
    }

    public static ICollection<Field> GetCalcBaseIds(Field id)
    {
        if (calcs.ContainsKey(id))
        {
            return (calcs[id] as IntradeCalculatorBase).GetCalculaterRequestIds();
        }
        return null;
    }

    public static object Calc(Field field, Security security, Dictionary<Field, object> data)
    {
        // Unknown fields, or a field registered with null, give null rather than NaN.
        if (calcs.ContainsKey(field) && (calcs[field] != null))
        {
            return calcs[field].Calculator(security, data);
        }
        return null;
    }
}
