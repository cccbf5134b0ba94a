/*
 * Routes trend quote requests and subscriptions for intraday, pre-market and post-market sessions
 * through dispatchers found by an ApiGuids key. Each entry point only picks its key and hands off
 * to one of two private helpers. Requests walk the API's protocol node list, split the single
 * parameter into packets with each available converter, and merge every parsed packet into one
 * reply. Subscriptions give one shared parameter list to every subscribe dispatcher for the key
 * and gather the push jobs they return into one wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Api.Quotes.Protocols.Api.Define; 
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend; 
using Weldalio.Api.Quotes.Protocols.Api.Request.Trend;
using Weldalio.Api.Quotes.Protocols.Trend;   
namespace Weldalio.Api.Quotes.Protocols.Trend;

public static class TrendExtention
{
    /// <summary>
    /// These static lists are built once, on first use of the class; this one and the next are
    /// assignable internal fields, while the rest are get-only properties.
    /// </summary>
    internal static List<IDataDispatcher> PreMarketTrendSubscribeDispatchers = new List<IDataDispatcher>()
    {
        new PreMarketTrendV4SubscribeDispatcher() 
    }; 
    internal static List<IDataDispatcher> PostMarketTrendSubscribeDispatchers = new List<IDataDispatcher>()
    {
        new PostMarketTrendV4SubscribeDispatcher()
    };
    internal static List<IDataDispatcher> IntradayTrendRequestDispatchers { get; } = new List<IDataDispatcher>()
    {
        new IntradayTrendV4Dispatcher()
    };
    internal static List<IDataDispatcher> PreMarketTrendRequestDispatchers { get; } = new List<IDataDispatcher>()
    {
        new PreMarketTrendV4Dispatcher()
    };
    internal static List<IDataDispatcher> PostMarketTrendRequestDispatchers { get; } = new List<IDataDispatcher>()
    {
        new Weldalio.Api.Quotes.DataModel.Protocols.V4.Trend.PostMarketTrendV4Dispatcher()
    };
    /// <summary>
    /// Holds two dispatchers, with the V4 one listed ahead of the V2 one.
    /// </summary>
    internal static List<IDataDispatcher>  IntradayTrendSubscribeDispatchers { get; } = new List<IDataDispatcher>
    {
        new IntradayTrendV4SubscribeDispatcher(),
        new IntradayTrendV2SubscribeDispatcher()
    };

    /// <summary>
    /// The reply builds up across every protocol node whose service exists, not just the first, so
    /// data from all matching converters ends up in the same result.
    /// </summary>
    private static async Task<ITrendReplyData> HandleRequestTrend(this Weldalio.Core.DataCenter dataCenter, Guid uId,
        ITrendQuotePamameters requestData)
    {
        ITrendReplyData result = null;
        ApiInfo info = DataCenterService.Current.GetApiInfo(uId);
        // The dispatcher methods take lists, so the single request is wrapped in a one-element
        // list.
        var requestDatas = new List<ITrendQuotePamameters>();
        requestDatas.Add(requestData);
        foreach (var protocolNode in info.ProtocolList)
        {
            {
                if (DataCenterService.IsServerExist(dataCenter, protocolNode.Service, protocolNode.Tag)) //检查服务是否存在，不存在则执行下一个协议节点。
                {
                    //寻找协议转换器
                    var distrator = DataCenterService.Current.GetDispatcher<ITrendRequestDispatcher>(uId,
                        protocolNode.Convertor);
                    // A node whose converter has no registered ITrendRequestDispatcher is skipped
                    // without error.
                    if (distrator != null)
                    {
                        //分割协议包
                        IList<ITrendQuotePamameters> divparamters = distrator.GetRequestParameters(requestDatas);
                        foreach (var param in divparamters)
                        {
                            // GetDataAsync gets only the current packet, so each split packet is
                            // fetched and parsed into result once.
                            foreach (var dto in await distrator.GetDataAsync(dataCenter, new List<ITrendQuotePamameters> { param }))
                            {
                                // Parse gets result by ref, so it sees null on the first packet
                                // and the reply built so far on later ones, and may replace it.
                                dto.ForEach(data => { distrator.ParserOperation.Parse(data, ref result); });
                            }
                        }
                    }
                }
            }
        }

        // If no node yields any data, callers get an empty TrendReplyData rather than null.
        return result ?? new TrendReplyData();
    }

    internal static async Task<ITrendReplyData> RequestIntradayTrendDataAsync(
        this Weldalio.Core.DataCenter dataCenter, ITrendQuotePamameters requestData)
    {
        // The request wrappers differ only in the ApiGuids key, which selects the protocol node
        // list read from ApiInfo.
        return await HandleRequestTrend(dataCenter, ApiGuids.IntradayTrend, requestData);
    }

    internal static async Task<ITrendReplyData> RequestPreMarketTrendDataAsync(
        this Weldalio.Core.DataCenter dataCenter, ITrendQuotePamameters requestData)
    {
        return await HandleRequestTrend(dataCenter, ApiGuids.PreMarketTrend, requestData);
    }

    internal static async Task<ITrendReplyData> RequestPostMarketTrendDataAsync(
        this Weldalio.Core.DataCenter dataCenter, ITrendQuotePamameters requestData)
    {
        return await HandleRequestTrend(dataCenter, ApiGuids.PostMarketTrend, requestData);
    }

    private static IPushWrapper<IQuoteSubscribeData> SubscribeTrendV4(this Weldalio.Core.DataCenter dataCenter, Guid uId,
        ITrendQuotePamameters subscribeData)
    {
        // With two dispatchers where only the first returns parameters, jobs holds only the first
        // one's jobs; with no dispatchers the wrapper holds an empty job list.
        var jobs = new List<Weldalio.Core.Protocols.DataPushJob>();
        var dispatchers = DataCenterService.GetDispatcher<ITrendSubscribeDispatcher>(uId, true);
        // This same list instance goes to every dispatcher, so any entries one dispatcher removes
        // are not seen by the next.
        List<ITrendQuotePamameters> requestDatas = new() { subscribeData };

        foreach (var distrator in dispatchers)
        {
            // Stops once no parameters remain, so later dispatchers are not consulted.
            if (!requestDatas.Any()) break;
            var params0 = distrator.GetRequestParameters(requestDatas);
            if (params0.Any())
            {
                jobs.AddRange(distrator.DoSubScribe(dataCenter, params0));
            }
        }

        return new PushWrapper<IQuoteSubscribeData>(jobs);
    }

    internal static IPushWrapper<IQuoteSubscribeData> SubscribeIntradayTrend(this Weldalio.Core.DataCenter dataCenter,
        ITrendQuotePamameters subscibeData)
    {
        // Each subscribe wrapper passes its own ApiGuids key, which decides which dispatchers
        // DataCenterService returns.
        var uid = ApiGuids.SubscribeIntradayTrend;
        return SubscribeTrendV4(dataCenter, uid, subscibeData);
    }
    
    internal static IPushWrapper<IQuoteSubscribeData> SubscribePreMarketTrend(this Weldalio.Core.DataCenter dataCenter,
        ITrendQuotePamameters subscibeData)
    {
        var uid = ApiGuids.SubscribePreMarketTrend;
        return SubscribeTrendV4(dataCenter, uid, subscibeData);
    }
    
    internal static IPushWrapper<IQuoteSubscribeData> SubscribePostMarketTrend(this Weldalio.Core.DataCenter dataCenter,
        ITrendQuotePamameters subscibeData)
    {
        var uid = ApiGuids.SubscribePostMarketTrend;
        return SubscribeTrendV4(dataCenter, uid, subscibeData);
    }
}
