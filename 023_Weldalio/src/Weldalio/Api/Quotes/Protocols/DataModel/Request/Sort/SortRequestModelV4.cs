using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Request.Sort
{
	/// <summary>
	/// 行情排序请求 根据条件排序
	/// </summary>
	[Protocol("V4")]
	[ProtocolJsonGMSReq("sort")]
	public class SortRequestModelV4 : ISortMarketModel
	{
		/// <summary>
		/// 交易类型
		/// </summary>
		[ProtocolNormalV4("trade_class", "req")]
		public string TradeClass { get; set; }

		/// <summary>
		/// 证券索引数组
		/// </summary>
		[ProtocolCodeListV4("code_list")]
		public IEnumerable<Security> Securities { get; set; }

		/// <summary>
		/// sort_field 排序字段
		/// </summary>
		[ProtocolFieldsV4("sort_field")]
		public QuoteField SortField { get; set; }

		/// <summary>
		/// sort_way 0 降序 1 升序 2 正序（同代码顺序） 3 反序（同代码逆序）
		/// </summary>
		[ProtocolSortDirect("sort_direct", "req")]
		public SortDirect SortDirect { get; set; }

		/// <summary>
		/// 此次请求的证券范围起始值 0开始
		/// </summary>
		[ProtocolNormalNumberV4("sort_begin", "req")]
		public int SortBegin { get; set; }

		/// <summary>
		/// 此次请求的证券范围的最大可取的数量
		/// </summary>
		[ProtocolNormalNumberV4("sort_count", "req")]
		public int SortCount { get; set; }

		/// <summary>
		/// 指数的 id 此字段 为可选项
		/// </summary>
		[ProtocolNormalV4("block_id", "req", true)]
		public string BlockID { get; set; }

		/// <summary>
		/// 支持扩展订阅
		/// </summary>
		[NormalSubscribeSubModelItems("appends", "req")]
		public IList<ISerializer> Appends { get; set; } = null;

		/// <summary>
		/// 语言(在设置端统一设置为简体中文，繁体0，简体1)
		/// </summary>
		[ProtocolNormalV4("lang", "req")]
		public string Language { get; set; } = WeldalioSerialization.Language;
	}
}
