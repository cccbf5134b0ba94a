/*
 * V4 personal-subscription request that serializes its list of subscription entries under the
 * "data" key; the list starts empty.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace Api.Quotes.OrdersLevel
{
    [Protocol("V4")]
    [ProtocolJsonGmsPersonalSubscribe]
    class PersonalSubscribeRequest : ISerializer
    {
        [ProtocolSubSerilizers("data")]
        public List<ISerializer> Subscriptions { get; set; } = new List<ISerializer>();

    }
}
