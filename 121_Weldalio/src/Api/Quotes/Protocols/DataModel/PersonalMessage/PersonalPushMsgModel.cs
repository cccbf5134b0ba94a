/*
 * Serializable model that carries one value, the app id, tagged with the protocol key app_id.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.PersonalMessage;

[ProtocolJsonGMSSubAttribute]
public class PersonalPushMsgModel : ISerializer
{
    [Weldalio.Serialization.Property.ProtocolNormalV4Attribute("app_id")]
    public string AppId { get; set; }
}
