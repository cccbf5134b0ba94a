/*
 * Subscribes a DataCenter via the dispatchers registered under the SubscribeL2SellWithdraw API
 * GUID. Each ISellWithdrawSubscribeDispatcher receives a list containing only the given tick
 * parameter and returns the parameters it will handle. For a non-empty result, its DoSubScribe
 * jobs are added to a single list. That list is returned wrapped in a PushWrapper. GetDispatchers
 * exposes a separate static list of two dispatchers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.SellWithdraw;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Dispatching;
using Snapshots;

namespace Weldalio.Api.Quotes.Protocols.Tick
{
    public static class L2SellWithdrawExtention
    {
        /// <summary>
        /// Initialized once and shared by all callers; the subscription lookup goes through
        /// DataCenterService, not this field.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static readonly List<IDataDispatcher> dispatchers = new List<IDataDispatcher>{
             new Level2SellSubscribeDispatcher(),
             new global::Dispatching.TickSubscribeDispatcher()
        };

        /// <summary>
        /// No copy is made: the caller gets the shared List and can change it for every other
        /// caller.
        /// </summary>
        internal static List<IDataDispatcher> GetDispatchers() => dispatchers;

        private static IPushWrapper<IQuoteSubscribeData> SubscribeByApiGuid(this DataCenter dataCenter, Guid apiGuid, ITickQuoteParameter parameter)
        {
            var jobs = new List<Weldalio.Core.Protocols.DataPushJob>();
            var subscribeDispatchers = DataCenterService.GetDispatcher<ISellWithdrawSubscribeDispatcher>(apiGuid, true);
            var parameters = new List<ITickQuoteParameter> { parameter };
            foreach (var dispatcher in subscribeDispatchers)
            {
                // All dispatchers see the same parameters list; an empty list ends the loop before
                // the next dispatcher.
                if (!parameters.Any())
                    break;
                var item = dispatcher.GetRequestParameters(parameters);
                // Dispatchers that select no parameters contribute nothing, so the wrapper may
                // hold an empty job list.
                if (item.Any())
                    jobs.AddRange(dispatcher.DoSubScribe(dataCenter, item));
            }
            return new PushWrapper<IQuoteSubscribeData>(jobs);
        }

        internal static IPushWrapper<IQuoteSubscribeData> SubscribeSellWithdraw(this DataCenter dataCenter, ITickQuoteParameter parameter)
        {
            return SubscribeByApiGuid(dataCenter, ApiGuids.SubscribeL2SellWithdraw, parameter);
        }
    }
}
