/*
 * Marks the V4 push named gms-ext-uus-option-block-trade, whose data entries are gathered as child
 * serializers in Items, starting empty.
 */
using System.Collections.Generic;
using Weldalio.Serialization;
using Weldalio.Serialization.Base;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.OptionBlock;

[Protocol("V4")]
[ProtocolJsonGmsSubscribe("gms-ext-uus-option-block-trade")]
internal class OptionBlockSubscribeSerializerV4 : ISerializer
{
    [ProtocolSubSerilizers("data")]
    public List<ISerializer> Items { get; set; } = new();
}
