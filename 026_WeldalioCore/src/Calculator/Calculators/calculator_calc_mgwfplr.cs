/*
 * Computes MGWFPLR as WFPLR per share, dividing WFPLR by total_capital_stock as read through
 * GetDoubleValue.
 */
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    class calculator_calc_mgwfplr : CalculatorBase, ICalculatorInterface
    {


        public calculator_calc_mgwfplr()
            : base(QuoteFields.MGWFPLR, QuoteFields.WFPLR, QuoteFields.total_capital_stock)
        {   
        }


        public object Calculator(Security security)
        {
            try
            {
                double io = Protocols.DataPool.GetDoubleValue(security, QuoteFields.total_capital_stock); // 总股本
                double dlr = Protocols.DataPool.GetDoubleValue(security, QuoteFields.WFPLR);

                // A zero share count yields infinity or NaN rather than an exception, since double
                // division never throws; e.g. 3,000,000 over 1,500,000 gives 2.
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
