/*
 * Holds the parameter and serialization types for option-block subscriptions.
 * OptionBlockSubscribeDispatcher takes a caller's IOptionBlockParameters, copies its securities
 * into OptionBlockParametersV4 and submits that to the data center. The V4 type binds the request
 * to OptionBlockOperation, the HqExt tag and the data-server service type.
 * OptionSubscribeScribeMode is the per-security body written under market, code and sub_type.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Protocols;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.OptionBlockTrade;

internal class OptionBlockParameters : IOptionBlockParameters
{
    public IReadOnlyCollection<Security> Securities { get ; set ; }
}

internal class OptionBlockParametersV4 : IOptionBlockParameters, ISubscribeV4
{
    public IReadOnlyCollection<Security> Securities { get; set; }
    public string ServerTag { get; set; } = ProtocolV4TagsDefines.HqExt;
    public ISubscribeOperation SubscribeOperation { get; } = new OptionBlockOperation();
    public int ServiceType => (int)ServiceTypeV4.Weldalio_DataServer;
    /// <summary>
    /// Falls back to an empty string when the option-block class definition is null, so the shared
    /// key is never null.
    /// </summary>
    public string SharedKey => DataClassDefinition.OptionBlock??"";
}
internal class OptionBlockSubscribeDispatcher : IOptionBlockSubscribeDispatcher, IDataDispatcher
{
    public bool IsEnable { get; set; } = true;
    public Guid OwenerUId { get; set; } = ApiGuids.SubscribeOptionBlock;
    public string Name { get; set; }= DispatcherDefine.OptionBlock;

    /// <summary>
    /// Only Securities is carried over; the tag, service type and operation come from the V4 type's
    /// own defaults.
    /// </summary>
    public DataPushJob DoSubScribe(DataCenter dataCenter, IOptionBlockParameters parameters)
    {
        return dataCenter.SubscribeDataV4Async(new OptionBlockParametersV4 { Securities = parameters.Securities });
    }
}
internal class OptionPushData : IOptionPushData
{
    public List<OptionBlockPushItem> IndexInfos { get; } = [];
}
[ProtocolJsonGMSSub]
internal class OptionSubscribeScribeMode : ISerializer
{
    [ProtocolNormalV4("market")]
    public string Market { get; set; }

    [ProtocolNormalV4("code")]
    public string Code { get; set; }

    [ProtocolNormalV4("sub_type")]
    public string SubType { get; } = DataClassDefinition.OptionBlock;
}
