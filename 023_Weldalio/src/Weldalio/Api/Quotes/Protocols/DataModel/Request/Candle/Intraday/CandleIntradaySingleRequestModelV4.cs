using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Request.Candle.Intraday
{
	/// <summary>
	/// 静态推送 分时K线请求
	/// </summary>
	[Protocol("V4")]
	[ProtocolJsonGMSReq("single_kline")]
	[ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
	public class CandleIntradaySingleRequestModelV4 : ICandleMarketModel
	{
		/// <summary>
		/// 代码
		/// </summary>
		[ProtocolCodeListV4("code_list")]
		public IEnumerable<Security> Securities { get; set; }

		/// <summary>
		/// 字段
		/// </summary>
		public IEnumerable<QuoteField> Fields { get; set; }

		/// <summary>
		/// 开始时间
		/// </summary>
		[ProtocolNormalNumberV4("begin_time", "req")]
		public long BeginTime { get; set; }

		/// <summary>
		/// 结束时间
		/// </summary>
		[ProtocolNormalNumberV4("end_time", "req")]
		public long EndTime { get; set; }

		/// <summary>
		/// 周期
		/// </summary>
		[ProtocolPeriodV4("time_period", "req")]
		public Period TimePeriod { get; set; }

		/// <summary>
		/// CandleAdjustType 复权类型
		/// </summary>
		[ProtocolNormalV4("adjust_type", "req", true)]
		public string AdjustTtype { get; set; }

		/// <summary>
		/// 交易日 yyyyMMdd
		/// </summary>
		[ProtocolNormalNumberV4("trade_date", "req")]
		public int TradeDate { get; set; } = -1;
	}
}
