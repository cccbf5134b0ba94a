/*
 * Fetches level-2 order tick data for a DataCenter through a static rate limiter. The public
 * extension method runs the private overload inside the limiter's CallAsync and passes it the
 * L2RequestOrderTick protocol id. The overload walks the protocol nodes registered for that id and
 * skips any node whose service is offline or that has no matching dispatcher. For each remaining
 * node, the dispatcher turns the single request into request parameters and awaits a response for
 * each one. Every result then goes to the dispatcher's parser, which works on one reply variable
 * shared across the whole call.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.L2TickOrder;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Response;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using QuoteDispatchers;

namespace Weldalio.Api.Quotes
{
    public static class OrderTickLevelExtention
    {

        #region Fields

        /// <summary>
        /// Static, so every call of the public method in this process goes through this one limiter
        /// instance.
        /// </summary>
        private static SlidingWindowLimiter sellWithdrawLimiter = new SlidingWindowLimiter(global::App.Text.StringTable.Text16(), 30, 30);//滑动窗口限流器,每30毫秒允许30个请求
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<IDataDispatcher> Dispatchers = new List<IDataDispatcher>()
        {
            new global::QuoteDispatchers.TickOrderDispatcher()
        };

        /// <summary>
        /// Returns the field itself rather than a copy, so callers share and can change the same
        /// list.
        /// </summary>
        internal static List<IDataDispatcher> GetDispatchers() => Dispatchers;

        #endregion
        #region Api
        public static async Task<ITickMarketReplyData> RequestL2OrderTickDataAsync(this DataCenter dataCenter, ITickQuoteParameter requestData)
        {
            return await sellWithdrawLimiter.CallAsync(async () => await RequestL2OrderTickDataAsync(dataCenter, ApiGuids.L2RequestOrderTick, requestData));
        }
        
        private static async Task<ITickMarketReplyData> RequestL2OrderTickDataAsync(this DataCenter dataCenter, Guid protocolId, ITickQuoteParameter requestData)
        {
            // Stays null unless a parse call assigns it, so the caller gets null when no node is
            // online, no dispatcher is found or no result is parsed.
            ITickMarketReplyData replayData = null;

            var apiInfo = DataCenterService.Current.GetApiInfo(protocolId);
            var parameters = new List<ITickQuoteParameter>() { requestData };
            foreach (var protocolNode in apiInfo.ProtocolList)
            {
                if (!DataCenterService.IsServiceOnline(dataCenter, protocolNode.Service, protocolNode.Tag))
                    continue;
                var dispatcher = DataCenterService.Current.GetDispatcher<ITickOrderRequestDispatcher>(protocolId, protocolNode.Convertor);
                if (dispatcher == null) continue;
                var requstParmeters = dispatcher.GetRequestParameters(parameters);
                foreach (var parameter in requstParmeters)
                {
                    var response = await dispatcher.GetDataAsync(dataCenter, parameter);
                    response.ForEach(result =>
                    {
                        // The reply is passed by ref, so whatever one parse call leaves in it is
                        // what the next call sees, across all parameters and all protocol nodes.
                        dispatcher.ParserOperation.Parse(parameter, result, ref replayData);
                    });
                }
            }
            return replayData;
        }
        #endregion
    }
}
