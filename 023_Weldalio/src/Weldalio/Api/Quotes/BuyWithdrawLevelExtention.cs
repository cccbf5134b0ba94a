/*
 * Fetches level-2 buy/withdraw tick data through the data center, with every call throttled by a
 * shared sliding-window limiter. The public extension wraps the internal request in a delegate
 * that the limiter invokes. The internal method tries each protocol registered for the API id,
 * silently skipping offline services and protocols without a dispatcher. Each dispatcher splits
 * the request into parameters and fetches them sequentially. Its parser receives both the
 * parameter and the response item and builds the reply by reference.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Api.Quotes.Protocols.Api.Request.BuyWithdraw;
using Weldalio.Core.Interfaces.Interface.Param;
using App.Dispatchers2;
using App.Text;

namespace Weldalio.Api.Quotes
{
    public static class BuyWithdrawLevelExtention
    {
        private static readonly List<IDataDispatcher> _dispatcherCacheList = new List<IDataDispatcher>
        {
            new Level2BuyWithdrawDispatcher(),
            new global::App.Dispatchers2.BuyWithdrawDispatcher()
        };

        internal static List<IDataDispatcher> GetDispatchers() => _dispatcherCacheList;

        private async static Task<ITickMarketReplyData> RequestL2BuyWithdrawDataInternalAsync(this DataCenter dataCenter,
            Guid apiId,
            ITickQuoteParameter requestData)
        {
            // Starts as null and is passed by ref, so the parser is responsible for creating or
            // replacing it; if no protocol yields any response, the method returns null.
            ITickMarketReplyData replyData = null;
            var apiInfo = DataCenterService.Current.GetApiInfo(apiId);
            var parameters = new List<ITickQuoteParameter>()
            {
                requestData
            };
            foreach (var protocol in apiInfo.ProtocolList)
            {
                if (!DataCenterService.IsServiceOnline(dataCenter, protocol.Service, protocol.Tag))
                    continue;
                var dispatcher = DataCenterService.Current.GetDispatcher<IBuyWithdrawRequestDispatcher>(apiId, protocol.Convertor);
                // Skipped without logging, in contrast to the bid/ask rank request.
                if (dispatcher == null)
                    continue;
                var requestParams = dispatcher.GetRequestParameters(parameters);
                foreach (var p in requestParams)
                {
                    var response = await dispatcher.GetDataAsync(dataCenter, p);
                    // The parameter p is passed along with each item, so parsing can depend on
                    // which split request produced the response.
                    response.ForEach(x => dispatcher.ParserOperation.Parse(p, x, ref replyData));
                }
            }
            return replyData;
        }

        /// <summary>
        /// 限流
        /// 买卖明细
        /// </summary>
        private static SlidingWindowLimiter _windowLimiter =
            new SlidingWindowLimiter(StringTable.Text10(), 30, 30);

        /// <summary>
        /// 获取买卖明细
        /// </summary>
        public static async Task<ITickMarketReplyData> RequestL2BuyWithdrawDataAsync(this DataCenter dataCenter, ITickQuoteParameter requestData)
        {
            // Deferring the call in a lambda lets the limiter control when it executes.
            Func<Task<ITickMarketReplyData>> func = () => RequestL2BuyWithdrawDataInternalAsync(dataCenter, ApiGuids.L2RequestBuyWithdraw, requestData);
            return await _windowLimiter.CallAsync<ITickMarketReplyData>(func);

        }
    }
}
