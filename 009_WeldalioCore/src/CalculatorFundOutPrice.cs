/*
 * Fills ETFYJ with the security's latest value minus its YJLX value, or NaN when YJLX is zero.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    class CalculatorFundOutPrice : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorFundOutPrice()
            : base(Weldalio.Core.QuoteFields.ETFYJ, new QuoteField[] { 
                Weldalio.Core.QuoteFields.latest ,
                Weldalio.Core.QuoteFields.YJLX,
            }, null)
        {

        }
        public object Calculator(Security security)
        {
            try
            {
                // 溢价 = 现价 - 基金份额参考净值
                double IOPV = Convert.ToDouble(DataPool.GetValue(security, Weldalio.Core.QuoteFields.YJLX));
                if (IOPV == 0)
                    return double.NaN;

                // A null latest also converts to 0 and passes through, giving minus YJLX. Example:
                // latest 1.05 and YJLX 1.00 give about 0.05.
                double latest = Convert.ToDouble(DataPool.GetValue(security, Weldalio.Core.QuoteFields.latest));

                return latest - IOPV;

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
