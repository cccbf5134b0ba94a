/*
 * Wraps a list of serializable items under the data key for a V4 personal subscribe message; the
 * list starts empty.
 */
using System.Collections.Generic;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;


namespace Weldalio.Api.Quotes.Protocols.DataModel.PersonalMessage;


[Weldalio.Serialization.ProtocolAttribute("V4")]
[ProtocolJsonGmsPersonalSubscribeAttribute]
internal class PersonalSubscribeModel : ISerializer
{
    [Weldalio.Serialization.Property.ProtocolSubSerilizersAttribute("data")]
    public List<ISerializer> Items { get; set; }=new();
}
