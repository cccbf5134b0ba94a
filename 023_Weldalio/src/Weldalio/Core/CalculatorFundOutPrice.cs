/*
 * Computes latest minus the YJLX value for a security. A YJLX of 0 is treated as missing, and the
 * method returns NaN.
 */
namespace Weldalio.Core
{
    using System;

    public class CalculatorFundOutPrice : CalculatorBase, ICalculatorInterface
    {
        public CalculatorFundOutPrice() : base(QuoteFields.ETFYJ, new QuoteField[] { QuoteFields.latest, QuoteFields.YJLX })
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                double out_price = Convert.ToDouble(Weldalio.Core.Protocols.DataPool.GetValue(security, QuoteFields.YJLX));
                if (out_price == 0.0)
                {
                    return double.NaN;
                }
                double latest = Convert.ToDouble(Weldalio.Core.Protocols.DataPool.GetValue(security, QuoteFields.latest));
                // Example: latest 1.25 and YJLX 1.20 give about 0.05, subject to floating-point
                // rounding.
                return latest - out_price;
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }

        public QuoteField GetCalcField()
        {
            return this.calc_field;
        }
    }
}
