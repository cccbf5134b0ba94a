/*
 * Computes position_increase_daily as position minus pre_posistion, both read through
 * GetDoubleValue, and returns NaN only if a read throws.
 */
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    class calculator_position_increase_daily : CalculatorBase, ICalculatorInterface
    {

        public calculator_position_increase_daily()
            : base(QuoteFields.position_increase_daily, QuoteFields.position, QuoteFields.pre_posistion)
        {   
        }


        public object Calculator(Security security)
        {
            try
            {
                double io = Protocols.DataPool.GetDoubleValue(security, QuoteFields.position);
                double dlr = Protocols.DataPool.GetDoubleValue(security, QuoteFields.pre_posistion);

                // e.g. position 12,500 and pre_posistion 12,000 give 500; a drop gives a negative
                // number.
                return io - dlr;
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
