/*
 * Computes the TLKJ field for a security from its own latest and GZJG values and from the latest
 * value of the security that CalculatorCenter.BondsQuery returns for it.
 */
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    class CalculatorConvertibleBondsTlkj : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorConvertibleBondsTlkj()
            : base(Weldalio.Core.QuoteFields.TLKJ, new QuoteField[] { 
                Weldalio.Core.QuoteFields.latest,
                Weldalio.Core.QuoteFields.GZJG
            }, new QuoteField[]{
                Weldalio.Core.QuoteFields.latest
            })
        {

        }
        public object Calculator(Security security)
        {
            try
            {
                double calc_field_GZJG = DataPool.GetDoubleValue(security, Weldalio.Core.QuoteFields.GZJG);
                double calc_field_latest = DataPool.GetDoubleValue(CalculatorCenter.BondsQuery(security), Weldalio.Core.QuoteFields.latest);
                double src_field_latest = DataPool.GetDoubleValue(security, Weldalio.Core.QuoteFields.latest);
                // A NaN in any of the three inputs returns NaN. A GZJG of zero passes this check,
                // and the division then gives an infinity, or NaN when the other latest is also
                // zero.
                if (double.IsNaN(src_field_latest) || double.IsNaN(calc_field_GZJG) || double.IsNaN(calc_field_latest))
                {
                    return double.NaN;
                }
                else
                {
                    // Example: other latest 12, GZJG 10 and own latest 115 give 12 / 10 × 100 −
                    // 115 = 5.
                    return (calc_field_latest) / (calc_field_GZJG) * 100 - src_field_latest;
                }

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
