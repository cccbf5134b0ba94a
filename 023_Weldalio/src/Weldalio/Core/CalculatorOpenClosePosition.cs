/*
 * Classifies a futures trade into one of seven labels, using the sign of position_increase and the
 * value of volclass. It returns NaN when position_increase is missing or a conversion throws.
 */
namespace Weldalio.Core
{
    using System;

    public class CalculatorOpenClosePosition : CalculatorBase, ICalculatorInterface
    {
        public CalculatorOpenClosePosition() : base(QuoteFields.open_close_position, new QuoteField[] { QuoteFields.position_increase, QuoteFields.volclass })
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                object position_increase_value = Weldalio.Core.Protocols.DataPool.GetValue(security, QuoteFields.position_increase);
                if (position_increase_value == null)
                    return double.NaN;
                double position_increase = Convert.ToDouble(position_increase_value);
                double volclass = Convert.ToDouble(Weldalio.Core.Protocols.DataPool.GetValue(security, QuoteFields.volclass));
                string str = string.Empty;
                // A positive increase maps volclass 0 to 双开, other values below 4 to 空开, and 4 or
                // above to 多开. A negative increase maps the same ranges to 双平, 多平 and 空平. Zero
                // gives 换手. Example: increase 12 and volclass 5 give 多开.
                if (position_increase > 0.0)
                {
                    if (volclass == 0.0)
                    {
                        str = "双开";
                    }
                    else if (volclass < 4.0)
                    {
                        str = "空开";
                    }
                    else
                    {
                        str = "多开";
                    }
                }
                else if (position_increase < 0.0)
                {
                    if (volclass == 0.0)
                    {
                        str = "双平";
                    }
                    else if (volclass < 4.0)
                    {
                        str = "多平";
                    }
                    else
                    {
                        str = "空平";
                    }
                }
                else
                {
                    str = "换手";
                }
                return str;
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
