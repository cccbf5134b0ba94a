/*
 * Supplies DataCenter extension methods that fetch tick data (intraday, pre-market, post-market)
 * on request and that open push subscriptions for tick and level-2 bid/ask rank data. Each fetch
 * checks its parameter and then calls the shared IntradayTick helper with a resource GUID. That
 * helper walks the protocol entries registered for the GUID, skips offline services and unknown
 * converters, and merges every parsed response into one reply. Subscriptions go through
 * SubscribeTickV4 or SubscribeRank, which collect the push jobs from every matching dispatcher
 * into one PushWrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using App.Dispatchers;
using App.Text;
using Dispatching;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.BidAsk500Rank;
using Weldalio.Api.Quotes.Protocols.Api.Subscribe.Tick;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using LegacyTickDispatchers;
using QuoteDispatchers;
using Snapshots;

namespace Weldalio.Api.Quotes.Protocols.Tick
{
    public static class OrderExtention
    {
        /// <summary>
        /// Each dispatcher list is a static property built once when the class is first used, so
        /// the same dispatcher instances are shared by every caller.
        /// </summary>
        internal static List<IDataDispatcher> TickDispatchers { get; } = new List<IDataDispatcher>
        {
            new DataApiQuoteDispatcher(),
            new global::Snapshots.IntradayTickDispatcher()
        };

        internal static List<IDataDispatcher> QuoteDispatchers { get; } = new List<IDataDispatcher>
        {
            new global::QuoteDispatchers.PreMarketTradeHistoryV1()
        };

        internal static List<IDataDispatcher> RealtimeTickDispatchers { get; } = new List<IDataDispatcher>
        {
            new PostMarketTickSubscriber(),
            new global::QuoteDispatchers.PostMarketTradeHistoryV1()
        };

        internal static List<IDataDispatcher> IntradayTickDispatchers { get; } = new List<IDataDispatcher>
        {
            new IntradayTickV4Dispatcher(),
            new global::LegacyTickDispatchers.IntradayTickDispatcher(),
            new global::Dispatching.IntradayTickV1Dispatcher()
        };

        internal static List<IDataDispatcher> PreMarketTickDispatchers { get; } = new List<IDataDispatcher>
        {
            new PreMarketTickV4SubscribeDispatcher(),
            new PreMarketTickDispatcher()
        };

        internal static List<IDataDispatcher> PostMarketTickDispatchers { get; } = new List<IDataDispatcher>
        {
            new PostMarketTickV4SubscribeDispatcher(),
            new PostMarketTickDispatcher()
        };

        /// <summary>
        /// Not tied to intraday data alone: the GUID picks the API, so the pre-market and
        /// post-market fetches run through here too.
        /// </summary>
        static async Task<ITickMarketReplyData> IntradayTick(
            this DataCenter @this,
            Guid resoucrceCode,
            ITickQuoteParameter param)
        {
            // Stays null if no protocol entry yields a usable converter and response, so callers
            // can get null back instead of an empty reply.
            ITickMarketReplyData reply = null;
            var apiInfo = DataCenterService.Current.GetApiInfo(resoucrceCode);
            var paramsList = new List<ITickQuoteParameter>
                {param};
            // Every online entry is queried, with no stop after the first success, so one reply
            // can hold data parsed from several services.
            foreach (var entry in apiInfo.ProtocolList)
            {
                // An offline service is skipped quietly; if all are offline the method returns
                // null without an error.
                if (!DataCenterService.IsServiceOnline(@this, entry.Service, entry.Tag))
                    continue;

                var converter =
                    DataCenterService.Current.GetDispatcher<ITickMarketRequestDispatcher>(resoucrceCode,
                        entry.Convertor);

                if (converter == null)
                    continue;

                // The converter may turn the single caller parameter into several request
                // parameters, for example one per batch, and each becomes a separate request.
                var paramters = converter.GetRequestParameters(paramsList);
                foreach (var current in paramters)
                {
                    // Requests are awaited one after another, not in parallel, so total latency is
                    // the sum over all requests and entries.
                    var response = await converter.GetDataAsync(@this, current);
                    response.ForEach(x =>
                    {
                        // reply is passed by ref, so the parser can create it on the first item
                        // and add to it on later items, across all converters.
                        converter.ParserOperation.Parse(current, x, ref reply);
                    });
                }
            }

            return reply;
        }

        private static void CheckParameter(
            ITickQuoteParameter param,
            [CallerMemberName] string callerName = "")
        {
            // Rejects a null parameter, or one whose Securities or Fields collection is null or
            // empty, before any service lookup happens.
            if (param == null
                || param.Securities == null || !param.Securities.Any()
                || param.Fields == null || !param.Fields.Any())
                throw new ArgumentException(callerName + StringTable.Text11());
        }

        internal static async Task<ITickMarketReplyData> GetIntradayTickAsync(
            this DataCenter @this,
            ITickQuoteParameter param)
        {
            // The caller name is passed explicitly here, which overrides the CallerMemberName
            // default and fixes the text that opens the exception message.
            CheckParameter(param, callerName: $"{StringTable.GetString747()}");
            var data = await @this.IntradayTick(ApiGuids.IntradayTick, param);
            return data;
        }

        internal static async Task<ITickMarketReplyData> GetPreMarketTickAsync(
            this DataCenter @this,
            ITickQuoteParameter param)
        {
            CheckParameter(param, callerName: $"{StringTable.GetString749()}");
            return await @this.IntradayTick(ApiGuids.PreMarketTick, param);
        }

        internal static async Task<ITickMarketReplyData> GetPostMarketTickAsync(
            this DataCenter @this,
            ITickQuoteParameter param)
        {
            CheckParameter(param, callerName: $"{StringTable.GetString748()}");
            return await @this.IntradayTick(ApiGuids.PostMarketTick, param);
        }


        /// <summary>
        /// Asks every dispatcher registered for the resource GUID for the request parameters it can
        /// serve, and starts subscriptions only for those that return some.
        /// </summary>
        private static IPushWrapper<IQuoteSubscribeData> SubscribeTickV4(
            this DataCenter @this,
            Guid resoucrceCode,
            ITickQuoteParameter param)
        {
            var pushjobs = new List<DataPushJob>();
            var dispatcherArr = DataCenterService.GetDispatcher<ITickSubscribeDispatcher>(resoucrceCode, true);

            var paramList = new List<ITickQuoteParameter> {param};
            foreach (var dispatcher in dispatcherArr)
            {
                if (!paramList.Any())
                    break;

                var paramArr = dispatcher.GetRequestParameters(paramList);
                // A dispatcher that returns no parameters for this request adds no push jobs, and
                // the loop moves on to the next dispatcher.
                if (!paramArr.Any()) continue;
                pushjobs.AddRange(dispatcher.DoSubScribe(@this, paramArr));
            }

            // Returns a wrapper even when no dispatcher started a job; in that case the wrapper
            // holds an empty job list and no exception is thrown.
            return new PushWrapper<IQuoteSubscribeData>(pushjobs);
        }

        /// <summary>
        /// Unlike the fetch methods, the three subscribe methods do not call CheckParameter, so the
        /// parameter goes to the dispatchers unchecked.
        /// </summary>
        internal static IPushWrapper<IQuoteSubscribeData> SubscribeIntradayTick(
            this DataCenter @this,
            ITickQuoteParameter param)
        {
            return SubscribeTickV4(@this, ApiGuids.SubscribeIntradayTick, param);
        }

        internal static IPushWrapper<IQuoteSubscribeData> SubscribePreMarketTick(
            this DataCenter @this,
            ITickQuoteParameter param)
        {
            return SubscribeTickV4(@this, ApiGuids.SubscribePreMarketTick, param);
        }

        internal static IPushWrapper<IQuoteSubscribeData> SubscribePostMarketTick(
            this DataCenter @this,
            ITickQuoteParameter param)
        {
            return SubscribeTickV4(@this, ApiGuids.SubscribePostMarketTick, param);
        }
    }

    public static class L2BidAsk500RankExtention
    {
        internal static List<IDataDispatcher> BidAsk500RankDispatchers { get; } = new List<IDataDispatcher>
        {
            new BidAsk500RankLevel2Dispatcher(),
            new global::Dispatching.BidAsk500RankTickDispatcher()
        };

        /// <summary>
        /// Follows the same path as SubscribeTickV4, but uses rank dispatchers and realtime-quote
        /// parameters and returns rank subscription data.
        /// </summary>
        private static IPushWrapper<IRankSubscribeData> SubscribeRank(
            this DataCenter @this,
            Guid resoucrceCode,
            IRealtimeQuoteParameters param)
        {
            var pushjobs = new List<DataPushJob>();
            var dispatcherArr =
                DataCenterService.GetDispatcher<IBidAsk500RankSubscribeDispatcher>(resoucrceCode, true);

            var paramList = new List<IRealtimeQuoteParameters> {param};
            foreach (var dispatcher in dispatcherArr)
            {
                if (!paramList.Any())
                    break;

                var paramArr = dispatcher.GetRequestParameters(paramList);
                if (!paramArr.Any()) continue;
                pushjobs.AddRange(dispatcher.DoSubScribe(@this, paramArr));
            }

            return new PushWrapper<IRankSubscribeData>(pushjobs);
        }

        /// <summary>
        /// Only the GUID is chosen here; all subscription work takes place in SubscribeRank.
        /// </summary>
        internal static IPushWrapper<IRankSubscribeData> SubscribeL2BidAsk500Rank(
            this DataCenter @this,
            IRealtimeQuoteParameters param)
        {
            return SubscribeRank(@this, ApiGuids.SubscribeL2BidAsk500Rank, param);
        }
    }
}
