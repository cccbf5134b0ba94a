/*
 * Requests call-auction data through the data center behind a sliding-window limiter.
 * RequestCallAuctionDataAsync wraps HandleRequestCallAuction in the limiter. The handler looks up
 * the API info for the call-auction GUID and, for each protocol whose service is online, fetches
 * that protocol's dispatcher and splits the request into parameters. It awaits data for each
 * parameter and feeds every reply through the dispatcher's parser into one shared result. The
 * static dispatcher list holds a single CallAuctionDispatcher.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Helpers;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Api.Quotes.Protocols.Api.Request.Trend;

namespace Weldalio.Api.Quotes.Protocols.Trend
{
    static class CallAuctionExtention
    {
        /// <summary>
        /// The limiter is static, so every request from any data center shares one window.
        /// </summary>
        static SlidingWindowLimiter _callAuctionSlidingWindowLimiter = new SlidingWindowLimiter(nameof(RequestCallAuctionDataAsync), 30, 30);
        internal static List<IDataDispatcher> CallAuctionRequestDispatchers { get; }
        static CallAuctionExtention()
        {
            CallAuctionRequestDispatchers = new List<IDataDispatcher>
            {
                new CallAuctionDispatcher(),
            };
        }

        static async Task<ICallAuctionReplyData> HandleRequestCallAuction(this DataCenter dataCenter, Guid uId, ICallAuctionParameters requestData)
        {
            ICallAuctionReplyData result = null;
            var info = DataCenterService.Current.GetApiInfo(uId);
            List<ICallAuctionParameters> requestParameters = new List<ICallAuctionParameters>() { requestData };
            //遍历Protocol转换器
            foreach (var protocol in info.ProtocolList)
            {
                // Offline services are skipped rather than failing the whole request.
                if (!DataCenterService.IsServiceOnline(dataCenter, protocol.Service, protocol.Tag))
                {
                    continue;
                }

                // Protocols whose convertor yields no dispatcher of this type are skipped too.
                var distrator = DataCenterService.Current.GetDispatcher<ICallAuctionRequestDispatcher>(uId, protocol.Convertor);
                if (distrator == null)
                    continue;

                var parameters = distrator.GetRequestParameters(requestParameters);

                foreach (var item in parameters)
                {

                    // Parameters are sent one at a time, each awaited before the next, so the
                    // requests run in sequence.
                    var replyDatas = await distrator.GetDataAsync(dataCenter, new List<ICallAuctionParameters> { item });

                    foreach (var replyData in replyDatas)
                    {
                        // result is passed by ref to every parse, so each parse sees and may
                        // replace what the previous one left.
                        replyData.ForEach(data => distrator.ParserOperation.Parse(data, ref result));
                    }
                }
            }
            // When no protocol produced a result, an empty reply is returned instead of null.
            return result ?? new CallAuctionReplyData();
        }
        /// <summary>
        /// 异步请求竞价数据
        /// </summary>
        internal static async Task<ICallAuctionReplyData> RequestCallAuctionDataAsync(this DataCenter dataCenter, ICallAuctionParameters requestData)
        {
            // The local function defers the work so the limiter decides when it runs.
            Task<ICallAuctionReplyData> callBack()
            {
                return HandleRequestCallAuction(dataCenter, ApiGuids.CallAuctionData, requestData);
            }
            return await _callAuctionSlidingWindowLimiter.CallAsync(callBack);
        }
    }


}
