/*
 * Computes the daily change in position for one security as position minus pre_posistion from the
 * DataPool, and returns NaN if a read throws.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    class calculator_position_increase_daily : CalculatorBase, ICalculatorInterface
    {
        public calculator_position_increase_daily()
            : base(QuoteFields.position_increase_daily, new QuoteField[] { QuoteFields.position, QuoteFields.pre_posistion}, null)
        {
        }
        public object Calculator(Security security)
        {
            try
            {
                double position = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, QuoteFields.position);
                double pre_posistion = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, QuoteFields.pre_posistion);
                // The result is positive when position grew and negative when it fell; e.g. 1200
                // and 1000 give 200, and both at zero give 0.
                return position - pre_posistion ;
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
