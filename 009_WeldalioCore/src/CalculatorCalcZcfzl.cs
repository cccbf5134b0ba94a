/*
 * Computes QuoteFields.ZCFZBL as FZHJ divided by ZCZJ, times 100, reading both inputs from
 * Protocols.DataPool. It returns double.NaN when either input fails IsDouble or a read throws.
 */
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{

    /// <summary>
    /// 资产负债率
    /// </summary>
    internal class CalculatorCalcZcfzl : CalculatorBase, ICalculatorInterface
    {
        public CalculatorCalcZcfzl() : base(QuoteFields.ZCFZBL, new[] { QuoteFields.FZHJ, QuoteFields.ZCZJ }, null)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                var fuzhi = Protocols.DataPool.GetValue(security, QuoteFields.FZHJ);
                var zhuji = Protocols.DataPool.GetValue(security, QuoteFields.ZCZJ);
                if (IsDouble(zhuji) && IsDouble(fuzhi))
                {
                    // Example: FZHJ 600 and ZCZJ 1000 give 600 / 1000 * 100 = 60. A zero ZCZJ
                    // yields infinity or NaN instead of throwing.
                    return (double)fuzhi / (double)zhuji * 100.0;
                }
            }
            catch (Exception)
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
