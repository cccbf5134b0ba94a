/*
 * Marks a V4 protocol serializer for the "quote" subscribe topic. Its child serializers go in a
 * "data"-tagged list that starts empty.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace App.Dispatchers
{
    [Protocol("V4")]
    [ProtocolJsonGmsSubscribe("quote")]
    class QuoteSubscribeSerializer : ISerializer
    {
        [ProtocolSubSerilizers("data")]
        public List<Weldalio.Serialization.ISerializer> SubSerializers { get; set; } = new List<Weldalio.Serialization.ISerializer>();
    }
}
