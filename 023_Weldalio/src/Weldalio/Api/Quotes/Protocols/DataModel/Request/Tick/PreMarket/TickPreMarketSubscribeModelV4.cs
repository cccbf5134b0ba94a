using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Gms.Protocolton.Channel;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Request.Tick.PreMarket
{
    /// <summary>
    /// 实时推送 早盘逐笔成交订阅请求
    /// </summary>
    internal class TickPreMarketSubscribeModelV4 : ITickMarketSubscribeModel
	{
		/// <summary>
		/// 证券索引数组
		/// </summary>
		public IEnumerable<Security> Securities { get; set; }

		/// <summary>
		/// 行情属性数组
		/// </summary>
		public IEnumerable<QuoteField> Fields { get; set; }

		/// <summary>
		/// 订阅共享的key
		/// </summary>
		public string SharedKey => DataClassDefinition.Tick + ":" + TradeClass;

		/// <summary>
		/// 交易类型 早盘
		/// </summary>
		public string TradeClass => TradeClassDefinition.PreMarket;

		/// <summary>
		/// 服务主名称
		/// </summary>
		public string ServerTag => ProtocolV4TagsDefines.HqBase;

		/// <summary>
		/// 服务类型
		/// </summary>
		public int ServiceType => (int)ServiceTypeV4.HqBase;

		/// <summary>
		/// 订阅的操作
		/// </summary>
		public ISubscribeOperation SubscribeOperation => new PreMarketSubscribeTickV4Operation();
	}
}
