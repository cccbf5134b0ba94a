/*
 * Push payload for option-block updates. IndexInfos starts as an empty list and has no setter, so
 * callers fill that same list in place.
 */
using System.Collections.Generic;
using Weldalio.Api.Quotes.DataModel.Protocols.V4.OptionBlock;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Protocols;
using Weldalio.Gms.Protocolton.Channel;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Api.Subscribe.OptionBlockTrade
{
    internal class OptionPushData : IOptionPushData
    {

        public List<OptionBlockPushItem> IndexInfos { get; } = new List<OptionBlockPushItem>();

    }
}
