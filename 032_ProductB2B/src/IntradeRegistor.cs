/*
 * Holds one shared, fixed list of quote fields. The list starts with latest price, open,
 * transaction amount and volume, then has bid and ask prices for levels 1 to 10, then bid and ask
 * counts for levels 1 to 10. It is built once when the class is first used and is handed out by
 * reference through a getter-only property.
 */
using System.Collections.Generic;
using Weldalio.Common;
using Weldalio.Core;
using System.Windows;

namespace Product.B2B
{
    public static class IntradeRegistor
    {
        /// <summary>
        /// For code that reads by position: there are 44 entries, with the four summary fields
        /// first and each level's bid just before its ask, e.g. index 4 is bid_price_1, index 5
        /// ask_price_1, index 23 ask_price_10 and index 24 bid_count_1.
        /// </summary>
        public static List<QuoteField> trade_registor_fields { get; } = new()
        {
            QuoteFields.latest,
            QuoteFields.open,
            QuoteFields.transaction_amount,
            QuoteFields.transaction_volume,
            QuoteFields.bid_price_1,
            QuoteFields.ask_price_1,
            QuoteFields.bid_price_2,
            QuoteFields.ask_price_2,
            QuoteFields.bid_price_3,
            QuoteFields.ask_price_3,
            QuoteFields.bid_price_4,
            QuoteFields.ask_price_4,
            QuoteFields.bid_price_5,
            QuoteFields.ask_price_5,
            QuoteFields.bid_price_6,
            QuoteFields.ask_price_6,
            QuoteFields.bid_price_7,
            QuoteFields.ask_price_7,
            QuoteFields.bid_price_8,
            QuoteFields.ask_price_8,
            QuoteFields.bid_price_9,
            QuoteFields.ask_price_9,
            QuoteFields.bid_price_10,
            QuoteFields.ask_price_10,

            QuoteFields.bid_count_1,
            QuoteFields.ask_count_1,
            QuoteFields.bid_count_2,
            QuoteFields.ask_count_2,
            QuoteFields.bid_count_3,
            QuoteFields.ask_count_3,
            QuoteFields.bid_count_4,
            QuoteFields.ask_count_4,
            QuoteFields.bid_count_5,
            QuoteFields.ask_count_5,
            QuoteFields.bid_count_6,
            QuoteFields.ask_count_6,
            QuoteFields.bid_count_7,
            QuoteFields.ask_count_7,
            QuoteFields.bid_count_8,
            QuoteFields.ask_count_8,
            QuoteFields.bid_count_9,
            QuoteFields.ask_count_9,
            QuoteFields.bid_count_10,
            QuoteFields.ask_count_10
        };
    }
}
