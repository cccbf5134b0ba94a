using System.Collections.Generic;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.PersonalMessage;

/// <summary>
/// 个性化推送主题
/// </summary>
[Protocol("V4")]
[ProtocolJsonGmsPersonalSubscribe]
internal class PersonalSubscribeModel : ISerializer
{
    /// <summary>GMS 2.0协议格式V4体系API</summary>
    [ProtocolSubSerilizers("data")]
    public List<ISerializer> Items { get; set; } = new();
}
