/*
 * Serves intraday, pre-market and post-market tick data, both as one-off async requests and as
 * push subscriptions. The request methods validate the parameter with CheckParameters and then
 * call HandleRequestTick with an API id. HandleRequestTick walks the protocol nodes configured for
 * that id and lets each usable dispatcher fetch data and fold every response into one reply. The
 * subscribe methods go through SubscribeTick, which gathers push jobs from the dispatchers
 * registered for the id.
 */
using Weldalio.Core;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.Tick;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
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
using Weldalio.Core.Protocols;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;

namespace Weldalio.Api.Quotes.Protocols.Tick
{
    /// <summary>
    /// 分时接口的API扩展
    /// </summary>
    public static class TickExtention
    {
        /// <summary>
        /// Runs once before the class is first used. The lists are getter-only, so this is the only
        /// place their dispatchers are created. Only the intraday subscribe list holds two entries,
        /// a V4 then a V2 dispatcher.
        /// </summary>
        static TickExtention()
        {
            IntradayTickRequestDispatchers = new List<IDataDispatcher>()
            {
                new IntradayTickV4Dispatcher()
            };

            PreMarketTickRequestDispatchers = new List<IDataDispatcher>()
            {
                new PreMarketTickV4Dispatcher()
            };

            PostMarketTickRequestDispatchers = new List<IDataDispatcher>()
            {
                new PostMarketTickV4Dispatcher()
            };

            IntradayTickSubscribeDispatchers = new List<IDataDispatcher>()
            {
                new IntradayTickV4SubscribeDispatcher(),
                new IntradayTickV2SubscribeDispatcher()
            };

            PreMarketTickSubscribeDispatchers = new List<IDataDispatcher>()
            {
                new PreMarketTickV4SubscribeDispatcher(),
            };

            PostMarketTickSubscribeDispatchers = new List<IDataDispatcher>()
            {
                new PostMarketTickV4SubscribeDispatcher(),
            };
        }

        internal static List<IDataDispatcher> IntradayTickRequestDispatchers { get; }
        internal static List<IDataDispatcher> PreMarketTickRequestDispatchers { get; }
        internal static List<IDataDispatcher> PostMarketTickRequestDispatchers { get; }

        internal static List<IDataDispatcher> IntradayTickSubscribeDispatchers { get; }
        internal static List<IDataDispatcher> PreMarketTickSubscribeDispatchers { get; }
        internal static List<IDataDispatcher> PostMarketTickSubscribeDispatchers { get; }

        /// <summary>
        /// 处理分时请求
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        private static async Task<ITickMarketReplyData> HandleRequestTick(this DataCenter dataCenter, Guid uId, ITickQuoteParameter requestData)
        {
            // Stays null unless a parser assigns it through the ref argument. The method therefore
            // returns null when no node is usable or no data comes back.
            ITickMarketReplyData result = null;

            #region 获取路由的对应的通道
            var _apiInfo = DataCenterService.Current.GetApiInfo(uId);

            // This list is not changed in the loop below. Every usable node is offered the same
            // single original request, and there is no early exit once it is served.
            var requestParameters = new List<ITickQuoteParameter>()
            {
                requestData
            };

            // A node is skipped when IsServerExist reports false for its service and tag, or when
            // no dispatcher matches its convertor.
            foreach (var protocolNode in _apiInfo.ProtocolList)
            {
                //通过API的设置来判断是否允许所选的协议进行请求
                if (!DataCenterService.IsServerExist(dataCenter, protocolNode.Service, protocolNode.Tag))
                    continue;

                var distrator = DataCenterService.Current.GetDispatcher<ITickMarketRequestDispatcher>
                    (uId, protocolNode.Convertor);

                if (distrator == null)
                    continue;

                // The dispatcher may split the request into several parameters. Each one is
                // fetched separately, and every returned item is parsed together with the
                // parameter it came from.
                var parameters = distrator.GetRequestParameters(requestParameters);

                foreach (var parameter in parameters)
                {
                    //处理任务组件抛出的对应信息
                    (await distrator.GetDataAsync(dataCenter, parameter)).ForEach(data =>
                    {
                        // Passing result by ref lets the first parser create the reply and later
                        // parsers, across parameters and nodes, work on that same object.
                        distrator.ParserOperation.Parse(parameter, data, ref result);
                    });
                }
            }
            #endregion

            return result;
        }

