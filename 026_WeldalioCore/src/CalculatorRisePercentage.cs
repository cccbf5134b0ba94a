/*
 * Computes the percentage change of latest against a base price, taking pre_settlement when usable
 * and otherwise falling back to prev_close. prev_close is fetched only when pre_settlement is
 * missing or NaN. A zero latest, a zero base or any thrown exception yields double.NaN.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 收盘涨跌幅
    /// </summary>
    public class CalculatorRisePercentage : CalculatorBase, ICalculatorInterface
    {

        public CalculatorRisePercentage() : base(QuoteFields.rise_percentage, new QuoteField[] { QuoteFields.latest, QuoteFields.prev_close })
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

                    // Stays 0 when neither base is usable, and the check below turns that into
                    // NaN.
                    double base_value = 0;

                    
                    object pre_settlement = DataPool.GetValue(security, QuoteFields.pre_settlement);

                    // Unlike CalculatorFuturesRisePercentage, which reads both fields every time,
                    // this checks pre_settlement first and reads prev_close only in the else
                    // branch.
                    if (IsDouble(pre_settlement) && (!double.IsNaN((double)pre_settlement)))
                    {
                        base_value = (double)pre_settlement;
                    }
                    else
                    {
                        object pre_close = DataPool.GetValue(security, QuoteFields.prev_close);
                        if (IsDouble(pre_close))
                        {
                            base_value = (double)pre_close;
                        }

                    }

                   

                    double latest_value = (double)latest;

                    // Example: latest 9.5 against prev_close 10 gives (9.5-10)/10*100 = -5.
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
