/*
 * Classifies a trade into a text label from the sign of position_increase and the volclass code.
 * Calculator returns double.NaN when position_increase is missing or a conversion throws, so the
 * result is either a label string or NaN.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 双开/多开/空开/双平/多平/空平/换手
    /// </summary>
    public class CalculatorOpenClosePosition : CalculatorBase, ICalculatorInterface
    {

        public CalculatorOpenClosePosition() : base(QuoteFields.open_close_position, new QuoteField[] { QuoteFields.position_increase, QuoteFields.volclass })
        {

        }

        public object Calculator(Security security)
        {
            try
            {
                object position_increase_value = DataPool.GetValue(security, QuoteFields.position_increase);
                if (position_increase_value == null)
                    return double.NaN;
                double position_increase = System.Convert.ToDouble(position_increase_value);
                double vol_class = System.Convert.ToDouble(DataPool.GetValue(security, QuoteFields.volclass));
                object pre_close = DataPool.GetValue(security, QuoteFields.prev_close);
                string type = string.Empty;
                // Each nonzero sign branch picks among three labels by volclass: exactly 0, below
                // 4, or 4 and above. Example: position_increase 12 with volclass 2 gives "空开",
                // while -12 with volclass 2 gives "多平".
                if (position_increase > 0)
                {
                    if (vol_class == 0)
                        type = "双开";
                    else if (vol_class < 4)
                        type = "空开";
                    else
                        type = "多开";
                }
                else if (position_increase < 0)
                {
                    if (vol_class == 0)
                        type = "双平";
                    else if (vol_class < 4)
                        type = "多平";
                    else
                        type = "空平";
                }
                else
                {
                    // A zero increase gets this label whatever volclass holds.
                    type = "换手";
                }
                return type;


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
