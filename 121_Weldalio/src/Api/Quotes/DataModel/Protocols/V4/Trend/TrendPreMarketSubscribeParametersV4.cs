/*
 * Subscription parameters for pre-market trend data. The trade class is fixed to pre-market. The
 * shared key joins the trend data class and that trade class with a colon, keeping it apart from
 * the other trend subscriptions.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
 
namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend
{ 
    internal class TrendPreMarketSubscribeParametersV4 : ITrendQuotePamameters, ISubscribeV4, ITradeClassHolder
    {  
        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        public string SharedKey => $"{DataClassDefinition.Trend}:{TradeClass}";

        public string TradeClass => TradeClassDefinition.PreMarket;

        public string ServerTag { get; set; } = ProtocolV4TagsDefines.HqSubscribe;

        /// <inheritdoc/>
        public int ServiceType => 10;

        /// <summary>
        /// Constructs a new PreMarketSubscribeTrendV4Operation on every read, so callers do not get
        /// a shared instance.
        /// </summary>
        public ISubscribeOperation SubscribeOperation => new PreMarketSubscribeTrendV4Operation();

 

        public IBaseTimeRange TimeRange { get; set; }
    }
}
