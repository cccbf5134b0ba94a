/*
 * Marks a V4 protocol serializer for the "gms-ext-uus-option-block-trade" subscribe topic. Its
 * child serializers sit in a list tagged "data", which starts empty.
 */
using Weldalio.Serialization;
using Weldalio.Serialization.Property;
using System.Collections.Generic;

namespace App.Dispatchers
{
    [Protocol("V4")]
    [ProtocolJsonGmsSubscribe("gms-ext-uus-option-block-trade")]
    class OptionBlockTradeSerializer : ISerializer
    {
        [ProtocolSubSerilizers("data")]
        public List<Weldalio.Serialization.ISerializer> SubSerializers { get; set; } = new List<Weldalio.Serialization.ISerializer>();
    }
}
