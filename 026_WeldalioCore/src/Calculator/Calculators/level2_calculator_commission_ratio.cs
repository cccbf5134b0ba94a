/*
 * Computes Level2commission_ratio as (all_buy_count − all_sell_count) × 100 / (all_buy_count +
 * all_sell_count), a value from −100 to 100 for non-negative counts.
 */
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    class level2_calculator_commission_ratio : CalculatorBase, ICalculatorInterface
    {

        public level2_calculator_commission_ratio()
            : base(QuoteFields.Level2commission_ratio, QuoteFields.all_buy_count, QuoteFields.all_sell_count)
        {
        }


        public object Calculator(Security security)
        {
            try
            {
                double all_buy_count = Protocols.DataPool.GetDoubleValue(security, QuoteFields.all_buy_count);
                double all_sell_count = Protocols.DataPool.GetDoubleValue(security, QuoteFields.all_sell_count);

                double last_close = Protocols.DataPool.GetDoubleValue(security, QuoteFields.prev_close);

                double cjje = all_buy_count + all_sell_count;
                double syl = (all_buy_count - all_sell_count) * 100;
                // Only a positive sum is divided by; a zero or negative total falls through to
                // NaN. e.g. buy 300 and sell 100 give 20,000 / 400 = 50.
                if (cjje > 0)
                {
                    return syl / cjje;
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
