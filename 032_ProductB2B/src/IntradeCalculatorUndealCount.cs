/*
 * Computes the unfilled quantity of an order as entrusted count minus dealt count.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using System.Collections.Generic;

namespace Product.B2B;

public class IntradeCalculatorUndealCount : IntradeCalculatorBase
{
    public IntradeCalculatorUndealCount() : base(IntradeFields.CalcUndealCount, new Field[] { IntradeFields.EntrustCount, IntradeFields.DealCount })
    {
    }

    public override object Calculator(Security security, Dictionary<Field, object> dic)
    {
        try
        {
            // Either input missing or not a number gives NaN instead of a partial value; e.g.
            // entrusted 1000, dealt 300 gives 700.
            if (!dic.ContainsKey(IntradeFields.EntrustCount) || !dic.ContainsKey(IntradeFields.DealCount))
            {
                return double.NaN;
            }

            var entrust = dic[IntradeFields.EntrustCount].ValueAsDouble();
            var deal = dic[IntradeFields.DealCount].ValueAsDouble();
            if (double.IsNaN(entrust) || double.IsNaN(deal))
            {
                return double.NaN;
            }
            return entrust - deal;
        }
        catch (System.Exception)
        {

        }

        // Reached only when conversion throws; the exception is swallowed.
        return double.NaN;
    }
}
