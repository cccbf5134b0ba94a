/*
 * Computes WFPLR divided by total_capital_stock for one security from DataPool values, and any
 * exception during the reads is swallowed and reported as NaN.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    class calculator_calc_mgwfplr : CalculatorBase, ICalculatorInterface
    {
        public calculator_calc_mgwfplr()
            : base(QuoteFields.MGWFPLR, new QuoteField[] { QuoteFields.WFPLR, QuoteFields.total_capital_stock }, null)
        {
        }
        /**
         * 计算每股未分配利润
         **/
        public object Calculator(Security security)
        {
            try
            {
                double total_capital_stock = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, QuoteFields.total_capital_stock);
                double wfplr = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, QuoteFields.WFPLR);

                // A zero total_capital_stock yields infinity or NaN rather than an exception, so
                // callers receive it as an ordinary value; e.g. 250 / 100 gives 2.5.
                double mgsy = wfplr / total_capital_stock;

                return mgsy;
            }
            catch (Exception ext)
            {
            }
            return Double.NaN;
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
