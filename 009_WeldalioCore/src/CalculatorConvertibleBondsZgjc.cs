/*
 * Copies the security_name value of the security returned by CalculatorCenter.BondsQuery into the
 * ZGJC field.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    class CalculatorConvertibleBondsZgjc : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorConvertibleBondsZgjc()
            : base(Weldalio.Core.QuoteFields.ZGJC, null, new QuoteField[]{
                Weldalio.Core.QuoteFields.security_name
            })
        {

        }

        public object Calculator(Security security)
        {
            try
            {
                // The value is passed through uncast, so its type is whatever DataPool holds; only
                // an exception turns it into double.NaN.
                return DataPool.GetValue(CalculatorCenter.BondsQuery(security), Weldalio.Core.QuoteFields.security_name);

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
