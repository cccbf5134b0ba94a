/*
 * Computes CDR_YJL as the percent by which latest exceeds a reference value built from CDR_ZGSPJ,
 * both CDR conversion counts and the YBTRMB value of security USHI1A0001.
 */
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    class calculator_cdr_yjl : CalculatorBase, ICalculatorInterface
    {


        public calculator_cdr_yjl()
            : base(QuoteFields.CDR_YJL, QuoteFields.latest, QuoteFields.CDR_ZGSPJ, QuoteFields.CDR_ZQZHJS, QuoteFields.CDR_JCZQZHJS)
        {   
        }


        public object Calculator(Security security)
        {
            try
            {
        	    double latest = Protocols.DataPool.GetDoubleValue(security, QuoteFields.latest);
        	    double jczgj = Protocols.DataPool.GetDoubleValue(security, QuoteFields.CDR_ZGSPJ);
        	    double zqzhjs = Protocols.DataPool.GetDoubleValue(security, QuoteFields.CDR_ZQZHJS);
        	    double jczqzhjs = Protocols.DataPool.GetDoubleValue(security, QuoteFields.CDR_JCZQZHJS);
        		double zhl = Protocols.DataPool.GetDoubleValue(new Security("USHI1A0001"), QuoteFields.YBTRMB);
        		// The rate is divided by 100 before use; e.g. latest 72, ZGSPJ 10, JCZQZHJS 1,
        		// ZQZHJS 1 and a raw rate of 700 give 10 × 1 / 1 × 7 = 70, then (72 / 70 − 1) ×
        		// 100 ≈ 2.86.
        		zhl = zhl/100;
        		return (latest /( jczgj * jczqzhjs / zqzhjs * zhl) - 1) * 100;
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
