/*
 * Computes the percentage change of the latest price against a base price, preferring
 * pre_settlement over prev_close. Calculator reads latest first and looks up the base fields only
 * when latest passes IsDouble. A zero latest, a zero base or any thrown exception yields
 * double.NaN.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 收盘涨跌幅
    /// </summary>
    public class CalculatorFuturesRisePercentage : CalculatorBase, ICalculatorInterface
    {

        public CalculatorFuturesRisePercentage() : base(QuoteFields.futures_rise_percentage, new QuoteField[] { QuoteFields.pre_settlement, QuoteFields.latest, QuoteFields.prev_close })
        {

        }

        public object Calculator(Security security)
        {
            try
            {
                object latest = DataPool.GetValue(security, QuoteFields.latest);
                if (latest == null)
                    return double.NaN;

                if (IsDouble(latest))
                {

                    double base_value = 0;

                    object pre_close = DataPool.GetValue(security, QuoteFields.prev_close);
                    object pre_settlement = DataPool.GetValue(security, QuoteFields.pre_settlement);

                    if (IsDouble(pre_close))
                    {
                        base_value = (double)pre_close;
                    }

                    // Runs after the prev_close step, so a usable pre_settlement overrides it; a
                    // NaN pre_settlement leaves the previous close in place.
                    if (IsDouble(pre_settlement) && (!double.IsNaN((double)pre_settlement)))
                    {
                        base_value = (double)pre_settlement;
                    }

                    double latest_value = (double)latest;

                    // Example: latest 105 against pre_settlement 100 gives (105-100)/100*100 = 5.
                    if (latest_value != 0 && base_value != 0)
                        return (latest_value - base_value) / base_value * 100;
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
