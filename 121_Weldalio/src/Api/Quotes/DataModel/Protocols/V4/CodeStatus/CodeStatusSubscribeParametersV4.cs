/*
 * Pairs the parameters of a V4 code status subscription, which need only securities, with the
 * serializer for code_status pushes, whose data list is held as child serializers in Items.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.CodeStatus;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using Weldalio.Serialization.Base;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.CodeStatus;

internal class CodeStatusSubscribeParametersV4 : ICodeParameters, ISubscribeV4
{
    public IReadOnlyCollection<Security> Securities { get; set; }
    /// <summary>
    /// Falls back to an empty string when the code status class name is null.
    /// </summary>
    public string SharedKey => DataClassDefinition.CodeStatus ?? "";

    public int ServiceType => 51;

    public ISubscribeOperation SubscribeOperation => new CodeStatusV4Operation();
    public string ServerTag { get; set; } = ProtocolV4TagsDefines.HqSubscribe;
}

[Protocol("V4")]
[ProtocolJsonGmsSubscribe("code_status")]
internal class CodeStatusSubscribeSerializerV4 : ISerializer
{
    [ProtocolSubSerilizers("data")]
    public List<ISerializer> Items { get; set; } = new();
}
