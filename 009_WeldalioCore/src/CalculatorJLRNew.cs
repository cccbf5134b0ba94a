/*
 * Joins zxjlr and JLRLX into one text value of the form value|type, for example 12.5|3. This
 * happens when zxjlr passes IsDouble and JLRLX is present and positive; otherwise, or after a
 * caught exception, NaN is returned.
 */
using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core
{
	/// <summary>
	///净利润
	/// </summary>
	class CalculatorJLRNew : CalculatorBase, ICalculatorInterface
    {
        public CalculatorJLRNew()
            : base(QuoteFields.JLR_NEW, new QuoteField[] { QuoteFields.zxjlr, QuoteFields.JLRLX }, null)
        {
        }

        public object Calculator(Security security)
        {
            try
            {
                double val = DataPool.GetDoubleValue(security, QuoteFields.zxjlr);
                Object val1 = DataPool.GetValue(security, QuoteFields.JLRLX);

                // JLRLX is unboxed as int, so a value boxed as any other type throws and ends in
                // the NaN return.
                if (IsDouble(val) && val1 != null && val1!=DBNull.Value && (int)val1>0)
                {
                    var valNew = (double)val;
                    return valNew.ToString() + "|" + val1.ToString() ;
                }
            }
            catch (System.Exception ex)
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
