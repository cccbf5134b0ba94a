/*
 * Joins the zxjlr value and the JLRLX value into one string of the form value|JLRLX, but only when
 * JLRLX is present and positive. Otherwise it returns double.NaN, so callers get either a string
 * or a double.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 净流入
    /// </summary>
    public class CalculatorJLRNew : CalculatorBase, ICalculatorInterface
    {

        public CalculatorJLRNew() : base(QuoteFields.JLR_NEW, new QuoteField[] { QuoteFields.zxjlr, QuoteFields.JLRLX })
        {

        }

        public object Calculator(Security security)
        {
            try
            {
                
                double item1 = DataPool.GetDoubleValue(security, QuoteFields.zxjlr);

                object item2 = DataPool.GetValue(security, QuoteFields.JLRLX);

                // The (int) cast needs JLRLX stored as a boxed int; any other type throws, lands
                // in the catch and yields NaN.
                if (IsDouble(item1)  && (item2 != null) && (int)item2 > 0)
                {
                    double val1 = (double)item1;
                    return val1.ToString() + "|" + item2.ToString();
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
