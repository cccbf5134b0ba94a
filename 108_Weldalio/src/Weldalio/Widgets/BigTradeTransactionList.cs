/*
 * Holds one big-trade row. The constructor stores price, time, count and bid count as strings,
 * while the numeric fields keep their defaults until other code sets them.
 */
namespace Weldalio.Widgets
{

    public class BigTradeTransactionList
    {

        public string m_price;

        public string m_time;

        public string m_count;

        public string m_bidscount;

        public string bids;

        /// <summary>
        /// Starts at -1, unlike the other ints, which start at zero.
        /// </summary>
        public int intbids = -1;

        public int BidCount;

        public int Count;

        public int Volume;



        public BigTradeTransactionList(string price, string time, string count, string bidscount)

        {

            this.m_price = price;

            this.m_time = time;

            this.m_count = count;

            this.m_bidscount = bidscount;



        }



    }

}
