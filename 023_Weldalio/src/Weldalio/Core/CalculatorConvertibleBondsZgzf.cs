/*
 * Returns the rise_percentage, as a double from DataPool.GetDoubleValue, of the security that
 * BondsQuery links to the given bond.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// 根据查询正股ID获取的涨跌幅
    /// </summary>
    public class CalculatorConvertibleBondsZgzf : CalculatorBase, ICalculatorInterface
    {
        /// <summary>
        /// rise_percentage is listed in the third array because it is read from the linked
        /// security. The bond itself contributes no input field.
        /// </summary>
        public CalculatorConvertibleBondsZgzf():base(QuoteFields.ZGZF, null, new QuoteField[] { QuoteFields.rise_percentage })
        { }
        public object Calculator(Security security)
        {
            try
            {
                var bonds_security = NewUndirectedGraph.Instance.BondsQuery(security);
                var rise_percentage = DataPool.GetDoubleValue(bonds_security, QuoteFields.rise_percentage);
                return rise_percentage;
            }
            catch (Exception e)
            {
                // Any exception, such as a failed BondsQuery, becomes NaN.
                return double.NaN;
            }
        }
        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
