/*
 * Fetches call auction data for one parameter set by walking the protocol nodes configured for the
 * API. Offline services and nodes without a request dispatcher are skipped. Each remaining
 * dispatcher splits the parameters into requests, which are awaited one by one, and every response
 * is parsed into a single shared result. The public entry point runs this work through a static
 * rate limiter, and the dispatcher list is exposed through GetDispatchers.
 */
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Response;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Snapshots
{
    internal static class CallAuctionExtensions
    {
        /// <summary>
        /// One limiter instance is shared by every caller of the public overload, so all of them
        /// draw from the same window.
        /// </summary>
        private static SlidingWindowLimiter limiter = new SlidingWindowLimiter(StringTable.Text136(), 30, 30);

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static readonly List<IDataDispatcher> dispatchers = new List<IDataDispatcher>
        {
            new CallAuctionDispatcher(),
            new CallAuctionRequestDispatcher()
        };

        /// <summary>
        /// Returns the shared static list itself, so changes made by a caller affect every later
        /// caller.
        /// </summary>
        internal static List<IDataDispatcher> GetDispatchers() => dispatchers;

        private static async Task<ICallAuctionReplyData> CallAuctionDataAsync(this DataCenter dataCenter, Guid apiGuid, ICallAuctionParameters parameters)
        {
            // Stays null until a parser assigns it through the ref argument.
            ICallAuctionReplyData result = null;
            ApiInfo apiInfo = DataCenterService.Current.GetApiInfo(apiGuid);
            List<ICallAuctionParameters> parameterList = new()
            {
                parameters
            };
            // Every qualifying node is queried, not just the first, and each parse receives the
            // result built so far.
            foreach (ProtocolNode node in apiInfo.ProtocolList)
            {
                if (!DataCenterService.IsServiceOnline(dataCenter, node.Service, node.Tag))
                    continue;
                var dispatcher = DataCenterService.Current.GetDispatcher<ICallAuctionRequestDispatcher>(apiGuid, node.Convertor);
                if (dispatcher == null) continue;
                // The explicit cast throws InvalidCastException if the dispatcher does not
                // implement IDivideParamters.
                var requestParameters = ((IDivideParamters<ICallAuctionParameters>)dispatcher).GetRequestParameters(parameterList);
                foreach (var requestParameter in requestParameters)
                {
                    var messages = await dispatcher.GetDataAsync(dataCenter, new List<ICallAuctionParameters> { requestParameter });
                    foreach (var message in messages)
                    {
                        message.ForEach(response => dispatcher.ParserOperation.Parse(response, ref result));
                    }
                }
            }
            // If no node produced data, an empty BusinessReplyData is returned instead of null.
            var reply = result ?? new BusinessReplyData();
            return reply;
        }

        internal static async Task<ICallAuctionReplyData> CallAuctionDataAsync(this DataCenter dataCenter, ICallAuctionParameters parameters)
        {
            return await limiter.CallAsync(() => dataCenter.CallAuctionDataAsync(ApiGuids.CallAuctionData, parameters));
        }
    }
}
