/*
 * Computes a per-share figure for MGGJJ by dividing GJJ by total_capital_stock, both read through
 * GetDoubleValue.
 */
using System;
using Weldalio.DataModel.Business;

namespace Weldalio.Core.Calculator.Calculators
{
    class calculator_calc_mggjj: CalculatorBase, ICalculatorInterface
    {


        public calculator_calc_mggjj()
            : base(QuoteFields.MGGJJ, new[] { QuoteFields.GJJ, QuoteFields.total_capital_stock })
        {   
        }


        public object Calculator(Security security)
        {
            try
            {
                double io = Protocols.DataPool.GetDoubleValue(security, QuoteFields.total_capital_stock); // 总股本
                double dlr = Protocols.DataPool.GetDoubleValue(security, QuoteFields.GJJ);

                // Double division does not throw, so a zero total_capital_stock gives infinity or
                // NaN instead of reaching the catch; e.g. GJJ 5,000,000 over 2,000,000 shares
                // gives 2.5.
                return dlr / io;
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
