/*
 * Request body that gathers several subscription serializers under a "data" key for the V4 ext-hq
 * GMS subscribe channel.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace Api.Quotes.OrdersLevel
{
    [Protocol("V4")]
    [ProtocolJsonGmsSubscribe("gms-ext-hq-dxjl")]
    class ExtHqSubscribeRequest : ISerializer
    {
        [ProtocolSubSerilizers("data")]
        public List<ISerializer> Subscriptions { get; set; } = new List<ISerializer>();
    }
}
