/*
 * Post-market realtime subscription descriptor. Beyond Securities and Fields, every member is a
 * fixed getter giving the HqBase tag, service type 10 and a post-market subscribe operation.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Realtime
{
    class RealtimePostMarketSubscribeModelV4 : IRealtimeMarketModel, ISubscribeV4
    {
        public IEnumerable<Security> Securities { get; set; }
        public IEnumerable<QuoteField> Fields { get; set; }

        #region Implementation of ISubscribeV4

        /// <summary>
        /// Reads TradeClassDefinition.PostMarket directly rather than through the TradeClass
        /// property, so changing one of the two does not change the other.
        /// </summary>
        public string SharedKey => $"{DataClassDefinition.Snapshot}:{TradeClassDefinition.PostMarket}";

        public string ServerTag => ProtocolV4TagsDefines.HqBase;

        public int ServiceType => 10;

        public ISubscribeOperation SubscribeOperation => new PostMarketSubscribeRealtimeV4Operation();

        public string TradeClass => TradeClassDefinition.PostMarket;

        #endregion
    }
}