        /// <summary>
        /// 对参数进行检查
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="callerName"></param>
        private static void CheckParameters(ITickQuoteParameter parameters, [System.Runtime.CompilerServices.CallerMemberName] string callerName = "")
        {
            // Returns only when the object exists and both Securities and Fields are non-null and
            // non-empty. Every other case falls through to the throw.
            if (parameters != null)
            {
                if (parameters.Securities != null)
                {
                    if (parameters.Securities.Any())
                    {
                        if (parameters.Fields != null)
                        {
                            if (parameters.Fields.Any())
                            {
                                return;
                            }
                        }
                    }
                }
            }

            // The compiler fills callerName with the calling member, so a bad intraday call reads
            // "RequestIntradayTickDataAsync:Invalid parameter". Because the callers are async, the
            // exception is stored in their task and surfaces when it is awaited.
            throw new ArgumentException($"{callerName}:Invalid parameter");
        }

        /// <summary>
        /// 获取分时数据（异步方式）
        /// 取统一的接口
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        internal static async Task<ITickMarketReplyData> RequestIntradayTickDataAsync(this DataCenter dataCenter, ITickQuoteParameter requestData)
        {
            //检查对应的参数是否合法
            CheckParameters(requestData);
            // The pre- and post-market variants differ only in the id passed, which selects the
            // protocol list to walk.
            return await HandleRequestTick(dataCenter,
                ApiGuids.IntradayTick, requestData);
        }

        /// <summary>
        /// 获取盘前分时数据（异步方式）
        /// 取统一的接口
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        internal static async Task<ITickMarketReplyData> RequestPreMarketTickDataAsync(this DataCenter dataCenter, ITickQuoteParameter requestData)
        {
            //检查对应的参数是否合法
            CheckParameters(requestData);
            return await HandleRequestTick(dataCenter,
                ApiGuids.PreMarketTick, requestData
                );
        }

        /// <summary>
        /// 获取盘后分时数据（异步方式）
        /// 取统一的接口
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        internal static async Task<ITickMarketReplyData> RequestPostMarketTickDataAsync(this DataCenter dataCenter, ITickQuoteParameter requestData)
        {
            //检查对应的参数是否合法
            CheckParameters(requestData);
            return await HandleRequestTick(dataCenter,
                ApiGuids.PostMarketTick, requestData);
        }

        //处理分时订阅请求
        private static IPushWrapper<IQuoteSubscribeData> SubscribeTick(this DataCenter dataCenter, Guid uId, ITickQuoteParameter subscribeData)
        {
            var jobs = new List<DataPushJob>();
            // Here the dispatchers come straight from the registry for the id, not from protocol
            // nodes, and this method makes no service check.
            var dispatchers = DataCenterService.GetDispatcher<ITickSubscribeDispatcher>(uId, true);

            var requestModels = new List<ITickQuoteParameter>() { subscribeData };

            foreach (var dispatcher in dispatchers)
            {
                // requestModels is not modified in this loop, so every dispatcher receives the
                // same one-item list and all their jobs are gathered.
                if (!requestModels.Any()) break;

                var requestParameters = dispatcher.GetRequestParameters(requestModels);
                // A dispatcher that produces no parameters adds no jobs.
                if (requestParameters.Any())
                {
                    jobs.AddRange(dispatcher.DoSubScribe(dataCenter, requestParameters));
                }
            }

            // An empty job list still yields a wrapper, never null.
            return new PushWrapper<IQuoteSubscribeData>(jobs);
        }

        /// <summary>
        /// 订阅分时报价数据（异步方式）
        /// 业务处理，缓存订阅信息
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="subscibeData"></param>
        internal static IPushWrapper<IQuoteSubscribeData> SubscribeIntradayTick(this DataCenter dataCenter, 
            ITickQuoteParameter subscibeData)
        {
            // Each subscribe method differs only in the id, which picks the dispatchers
            // SubscribeTick uses.
            return dataCenter.SubscribeTick(ApiGuids.SubscribeIntradayTick, subscibeData);
        }

        /// <summary>
        /// 订阅盘前分时报价数据（异步方式）
        /// 业务处理，缓存订阅信息
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="subscibeData"></param>
        internal static IPushWrapper<IQuoteSubscribeData> SubscribePreMarketTick(this DataCenter dataCenter, 
            ITickQuoteParameter subscibeData)
        {
            return dataCenter.SubscribeTick(ApiGuids.SubscribePreMarketTick, subscibeData);
        }

        /// <summary>
        /// 订阅盘后分时报价数据（异步方式）
        /// 业务处理，缓存订阅信息
        /// </summary>
        /// <param name="dataCenter"></param>
        /// <param name="subscibeData"></param>
        internal static IPushWrapper<IQuoteSubscribeData> SubscribePostMarketTick(this DataCenter dataCenter,
            ITickQuoteParameter subscibeData)
        {
            return dataCenter.SubscribeTick(ApiGuids.SubscribePostMarketTick, subscibeData);
        }
    }
}
