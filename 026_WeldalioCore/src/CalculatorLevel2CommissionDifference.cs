/*
 * Computes the Level-2 order imbalance as total buy count minus total sell count. It returns
 * double.NaN when either total fails IsDouble or a lookup throws.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 委差
    /// </summary>
    public class CalculatorLevel2CommissionDifference : CalculatorBase, ICalculatorInterface
    {

        public CalculatorLevel2CommissionDifference() : base(QuoteFields.Level2commission_difference, new QuoteField[] {
                QuoteFields.all_sell_count,
                QuoteFields.all_buy_count
        })
        {

        }

        public object Calculator(Security security)
        {
            try
            {

                object ask = DataPool.GetValue(security, QuoteFields.all_sell_count);
                object bid = DataPool.GetValue(security, QuoteFields.all_buy_count);

                if (IsDouble(ask) && IsDouble(bid))
                {
                    // Example: all_buy_count 5000 and all_sell_count 3000 give 2000; more selling
                    // than buying gives a negative result.
                    return (double)bid - (double)ask;

                }

            }
            catch (Exception ex)
            {
            }

            return double.NaN;
        }



        public QuoteField GetCalcField()
        {
            return this.calc_field;
        }
    }
}
