/*
 * Marks the V4 push named quote, whose data entries are gathered as child serializers in Items,
 * starting empty.
 */
using System.Collections.Generic;
using Weldalio.Serialization;
using Weldalio.Serialization.Base;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Quote;

[Protocol("V4")]
[ProtocolJsonGmsSubscribe("quote")]
internal class QuoteSubscribeSerializerV4 : ISerializer
{
    [ProtocolSubSerilizers("data")]
    public List<ISerializer> Items { get; set; } = new();
}
