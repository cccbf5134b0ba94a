/*
 * Provides DataCenter extension methods that fetch Telsatix reply data, with every request from
 * either public method passing through one shared static limiter. RequestData looks up the API
 * info for ApiGuids.Telsatix and walks its protocol list until a node's convertor yields an
 * ITelsatixRequestDispatcher. That dispatcher fetches the response, with or without a cookie
 * container, and its parser fills a single TelsatixReplyData. If no node yields a dispatcher, an
 * empty reply is returned.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using App.Text;
using Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Api.Quotes.Protocols.Dto.Realtime.Intraday;

namespace Weldalio.Api.Quotes.Protocols.Telsatix
{
    public static class TelsatixExtention
    {
        private static SlidingWindowLimiter _requestLimiter = new SlidingWindowLimiter(StringTable.Text108(), 30, 30);

        /// <summary>
        /// GetDispatchers returns this list object itself, so callers share the one dispatcher
        /// instance and any change they make to the list.
        /// </summary>
        private static readonly List<IDataDispatcher> _dataDispatchers = new List<IDataDispatcher>
        {
            {new global::Snapshots.TelsatixRequestDispatcher()},
        };

        internal static List<IDataDispatcher> GetDispatchers() => _dataDispatchers;

        public static async Task<ITelsatixReplyData> RequestTelsatixData(this DataCenter dataCenter, TelsatixRequestModel requestData)
        {
            // The limiter wraps the whole dispatch, so cookie and non-cookie calls count against
            // the same window.
            ITelsatixReplyData telsatixData = await _requestLimiter.CallAsync(() => RequestData(dataCenter, ApiGuids.Telsatix, requestData));
            return telsatixData;
        }

        public static async Task<ITelsatixReplyData> RequestTelsatixDataWithCookie(this DataCenter dataCenter, TelsatixRequestModel requestData, CookieContainer cookie)
        {
            ITelsatixReplyData telsatixData = await _requestLimiter.CallAsync(() => RequestData(dataCenter, ApiGuids.Telsatix, requestData, cookie));
            return telsatixData;
        }

        private static Task<ITelsatixReplyData> RequestData(this DataCenter dataCenter, Guid apiInfo, ITelsatixRequestModel data, CookieContainer cookie = null)
        {
            // Task.Run puts the lookup and network work on the thread pool; the limiter awaits the
            // returned task.
            return Task.Run<ITelsatixReplyData>(async () =>
            {
                var telsatix_data = new TelsatixReplyData();

                ApiInfo info = DataCenterService.Current.GetApiInfo(apiInfo);
                List<ITelsatixRequestModel> telsatixRequests = new List<ITelsatixRequestModel> { data };
                foreach (var node in info.ProtocolList)
                {
                    var telsatixDispatcher = DataCenterService.Current.GetDispatcher<ITelsatixRequestDispatcher>(apiInfo, node.Convertor);
                    if (telsatixDispatcher != null)
                    {
                        IResponseMessage responseMessage;
                        if (cookie is null)
                        {
                            responseMessage = await telsatixDispatcher.GetDataAsync(dataCenter, data);
                        }
                        else
                        {
                            responseMessage = await telsatixDispatcher.GetDataAsyncWithCookie(dataCenter, data, cookie);
                        }

                        // The header is recorded before parsing, once per dispatched response.
                        telsatix_data.Headers.Add(responseMessage.Header);

                        // Every item in the response is parsed into the same reply object, so the
                        // results add up in it.
                        responseMessage.ForEach(response => telsatixDispatcher.ParserOperation.Parse(response, telsatix_data));
                        // Only the first node that resolves to a dispatcher is used; later nodes
                        // are reached only when earlier ones resolve to none.
                        break;
                    }
                }

                return telsatix_data;
            });
        }
    }
}
