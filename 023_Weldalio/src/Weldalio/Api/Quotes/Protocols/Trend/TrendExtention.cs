/*
 * Extension methods on DataCenter that fetch or subscribe to intraday, pre-market and post-market
 * trend data, plus dispatcher lists for each session. Each fetch method picks an API id and passes
 * it to FetchTrendAsync. That method walks the API's protocol nodes, asks each node's request
 * dispatcher for data and folds every reply message into one result through the dispatcher's
 * parser. Each subscribe method likewise picks an API id for SubscribeTrend, which gathers push
 * jobs from every subscribe dispatcher registered for it into one wrapper. The dispatcher lists
 * are built once by the static initializer and shared by all callers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Dispatchers;
using App.Dispatchers2;
using App.Text;
using Dispatching;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Trend;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using RealtimeCalcFields;
using Snapshots;

namespace Weldalio.Api.Quotes.Protocols.Trend
{
    public static class TrendExtention
    {
        /// <summary>
        /// These instances are created once when the class initializes. The getters below return
        /// this same list object, so a change made by one caller is seen by every other caller.
        /// </summary>
        private static readonly List<IDataDispatcher> _marketTrend = new()
        {
            new IntradayTrendProvider(),
            new global::App.Parsing.TrendDispatcher(),
            new global::App.Parsing.IntradayTrendDispatcher()
        };

        private static readonly List<IDataDispatcher> _preMarketTrend = new()
        {
            new PreMarketTrendProvider(),
            new TrendDispatcher()
        };

        private static readonly List<IDataDispatcher> _postMarketTrend = new()
        {
            new PostMarketTrendProvider(),
            new TrendRequestDispatcher()
        };


        private static SlidingWindowLimiter _limiter = new SlidingWindowLimiter(StringTable.Text137(), 40, 40);

        #region  Sync

        internal static List<IDataDispatcher> GetMarketTrendDispatchers()
        {
            return _marketTrend;
        }

        internal static List<IDataDispatcher> GetPreMarketTrendDispatchers()
        {
            return _preMarketTrend;
        }

        internal static List<IDataDispatcher> GetPostMarketTrendDispatchers()
        {
            return _postMarketTrend;
        }
        #endregion

        #region  Async
        /// <summary>
        /// Returns the parsed trend for one parameter set. If nothing was parsed, it returns an
        /// empty TrendReply, which also covers the case where no node is online or no node has a
        /// dispatcher.
        /// </summary>
        private static async Task<ITrendReplyData> FetchTrendAsync(this DataCenter dataCenter, System.Guid apiGuid,
            ITrendQuotePamameters p)
        {

            // This is passed by ref to each parser call, so it carries whatever the parsers last
            // left in it across all nodes and request groups.
            ITrendReplyData replyData = null;

            var apiInfo = DataCenterService.Current.GetApiInfo(apiGuid);

            var parame = new List<ITrendQuotePamameters> { p };

            // Nodes are visited in their listed order with no early exit, so every online node
            // that has a dispatcher is queried, not just the first one that succeeds.
            foreach (var node in apiInfo.ProtocolList)
            {
                if (DataCenterService.IsServiceOnline(dataCenter, node.Service, node.Tag) == false)
                {
                    continue;
                }
                // The dispatcher is resolved per node through that node's convertor, so nodes of
                // the same API can use different dispatchers.
                var dispatcher = DataCenterService.Current.GetDispatcher<ITrendRequestDispatcher>(apiGuid, node.Convertor);
                if (dispatcher == null)
                {
                    continue;
                }

                // The dispatcher may split the single parameter set into several request groups.
                // Each group is sent on its own and awaited before the next one starts, so the
                // requests run one after another.
                var requestParameters = dispatcher.GetRequestParameters(parame);
                foreach (var g in requestParameters)
                {
                    var replyPackageTask = dispatcher.GetDataAsync(dataCenter, new List<ITrendQuotePamameters> { g });
                    var respons = await replyPackageTask;

                    var replyMessages = respons;
                    foreach (var replyMessage in replyMessages)
                    {
                        replyMessage.ForEach((c) =>
                        {
                            // The parsers replace the reply on every parsed message, so earlier
                            // results are replaced, not merged.
                            dispatcher.ParserOperation.Parse(c, ref replyData);
                        });
                    }
                }
            }

            return replyData ?? new TrendReply();
        }

        /// <summary>
        /// Thin wrapper that chooses the API id for its session; the result comes from
        /// FetchTrendAsync.
        /// </summary>
        internal static async Task<ITrendReplyData>
            GetIntradayTrendAsync(this DataCenter dataCenter, ITrendQuotePamameters p)
        {
            return await FetchTrendAsync(dataCenter, ApiGuids.IntradayTrend, p);
        }

        internal static async Task<ITrendReplyData>
            GetPreMarketTrendAsync(this DataCenter dataCenter, ITrendQuotePamameters p)
        {
            return await FetchTrendAsync(dataCenter, ApiGuids.PreMarketTrend, p);
        }

        internal static async Task<ITrendReplyData>
            GetPostMarketTrendAsync(this DataCenter dataCenter, ITrendQuotePamameters p)
        {
            return await FetchTrendAsync(dataCenter, ApiGuids.PostMarketTrend, p);
        }
        #endregion

        /// <summary>
        /// Returns the shared intraday subscribe list declared further down. Its later position
        /// does not matter, because every static field is set before any member of the class runs.
        /// </summary>
        internal static List<IDataDispatcher> GetIntradayTrendSubscribeDispatchers()
        {
            return _intradayTrendV4;
        }
        /// <summary>
        /// Builds push jobs for one parameter set from every subscribe dispatcher registered for
        /// apiGuid and wraps them together. A dispatcher that yields no request parameters adds no
        /// jobs, so if none yields any, the wrapper holds an empty job list.
        /// </summary>
        private static IPushWrapper<IQuoteSubscribeData> SubscribeTrend(this DataCenter dataCenter, System.Guid apiGuid, ITrendQuotePamameters guid)
        {

            var jobs = new List<Core.Protocols.DataPushJob>();

            var dispatchers = DataCenterService.GetDispatcher<ITrendSubscribeDispatcher>(apiGuid, true);
            var guids = new List<ITrendQuotePamameters>() { guid };
            foreach (var subscribeDispatcher in dispatchers)
            {
                if (guids.Any() == false)
                {
                    break;
                }
                var requestParameters = subscribeDispatcher.GetRequestParameters(guids);
                if (requestParameters.Any())
                {
                    jobs.AddRange(subscribeDispatcher.DoSubScribe(dataCenter, requestParameters));
                }
            }
            return new PushWrapper<IQuoteSubscribeData>(jobs);
        }
        /// <summary>
        /// Picks the subscribe API id for this session; the jobs themselves come from
        /// SubscribeTrend.
        /// </summary>
        internal static IPushWrapper<IQuoteSubscribeData> SubscribeIntradayTrend(this DataCenter dataCenter, ITrendQuotePamameters guid)
        {
            var apiGuid = ApiGuids.SubscribeIntradayTrend;
            return dataCenter.SubscribeTrend(apiGuid, guid);
        }
        internal static IPushWrapper<IQuoteSubscribeData> SubscribePreMarketTrend(this DataCenter dataCenter, ITrendQuotePamameters guid)
        {
            var apiGuid = ApiGuids.SubscribePreMarketTrend;
            return dataCenter.SubscribeTrend(apiGuid, guid);
        }
        internal static IPushWrapper<IQuoteSubscribeData> SubscribePostMarketTrend(this DataCenter dataCenter, ITrendQuotePamameters guid)
        {
            var apiGuid = ApiGuids.SubscribePostMarketTrend;
            return dataCenter.SubscribeTrend(apiGuid, guid);
        }

        #region Subscribe

        private static readonly List<IDataDispatcher> _intradayTrendV4 = new()
        {
            new IntradayTrendV4SubscribeDispatcher(),
            new IntradayTrendJobDispatcher(),
            new global::Dispatching.TrendSubscribeDispatcher()
        };
        /// <summary>
        /// Unlike the private readonly intraday list, this list and the post-market one are
        /// internal and not readonly, so other code in the assembly can reach them or replace them.
        /// </summary>
        internal static List<IDataDispatcher> _preMarketTrendV4Subscribe = new()
        {
            new PreMarketTrendV4SubscribeDispatcher(),
            new PreMarketTrendJobDispatcher()
        };

        internal static List<IDataDispatcher> _postMarketTrendV4 = new()
        {
            new PostMarketTrendV4SubscribeDispatcher(),
            new PostMarketTrendV2JobDispatcher(),
            new global::Dispatching.PostMarketTrendV1SubscribeDispatcher()
        };

        #endregion
    }
}
