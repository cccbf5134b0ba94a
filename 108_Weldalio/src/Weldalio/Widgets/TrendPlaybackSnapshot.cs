using System;
using System.Collections.Generic;
using Weldalio.Context.Misc;
using Weldalio.Core;
using TradeHistroyDataItem = Weldalio.Context.Misc.TradeHistroyDataItem;

namespace Weldalio.Widgets
{
    /// <summary>
    /// What the trend playback shows at its play time: the last of the day's trend details at or
    /// before that time (the price, volume and order book as they stood then).
    /// </summary>
    public static class TrendPlaybackSnapshot
    {
        /// <summary>
        /// The rows the playback shows, with their texts, in order.
        /// </summary>
        public static IReadOnlyList<KeyValuePair<QuoteField, string>> Rows { get; } = new List<KeyValuePair<QuoteField, string>>
        {
            new KeyValuePair<QuoteField, string>(QuoteFields.latest, "最新"),
            new KeyValuePair<QuoteField, string>(QuoteFields.transaction_volume, "成交量"),
            new KeyValuePair<QuoteField, string>(QuoteFields.transaction_amount, "成交额"),
            new KeyValuePair<QuoteField, string>(QuoteFields.ask_price_5, "卖五"),
            new KeyValuePair<QuoteField, string>(QuoteFields.ask_price_4, "卖四"),
            new KeyValuePair<QuoteField, string>(QuoteFields.ask_price_3, "卖三"),
            new KeyValuePair<QuoteField, string>(QuoteFields.ask_price_2, "卖二"),
            new KeyValuePair<QuoteField, string>(QuoteFields.ask_price_1, "卖一"),
            new KeyValuePair<QuoteField, string>(QuoteFields.bid_price_1, "买一"),
            new KeyValuePair<QuoteField, string>(QuoteFields.bid_price_2, "买二"),
            new KeyValuePair<QuoteField, string>(QuoteFields.bid_price_3, "买三"),
            new KeyValuePair<QuoteField, string>(QuoteFields.bid_price_4, "买四"),
            new KeyValuePair<QuoteField, string>(QuoteFields.bid_price_5, "买五"),
        };

        /// <summary>
        /// The last item (the details come in time order) whose time is not after the play time;
        /// null before the first.
        /// </summary>
        public static TradeHistroyDataItem At(IList<TradeHistroyDataItem> data, DateTime time)
        {
            TradeHistroyDataItem found = null;
            if (data == null)
                return null;
            foreach (var item in data)
            {
                if (item.date_time > time)
                    break;
                found = item;
            }
            return found;
        }

        /// <summary>
        /// A row's text in an item: its value, or "--" where the item has none.
        /// </summary>
        public static string Text(TradeHistroyDataItem item, QuoteField field)
        {
            return item != null && item.values.TryGetValue(field, out var value) ? value.ToString() : "--";
        }
    }
}
