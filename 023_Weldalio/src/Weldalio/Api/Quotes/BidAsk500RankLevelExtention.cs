/*
 * Fetches level-2 bid/ask 500 rank data from the data center, with every call passed through one
 * shared sliding-window limiter. The public extension wraps the internal request in a delegate and
 * hands it to the limiter. The internal method walks the protocols registered for the API id and
 * skips services that are offline or have no dispatcher. For each remaining protocol, it lets the
 * dispatcher expand the single request into request parameters and awaits each fetch in turn.
 * Every response item is parsed into one shared RankReplyData. A fixed list of two dispatcher
 * instances is exposed through GetDispatchers.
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
using Weldalio.Api.Quotes.Protocols.Api.Request.BidAsk500Rank;
using Weldalio.Api.Quotes.Protocols.Api.Request.BuyWithdraw;
using Weldalio.Core.Interfaces.Interface.Param;
using App.Dispatchers2;
using App.Text;

namespace Weldalio.Api.Quotes
{
    public static class BidAsk500RankLevelExtention
    {
        private static readonly List<IDataDispatcher> _dispatcherCacheList = new List<IDataDispatcher>
        {
            new BidAsk500RankDispatcher(),
            new global::App.Dispatchers2.BidAsk500RankTickDispatcher(),
        };

        internal static List<IDataDispatcher> GetDispatchers() => _dispatcherCacheList;

        /// <summary>
        /// 限流
        /// 买卖盘
        /// </summary>
        private static SlidingWindowLimiter _windowLimiter =
            new SlidingWindowLimiter(StringTable.Text9(), 30, 30);

        private static async Task<IRankReplyData> RequestL2BidAsk500RankDataInternalAsync(this DataCenter dataCenter, Guid apiId, IRealtimeQuoteParameters requestData)
        {
            // Created once before the loop, so results from all protocols and all responses
            // accumulate in the same object; if no protocol is usable, an empty RankReplyData is
            // returned rather than null.
            var replyData = new RankReplyData();
            var apiInfo = DataCenterService.Current.GetApiInfo(apiId);
            var parameters = new List<IRealtimeQuoteParameters>()
            {
                requestData
            };
            foreach (var protocol in apiInfo.ProtocolList)
            {
                if (!DataCenterService.IsServiceOnline(dataCenter, protocol.Service, protocol.Tag))
                    continue;
                var dispatcher = DataCenterService.Current.GetDispatcher<IBidAsk500RankRequestDispatcher>(apiId, protocol.Convertor);
                if (dispatcher == null)
                {
                    // Unlike the buy/withdraw path, a missing dispatcher is logged before moving
                    // on to the next protocol.
                    Logger.Error(StringTable.GetString724() + protocol.Service + StringTable.GetString725() + protocol.Tag, true);
                    continue;
                }
                var requestParams = dispatcher.GetRequestParameters(parameters);
                foreach (var p in requestParams)
                {
                    // Fetches are awaited one after another, so requests run sequentially; an
                    // exception here propagates to the caller and the remaining protocols are not
                    // tried.
                    var response = await dispatcher.GetDataAsync(dataCenter, p);
                    response.ForEach(x => dispatcher.ParserOperation.Parse(x, replyData));
                }
            }
            return replyData;
        }

        /// <summary>
        /// 获取买卖盘
        /// </summary>
        public static async Task<IRankReplyData> RequestL2BidAsk500RankDataAsync(this DataCenter dataCenter,IRealtimeQuoteParameters requestData)
        {
            // The lambda defers the request so the limiter decides when it actually runs.
            Func<Task<IRankReplyData>> func = () => RequestL2BidAsk500RankDataInternalAsync(dataCenter, ApiGuids.L2RequestBidAsk500Rank, requestData);
            return await _windowLimiter.CallAsync<IRankReplyData>(func);
        }

    }
}
