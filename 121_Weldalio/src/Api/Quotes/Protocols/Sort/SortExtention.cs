/*
 * Fetches sort market data asynchronously by passing one request along the chain of dispatchers
 * registered for the sort API id. RequestSortDataAsync supplies that id and HandleRequestSortAsync
 * does the work. Each dispatcher takes the part of the request it can serve, fetches it and parses
 * it into one shared reply, then hands the rest to the next dispatcher. A static list of two sort
 * request dispatchers is also kept here.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.Realtime.Sort;
using Weldalio.Api.Quotes.Protocols.Api.Request.Sort;
using Weldalio.Api.Quotes.Protocols.Dto.Sort;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Sort
{
    /// <summary>
    /// 排序系列文件的扩展
    /// </summary>
    public static class SortExtention
    {
        private static async Task<ISortMarketReplyData> HandleRequestSortAsync(this DataCenter dataCenter, Guid uId, ISortQuoteParmeters requestData)
        {
            // Every dispatcher's parser writes into this one reply, so results from several
            // dispatchers are merged in it. It carries the original request even when nothing is
            // fetched.
            var result = new SortMarketReplyData() { };

            result.RequestModel = requestData;

            //获取对应的派发器
            var dispatchers = DataCenterService.GetDispatcher<ISortMarketRequestDispatcher>(uId, true);

            //待请求队列
            var requestParam = new List<ISortQuoteParmeters>()
            {
                requestData
            };

            foreach (var distrator in dispatchers)
            {
                var requstModels = distrator.GetRequestParam(requestParam);

                // After the split the list is emptied, so it then collects only what this
                // dispatcher leaves unserved, which becomes the next dispatcher's input.
                requestParam.Clear();

                foreach (var requstModel in requstModels)
                {
                    var request = requstModel.RequstModels;
                    var unRequset = requstModel.UnRequstModels;

                    if (request.Any())
                    {
                        // Each returned item is itself a collection, and every response in it is
                        // parsed into result.
                        var datas = await distrator.GetDataAsync(dataCenter, request);
                        foreach (var data in datas)
                        {
                            data.ForEach(response =>
                            {
                                distrator.ParserOperation.Parse(response, result);
                            });
                        }
                    }

                    // For example, a request split into a served part and an unserved part fetches
                    // the first now and passes only the second on. Once nothing remains, the loop
                    // stops early.
                    if (unRequset.Any())
                    {
                        requestParam.AddRange(unRequset);
                    }
                }

                //遍历直到所有的协议都过一边
                if (!requestParam.Any())
                    break;
            }

            return result;
        }

        /// <summary>
        /// 异步方式获取排序数据
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        internal static async Task<ISortMarketReplyData> RequestSortDataAsync(this DataCenter dataCenter, ISortQuoteParmeters requestData)
        {
            return await dataCenter.HandleRequestSortAsync(ApiGuids.Sort, requestData);
        }

        /// <summary>
        /// Holds a V4 dispatcher followed by a V2 one, both created once when the class is
        /// initialised.
        /// </summary>
        internal static List<IDataDispatcher> IntradaySortRequestDispatchers { get; }
            = new List<IDataDispatcher>()
            {
                new SortRequestDispatcherV4(),
                new SortRequestDispatcherV2()
            };
    }
}
