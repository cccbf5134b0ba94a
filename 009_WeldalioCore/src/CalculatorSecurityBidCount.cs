/*
 * Produces the bid order count for a security from three sources, tried in order. The first is
 * bid_count itself, the second is all_buy_count, and only when both are NaN does it use the sum of
 * the ten per-level bid counts. Each value is read from DataPool and converted with ValueAsDouble,
 * and NaN marks a missing source. The locals named sell hold bid values here.
 */
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using System;
using Weldalio.DataModel.Business;


namespace Weldalio.Core
{
    class CalculatorSecurityBidCount : CalculatorBase, ICalculatorInterface
    {
        /// <summary>
        /// Holds bid levels one to ten, which are summed only when neither total is available.
        /// </summary>
        private QuoteField[] bid_count_filed_id = new QuoteField[] {
            QuoteFields.bid_count_1,
            QuoteFields.bid_count_2,
            QuoteFields.bid_count_3,
            QuoteFields.bid_count_4,
            QuoteFields.bid_count_5,
            QuoteFields.bid_count_6,
            QuoteFields.bid_count_7,
            QuoteFields.bid_count_8,
            QuoteFields.bid_count_9,
            QuoteFields.bid_count_10};
        /// <summary>
        /// The dependency list includes the calculated field bid_count itself, because the first
        /// step reads it.
        /// </summary>
        public CalculatorSecurityBidCount()
            : base(QuoteFields.bid_count,
            new QuoteField[] { QuoteFields.bid_count, QuoteFields.all_buy_count, QuoteFields.bid_count_1, QuoteFields.bid_count_2, QuoteFields.bid_count_3, QuoteFields.bid_count_4, QuoteFields.bid_count_5, QuoteFields.bid_count_6, QuoteFields.bid_count_7, QuoteFields.bid_count_8, QuoteFields.bid_count_9, QuoteFields.bid_count_10 }, null)
        {
        }
        public object Calculator(Security security)
        {
            try
            {
                // 如果买盘总委托笔数有则展示总委托，没有展示，买一到买十档的委托笔数之和
                double sell_count_sum = DataPool.GetValue(security, QuoteFields.bid_count).ValueAsDouble();
                // A present bid_count is returned even when all_buy_count also holds a value.
                if (!Double.IsNaN(sell_count_sum))
                {
                    return sell_count_sum;
                }
                else
                {

                    double all_sell_count = DataPool.GetValue(security, QuoteFields.all_buy_count).ValueAsDouble();

                    if (!Double.IsNaN(all_sell_count))
                    {
                        return all_sell_count;
                    }
                    else
                    {
                        double sell_count = 0;
                        foreach (var field in bid_count_filed_id)
                        {
                            double far_value = DataPool.GetValue(security, field).ValueAsDouble();
                            // NaN levels are skipped, so the sum covers only the levels that are
                            // present. If all ten are missing, the result is 0, not NaN. For
                            // example, levels of 4, 6 and NaN give 10.
                            if (!Double.IsNaN(far_value))
                            {
                                sell_count += far_value;
                            }
                        }
                        return sell_count;

                    }
                }



            }
            catch (System.Exception ex)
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
