/*
 * Serializable personal push message subscription that sends only the app id as a V4 field.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.DataModel.PersonalMessage
{
    [ProtocolJsonGMSSubAttribute]
    public class PersonalPushMsgModel : ISerializer
    {
        [ProtocolNormalV4("app_id")]
        public string AppId { get; set; }
    }
}
