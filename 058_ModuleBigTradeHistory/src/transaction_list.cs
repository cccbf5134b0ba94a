/*
 * Stores one trade's price, time, count and bid count as strings. The constructor sets only these
 * strings, so the int fields stay 0 and intbids stays -1.
 */
namespace Module.BigTradeHistory {
	public class transaction_list {
		public string m_price;
		public string  m_time;
		public string m_count;
		public string m_bidscount;
		public string bids;
		public int BidCount;
		public int Count;
		public int Volume;
		public int intbids = -1;
		public transaction_list (string price,string time,string count,string bidscount) {
			m_price = price;
			m_time = time;
			m_count = count;
			m_bidscount = bidscount;
		}
	}
}
