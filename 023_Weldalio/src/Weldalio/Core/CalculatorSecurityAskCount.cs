/*
 * Produces a total ask count through a fallback chain: the stored ask_count if it is a number,
 * else all_sell_count, else the sum of the ten per-level ask counts. ask_count appears both as the
 * first constructor argument and in the input list, so a value already present is returned
 * unchanged.
 */
using System;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    /// <summary>
    /// 一档档委卖总和
    /// 
    /// ask_count（委卖总和）<- all_sell_count
    /// ask_count <- 累计所有档 ask_count_1 ask_count_2 ask_count_3 ask_count_4 ask_count_5 ask_count_6 ask_count_7 ask_count_8 ask_count_9 ask_count_10
    /// </summary>
    public class CalculatorSecurityAskCount : CalculatorBase, ICalculatorInterface
    {
        /// <summary>
        ///委卖单数
        /// </summary>
        QuoteField[] ask_count_filed_id = new QuoteField[] 
        {
            QuoteFields.ask_count_1,
            QuoteFields.ask_count_2,
            QuoteFields.ask_count_3,
            QuoteFields.ask_count_4,
            QuoteFields.ask_count_5,
            QuoteFields.ask_count_6,
            QuoteFields.ask_count_7,
            QuoteFields.ask_count_8,
            QuoteFields.ask_count_9,
            QuoteFields.ask_count_10,
        };

        public CalculatorSecurityAskCount()
            : base(QuoteFields.ask_count, new QuoteField[] 
        {
            QuoteFields.ask_count,
            QuoteFields.all_sell_count,
			QuoteFields.ask_count_1,
			QuoteFields.ask_count_2,
			QuoteFields.ask_count_3,
			QuoteFields.ask_count_4,
			QuoteFields.ask_count_5,
			QuoteFields.ask_count_6,
			QuoteFields.ask_count_7,
			QuoteFields.ask_count_8,
			QuoteFields.ask_count_9,
			QuoteFields.ask_count_10,
        })
        { }


        public object Calculator(Security security)
        {
            try
            {
                // A non-NaN stored ask_count short-circuits everything else, including the
                // per-level sum.
                var ask_count = DataPool.GetValue(security, QuoteFields.ask_count).ValueAsDouble();
                if (!double.IsNaN(ask_count)) return ask_count;
                var all_sell_count = DataPool.GetValue(security, QuoteFields.all_sell_count).ValueAsDouble();
                if (!double.IsNaN(all_sell_count)) return all_sell_count;
                // Levels that read as NaN are skipped, so missing levels count as 0. If all ten
                // are missing, the result is 0, not NaN. Example: levels 5 and 3 with eight NaN
                // give 8.
                double ret = 0;
                // Iterates the ten ask_count_N fields in the order declared in ask_count_filed_id.
                foreach (var item in ask_count_filed_id)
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
