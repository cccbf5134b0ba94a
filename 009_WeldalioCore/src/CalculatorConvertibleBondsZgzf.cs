/*
 * Copies the rise_percentage of the security returned by CalculatorCenter.BondsQuery into ZGZF as
 * a double.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    class CalculatorConvertibleBondsZgzf : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorConvertibleBondsZgzf()
            : base(Weldalio.Core.QuoteFields.ZGZF, null, new QuoteField[]{
                Weldalio.Core.QuoteFields.rise_percentage
            })
        {

        }

        public object Calculator(Security security)
        {
            try
            {
                // Because GetDoubleValue is used, the success path returns a double rather than
                // the stored object, unlike the ZGJC and ZGJG copy calculators.
                return DataPool.GetDoubleValue(CalculatorCenter.BondsQuery(security), Weldalio.Core.QuoteFields.rise_percentage);

            }
            catch (Exception)
            {

            }
            return double.NaN;
        }
        #region ICalculatorInterface 成员

        public QuoteField GetCalcField()
        {
            return calc_field;
        }

        #endregion
    }
}
