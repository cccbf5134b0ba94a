using Weldalio.Core.Protocols;
using System.Collections.Generic;

namespace Weldalio.Core {
	public class RankOrder_ReplyDataV2 : ReplyData {
		/// <summary>
		/// 对应的时间点(最后一条数据对应的成交时间)
		/// </summary>
		public uint time;

		/// <summary>
		/// 成交价格 小数点死定位2位
		/// </summary>
		public double Price;

		/// <summary>
		/// 量
		/// </summary>
		public double Count;

		/// <summary>
		/// Buy 的定义，REC_LDB_BID    (0x0004) 多盘口 == 0 null 是 为null
		/// Sell 的定义，REC_LDB_OFFER  (0x0008) 多盘口 == 1 
		/// </summary>
		public uint record;

		/// <summary>
		/// Buy总笔数  小数点死定位2位
		/// </summary>
		public uint Total;

		/// <summary>
		/// Buy左侧的按钮，需要解释一下。
		/// 因为目前是五班制，中午休市时间（11：30~13：00)除外，按这个原则做灰度。
		/// 上交所数据，如果在交易时间里，这里设置为0x40（成交量界面）
		/// 上交所数据，不在交易时间里，这里设置为0x19（资金量总额界面）
		/// 深交所数据，如果在交易时间，这里只需要设置0x0000
		/// 深交所数据，不在交易时间，这里设置0x0019
		/// </summary>
		public uint OrderOptions;

		/// <summary>
		/// 下单量，目前传过来全部新版数据，只有前10条数据，有下单量。
		/// 按位取值，15位 = 0 取成交量，为 1 取下单量
		/// </summary>
		public List<int> Volumes;

		/// <summary>
		/// errorcode
		/// </summary>
		public int ErrorCode;

		public string old_code;
		public byte old_market;

		/// <summary>
		/// OrderOptions is filled by the caller from the order length field of the reply.
		/// </summary>
		public RankOrder_ReplyDataV2(uint ltime, double m_hxPrice, double m_hxCount, uint m_record,
			uint m_nTotal, uint m_lOrderOptions, List<int> lVolume) {
			time = ltime;
			Price = m_hxPrice;
			Count = m_hxCount;
			this.record = m_record;
			Total = m_nTotal;
			OrderOptions = m_lOrderOptions;
			Volumes = lVolume;
		}

		public uint GetRecord() {
			// Keeps only the low 12 bits, so flags in higher bits of record are dropped, e.g.
			// 0x1004 gives 0x004.
			return record & 0x0fff;
		}
	}
}
