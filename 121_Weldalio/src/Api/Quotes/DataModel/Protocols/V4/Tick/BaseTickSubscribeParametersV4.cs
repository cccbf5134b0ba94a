/*
 * Abstract base for tick subscription parameters. The constructor takes the subscribe operation
 * and a trade class, and derives the shared key from them once. Subclasses only choose the
 * operation and trade class. Securities, fields and time range are set afterwards, and the server
 * tag defaults to the subscribe tag.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Tick
{
     
    /// <summary>
    /// 具体的逐笔交易参数列表
    /// 
    /// 目前参数有2个概念：
    /// 1. 时间参数
    /// 2. 交易类型（盘前/盘中/盘后）
    /// 
    /// </summary>
    internal abstract class BaseTickSubscribeParametersV4(ISubscribeOperation subscribe, string tradeClass) : ITickQuoteParameter, ISubscribeV4, ITradeClassHolder
    { 
        private readonly ISubscribeOperation _subscribeOperation = subscribe;

        /// <summary>
        /// Built once at construction as DataClassDefinition.Tick, a colon and the trade class.
        /// Subscriptions with the same trade class therefore share one key.
        /// </summary>
        private readonly string _shareKey = DataClassDefinition.Tick + ":" + tradeClass;
        private readonly string _tradeClass = tradeClass;
         
        public IReadOnlyCollection<Security> Securities {  get; set; } 
        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        public IBaseTimeRange TimeRange { get; set; }

        /// <inheritdoc/>
        public int ServiceType => 10;
        public string SharedKey => _shareKey;
        /// <summary>
        /// Returns the same operation instance on every read, fixed at construction.
        /// </summary>
        public ISubscribeOperation SubscribeOperation => _subscribeOperation;

        public string TradeClass => _tradeClass;

        public string ServerTag { get; set; } = ProtocolV4TagsDefines.HqSubscribe;
    }
}
