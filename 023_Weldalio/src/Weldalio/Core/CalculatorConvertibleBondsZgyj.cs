/*
 * Computes the bond's premium over its conversion value, in percent. The conversion value is the
 * linked latest price divided by GZJG, times 100. The result is (bond latest - conversion value) /
 * conversion value * 100.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// 正股溢价
    /// 计算方式:（转债现价-[（正股现价/"当期转股价"）*100])/[（正股现价/"当期转股价"）*100]*100
    ///
    /// C#数据类型：Double
    /// </summary>
    public class CalculatorConvertibleBondsZgyj : CalculatorBase, ICalculatorInterface
    {
        public CalculatorConvertibleBondsZgyj()
            : base(QuoteFields.ZGYJ, new QuoteField[] { QuoteFields.latest, QuoteFields.GZJG }, new QuoteField[] { QuoteFields.latest })
        { }
        public object Calculator(Security security)
        {
            try
            {
                var bond_latest = DataPool.GetDoubleValue(security, QuoteFields.latest);
                double conversion_price = DataPool.GetDoubleValue(security, QuoteFields.GZJG);

                var bonds_security = NewUndirectedGraph.Instance.BondsQuery(security);
                double zg_latest = DataPool.GetDoubleValue(bonds_security, QuoteFields.latest);
                // This is computed before the NaN check. A NaN input makes it NaN, and the check
                // below then returns NaN explicitly. Example: linked price 12 and GZJG 10 give
                // 120; a bond price of 132 then gives (132-120)/120*100 = 10.
                double zgXX = (zg_latest / conversion_price) * 100;
                if (!double.IsNaN(bond_latest) && !double.IsNaN(conversion_price) && !double.IsNaN(zg_latest))
                    return ((bond_latest - zgXX) / zgXX) * 100; ;
                return double.NaN;
            }
            catch (Exception e)
            {
                // Exceptions from any lookup produce NaN.
                return double.NaN;
            }
        }
        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
