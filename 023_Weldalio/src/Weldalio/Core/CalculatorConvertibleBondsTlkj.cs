/*
 * For a convertible bond, divides the linked security's latest price by the bond's GZJG value,
 * multiplies by 100 and subtracts the bond's own latest price. The linked security comes from
 * NewUndirectedGraph.BondsQuery.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// 特例
    /// 1.计算方式：（"正股现价"/"当期转股价"）*100-转债现价
    /// 2.当"正股现价"、"当期转股价"或转债现价为空时，返回空
    /// C#数据类型：Double
    /// </summary>
    public class CalculatorConvertibleBondsTlkj : CalculatorBase, ICalculatorInterface
    {
        /// <summary>
        /// The third array names latest, the same field that Calculator reads from the BondsQuery
        /// result rather than from the bond itself.
        /// </summary>
        public CalculatorConvertibleBondsTlkj()
            : base(QuoteFields.TLKJ, new QuoteField[] { QuoteFields.latest, QuoteFields.GZJG }, new QuoteField[] { QuoteFields.latest })
        { }
        public object Calculator(Security security)
        {
            try
            {
                double conversion_price = DataPool.GetDoubleValue(security, QuoteFields.GZJG);
                var bonds_security = NewUndirectedGraph.Instance.BondsQuery(security);
                double zg_latest = DataPool.GetDoubleValue(bonds_security, QuoteFields.latest);
                double bond_latest = DataPool.GetDoubleValue(security, QuoteFields.latest);
                // Any NaN input gives NaN. Example: linked price 12, GZJG 10 and bond price 118
                // give 12/10*100-118 = 2. A GZJG of 0 is not checked and divides to infinity.
                if (!double.IsNaN(bond_latest) && !double.IsNaN(conversion_price) && !double.IsNaN(zg_latest))
                    return zg_latest / conversion_price * 100 - bond_latest;
                return double.NaN;
            }
            catch (Exception e)
            {
                // Any exception, such as a failed lookup, is swallowed and reported as NaN.
                return double.NaN;
            }
        }
        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
