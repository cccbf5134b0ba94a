/*
 * Fills futures_commission_ratio with the bid/ask imbalance as a percentage of their sum.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 期货的委比 = 是委买-委卖/委买+委卖
    /// </summary>
    class CalculatorFuturesCommissionRatio : CalculatorBase, Weldalio.Core.Interfaces.ICalculatorInterface
    {
        public CalculatorFuturesCommissionRatio()
            : base(Weldalio.Core.QuoteFields.futures_commission_ratio, new QuoteField[] { 
                Weldalio.Core.QuoteFields.bid_count,
                Weldalio.Core.QuoteFields.ask_count,
            }, null)
        {

        }
        public object Calculator(Security security)
        {
            try
            {
                object bid_count = DataPool.GetValue(security, Weldalio.Core.QuoteFields.bid_count);
                object ask_count = DataPool.GetValue(security, Weldalio.Core.QuoteFields.ask_count);

                if (IsDouble(bid_count) && IsDouble(ask_count))
                {
                    double bid = (double)bid_count;
                    double ask = (double)ask_count;

                    // Multiplying by 100 puts the result between −100 and 100 for non-negative
                    // counts. Example: bid 300 and ask 100 give 200 × 100 / 400 = 50. When both
                    // are 0 the division is 0/0 and returns NaN.
                    return ((bid - ask) * 100) / (bid + ask);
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
