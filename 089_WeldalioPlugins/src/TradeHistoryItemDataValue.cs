/*
 * Cell and record types for the trade list. TradeHistoryItemDataValue pairs display text with the
 * brush key TradeSeries uses to color it, and its ToString returns that text.
 * NewTradeHistoryTransactionList holds trade fields both as strings and as integers.
 */
namespace Weldalio.Plugins
{
    public class TradeHistoryItemDataValue
    {
        public string m_value;
        public string foreground_key;

        public TradeHistoryItemDataValue(string value, string brushkey)
        {
            m_value = value;
            foreground_key = brushkey;
        }

        public override string ToString()
        {
            return m_value.ToString();
        }
    }

    public class NewTradeHistoryTransactionList
    {
        public string m_price = "";
        public string m_time = "";
        public string m_count = "";
        public string m_count2 = "";
        public string m_bidscount = "";
        public int BidCount;
        public int Count;
        public int Volume;
        public string bids = "";
    }
}
