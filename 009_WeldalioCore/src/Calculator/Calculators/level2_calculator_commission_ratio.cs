/*
 * Computes a level-2 ratio from all_buy_count and all_sell_count as their difference over their
 * sum, scaled to a percentage, with NaN when the sum is not positive or a read throws.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using System;

namespace Weldalio.Core.Calculator.Calculators
{
    /*
     * 委比=(委买手数-委卖手数)/(委买手数+委卖手数)*100%
     * */
    /// <summary>
    /// level2 委比（委买委卖差/委买委卖和*100）	CalculatorLevel2CommissionRatio
    /// </summary>
    class level2_calculator_commission_ratio : CalculatorBase, ICalculatorInterface
    {

        public level2_calculator_commission_ratio()
            : base(QuoteFields.Level2commission_ratio, new QuoteField[] { QuoteFields.all_buy_count, QuoteFields.all_sell_count }, null)
        {
        }
        public object Calculator(Security security)
        {
            try
            {
                double all_buy_count = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, QuoteFields.all_buy_count);
                double all_sell_count = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, QuoteFields.all_sell_count);
                double prev_close = Weldalio.Core.Protocols.DataPool.GetDoubleValue(security, QuoteFields.prev_close);
                double sum = all_buy_count + all_sell_count ;
                // Scaling by 100 before dividing yields a percentage, which stays within -100 to
                // 100 for non-negative counts.
                double sub = (all_buy_count - all_sell_count)*100;
                // Buy 300 and sell 100 give 20000 / 400 = 50, while a zero or negative sum falls
                // through to NaN.
                if (sum > 0) return sub / sum;
            }
            catch(Exception ext)
            {}
            return Double.NaN;
        }
        
        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
