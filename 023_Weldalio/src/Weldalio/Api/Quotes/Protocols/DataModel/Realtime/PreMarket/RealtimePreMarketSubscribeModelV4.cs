/*
 * Pre-market counterpart of the intraday subscription model: it uses the same snapshot SharedKey
 * pattern, the HqBase tag and service type 10. Its TradeClass is set to the pre-market value and
 * its operation is a pre-market subscribe operation.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Realtime.PreMarket
{
    class RealtimePreMarketSubscribeModelV4 : IRealtimeMarketModel, ISubscribeV4, ITradeClassHolder
    {
        public IEnumerable<Security> Securities { get; set; }
        public IEnumerable<QuoteField> Fields { get; set; }

        #region Implementation of ISubscribeV4

        public string SharedKey => $"{DataClassDefinition.Snapshot}:{TradeClass}";

        public string TradeClass => TradeClassDefinition.PreMarket;

        public string ServerTag => ProtocolV4TagsDefines.HqBase;

        public int ServiceType => 10;

        /// <summary>
        /// Each read returns a fresh PreMarketSubscribeRealtimeV4Operation, so two reads give two
        /// separate objects.
        /// </summary>
        public ISubscribeOperation SubscribeOperation => new PreMarketSubscribeRealtimeV4Operation();

        #endregion
    }
}
