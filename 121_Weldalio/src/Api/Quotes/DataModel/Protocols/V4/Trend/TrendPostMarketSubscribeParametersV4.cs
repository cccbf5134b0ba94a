/*
 * Subscription parameters for post-market trend data. The trade class is fixed to post-market. The
 * shared key is the trend data class, a colon and that trade class, so it differs from the
 * intraday and pre-market trend keys.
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
    internal class TrendPostMarketSubscribeParametersV4 : ITrendQuotePamameters, ISubscribeV4, ITradeClassHolder
    {  
        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        public string SharedKey => $"{DataClassDefinition.Trend}:{TradeClass}";

        public string TradeClass => TradeClassDefinition.PostMarket;

        public string ServerTag { get; set; } = ProtocolV4TagsDefines.HqSubscribe;

        /// <inheritdoc/>
        public int ServiceType => 10;

        /// <summary>
        /// Each read creates a fresh PostMarketSubscribeTrendV4Operation rather than returning a
        /// stored one.
        /// </summary>
        public ISubscribeOperation SubscribeOperation => new PostMarketSubscribeTrendV4Operation();

 

        public IBaseTimeRange TimeRange { get; set; }
    }
}
