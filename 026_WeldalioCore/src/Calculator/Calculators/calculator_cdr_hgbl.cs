/*
 * Computes CDR_HGBL as CDR_JCZQZHJS divided by CDR_ZQZHJS, both read as doubles, and returns NaN
 * only when a read throws.
 */
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    class calculator_cdr_hgbl : CalculatorBase, ICalculatorInterface
    {


        public calculator_cdr_hgbl()
            : base(QuoteFields.CDR_HGBL, QuoteFields.CDR_ZQZHJS, QuoteFields.CDR_JCZQZHJS) // 换股比例：(存托凭证每份对应的证券数 / 对应境外公司每股对应证券数)
        {   
        }


        public object Calculator(Security security)
        {
            try
            {
        		double zqzhjs = Protocols.DataPool.GetDoubleValue(security, QuoteFields.CDR_ZQZHJS);
        		double jczqzhjs = Protocols.DataPool.GetDoubleValue(security, QuoteFields.CDR_JCZQZHJS);
       			// e.g. JCZQZHJS 10 over ZQZHJS 2 gives 5; a zero ZQZHJS gives infinity or NaN, not
       			// an exception.
       			return jczqzhjs / zqzhjs;
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
