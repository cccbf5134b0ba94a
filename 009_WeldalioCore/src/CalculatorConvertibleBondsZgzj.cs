/*
 * Computes ZGJZ as the latest value of the security from CalculatorCenter.BondsQuery divided by
 * this security's GZJG, times 100.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    class CalculatorConvertibleBondsZgzj : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorConvertibleBondsZgzj()
            : base(Weldalio.Core.QuoteFields.ZGJZ, new QuoteField[] { 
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
                double calc_GZJG = DataPool.GetDoubleValue(security, Weldalio.Core.QuoteFields.GZJG);
                double convert_bonds_latest = DataPool.GetDoubleValue(CalculatorCenter.BondsQuery(security), Weldalio.Core.QuoteFields.latest);

                // Only NaN inputs are rejected; a GZJG of zero divides through to an infinity or
                // NaN.
                if (double.IsNaN(convert_bonds_latest) || double.IsNaN(calc_GZJG))
                {
                    return double.NaN;
                }
                else
                {
                    // Example: latest 12 and GZJG 10 give 12 / 10 × 100 = 120; the Zgyj calculator
                    // repeats this same formula inline.
                    return (convert_bonds_latest) / (calc_GZJG) * 100;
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
