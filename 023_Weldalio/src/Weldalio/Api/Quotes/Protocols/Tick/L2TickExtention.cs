/*
 * Subscribes a DataCenter to the SubscribeL2Tick API GUID. It fetches the
 * ISubscribeL2TickDispatcher instances registered for it. It gives each a one-element list with
 * the tick parameter, and calls DoSubScribe on those that return any parameters. The resulting
 * push jobs are returned together in one PushWrapper. A fixed static pair of dispatchers is kept
 * apart and returned by GetDispatchers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Dispatching;
using Snapshots;

namespace Weldalio.Api.Quotes.Protocols.Tick
{
    public static class L2TickExtention
    {
        /// <summary>
        /// Shared static list created once; SubscribeByApiGuid does not consult it directly.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static readonly List<IDataDispatcher> dispatchers = new List<IDataDispatcher>{
         new TickTraderDetailDispatcher(),
         new global::Dispatching.TickTradeHistoryDispatcher()
         };

        /// <summary>
        /// Returns the shared mutable List, so edits by one caller are visible to all.
        /// </summary>
        internal static List<IDataDispatcher> GetDispatchers() => dispatchers;

        private static IPushWrapper<IQuoteSubscribeData> SubscribeByApiGuid(this DataCenter dataCenter, Guid apiGuid, ITickQuoteParameter parameter)
        {
            var jobs = new List<Weldalio.Core.Protocols.DataPushJob>();
            var subscribeDispatchers = DataCenterService.GetDispatcher<ISubscribeL2TickDispatcher>(apiGuid, true);
            var parameters = new List<ITickQuoteParameter> { parameter };
            foreach (var dispatcher in subscribeDispatchers)
            {
                // Checked before every dispatcher, so the loop ends once the shared parameters
                // list is empty.
                if (!parameters.Any())
                    break;
                var item = dispatcher.GetRequestParameters(parameters);
                // A dispatcher whose selection is empty is skipped; if all are skipped, the
                // wrapper carries zero jobs.
                if (item.Any())
                    jobs.AddRange(dispatcher.DoSubScribe(dataCenter, item));
            }
            return new PushWrapper<IQuoteSubscribeData>(jobs);
        }

        internal static IPushWrapper<IQuoteSubscribeData> SubscribeL2Tick(this DataCenter dataCenter, ITickQuoteParameter parameter)
        {
            return SubscribeByApiGuid(dataCenter, ApiGuids.SubscribeL2Tick, parameter);
        }
    }
}
