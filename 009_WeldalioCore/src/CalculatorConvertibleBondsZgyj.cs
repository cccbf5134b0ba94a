/*
 * Computes ZGYJ as the percentage by which the security's own latest value exceeds ZGJZ. ZGJZ is
 * the latest value of the security from CalculatorCenter.BondsQuery divided by this security's
 * GZJG, times 100.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    class CalculatorConvertibleBondsZgyj : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorConvertibleBondsZgyj()
            : base(Weldalio.Core.QuoteFields.ZGYJ, new QuoteField[] { 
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
                double src_field_latest = DataPool.GetDoubleValue(security, Weldalio.Core.QuoteFields.latest);
                double calc_field_GZJG = DataPool.GetDoubleValue(security, Weldalio.Core.QuoteFields.GZJG);

                double calc_field_latest = DataPool.GetDoubleValue(CalculatorCenter.BondsQuery(security), Weldalio.Core.QuoteFields.latest);

                // ZGJZ is computed before the NaN check. A NaN input simply carries into ZGJZ,
                // which the early return then discards.
                double ZGJZ = (calc_field_latest) / (calc_field_GZJG) * 100;

                if (double.IsNaN(src_field_latest) || double.IsNaN(calc_field_GZJG) || double.IsNaN(calc_field_latest))
                {
                    return double.NaN;
                }
                else
                {
                    // Example: other latest 12 and GZJG 10 give ZGJZ 120; own latest 132 then
                    // gives (132 − 120) / 120 × 100 = 10.
                    return (src_field_latest - (ZGJZ)) / (ZGJZ) * 100;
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
