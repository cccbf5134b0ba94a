/*
 * Fetches intraday candle data and candle indicator data, and sets up candle push subscriptions.
 * It does this by routing one set of query parameters through the dispatchers that
 * DataCenterService registers under an API guid. The internal wrappers take a guid from ApiGuids
 * and hand off to private overloads. The request paths start one async fetch for each dispatcher
 * that accepts the parameters, wait for all of them, then pass each response to that dispatcher's
 * parser, which builds the reply through a ref argument. The subscribe path collects the push jobs
 * of each accepting dispatcher into one wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Weldalio.Core;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.DataCenter;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Api.Quotes.Protocols.Api.Candle;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Interfaces.Dto;
using App.Parsing;
using Dispatching;
using Snapshots;

namespace Weldalio.Api.Quotes.Protocols.Candle {
    public static class CandleExtention {
        /// <summary>
        /// Holds three request dispatcher instances. The methods below do not read this list; they
        /// get their dispatchers from DataCenterService.
        /// </summary>
        internal static List<IDataDispatcher> RequestDispatchers { get; } = new List<IDataDispatcher>() {
            new CandleV2Dispatcher(),
            new CandleListDispatcher(),
            new global::App.Parsing.CandleV1Dispatcher()
        };
        /// <summary>
        /// Holds a single indicator dispatcher instance, also not read by the methods in this
        /// class.
        /// </summary>
        internal static List<IDataDispatcher> IndicatorDispatchers { get; } = new List<IDataDispatcher>() { new CandleIndicatorDispatcher() };
        /// <summary>
        /// 获取分时K线数据
        /// </summary>
        private async static Task<ICandleReplyData> GetCandleAsync(this DataCenter dataCenter, Guid apiGuid, ICandleQuoteParameters parameters) {
            // Stays null unless some parser assigns it through the ref argument. A caller can
            // therefore get null when no dispatcher takes the parameters.
            ICandleReplyData replyData = null;
            var dispatchers = DataCenterService.GetDispatcher<ICandleRequestDispatcher>(apiGuid, true);
            var pending = new List<ICandleQuoteParameters>() { parameters };
            var tasks = new List<Task<IList<IResponseMessage>>>();
            var parsers = new Dictionary<Task<IList<IResponseMessage>>, ICandleParser>();
            foreach (var dispatcher in dispatchers) {
                // Dispatchers are tried in the order they are returned, and the loop stops as soon
                // as pending has no items.
                if (!pending.Any()) {
                    break;
                }
                // Each dispatcher picks from pending the parameters it can serve. An empty pick
                // means that dispatcher makes no request.
                var requestParameters = dispatcher.GetRequestParameters(pending);
                if (requestParameters.Any()) {
                    var task = dispatcher.GetDataAsync(dataCenter, requestParameters);
                    tasks.Add(task);
                    // The parser is keyed by its task, so each batch of responses is parsed by the
                    // dispatcher that fetched it.
                    parsers[task] = dispatcher.ParserOperation;
                }
            }
            // The fetches run concurrently. If any of them fails, awaiting WhenAll throws and no
            // response is parsed.
            await Task.WhenAll(tasks).ConfigureAwait(false);
            // Every task has already finished after WhenAll, so reading each result inside this
            // lambda does not block. That is why replyData is filled before the method returns.
            tasks.ForEach(task => {
                var messages = task.Result;
                foreach (var message in messages) {
                    message.ForEach(response => {
                        // Responses are parsed in dispatcher order, not completion order, and a
                        // dispatcher with a null parser has its responses skipped. Each parser
                        // gets the original parameters, not the subset its dispatcher picked.
                        parsers[task]?.Parse(response, parameters, ref replyData);
                    });
                }
            });
            return replyData;
        }
        /// <summary>
        /// 获取分时K线数据
        /// </summary>
        internal async static Task<ICandleReplyData> GetCandleAsync(this DataCenter dataCenter, ICandleQuoteParameters parameters) {
            // Selects the dispatchers registered under the intraday candle guid.
            return await GetCandleAsync(dataCenter, ApiGuids.IntradayCandle, parameters);
        }
        /// <summary>
        /// Holds two subscription dispatcher instances. Like the other lists, it is not read by the
        /// methods here.
        /// </summary>
        internal static List<IDataDispatcher> SubscribeDispatchers { get; } = new List<IDataDispatcher>() { new CandleSubscribeDispatcher(),
            new CandleSubscribeDispatcher2() };
        /// <summary>
        /// 获取分时K线指标数据
        /// </summary>
        private async static Task<ICandleIndicatorReplyData> GetCandleIndicatorAsync(this DataCenter dataCenter, Guid apiGuid, ICandleIndicatorQuoteParameters parameters) {
            // Follows the same flow as the candle request, except that the indicator parser is not
            // given the query parameters.
            ICandleIndicatorReplyData replyData = null;
            var dispatchers = DataCenterService.GetDispatcher<ICandleIndicatorRequestDispatcher>(apiGuid, true);
            var pending = new List<ICandleIndicatorQuoteParameters>() { parameters };
            var tasks = new List<Task<IList<IResponseMessage>>>();
            var parsers = new Dictionary<Task<IList<IResponseMessage>>, ICandleIndicatorParser>();
            foreach (var dispatcher in dispatchers) {
                if (!pending.Any()) {
                    break;
                }
                var requestParameters = dispatcher.GetRequestParameters(pending);
                if (requestParameters.Any()) {
                    var task = dispatcher.GetDataAsync(dataCenter, requestParameters);
                    tasks.Add(task);
                    parsers[task] = dispatcher.ParserOperation;
                }
            }
            await Task.WhenAll(tasks).ConfigureAwait(false);
            // This follows the same rule as the candle path. The tasks are complete, so the result
            // reads and ref updates finish before replyData is returned.
            tasks.ForEach(task => {
                var messages = task.Result;
                foreach (var message in messages) {
                    message.ForEach(response => {
                        parsers[task]?.Parse(response, ref replyData);
                    });
                }
            });
            return replyData;
        }
        /// <summary>
        /// 获取分时K线指标数据
        /// </summary>
        internal async static Task<ICandleIndicatorReplyData> GetCandleIndicatorAsync(this DataCenter dataCenter, ICandleIndicatorQuoteParameters parameters) {
            // Selects the dispatchers registered under the intraday indicator guid.
            return await GetCandleIndicatorAsync(dataCenter, ApiGuids.IntradyCandleIndicator, parameters);
        }
        /// <summary>
        /// 推送行情数据
        /// </summary>
        private static IPushWrapper<IQuoteSubscribeData> SubscribeCandles(this DataCenter dataCenter, Guid apiGuid, ICandleQuoteParameters parameters) {
            // Nothing is awaited here. Each accepting dispatcher returns its push jobs directly,
            // and all of them go into one PushWrapper, which holds no jobs if no dispatcher
            // accepts.
            List<DataPushJob> jobs = new List<DataPushJob>();
            var dispatchers = DataCenterService.GetDispatcher<ICandleSubscribeDispatcher>(apiGuid, true);
            var pending = new List<ICandleQuoteParameters> { parameters };
            foreach (var dispatcher in dispatchers) {
                if (!pending.Any()) {
                    break;
                }
                var requestParameters = dispatcher.GetRequestParameters(pending);
                if (requestParameters.Any()) {
                    jobs.AddRange(dispatcher.DoSubScribe(dataCenter, requestParameters));
                }
            }
            return new PushWrapper<IQuoteSubscribeData>(jobs);
        }
        /// <summary>
        /// 推送分时k线数据
        /// </summary>
        internal static IPushWrapper<IQuoteSubscribeData> SubscribeCandles(this DataCenter dataCenter, ICandleQuoteParameters parameters) {
            // Selects the dispatchers registered under the intraday candle subscription guid.
            return SubscribeCandles(dataCenter, ApiGuids.SubscribeIntradayCandle, parameters);
        }
    }
}
