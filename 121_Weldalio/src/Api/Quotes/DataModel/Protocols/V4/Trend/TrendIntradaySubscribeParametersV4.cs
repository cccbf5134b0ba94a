/*
 * Subscription parameters for intraday trend data. The trade class is fixed to intraday. The
 * shared key joins the trend data class and that trade class with a colon, so intraday trend
 * subscriptions share one key.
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
    internal class TrendIntradaySubscribeParametersV4 : ITrendQuotePamameters, ISubscribeV4, ITradeClassHolder
    {  
        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        public string SharedKey => $"{DataClassDefinition.Trend}:{TradeClass}";

        public string TradeClass => TradeClassDefinition.Intraday;

        public string ServerTag { get; set; } = ProtocolV4TagsDefines.HqSubscribe;

        /// <inheritdoc/>
        public int ServiceType => 10;

        /// <summary>
        /// The getter builds a new IntradaySubscribeTrendV4Operation on every read, so two reads
        /// return different instances.
        /// </summary>
        public ISubscribeOperation SubscribeOperation => new IntradaySubscribeTrendV4Operation();

 

        public IBaseTimeRange TimeRange { get; set; }
    }
}
