/*
 * Fetches level-2 sell-withdraw data for a DataCenter through a static rate limiter. The public
 * extension method runs the private overload inside the limiter's CallAsync with the
 * L2RequestSellWithdraw protocol id. The overload visits each protocol node registered for that id
 * and skips nodes whose service is offline or that have no ISellWithdrawRequestDispatcher. Each
 * remaining dispatcher expands the request into parameters, fetches a response for each one and
 * hands every result to its parser. All nodes and parameters build up one reply, which is
 * returned, or null if nothing was parsed.
 */
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.SellWithdraw;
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
    public static class SellWithdrawLevelExtention
    {

        #region Fields

        /// <summary>
        /// This is its own instance, separate from the order tick limiter, so the two request kinds
        /// are counted in different windows.
        /// </summary>
        private static SlidingWindowLimiter sellWithdrawLimiter = new SlidingWindowLimiter(global::App.Text.StringTable.Text17(), 30, 30);//滑动窗口限流器,每30毫秒允许30个请求
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly List<IDataDispatcher> Dispatchers = new List<IDataDispatcher>()
        {
            new SellWithdrawDispatcher2(),
            new global::QuoteDispatchers.SellWithdrawDispatcher(),
        };

        internal static List<IDataDispatcher> GetDispatchers() => Dispatchers;

        #endregion
        #region Api
        public static async Task<ITickMarketReplyData> RequestL2SellWithdrawDataAsync(this DataCenter dataCenter, ITickQuoteParameter requestData)
        {
            return await sellWithdrawLimiter.CallAsync(async () => await RequestL2SellWithdrawDataAsync(dataCenter, ApiGuids.L2RequestSellWithdraw, requestData));
        }

        private static async Task<ITickMarketReplyData> RequestL2SellWithdrawDataAsync(this DataCenter dataCenter, Guid protocolId, ITickQuoteParameter requestData)
        {
            ITickMarketReplyData replayData = null;
            var apiInfo = DataCenterService.Current.GetApiInfo(protocolId);
            var requestDatas = new List<ITickQuoteParameter>() { requestData };
            foreach (var protocolNode in apiInfo.ProtocolList)
            {
                if (!DataCenterService.IsServiceOnline(dataCenter, protocolNode.Service, protocolNode.Tag))
                    continue;
                var dispatcher = DataCenterService.Current.GetDispatcher<ISellWithdrawRequestDispatcher>(protocolId, protocolNode.Convertor);
                if (dispatcher == null) continue;
                // One request may become several parameters; these are sent and awaited one after
                // another, not in parallel.
                var parameters = dispatcher.GetRequestParameters(requestDatas);
                foreach (var parameter in parameters)
                {
                    var response = await dispatcher.GetDataAsync(dataCenter, parameter);
                    response.ForEach(result =>
                    {
                        // Passed by ref so every parse call, across parameters and nodes, works on
                        // the same reply variable.
                        dispatcher.ParserOperation.Parse(parameter, result, ref replayData);
                    });
                }
            }
            return replayData;
        }
        #endregion
    }
}
