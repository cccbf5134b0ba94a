/*
 * Looks up the security linked to the given bond through BondsQuery and returns that security's
 * security_name value from DataPool unchanged.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    ///  根据查询正股ID获取的简称
    /// </summary>

    public class CalculatorConvertibleBondsZgjc : CalculatorBase, ICalculatorInterface
    {
        /// <summary>
        /// The third array lists security_name, which Calculator reads from the linked security and
        /// not from the bond.
        /// </summary>
        public CalculatorConvertibleBondsZgjc()
            : base(QuoteFields.ZGJC, null, new QuoteField[] { QuoteFields.security_name })
        { }

        public object Calculator(Security security)
        {
            try
            {
                var bonds_security = NewUndirectedGraph.Instance.BondsQuery(security);
                var security_name = DataPool.GetValue(bonds_security, QuoteFields.security_name);
                return security_name;
            }
            catch (Exception e)
            {
                // Failures return double.NaN, a different type from the name value returned on
                // success.
                return double.NaN;
            }
        }
        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
