using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Widgets.BidAskBoard
{
    /// <summary>
    /// The quote fields of the bid/ask boards (108's NewBidAskBoardWidget, 089's NewBidAskBoardMTPlugin and
    /// its quick tip), ten levels a side, index 0 being level 1: the same lists 079's BidAskBoardWidget holds.
    /// </summary>
    public static class BidAskConstDefine
    {
        public static readonly QuoteField[] bid_count_filed_id =
        {
            QuoteField.bid_count_1, QuoteField.bid_count_2, QuoteField.bid_count_3, QuoteField.bid_count_4, QuoteField.bid_count_5,
            QuoteField.bid_count_6, QuoteField.bid_count_7, QuoteField.bid_count_8, QuoteField.bid_count_9, QuoteField.bid_count_10
        };

        public static readonly QuoteField[] ask_count_filed_id =
        {
            QuoteField.ask_count_1, QuoteField.ask_count_2, QuoteField.ask_count_3, QuoteField.ask_count_4, QuoteField.ask_count_5,
            QuoteField.ask_count_6, QuoteField.ask_count_7, QuoteField.ask_count_8, QuoteField.ask_count_9, QuoteField.ask_count_10
        };

        public static readonly QuoteField[] LimitUpperAndLowerFiledId =
        {
            QuoteField.latest, QuoteField.upperlim, QuoteField.lowerlim, QuoteField.outstanding_shares, QuoteField.transaction_volume
        };

        public static readonly QuoteField[] bid_price_filed_id =
        {
            QuoteField.bid_price_1, QuoteField.bid_price_2, QuoteField.bid_price_3, QuoteField.bid_price_4, QuoteField.bid_price_5,
            QuoteField.bid_price_6, QuoteField.bid_price_7, QuoteField.bid_price_8, QuoteField.bid_price_9, QuoteField.bid_price_10
        };

        public static readonly QuoteField[] ask_price_filed_id =
        {
            QuoteField.ask_price_1, QuoteField.ask_price_2, QuoteField.ask_price_3, QuoteField.ask_price_4, QuoteField.ask_price_5,
            QuoteField.ask_price_6, QuoteField.ask_price_7, QuoteField.ask_price_8, QuoteField.ask_price_9, QuoteField.ask_price_10
        };

        public static readonly QuoteField[] bid_diff_filed_id =
        {
            QuoteField.bid_count_diff_1, QuoteField.bid_count_diff_2, QuoteField.bid_count_diff_3, QuoteField.bid_count_diff_4, QuoteField.bid_count_diff_5,
            QuoteField.bid_count_diff_6, QuoteField.bid_count_diff_7, QuoteField.bid_count_diff_8, QuoteField.bid_count_diff_9, QuoteField.bid_count_diff_10
        };

        public static readonly QuoteField[] ask_diff_filed_id =
        {
            QuoteField.ask_count_diff_1, QuoteField.ask_count_diff_2, QuoteField.ask_count_diff_3, QuoteField.ask_count_diff_4, QuoteField.ask_count_diff_5,
            QuoteField.ask_count_diff_6, QuoteField.ask_count_diff_7, QuoteField.ask_count_diff_8, QuoteField.ask_count_diff_9, QuoteField.ask_count_diff_10
        };

        /// <summary>
        /// Each volume field with the price of its level and side, so a volume can be shown as money.
        /// </summary>
        public static readonly Dictionary<Field, Field> DicCountIdToPricId = BuildCountToPrice();

        private static Dictionary<Field, Field> BuildCountToPrice()
        {
            var map = new Dictionary<Field, Field>();
            for (var i = 0; i < bid_count_filed_id.Length; i++)
            {
                map[bid_count_filed_id[i]] = bid_price_filed_id[i];
                map[ask_count_filed_id[i]] = ask_price_filed_id[i];
            }
            return map;
        }
    }
}
