/*
 * Parameters for a V4 subscription to calculated realtime fields, sent with the base server tag
 * rather than the subscribe tag. The operation that carries out the subscription is supplied
 * through the constructor and cannot be replaced afterwards.
 */
using Weldalio.Gms.Protocolton.Channel;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime;
using System.Diagnostics.CodeAnalysis;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;

internal class RealtimeCalcSubscribeParametersV4 : IRealtimeCalcSubscribeParametersV4
{
    [SuppressMessage("Publish Api", "PBAPI100:Check ApiGuids Existence", Justification = "<Pending>")]
    public string SharedKey => Weldalio.Api.Quotes.Protocols.Api.Define.DataClassDefinition.Calc ?? "";

    [SuppressMessage("Publish Api", "PBAPI2300:Props Key Difference", Justification = "<Pending>")]
    public string ServerTag { get; set; } = ProtocolV4TagsDefines.HqBase;

    public IReadOnlyCollection<Security> Securities { get; set; }

    public IReadOnlyCollection<QuoteField> Fields { get; set; }

    public int ServiceType => 10;

    public ISubscribeOperation SubscribeOperation { get; }

    public RealtimeCalcSubscribeParametersV4(IRealtimeCalcFieldsSubscribeV4Operation operation)
    {
        SubscribeOperation = operation;
    }
}
