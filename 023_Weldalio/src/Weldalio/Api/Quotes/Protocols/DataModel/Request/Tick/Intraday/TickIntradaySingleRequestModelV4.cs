using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Request.Tick.Intraday
{
	/// <summary>
	/// 静态推送 分时逐笔成交请求
	/// </summary>
	[Protocol("V4")]
	[ProtocolJsonGMSReq("single_tick")]
	[ProtocolAdditionAttirbute("trade_class", "intraday", "req")]
	public class TickIntradaySingleRequestModelV4 : ITickMarketModel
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
		/// 交易日 yyyyMMdd
		/// </summary>
		[ProtocolNormalNumberV4("trade_date", "req")]
		public int TradeDate { get; set; }
	}
}
