/*
 * Builds a DataCenter subscription for the SubscribeL2OrderTick API GUID. The
 * ITickOrderSubscribeDispatcher instances registered under that GUID each filter a one-element
 * list holding the tick parameter. Those with a non-empty selection call DoSubScribe, and their
 * push jobs are merged into one PushWrapper. A static pair of dispatchers is also held and
 * returned by GetDispatchers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.L2TickOrder;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Dispatching;
using Snapshots;

namespace Weldalio.Api.Quotes.Protocols.Tick
{
    public static class L2OrderTickExtention
    {
        /// <summary>
        /// One shared instance per dispatcher type for the whole class; SubscribeByApiGuid does not
        /// use this field directly.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static readonly List<IDataDispatcher> dispatchers = new List<IDataDispatcher>{
             new Level2TickOrderDispatcher(),
             new global::Dispatching.TradeHistoryTickDispatcher()
        };

        /// <summary>
        /// Callers receive the shared List itself, so adding or removing entries affects everyone.
        /// </summary>
        internal static List<IDataDispatcher> GetDispatchers() => dispatchers;

        private static IPushWrapper<IQuoteSubscribeData> SubscribeByApiGuid(this DataCenter dataCenter, Guid apiGuid, ITickQuoteParameter parameter)
        {
            var jobs = new List<Weldalio.Core.Protocols.DataPushJob>();
            var subscribeDispatchers = DataCenterService.GetDispatcher<ITickOrderSubscribeDispatcher>(apiGuid, true);
            var parameters = new List<ITickQuoteParameter> { parameter };
            foreach (var dispatcher in subscribeDispatchers)
            {
                // The one parameters list is reused for every dispatcher, and the loop quits once
                // it holds nothing.
                if (!parameters.Any())
                    break;
                var item = dispatcher.GetRequestParameters(parameters);
                // Skips DoSubScribe when nothing was selected; with no takers the returned wrapper
                // wraps zero jobs.
                if (item.Any())
                    jobs.AddRange(dispatcher.DoSubScribe(dataCenter, item));
            }
            return new PushWrapper<IQuoteSubscribeData>(jobs);
        }

        internal static IPushWrapper<IQuoteSubscribeData> SubscribeOrderTick(this DataCenter dataCenter, ITickQuoteParameter parameter)
        {
            return SubscribeByApiGuid(dataCenter, ApiGuids.SubscribeL2OrderTick, parameter);
        }
    }
}
