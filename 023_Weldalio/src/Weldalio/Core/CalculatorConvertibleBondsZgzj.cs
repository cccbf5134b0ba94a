/*
 * Computes a bond's conversion value: the linked security's latest price divided by the bond's
 * GZJG value, times 100. It returns NaN when either input is NaN or any step throws.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// 正股折价
    /// 计算方式：正股现价/当期转股价*100
    /// 正股现价或当期转股价为空时返回空
    /// C#数据类型：Double
    /// </summary>
    public class CalculatorConvertibleBondsZgzj : CalculatorBase, ICalculatorInterface
    {
        public CalculatorConvertibleBondsZgzj()
            : base(QuoteFields.ZGJZ, new QuoteField[] { QuoteFields.GZJG }, new QuoteField[] { QuoteFields.latest })
        { }
        public object Calculator(Security security)
        {
            try
            {
                double conversion_price = DataPool.GetDoubleValue(security, QuoteFields.GZJG);
                var bonds_security = NewUndirectedGraph.Instance.BondsQuery(security);
                double zg_latest = DataPool.GetDoubleValue(bonds_security, QuoteFields.latest);
                // Only these two inputs are checked, because the bond's own latest price is not
                // part of this formula.
                if (double.IsNaN(zg_latest) || double.IsNaN(conversion_price))
                {
                    return double.NaN;
                }
                // Example: linked price 8.5 and GZJG 10 give 85. A GZJG of 0 is not checked here,
                // and the division yields infinity or NaN.
                var rs = (zg_latest / conversion_price *100);
                return rs;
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
