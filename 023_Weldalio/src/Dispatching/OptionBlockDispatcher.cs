/*
 * Turns option-block parameters into a data subscription. DoSubScribe copies the caller's
 * Securities into a new OptionBlockSubscribeRequest and passes it to
 * DataCenter.SubscribeDataV4Async, returning the push job from that call. The enable flag, owner
 * id and display name are plain settable properties. They default to enabled,
 * ApiGuids.SubscribeOptionBlock and UiStrings.Text10.
 */
using App.Parsing;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.OptionBlockTrade;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Protocols;
using LegacyTickDispatchers;
using System;
using System.Diagnostics;

namespace Dispatching
{
    internal class OptionBlockDispatcher : IOptionBlockSubscribeDispatcher, IDataDispatcher
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool enable = true;
        public bool IsEnable { get => enable; set => enable = value; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Guid owenerUId = ApiGuids.SubscribeOptionBlock;
        public Guid OwenerUId { get => owenerUId; set => owenerUId = value; }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _name = UiStrings.Text10;

        public string Name { get => _name; set => _name = value; }

        public DataPushJob DoSubScribe(DataCenter dataCenter, IOptionBlockParameters parameters)
        {
            // Only Securities is carried over, and by reference. The server tag, service type and
            // share key come from the request's own defaults.
            var subscribe = new OptionBlockSubscribeRequest { Securities = parameters.Securities };
            return dataCenter.SubscribeDataV4Async(subscribe);
            
        }
    }
}
