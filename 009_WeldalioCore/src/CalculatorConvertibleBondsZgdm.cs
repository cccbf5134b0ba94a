/*
 * Reports as ZGDM the code, as a string, of the security that CalculatorCenter.BondsQuery returns.
 */
using Weldalio.Core.Protocols;
using System;
namespace Weldalio.Core
{
    class CalculatorConvertibleBondsZgdm : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorConvertibleBondsZgdm()
            : base(Weldalio.Core.QuoteFields.ZGDM, null, null)
        {

        }

        public object Calculator(Security security)
        {
            try
            {
                Security relSecurity = CalculatorCenter.BondsQuery(security);
                // If the lookup yields null, reading Code throws and the catch returns double.NaN.
                // Callers therefore get either a string or a boxed NaN.
                return relSecurity.Code.ToString();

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
