using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Candle
{
	/// <summary>
	/// 分时K线请求
	/// </summary>
	public class CandleIntradayRequestModel : ICandleMarketModel
	{
		/// <summary>
		/// 证券
		/// </summary>
		public Security Security { set => Securities = new List<Security>() { value }; }

		/// <summary>
		/// 证券索引数组
		/// </summary>
		public IEnumerable<Security> Securities { get; set; }

		/// <summary>
		/// 行情属性数组
		/// </summary>
		public IEnumerable<QuoteField> Fields { get; set; }

		/// <summary>
		/// 开始时间
		/// </summary>
		public long BeginTime { get; set; }

		/// <summary>
		/// 结束时间
		/// </summary>
		public long EndTime { get; set; }

		/// <summary>
		/// 周期
		/// </summary>
		public Period TimePeriod { get; set; }

		/// <summary>
		/// CandleAdjustType 关闭复权
		/// </summary>
		public string AdjustTtype { get; set; }

		/// <summary>
		/// 交易日 yyyyMMdd
		/// </summary>
		public int TradeDate { get; set; } = -1;

	}
}
