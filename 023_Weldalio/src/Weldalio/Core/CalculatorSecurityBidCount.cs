/*
 * Produces a total bid count through a fallback chain: the stored bid_count if it is a number,
 * else all_buy_count, else the sum of the ten per-level bid counts. bid_count appears both as the
 * first constructor argument and in the input list, so a value already present is returned
 * unchanged.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// 一档档委买总和
    /// 
    /// bid_count（委买总和）<- all_buy_count
    /// bid_count <- 累计所有档 bid_count_1 bid_count_2 bid_count_3 bid_count_4 bid_count_5 bid_count_6 bid_count_7 bid_count_8 bid_count_9 bid_count_10
    /// </summary>
    public class CalculatorSecurityBidCount : CalculatorBase, ICalculatorInterface
    {
        /// <summary>
        ///委买单数
        /// </summary>
        QuoteField[] bid_count_filed_id = new QuoteField[]
        {
            QuoteFields.bid_count_1,
            QuoteFields.bid_count_2,
            QuoteFields.bid_count_3,
            QuoteFields.bid_count_4,
            QuoteFields.bid_count_5,
            QuoteFields.bid_count_6,
            QuoteFields.bid_count_7,
            QuoteFields.bid_count_8,
            QuoteFields.bid_count_9,
            QuoteFields.bid_count_10,
        };

        public CalculatorSecurityBidCount()
            : base(QuoteFields.bid_count, new QuoteField[] 
        {
            QuoteFields.bid_count,
            QuoteFields.all_buy_count,
            QuoteFields.bid_count_1,
            QuoteFields.bid_count_2,
            QuoteFields.bid_count_3,
            QuoteFields.bid_count_4,
            QuoteFields.bid_count_5,
            QuoteFields.bid_count_6,
            QuoteFields.bid_count_7,
            QuoteFields.bid_count_8,
            QuoteFields.bid_count_9,
            QuoteFields.bid_count_10,
        })
        { }

        public object Calculator(Security security)
        {
            try
            {
                // A non-NaN stored bid_count short-circuits everything else, including the
                // per-level sum.
                var bid_count = DataPool.GetValue(security, QuoteFields.bid_count).ValueAsDouble();
                if (!double.IsNaN(bid_count)) return bid_count;
                var all_buy_count = DataPool.GetValue(security, QuoteFields.all_buy_count).ValueAsDouble();
                if (!double.IsNaN(all_buy_count)) return all_buy_count;
                // Levels that read as NaN are skipped, so missing levels count as 0. If all ten
                // are missing, the result is 0, not NaN. Example: levels 7 and 2 with eight NaN
                // give 9.
                double ret = 0;
                // Iterates the ten bid_count_N fields in the order declared in bid_count_filed_id.
                foreach (var item in bid_count_filed_id)
                {
                    var item_v = DataPool.GetValue(security, item).ValueAsDouble();
                    if (!double.IsNaN(item_v)) ret += item_v;
                }
                return ret;
            }
            catch (Exception)
            { }
            // Reached only when an exception is thrown, because the sum path always returns a
            // number.
            return double.NaN;
        }
        public QuoteField GetCalcField()
        {
            return calc_field;
        }
    }
}
