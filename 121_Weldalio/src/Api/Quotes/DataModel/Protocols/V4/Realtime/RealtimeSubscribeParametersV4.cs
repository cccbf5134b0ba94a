/*
 * Describes a V4 snapshot subscription across all trade classes; the caller supplies the
 * operation, fixed at construction, and SharedKey joins the snapshot class name and trade class
 * with a colon.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Realtime;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.DataModel.Protocols.V4.Realtime;

internal class RealtimeSubscribeParametersV4 : IRealtimeSubscribeParametersV4
{
    public IReadOnlyCollection<Security> Securities { get; set; }
    public IReadOnlyCollection<QuoteField> Fields { get; set; }
    public string SharedKey => DataClassDefinition.Snapshot + ":" + TradeClass;
    public string TradeClass => TradeClassDefinition.All;
    public int ServiceType => 10;
    public string ServerTag { get; set; } = ProtocolV4TagsDefines.HqSubscribe;

    public ISubscribeOperation SubscribeOperation { get; }

    public RealtimeSubscribeParametersV4(ISubscribeRealtimeV4Operation operation)
    {
        SubscribeOperation = operation;
    }
}
