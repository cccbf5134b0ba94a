/*
 * Registers stock-watch subscriptions by walking the protocol nodes configured for the
 * subscription id and asking each node's dispatcher to create push jobs. The public
 * SubscribeStockWatch supplies the id. The private overload passes the request through the nodes
 * in order: each dispatcher takes what it can serve and forwards the remainder to the next. Jobs
 * from all dispatchers are returned together.
 */
using Weldalio.Core;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.StockWatch;
using Weldalio.Api.Quotes.Protocols.DataModel.Subscribe.StockWatch;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Api.Quotes.Protocols.StockWatch
{
    /// <summary>
    /// 自选股接口的API扩展
    /// </summary>
    public static class StockWatchExtention
    {
        internal static List<IDataDispatcher> StockWatchSubscribeDispatchers { get; }
            = new List<IDataDispatcher>()
            {
                new StockWatchV4SubscribeDispatcher()
            };

        //处理自选股订阅请求
        private static List<DataPushJob> SubscribeStockWatch(this DataCenter dataCenter, Guid uId, IStockWatchMarketSubscribeModel subscribeData)
        {
            // Returned as is, so it is empty when no node is online or no dispatcher accepts any
            // part of the request.
            var jobs = new List<DataPushJob>();

            var requestModels = new List<IStockWatchMarketSubscribeModel>() { subscribeData };

            //循环遍历当前的分发组件
            var _apiInfo = DataCenterService.Current.GetApiInfo(uId);

            foreach (var protocolNode in _apiInfo.ProtocolList)
            {
                // A node whose service and tag are not online for this data center is skipped
                // before any dispatcher is looked up.
                if (!DataCenterService.IsServiceOnline(dataCenter, protocolNode.Service, protocolNode.Tag))
                    continue;

                var distrator = DataCenterService.Current.GetDispatcher<IStockWatchSubscribeDispatcher>(uId, protocolNode.Convertor);

                // When no dispatcher matches the node's convertor, the pending requests carry over
                // unchanged to the next node.
                if (distrator != null)
                {
                    //添加进行进行查询
                    var requstInfos = distrator.GetRequestParam(requestModels);
                    // After the split the list is emptied so that only the unserved remainder is
                    // collected for the next node. The loop ends as soon as nothing remains.
                    requestModels.Clear();

                    foreach (var reqInfo in requstInfos)
                    {
                        var request = reqInfo.RequstModels;
                        var unRequset = reqInfo.UnRequstModels;

                        if (request.Any())
                        {
                            jobs.AddRange(distrator.DoSubScribe(dataCenter, request));
                        }

                        if (unRequset.Any())
                        {
                            requestModels.AddRange(unRequset);
                        }
                    }

                    if (!requestModels.Any())
                        break;
                }
            }

            return jobs;
        }

        /// <summary>
        /// 订阅自选股报价数据（异步方式）
        /// 业务处理，缓存订阅信息
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="stockWatchSubscibeData"></param>
        public static List<DataPushJob> SubscribeStockWatch(this DataCenter dataCenter, StockWatchSubscribeModel stockWatchSubscibeData)
        {
            // Passes the model with the stock-watch subscription id to the private overload, which
            // takes it as the interface type.
            return dataCenter.SubscribeStockWatch(ApiGuids.SubscribeStockWatch, stockWatchSubscibeData);
        }
    }
}
