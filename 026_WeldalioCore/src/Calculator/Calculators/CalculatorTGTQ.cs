/*
 * Turns the raw TGTQ value into display text: "0" becomes "否", "1" becomes "是", and any other
 * value or a failed read becomes "--".
 */
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    public class CalculatorTGTQ : CalculatorBase, ICalculatorInterface
    {

        public CalculatorTGTQ()
            : base(QuoteFields.TGTQ, QuoteFields.TGTQ)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                // If GetValue yields null, ToString throws and the catch returns "--"; the
                // comparisons are exact, so " 1" or "1.0" also give "--".
                string tgtq = Protocols.DataPool.GetValue(security, QuoteFields.TGTQ).ToString();

                if (tgtq == "0")
                {
                    return "否";
                }
                else if (tgtq == "1")
                {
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
