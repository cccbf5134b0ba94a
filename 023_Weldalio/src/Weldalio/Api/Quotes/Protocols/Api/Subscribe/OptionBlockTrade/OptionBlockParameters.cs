/*
 * Holds the option-block subscription types. A plain parameter object carries only securities. A
 * V4 variant adds service type 310, a shared key, a server tag and its own operation. A
 * per-security JSON item carries market, code and a fixed sub type. The dispatcher turns caller
 * parameters into a V4 subscription by copying only Securities into a fresh
 * OptionBlockParametersV4 and passing it to DataCenter.SubscribeDataV4Async.
 */
#region

using System.Collections.Generic;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.OptionBlock;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Protocols;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;
using Weldalio.Serialization.Property;

#endregion

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.OptionBlockTrade
{
    internal class OptionBlockParameters : IOptionBlockParameters
    {
        public IReadOnlyCollection<Security> Securities { get; set; }
    }

    internal class OptionBlockParametersV4 : IOptionBlockParameters, ISubscribeV4
    {
        public IReadOnlyCollection<Security> Securities { get; set; }

        public int ServiceType => 310;
        /// <summary>
        /// Falls back to an empty string when DataClassDefinition.OptionBlock is null.
        /// </summary>
        public string SharedKey => DataClassDefinition.OptionBlock ?? "";

        public string ServerTag { get; set; } = ProtocolV4TagsDefines.HqExt;

        /// <summary>
        /// Each V4 parameter instance creates its own OptionBlockOperation.
        /// </summary>
        public ISubscribeOperation SubscribeOperation { get; } = new OptionBlockOperation();
    }


    [ProtocolJsonGMSSub]
    internal class OptionSubscribeScribeMode : ISerializer
    {       

        [ProtocolNormalV4("market")]
        public string Market { get; set; }

        [ProtocolNormalV4("code")]
        public string Code { get; set; }

        /// <summary>
        /// Get-only with an initializer, so sub_type is always serialized as the option-block class
        /// value.
        /// </summary>
        [ProtocolNormalV4("sub_type")]
        public string SubType { get; } = DataClassDefinition.OptionBlock;
    }


    internal class OptionBlockSubscribeDispatcher : IOptionBlockSubscribeDispatcher
    {
        public bool IsEnable { get; set; } = true;

        public System.Guid OwenerUId { get; set; } = ApiGuids.SubscribeOptionBlock;

        public string Name { get; set; } = DispatcherDefine.OptionBlock;

        public DataPushJob DoSubScribe(DataCenter dataCenter, IOptionBlockParameters parameters)
        {
            // Only Securities is copied, so ServerTag keeps its HqExt default.
            return dataCenter.SubscribeDataV4Async(new OptionBlockParametersV4 { Securities = parameters.Securities });
        }
    }
}
