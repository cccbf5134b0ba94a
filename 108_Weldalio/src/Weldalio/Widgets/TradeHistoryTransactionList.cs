/*
 * Holds one trade-history row: four strings from the constructor, plus bids, BidCount, Count and
 * Volume, which stay null or zero unless assigned directly.
 */
using Weldalio.Api.Quotes;
using Weldalio.DataModel.Business;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    public class TradeHistoryTransactionList
    {
        public string m_price;
        public string m_time;
        public string m_count;
        public string m_bidscount;
        public string bids;
        public int BidCount, Count, Volume;
        /// <summary>
        /// Arguments are stored as given, with no parsing or null checks.
        /// </summary>
        public TradeHistoryTransactionList(string price, string time, string count, string bidscount)
        {
            m_price = price;
            m_time = time;
            m_count = count;
            m_bidscount = bidscount;
        }
    }
}
