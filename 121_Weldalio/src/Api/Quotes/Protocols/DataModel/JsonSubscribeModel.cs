/*
 * Serializer models for a V4 JSON subscribe request. The outer model's "data" list holds
 * ISerializer entries, such as the inner model, which carries group, method, object key and a
 * nested object serializer.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel;

[ProtocolJsonGMSSub]
class NormalSubscribeSubSerializerV4 : ISerializer
{
    [ProtocolNormalV4("group")] public string GroupName { get; set; }
    [ProtocolNormalV4("method")] public string Method { get; set; }
    [ProtocolNormalV4("obj_key")] public string ObjectKey { get; set; }
    [NormalSubscribeSubModelItem("obj")] public ISerializer Obj { get; set; }
}


[Protocol("V4")]
[ProtocolJsonGmsSubscribe("gms-ext-hq-dxjl")]
class StockWatchSubscribeSerializerV4 : ISerializer
{
    /// <summary>
    /// Starts as an empty list, so items can be added without a null check.
    /// </summary>
    [ProtocolSubSerilizers("data")] public List<ISerializer> Items { get; set; } = new List<ISerializer>();
}
