/*
 * Returns the plain difference YJLX minus HQSYL for ETFJZZD, with no percentage scaling and no
 * zero check, since subtraction cannot divide by zero.
 */
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    public class CalculatorFundRiseAmount : CalculatorBase, ICalculatorInterface
    {

        public CalculatorFundRiseAmount()
            : base(QuoteFields.ETFJZZD, QuoteFields.YJLX, QuoteFields.HQSYL)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                double yjlx = Convert.ToDouble(Protocols.DataPool.GetValue(security, QuoteFields.YJLX));
                double hqsyl = Convert.ToDouble(Protocols.DataPool.GetValue(security, QuoteFields.HQSYL));

                double amplitude = yjlx - hqsyl;

                return amplitude;

            }
            catch (Exception)
            {
                return double.NaN;
            }
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
