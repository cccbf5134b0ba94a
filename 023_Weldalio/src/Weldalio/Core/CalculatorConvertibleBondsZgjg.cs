/*
 * Returns the raw latest value of the security linked to the given bond through BondsQuery,
 * without converting it to double.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    ///  根据计算出来的正股ID查询的价格
    /// </summary>
    public class CalculatorConvertibleBondsZgjg : CalculatorBase, ICalculatorInterface
    {
        /// <summary>
        /// No fields are read from the bond itself. latest, listed in the third array, is read from
        /// the linked security.
        /// </summary>
        public CalculatorConvertibleBondsZgjg()
            : base(QuoteFields.ZGJG, null, new QuoteField[] { QuoteFields.latest })
        { }

        public object Calculator(Security security)
        {
            try
            {
                var bonds_security = NewUndirectedGraph.Instance.BondsQuery(security);
                var latest = DataPool.GetValue(bonds_security, QuoteFields.latest);
                return latest;
            }
            catch (Exception e)
            {
                // Any exception, including a failed link lookup, yields double.NaN.
                return double.NaN;
            }
        }
        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
