/*
 * Computes a position's floating profit as (latest price − market price) × balance count +
 * reported profit/loss, taking the latest price from the input dictionary or else from DataPool.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace Product.B2B;

public class IntradeCalculatorProfitLoss : IntradeCalculatorBase
{
    public IntradeCalculatorProfitLoss() : base(IntradeFields.CalcProfitLoss, new Field[] { IntradeFields.BalanceCount, IntradeFields.MarketPrice, IntradeFields.ProfitLoss, QuoteFields.latest })
    {
    }

    public override object Calculator(Security security, Dictionary<Field, object> dic)
    {
        try
        {
            // A missing BalanceCount key throws KeyNotFoundException, caught below and turned into
            // NaN; a NaN count also yields NaN.
            double qty = dic[IntradeFields.BalanceCount].ValueAsDouble();
            if (double.IsNaN(qty))
            {
                return double.NaN;
            }

            // 最新价
            double latest = 0;
            if (dic.ContainsKey(QuoteFields.latest))
            {
                latest = dic[QuoteFields.latest].ValueAsDouble();
            }
            else
            {
                latest = DataPool.GetValue(security, QuoteFields.latest).ValueAsDouble();
            }

            // An absent market price or profit/loss counts as 0.
            double t = 0;
            if (dic.ContainsKey(IntradeFields.MarketPrice))
            {
                t = dic[IntradeFields.MarketPrice].ValueAsDouble();
            }

            double y = 0;
            if (dic.ContainsKey(IntradeFields.ProfitLoss))
            {
                y = dic[IntradeFields.ProfitLoss].ValueAsDouble();
            }

            // Example: latest 10.5, market price 10, count 200, reported 30 gives (0.5×200)+30 =
            // 130; with no latest price only the reported 30 is returned.
            if (!double.IsNaN(latest))
            {
                return ((latest - t) * qty) + y;
            }
            else
            {
                return y;
            }
        }
        catch (System.Exception)
        {

        }
        return double.NaN;
    }
}
