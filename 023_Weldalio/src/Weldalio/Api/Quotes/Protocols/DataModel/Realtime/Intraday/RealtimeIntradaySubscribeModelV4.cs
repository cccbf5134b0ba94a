/*
 * Describes an intraday realtime subscription. Apart from Securities and Fields, every member is a
 * fixed computed getter, so all instances give the same key, tag and service type.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Realtime.Intraday
{
    class RealtimeIntradaySubscribeModelV4 : IRealtimeMarketModel, ISubscribeV4, ITradeClassHolder
    {
        public IEnumerable<Security> Securities { get; set; }
        public IEnumerable<QuoteField> Fields { get; set; }

        #region Implementation of ISubscribeV4

        /// <summary>
        /// Built from TradeClass, so the key is the snapshot data class, a colon, then the intraday
        /// value.
        /// </summary>
        public string SharedKey => $"{DataClassDefinition.Snapshot}:{TradeClass}";

        public string TradeClass => TradeClassDefinition.Intraday;

        public string ServerTag => ProtocolV4TagsDefines.HqBase;

        public int ServiceType => 10;

        /// <summary>
        /// A new operation object is created on every read.
        /// </summary>
        public ISubscribeOperation SubscribeOperation => new IntradaySubscribeRealtimeV4Operation();

        #endregion
    }
}
