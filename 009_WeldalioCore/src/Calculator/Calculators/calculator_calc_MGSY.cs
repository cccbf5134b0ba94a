/*
 * Computes the ratio of JLR to total_capital_stock for one security, reading both values from the
 * DataPool and returning NaN if either read throws.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    class calculator_calc_MGSY : CalculatorBase, ICalculatorInterface
    {
        public calculator_calc_MGSY()
            : base(QuoteFields.MGSY, new QuoteField[] { QuoteFields.JLR, QuoteFields.total_capital_stock }, null)
        {
        }
        /**
         * 计算每股收益
         **/
        public object Calculator(Security security)
        {
            try
            {
                double total_capital_stock = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, QuoteFields.total_capital_stock);
                double jlr = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, QuoteFields.JLR);

                // Double division does not throw here: a zero total_capital_stock gives infinity,
                // or NaN when JLR is zero too; e.g. 500 / 100 gives 5.
                double mgsy = jlr / total_capital_stock;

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
