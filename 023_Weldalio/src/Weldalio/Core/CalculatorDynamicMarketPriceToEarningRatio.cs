/*
 * Computes a dynamic price-to-earnings ratio as total_capitalization divided by
 * dynamic_market_net_profit. It returns NaN unless both values are doubles greater than zero.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// 动态市盈率：（total_capitalization）/（dynamic_market_net_profit）
    /// </summary>
    public class CalculatorDynamicMarketPriceToEarningRatio : CalculatorBase, ICalculatorInterface
    {
        public CalculatorDynamicMarketPriceToEarningRatio()
            : base(QuoteFields.dynamic_price_earning_ratio, new QuoteField[] { QuoteFields.total_capitalization, QuoteFields.dynamic_market_net_profit })
        { }
        public object Calculator(Security security)
        {
            try
            {
                var temp_total_capitalization = DataPool.GetValue(security, QuoteFields.total_capitalization);
                var temp_dynamic_market_net_profit = DataPool.GetValue(security, QuoteFields.dynamic_market_net_profit);
                // Both values must pass IsDouble and be positive. A zero or negative profit
                // therefore yields NaN rather than a negative or infinite ratio. Example:
                // capitalization 5e9 and profit 2.5e8 give 20.
                if (IsDouble(temp_total_capitalization) && (double)temp_total_capitalization > 0
                    && IsDouble(temp_dynamic_market_net_profit) && (double)temp_dynamic_market_net_profit > 0)
                {
                    return (double)temp_total_capitalization / (double)temp_dynamic_market_net_profit;
                }
            }
            catch (Exception)
            { }
            // Reached when the checks fail and after any exception, which the empty catch
            // swallows.
            return double.NaN;
        }
        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
