using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Candle;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization.Helper;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Request.Candle.Intraday
{
    /// <summary>
    /// 实时推送 实时分时K线订阅请求
    /// </summary>
    internal class CandleIntradaySubscribeModelV4 : ICandleMarketSubscribeModel
	{
		/// <summary>
		/// 证券索引数组
		/// </summary>
		public IReadOnlyCollection<Security> Securities { get; set; }

		/// <summary>
		/// 行情属性数组
		/// </summary>
		public IReadOnlyCollection<QuoteField> Fields { get; set; }

		/// <summary>
		/// 订阅共享的key
		/// </summary>
		public string SharedKey => DataClassDefinition.KLine + ":" + PeriodHelper.GetGlobalName(TimePeriod) + ":" + TradeClass + ":" + AdjustTtype;

		/// <summary>
		/// 目前仅支持分时
		/// </summary>
		public string TradeClass => TradeClassDefinition.Intraday;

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
		public ISubscribeOperation SubscribeOperation => new IntradaySubscribeCandleV4Operation();

		/// <summary>
		/// 周期
		/// </summary>
		public Period TimePeriod { get; set; }

		/// <summary>
		/// 复权类型 为一分钟线的情况取此参数
		/// </summary>
		public string AdjustTtype { get; set; }
	}
}
