/*
 * Computes the absolute price change of latest against a base price, where pre_settlement
 * overrides prev_close when present and not NaN. A null, non-double or zero latest yields
 * double.NaN. So do a zero or NaN base and any thrown exception.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 收盘涨跌额/UT23000
    /// </summary>
    public class CalculatorRiseAmount : CalculatorBase, ICalculatorInterface
    {

        public CalculatorRiseAmount() : base(QuoteFields.rise_amount, new QuoteField[] { QuoteFields.latest, QuoteFields.prev_close })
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

                    // Checked after prev_close, so pre_settlement wins when both are usable.
                    if (IsDouble(pre_settlement) && (!double.IsNaN((double)pre_settlement)))
                    {
                        base_value = (double)pre_settlement;
                    }

                    double latest_value = (double)latest;

                    // The NaN test covers a NaN prev_close left as the base when no settlement
                    // exists. Example: latest 10.5 against prev_close 10 gives 0.5.
                    if (latest_value != 0 && base_value != 0 && !double.IsNaN(base_value))
                        return latest_value - base_value;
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
