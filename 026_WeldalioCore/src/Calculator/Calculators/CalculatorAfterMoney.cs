/*
 * Computes the after-hours money value of a security as AfterVolume times the latest price, both
 * read from Protocols.DataPool. It returns double.NaN when either value is missing or rejected by
 * IsDouble, or when a read throws.
 */
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    public class CalculatorAfterMoney : CalculatorBase, ICalculatorInterface
    {
        public CalculatorAfterMoney()
            : base(QuoteFields.AfterMoney, QuoteFields.AfterVolume, QuoteFields.latest)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                object after_volume = Protocols.DataPool.GetValue(security, QuoteFields.AfterVolume);
                object latest_price = Protocols.DataPool.GetValue(security, QuoteFields.latest);

                // Both checks gate the unboxing casts below; e.g. 1,200 and 8.5 give 10,200.
                if (base.IsDouble(after_volume) && base.IsDouble(latest_price))
                {
                    return ((double)after_volume) * ((double)latest_price);
                }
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
