/*
 * Joins the zxjlr value and the JLRLX value into one string, "zxjlr|JLRLX". It returns NaN unless
 * zxjlr passes IsDouble and JLRLX is a positive int.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// MARKET.csv 净利润字段
    /// zxjlr!=null and jlrlx!=null
    /// 
    ///  C#数据类型：Object
    /// </summary>
    public class CalculatorJLRNew : CalculatorBase, ICalculatorInterface
    {
        public CalculatorJLRNew()
            : base(QuoteFields.JLR_NEW, new QuoteField[] { QuoteFields.zxjlr,QuoteFields.JLRLX})
        { }
        public object Calculator(Security security)
        {
            try
            {
                var zxjlr = DataPool.GetDoubleValue(security, QuoteFields.zxjlr);
                var JLRLX = DataPool.GetValue(security, QuoteFields.JLRLX);
                // The null and DBNull checks run before the unboxing cast, so a missing JLRLX
                // skips the branch instead of throwing. A JLRLX boxed as another type throws and
                // ends in NaN. Example: 1.5E8 and 4 give "150000000|4".
                if (IsDouble(zxjlr) && JLRLX != null && JLRLX != DBNull.Value && (int)JLRLX>0)
                {
                    double temp = (double)zxjlr;
                    return temp.ToString()+"|"+JLRLX.ToString();
                }
            }
            catch (Exception)
            {
            }
            return double.NaN;
        }
        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
