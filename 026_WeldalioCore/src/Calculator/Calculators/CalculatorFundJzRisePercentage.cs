/*
 * Returns the percent change from HQSYL to YJLX, (YJLX − HQSYL) / HQSYL × 100, for the ETFJZZDF
 * field.
 */
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    public class CalculatorFundJzRisePercentage : CalculatorBase, ICalculatorInterface
    {
        public CalculatorFundJzRisePercentage()
            : base(QuoteFields.ETFJZZDF, QuoteFields.YJLX, QuoteFields.HQSYL)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                double hqsyl = Convert.ToDouble(Protocols.DataPool.GetValue(security, QuoteFields.HQSYL));

                double amplitude = Convert.ToDouble(Protocols.DataPool.GetValue(security, QuoteFields.YJLX)) - hqsyl;
                if (hqsyl != 0)
                    return (amplitude / hqsyl) * 100;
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
