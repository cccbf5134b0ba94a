using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    class CalculatorConvertibleBondsZgzj : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorConvertibleBondsZgzj()
            : base(Weldalio.DataModel.Business.QuoteFields.ZGJZ, new QuoteField[] { 
                Weldalio.DataModel.Business.QuoteFields.GZJG
            }, new QuoteField[]{
                Weldalio.DataModel.Business.QuoteFields.latest
            })
        {

        }

        /// <summary>
        /// Conversion value equals the related security's latest price divided by GZJG, times 100;
        /// for example 12 / 10 * 100 gives 120.
        /// </summary>
        public object Calculator(Security security)
        {
            try
            {
                double calc_GZJG = DataPool.GetDoubleValue(security, Weldalio.DataModel.Business.QuoteFields.GZJG);
                double convert_bonds_latest = DataPool.GetDoubleValue(this.CalculatorCenter.BondsQuery(security), Weldalio.DataModel.Business.QuoteFields.latest);

                // Only NaN is filtered here; a GZJG of zero passes through to the division.
                if (double.IsNaN(convert_bonds_latest) || double.IsNaN(calc_GZJG))
                {
                    return double.NaN;
                }
                else
                {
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
