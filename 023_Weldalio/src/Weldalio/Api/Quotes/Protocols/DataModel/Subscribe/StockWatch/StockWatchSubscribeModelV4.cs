/*
 * Describes a stock watch subscription over a set of markets. It ties that subscription to a fixed
 * service type, a shared key and the V4 stock watch server tag.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.StockWatch;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.StockWatch
{
    class StockWatchSubscribeModelV4 : IStockWatchMarketSubscribeModel
    {
        public IEnumerable<Market> Markets { get; set; }

        /// <summary>
        /// Falls back to an empty string when the definition is null, so the key is never null.
        /// </summary>
        public string SharedKey => Api.Define.DataClassDefinition.StockWatch ?? "";

        public int ServiceType => 307;

        /// <summary>
        /// Every read builds a new operation object.
        /// </summary>
        public ISubscribeOperation SubscribeOperation => new SubscribeStockWatchV4Operation();

        public string ServerTag { get; set; } = ProtocolV4TagsDefines.StockWatch;
    }
}
