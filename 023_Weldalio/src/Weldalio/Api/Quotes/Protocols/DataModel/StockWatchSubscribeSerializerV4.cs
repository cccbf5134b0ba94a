/*
 * Defines the V4 subscription message model whose data element holds a list of nested serializers.
 * The list starts empty, so items can be added directly.
 */
using System.Collections.Generic;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel;

[Protocol("V4")]
[ProtocolJsonGmsSubscribe("gms-ext-hq-dxjl")]
internal class StockWatchSubscribeSerializerV4 : ISerializer
{
    /// <summary>
    /// GMS 2.0协议格式V4体系API
    /// </summary>
    [ProtocolSubSerilizers("data")]
    public List<ISerializer> Items { get; set; } = new();
}
