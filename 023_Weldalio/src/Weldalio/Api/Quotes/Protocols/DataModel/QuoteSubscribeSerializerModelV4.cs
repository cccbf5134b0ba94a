/*
 * Defines the V4 quote subscribe payload: an outer model whose Items list is tagged with the key
 * data, and an item model that carries group, method and object-key strings plus a nested
 * serializer tagged obj.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Protocols.Slot;
using Weldalio.Core.Protocols.Slot.GMS;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel
{
    [Protocol("V4")]
    [ProtocolJsonGmsSubscribe("quote")]
    public class QuoteSubscribeSerializerModelV4 : ISerializer
    {
        [NormalSubscribeSubModelItems("data")]
        public List<ISerializer> Items { get; set; } = new List<ISerializer>();
    }

    [ProtocolJsonGMSSub()]
    public class NormalSubscribeSubModelV4 :ISerializer
    {
        [ProtocolNormalV4("group")]
        public string GroupName { get; set; }

        [ProtocolNormalV4("method")]
        public string Method { get; set; }

        [ProtocolNormalV4("obj_key")]
        public string ObjectKey { get; set; }

        [NormalSubscribeSubModelItemAttribute("obj")]
        public ISerializer Obj { get; set; }
    }
}
