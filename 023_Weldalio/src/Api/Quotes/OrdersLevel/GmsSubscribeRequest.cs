/*
 * One GMS subscription entry: Group, Method and ObjKey are written as plain V4 fields, and Obj is
 * serialized as a nested sub-model.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Api.Quotes.OrdersLevel
{
    [ProtocolJsonGMSSub]
    class GmsSubscribeRequest : ISerializer
    {
        [ProtocolNormalV4("group")]
        public string Group { get; set; }

        [ProtocolNormalV4("method")]
        public string Method { get; set; }

        [ProtocolNormalV4("obj_key")]
        public string ObjKey { get; set; }

        [NormalSubscribeSubModelItem("obj")] public ISerializer Obj { get; set; }
    }
}
