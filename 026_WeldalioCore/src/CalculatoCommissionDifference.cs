/*
 * Computes the order-book imbalance as the sum of the five bid counts minus the sum of the five
 * ask counts for a security. Calculator pulls all ten values from DataPool and produces a result
 * only when every one passes IsDouble. Otherwise, or if a lookup or cast throws, it returns
 * double.NaN. GetCalcField reports the field this result belongs to.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 委差
    /// </summary>
    public class CalculatoCommissionDifference : CalculatorBase, ICalculatorInterface
    {

        /// <summary>
        /// Registers with the base the ten depth counts that Calculator reads: five bid levels,
        /// then five ask levels.
        /// </summary>
        public CalculatoCommissionDifference() : base(QuoteFields.commission_difference, new QuoteField[] { QuoteFields.bid_count_1
        ,QuoteFields.bid_count_2
        ,QuoteFields.bid_count_3
        ,QuoteFields.bid_count_4
        ,QuoteFields.bid_count_5
        ,QuoteFields.ask_count_1
        ,QuoteFields.ask_count_2 
        ,QuoteFields.ask_count_3
        ,QuoteFields.ask_count_4
        ,QuoteFields.ask_count_5     })
        {

        }

        public object Calculator(Security security)
        {
            try
            {
                object bid1 = DataPool.GetValue(security, QuoteFields.bid_count_1);
                object bid2 = DataPool.GetValue(security, QuoteFields.bid_count_2);
                object bid3 = DataPool.GetValue(security, QuoteFields.bid_count_3);
                object bid4 = DataPool.GetValue(security, QuoteFields.bid_count_4);
                object bid5 = DataPool.GetValue(security, QuoteFields.bid_count_5);

                object ask1 = DataPool.GetValue(security, QuoteFields.ask_count_1);
                object ask2 = DataPool.GetValue(security, QuoteFields.ask_count_2);
                object ask3 = DataPool.GetValue(security, QuoteFields.ask_count_3);
                object ask4 = DataPool.GetValue(security, QuoteFields.ask_count_4);
                object ask5 = DataPool.GetValue(security, QuoteFields.ask_count_5);

                // Unlike calculator_commission_ratio, a single missing level voids the whole
                // result instead of counting as zero.
                if (IsDouble(bid1) && IsDouble(bid2) && IsDouble(bid3) && IsDouble(bid4) && IsDouble(bid5)
                    && IsDouble(ask1) && IsDouble(ask2) && IsDouble(ask3) && IsDouble(ask4) && IsDouble(ask5))
                {
                    double bid_val = (double)bid1 + (double)bid2 + (double)bid3 + (double)bid4 + (double)bid5;
                    double ask_val = (double)ask1 + (double)ask2 + (double)ask3 + (double)ask4 + (double)ask5;

                    // Example: bids 100+200+150+50+0 = 500 and asks 80+120+100+60+40 = 400 give
                    // 100; a negative value means more ask volume than bid volume.
                    return bid_val - ask_val;

                }

            }
            catch (Exception ex)
            {
            }

            return double.NaN;
        }



        public QuoteField GetCalcField()
        {
            return this.calc_field;
        }
    }
}
