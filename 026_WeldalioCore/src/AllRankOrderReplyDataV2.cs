/*
 * Turns a DataResponseV2 ranking-order reply into a list of RankOrder_ReplyDataV2 records. The
 * response constructor loads data only when the response is not marked bad, so a bad reply leaves
 * the list empty. Each StockOrderData entry is copied field by field. Price and count are
 * converted with the push or the response conversion, depending on the reply kind.
 */
using Weldalio.Boost.Common.HxTypes;
using Weldalio.Configuration.Markets;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;

namespace Weldalio.Core {
	public class AllRankOrderReplyDataV2 {
		public int ErrorCode;
		public List<RankOrder_ReplyDataV2> list = new List<RankOrder_ReplyDataV2>();

		public AllRankOrderReplyDataV2() {
		}

		public AllRankOrderReplyDataV2(DataResponseV2 data_response_v2) {
			if(data_response_v2.IsBad == false) {
				LoadResponseV2(data_response_v2);
			}
		}

		private void LoadResponseV2(DataResponseV2 data_response) {
			try {
				HxLongConversion conversion = HxLongConversion.AsResponse;
				if(data_response.IsPushResponse) {
					conversion = HxLongConversion.AsPush;
				}
				List<StockOrderData> r11999s = data_response.AsStockOrderDataList();
				// Records are appended in reply order. Any exception passes on to the caller, and
				// ErrorCode is never set here.
				foreach(StockOrderData order_data in r11999s) {
					// The integer fields are cast to uint. The volumes list is passed as the same
					// reference, since the record constructor simply assigns it to Volumes.
					RankOrder_ReplyDataV2 res99 = new RankOrder_ReplyDataV2((uint)order_data.info.m_lTime,
						order_data.info.m_hxPrice.ToDouble(conversion), order_data.info.m_hxCount.ToDouble(conversion),
						(uint)order_data.info.m_nRecord, (uint)order_data.info.m_nTotal, (uint)order_data.info.m_nOrderLength,
						order_data.volumes) {
						old_market = order_data.Market,
						old_code = order_data.code,
					};
					list.Add(res99);
				}
			} catch(Exception) {
				throw;
			}
		}
	}
}
