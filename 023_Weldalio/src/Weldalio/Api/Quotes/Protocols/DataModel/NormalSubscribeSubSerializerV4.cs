using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel;

/// <summary>
/// 2.0行情普通订阅ModelV4
/// </summary>
[ProtocolJsonGMSSub()]
internal class NormalSubscribeSubSerializerV4 : ISerializer
{
    /// <summary>
    /// GMS 2.0的data中的组名
    /// </summary>
    [ProtocolNormalV4Attribute("group")]
    public string GroupName { get; set; }

    /// <summary>
    /// GMS 2.0的data中的method
    /// </summary>
    [ProtocolNormalV4Attribute("method")]
    public string Method { get; set; }

    /// <summary>
    /// GMS 2.0的data中的obj_key
    /// </summary>
    [ProtocolNormalV4Attribute("obj_key")]
    public string ObjectKey { get; set; }

    /// <summary>
    /// GMS 2.0的data中的obj
    /// </summary>
    [NormalSubscribeSubModelItem("obj")]
    public ISerializer Obj { get; set; }
}
