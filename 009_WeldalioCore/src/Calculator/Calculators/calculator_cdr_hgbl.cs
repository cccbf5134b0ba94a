/*
 * Derives CDR_HGBL as the ratio of CDR_JCZQZHJS to CDR_ZQZHJS for one security, and returns NaN
 * when a DataPool read throws.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    class calculator_cdr_hgbl : CalculatorBase, ICalculatorInterface
    {
        public calculator_cdr_hgbl()
            : base(QuoteFields.CDR_HGBL, new QuoteField[] { QuoteFields.CDR_ZQZHJS, QuoteFields.CDR_JCZQZHJS }, null)
        {
        }
        public object Calculator(Security security)
        {
            try
            {
                double zqzh = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, QuoteFields.CDR_ZQZHJS);
                double jczqzh = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, QuoteFields.CDR_JCZQZHJS);
                // The division runs in the reverse of the read order; e.g. 3 over 10 gives 0.3,
                // and a zero CDR_ZQZHJS gives infinity or NaN.
                double hgbl = jczqzh / zqzh;
                return hgbl;
            }
            catch (Exception ext)
            {
            }
            return Double.NaN;
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
