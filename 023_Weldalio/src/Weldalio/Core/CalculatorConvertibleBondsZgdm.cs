/*
 * Returns, as a string, the Code of the security that NewUndirectedGraph.BondsQuery links to the
 * given bond.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    ///  根据查询正股ID获取的代码
    /// </summary>
    public class CalculatorConvertibleBondsZgdm : CalculatorBase, ICalculatorInterface
    {
        public CalculatorConvertibleBondsZgdm()
            : base(QuoteFields.ZGDM, null)
        { }

        public object Calculator(Security security)
        {
            try
            {
                var bonds_security = NewUndirectedGraph.Instance.BondsQuery(security);
                // If the lookup throws, the catch below returns double.NaN instead of a string, so
                // callers must accept either type.
                return bonds_security.Code.ToString();
            }
            catch (Exception e)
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
