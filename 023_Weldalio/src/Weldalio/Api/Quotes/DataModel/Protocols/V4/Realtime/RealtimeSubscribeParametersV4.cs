/*
 * Parameters for the V4 realtime snapshot subscription, sent with the subscribe server tag. The
 * subscribe operation is handed in through the constructor and cannot be replaced afterwards.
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

internal class RealtimeSubscribeParametersV4
    : IRealtimeSubscribeParametersV4
{
    [SuppressMessage("Publish Api", "PBAPI2300:Props Key Difference", Justification = "<Pending>")]
    public string ServerTag { get; set; } = ProtocolV4TagsDefines.HqSubscribe;

    public IReadOnlyCollection<Security> Securities { get; set; }

    public IReadOnlyCollection<QuoteField> Fields { get; set; }

    [SuppressMessage("Publish Api", "PBAPI100:Check ApiGuids Existence", Justification = "<Pending>")]
    public string SharedKey => Weldalio.Api.Quotes.Protocols.Api.Define.DataClassDefinition.Snapshot + ":" + TradeClass;

    public string TradeClass => Weldalio.Api.Quotes.Protocols.Api.Define.TradeClassDefinition.All;

    public int ServiceType => 10;

    public ISubscribeOperation SubscribeOperation { get; }

    public RealtimeSubscribeParametersV4(ISubscribeRealtimeV4Operation operation)
    {
        SubscribeOperation = operation;
    }
}
