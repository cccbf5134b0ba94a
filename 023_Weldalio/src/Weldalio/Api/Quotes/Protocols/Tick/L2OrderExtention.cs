/*
 * Subscribes a DataCenter to the SubscribeL2Order API GUID. It asks DataCenterService for the
 * IOrderSubscribeDispatcher instances registered there. It passes each one a list holding just the
 * given IOrderQuoteParameter and collects the push jobs from those that accept parameters. The
 * jobs are returned in one PushWrapper typed for IOrderSubscribeData. GetDispatchers separately
 * exposes a fixed static pair of dispatchers.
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
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Dispatching;
using Snapshots;

namespace Weldalio.Api.Quotes.Protocols.Tick
{
    public static class L2OrderExtention
    {
        /// <summary>
        /// Created once for the class and shared; the subscribe path looks dispatchers up through
        /// DataCenterService instead.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static readonly List<IDataDispatcher> dispatchers = new List<IDataDispatcher>{
             new OrderLevel2RankDispatcher(),
             new OrderTradeHistoryDispatcher()
        };

        /// <summary>
        /// Hands out the same mutable List instance each time, not a copy.
        /// </summary>
        internal static List<IDataDispatcher> GetDispatchers() => dispatchers;

        private static IPushWrapper<IOrderSubscribeData> SubscribeByApiGuid(this DataCenter dataCenter, Guid apiGuid, IOrderQuoteParameter parameter)
        {
            var jobs = new List<Weldalio.Core.Protocols.DataPushJob>();
            var subscribeDispatchers = DataCenterService.GetDispatcher<IOrderSubscribeDispatcher>(apiGuid, true);
            var parameters = new List<IOrderQuoteParameter> { parameter };
            foreach (var dispatcher in subscribeDispatchers)
            {
                // The check runs before each dispatcher, so iteration ends as soon as the shared
                // parameters list is empty.
                if (!parameters.Any())
                    break;
                var item = dispatcher.GetRequestParameters(parameters);
                // Only dispatchers that returned at least one parameter start a subscription; an
                // empty job list still yields a wrapper.
                if (item.Any())
                {
                    jobs.AddRange(dispatcher.DoSubScribe(dataCenter, item));
                }
            }
            return new PushWrapper<IOrderSubscribeData>(jobs);
        }

        internal static IPushWrapper<IOrderSubscribeData> SubscribeOrder(this DataCenter dataCenter, IOrderQuoteParameter parameter)
        {
            return SubscribeByApiGuid(dataCenter, ApiGuids.SubscribeL2Order, parameter);
        }
    }
}
