/*
 * Produces the dynamic_price_earning_ratio value for a security from two of its quote fields,
 * returning NaN unless both are positive doubles.
 */
using Weldalio.Core.DataModel;
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 动态市盈率 = TotalCapitalization/DynamicMarketNetProfit
    /// </summary>
    class CalculatorDynamicMarketPriceToEarningRatio : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorDynamicMarketPriceToEarningRatio()
            : base(Weldalio.Core.QuoteFields.dynamic_price_earning_ratio, new QuoteField[] { 
                Weldalio.Core.QuoteFields.total_capitalization ,
                Weldalio.Core.QuoteFields.dynamic_market_net_profit,
            }, null)
        {

        }
        public object Calculator(Security security)
        {
            try
            {
                object TotalCapitalization = DataPool.GetValue(security, Weldalio.Core.QuoteFields.total_capitalization);
                object DynamicMarketNetProfit = DataPool.GetValue(security, Weldalio.Core.QuoteFields.dynamic_market_net_profit);

                // Both values must be positive, so a zero profit, which would divide by zero, and
                // a negative one, which would give a negative ratio, both return NaN instead.
                // Example: capitalization 5000 and profit 250 give 20.
                if (IsDouble(TotalCapitalization) && (double)TotalCapitalization > 0 &&
                    IsDouble(DynamicMarketNetProfit) && (double)DynamicMarketNetProfit > 0)
                {
                    return (double)TotalCapitalization / (double)DynamicMarketNetProfit;
                }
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
