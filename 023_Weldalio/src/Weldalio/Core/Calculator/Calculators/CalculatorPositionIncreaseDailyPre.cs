/*
 * Computes the daily position change as a percentage of the previous position, reading both values
 * through DataPool. The constructor registers position and pre_posistion as inputs and
 * position_increase_daily_percent as the output field.
 */
using Weldalio.DataModel.Business;
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    public class CalculatorPositionIncreaseDailyPre : CalculatorBase, ICalculatorInterface
    {

        public CalculatorPositionIncreaseDailyPre() : base(QuoteFields.position_increase_daily_percent, new QuoteField[] { QuoteFields.position, QuoteFields.pre_posistion }) { }

        /// <summary>
        /// 持仓增幅(日)-PRE
        /// （持仓量-昨持仓量）/昨持仓*100
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public object Calculator(Security security)
        {
            try
            {
                double BCCT = DataPool.GetDoubleValue(security, QuoteFields.position);
                double ZCCT = DataPool.GetDoubleValue(security, QuoteFields.pre_posistion);
                // A zero previous position returns NaN instead of dividing; any exception while
                // reading also gives NaN.
                if (ZCCT == 0)
                    return Double.NaN;

                // Position 1200 and previous 1000 give 200/1000*100 = 20. Math.Round keeps two
                // decimals, rounding midpoints to even.
                return Math.Round((BCCT - ZCCT) / ZCCT * 100, 2);
            }
            catch (Exception)
            {
                return Double.NaN;
            }
        }

        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
