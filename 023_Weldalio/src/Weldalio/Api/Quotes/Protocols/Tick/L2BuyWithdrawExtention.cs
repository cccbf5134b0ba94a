/*
 * Subscribes a DataCenter through the dispatchers registered under the SubscribeL2BuyWithdraw API
 * GUID. Each IBuyWithdrawSubscribeDispatcher picks the request parameters it handles from a
 * one-element list. If it picks any, it starts push jobs, and all jobs are gathered into a single
 * PushWrapper. A separate static list of two dispatchers is kept for GetDispatchers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.BuyWithdraw;
using Weldalio.Core;
using Dispatching;
using Snapshots;

namespace Weldalio.Api.Quotes.Protocols.Tick
{
    public static class L2BuyWithdrawExtention
    {
        /// <summary>
        /// Built once and shared by every caller; SubscribeByApiGuid does not read this field
        /// directly.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static readonly List<IDataDispatcher> dispatchers = new List<IDataDispatcher>{
             new BuyWithdrawLevel2Dispatcher(),
             new BuyWithdrawTickDispatcher()
        };

        /// <summary>
        /// Returns the shared List itself, so a change one caller makes is seen by all later
        /// callers.
        /// </summary>
        internal static List<IDataDispatcher> GetDispatchers() => dispatchers;

        private static IPushWrapper<IQuoteSubscribeData> SubscribeByApiGuid(this DataCenter dataCenter, Guid apiGuid, ITickQuoteParameter parameter)
        {
            var jobs = new List<Weldalio.Core.Protocols.DataPushJob>();
            var subscribeDispatchers = DataCenterService.GetDispatcher<IBuyWithdrawSubscribeDispatcher>(apiGuid, true);
            var parameters = new List<ITickQuoteParameter> { parameter };
            foreach (var dispatcher in subscribeDispatchers)
            {
                // Every dispatcher gets the same list, and the loop stops early once that list is
                // empty.
                if (!parameters.Any())
                    break;
                var item = dispatcher.GetRequestParameters(parameters);
                // A dispatcher that selects nothing adds no jobs; if no dispatcher does, the
                // wrapper holds an empty job list.
                if (item.Any())
                    jobs.AddRange(dispatcher.DoSubScribe(dataCenter, item));
            }
            return new PushWrapper<IQuoteSubscribeData>(jobs);
        }

        internal static IPushWrapper<IQuoteSubscribeData> SubscribeBuyWithdraw(this DataCenter dataCenter, ITickQuoteParameter parameter)
        {
            return SubscribeByApiGuid(dataCenter, ApiGuids.SubscribeL2BuyWithdraw, parameter);
        }
    }
}
