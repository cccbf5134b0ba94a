/*
 * Describes a personal stock message subscription. It holds the object key and the securities it
 * covers, with a fixed service type of 1000 and the personalize server tag.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.PersonalMessage;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.DataModel.PersonalMessage;

public class PersonalStockMessage : ISecuritiesHolder, ISerializer, ISubscribeV4
{
    public string ObjKey { get; set; }
    public IReadOnlyCollection<Security> Securities { get; set; }
    public int ServiceType => 1000;
    /// <summary>
    /// The shared key is the object key itself, so it changes with ObjKey.
    /// </summary>
    public string SharedKey => ObjKey;
    /// <summary>
    /// A new operation object is created on every read.
    /// </summary>
    public ISubscribeOperation SubscribeOperation => new  PersonalStockMessageSubscribeOperation();
    public string ServerTag { get; set; } = ProtocolV4TagsDefines.Personalize;
}
