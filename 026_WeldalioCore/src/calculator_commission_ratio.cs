/*
 * Computes the order-book ratio in percent as (bids - asks) * 100 / (bids + asks) over five levels
 * on each side. Calculator first replaces each missing, non-double or NaN level with 0.0, so
 * partial depth still yields a value. It then sums each side and divides only when the total is
 * positive. A zero total or any thrown exception gives double.NaN, whereas
 * CalculatoCommissionDifference rejects partial depth outright.
 */
using Weldalio.Core.Protocols;
using System;

namespace Weldalio.Core
{
    /// <summary>
    /// 委比
    /// </summary>
    public class calculator_commission_ratio : CalculatorBase, ICalculatorInterface
    {

        /// <summary>
        /// Registers the same ten depth fields as CalculatoCommissionDifference: bid levels 1 to 5,
        /// then ask levels 1 to 5.
        /// </summary>
        public calculator_commission_ratio() : base(QuoteFields.commission_ratio, new QuoteField[] { QuoteFields.bid_count_1
        ,QuoteFields.bid_count_2
        ,QuoteFields.bid_count_3
        ,QuoteFields.bid_count_4
        ,QuoteFields.bid_count_5
        ,QuoteFields.ask_count_1
        ,QuoteFields.ask_count_2
        ,QuoteFields.ask_count_3
        ,QuoteFields.ask_count_4
        ,QuoteFields.ask_count_5})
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

                // The || short-circuits, so the cast and NaN test run only on values that pass
                // IsDouble; anything else is replaced without being cast.
                if (!IsDouble(bid1) || double.IsNaN((double)bid1))
                    bid1 = 0.0;
                if (!IsDouble(bid2) || double.IsNaN((double)bid2))
                    bid2 = 0.0;
                if (!IsDouble(bid3) || double.IsNaN((double)bid3))
                    bid3 = 0.0;
                if (!IsDouble(bid4) || double.IsNaN((double)bid4))
                    bid4 = 0.0;
                if (!IsDouble(bid5) || double.IsNaN((double)bid5))
                    bid5 = 0.0;
                if (!IsDouble(ask1) || double.IsNaN((double)ask1))
                    ask1 = 0.0;
                if (!IsDouble(ask2) || double.IsNaN((double)ask2))
                    ask2 = 0.0;
                if (!IsDouble(ask3) || double.IsNaN((double)ask3))
                    ask3 = 0.0;
                if (!IsDouble(ask4) || double.IsNaN((double)ask4))
                    ask4 = 0.0;
                if (!IsDouble(ask5) || double.IsNaN((double)ask5))
                    ask5 = 0.0;



                if (IsDouble(bid1) && IsDouble(bid2) && IsDouble(bid3) && IsDouble(bid4) && IsDouble(bid5)
                    && IsDouble(ask1) && IsDouble(ask2) && IsDouble(ask3) && IsDouble(ask4) && IsDouble(ask5))
                {
                    double bid_val = (double)bid1 + (double)bid2 + (double)bid3 + (double)bid4 + (double)bid5;
                    double ask_val = (double)ask1 + (double)ask2 + (double)ask3 + (double)ask4 + (double)ask5;

                    // Example: bids summing 300 and asks summing 100 give (300-100)*100/400 = 50;
                    // when all counts are non-negative the result lies between -100 and 100.
                    double sum_val = bid_val + ask_val;
                    double sub_val = (bid_val - ask_val) * 100;
                    // An empty book, where every level was missing or zero, gives a sum of 0 and
                    // falls through to NaN rather than dividing by zero.
                    if (sum_val > 0)
                    {
                        return sub_val / sum_val;
                    }
                }

            }
            catch (Exception ex)
            {
            }

            return double.NaN;
        }

        /// <summary>
        /// Reports the quote field held in the base class's calc_field.
        /// </summary>
        public QuoteField GetCalcField()
        {
            return this.calc_field;
        }
    }
}
