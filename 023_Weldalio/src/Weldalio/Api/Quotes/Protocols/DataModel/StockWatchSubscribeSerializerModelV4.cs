/*
 * A serializable V4 stock-watch subscription message. Its Items, the add and cancel entries that
 * StockWatchRules builds, are written under the "data" key.
 */
using System.Collections.Generic;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel
{
    [Protocol("V4")]
    [ProtocolJsonGmsSubscribe("gms-ext-hq-dxjl")]
    public class StockWatchSubscribeSerializerModelV4 : ISerializer
    {
        [NormalSubscribeSubModelItemsAttribute("data")]
        public List<ISerializer> Items { get; set; } = new List<ISerializer>();
    }
}
