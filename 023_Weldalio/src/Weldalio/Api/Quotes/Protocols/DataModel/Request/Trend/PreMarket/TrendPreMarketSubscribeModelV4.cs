/*
 * Pre-market trend subscription descriptor. SharedKey joins the trend data class and the
 * pre-market TradeClass with a colon, and the HqBase tag, service type 10 and a pre-market trend
 * operation are fixed getters shared by every instance.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Request.Trend.PreMarket
{
    class TrendPreMarketSubscribeModelV4 : ITrendMarketSubscribeModel, ISubscribeV4, ITradeClassHolder
    {
        public IEnumerable<Security> Securities { get; set; }
        public IEnumerable<QuoteField> Fields { get; set; }

        #region Implementation of ISubscribeV4

        public string SharedKey => $"{DataClassDefinition.Trend}:{TradeClass}";

        public string TradeClass => TradeClassDefinition.PreMarket;

        public string ServerTag => ProtocolV4TagsDefines.HqBase;

        public int ServiceType => 10;

        /// <summary>
        /// A fresh PreMarketSubscribeTrendV4Operation is built on every read.
        /// </summary>
        public ISubscribeOperation SubscribeOperation => new PreMarketSubscribeTrendV4Operation();

        #endregion
    }
}
