/*
 * Returns how far the latest price sits above YJLX as a percentage, (latest − YJLX) / YJLX × 100,
 * for the ETFYJL field.
 */
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    public class CalculatorFundJzPutPricePercentage : CalculatorBase, ICalculatorInterface
    {
        public CalculatorFundJzPutPricePercentage()
            : base(QuoteFields.ETFYJL, QuoteFields.latest,QuoteFields.YJLX)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                double amount = Convert.ToDouble(Protocols.DataPool.GetValue(security, QuoteFields.YJLX));

                double amplitude = Convert.ToDouble(Protocols.DataPool.GetValue(security, QuoteFields.latest)) - amount;
                if (amount != 0)
                    return (amplitude / amount) * 100;
            }
            catch (Exception)
            {
                return double.NaN;
            }

            return double.NaN;
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
