/*
 * Maps the sign field to yes/no text, returning "否" or "是" by its eighth character. It returns
 * "--" when the field is empty or reading it fails.
 */
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    public class CalculatorIsEarning : CalculatorBase, ICalculatorInterface
    {

        public CalculatorIsEarning()
            : base(QuoteFields.IsEarning, QuoteFields.sign)
        {
        }

        public object Calculator(Security security)
        {
            // 判断是否除息判断的方法是 sign第8位不是U

            try
            {
                string sign_string = Protocols.DataPool.GetValue(security, QuoteFields.sign).ToString();
                if (!string.IsNullOrEmpty(sign_string))
                {
                    // A sign shorter than eight characters skips the test and reports "是"; e.g.
                    // "ABC" gives "是" while "ABCDEFGU" gives "否".
                    if (sign_string.Length >= 8 && sign_string.Substring(7, 1) == "U")
                    {
                        return "否";
                    }
                    return "是";
                }
            }
            catch (Exception)
            {
                return "--";
            }
            return "--";
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
