/*
 * Copies the latest value of the security returned by CalculatorCenter.BondsQuery into the ZGJG
 * field.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    class CalculatorConvertibleBondsZgjg : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorConvertibleBondsZgjg()
            : base(Weldalio.Core.QuoteFields.ZGJG, null, new QuoteField[]{
                Weldalio.Core.QuoteFields.latest
            })
        {

        }

        public object Calculator(Security security)
        {
            try
            {
                // Returned as stored, without conversion to double, unlike the Zgzf calculator,
                // which uses GetDoubleValue; only exceptions become NaN.
                return DataPool.GetValue(CalculatorCenter.BondsQuery(security), Weldalio.Core.QuoteFields.latest);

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
