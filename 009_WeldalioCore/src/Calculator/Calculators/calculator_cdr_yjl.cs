/*
 * Computes CDR_YJL as the percentage gap between latest and a reference value built from
 * CDR_ZGSPJ, the CDR_JCZQZHJS to CDR_ZQZHJS ratio and a scaled YBTRMB value; any exception yields
 * NaN.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    class calculator_cdr_yjl : CalculatorBase, ICalculatorInterface
    {
        public calculator_cdr_yjl()
            : base(QuoteFields.CDR_YJL, new QuoteField[] { QuoteFields.latest, QuoteFields.CDR_ZGSPJ, QuoteFields.CDR_ZQZHJS, QuoteFields.CDR_JCZQZHJS }, null)
        {
        }
        public object Calculator(Security security)
        {
            try
            {
                double latest = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, QuoteFields.latest);
                double zggtspjg = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, QuoteFields.CDR_ZGSPJ);
                double zqzh = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, QuoteFields.CDR_ZQZHJS);
                double jczqzh = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, QuoteFields.CDR_JCZQZHJS);
                // YBTRMB is read from this fixed security rather than from the one passed in, then
                // divided by 100.
                double hbhl = Weldalio.Core.Protocols.DataPool.GetDoubleValue(new Security("USHI1A0001"), QuoteFields.YBTRMB);
                 hbhl=hbhl / 100;
                // The reference is evaluated left to right: CDR_ZGSPJ 100, ratio 1/10 and scaled
                // YBTRMB 5 give 50, so latest 52 gives (52/50 - 1) * 100 = 4.
                double yjl = (latest / (zggtspjg* jczqzh / zqzh* hbhl) - 1) * 100;
                return yjl;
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
