/*
 * Extension methods on DataCenter that request or subscribe to intraday candles by offering one
 * parameter set to every dispatcher registered for an API Guid. On the request path, each
 * dispatcher keeps the parameters it can serve and sends its request. All requests run
 * concurrently, and each dispatcher's parser then folds every reply message into one shared
 * result. On the subscribe path, the push jobs from each matching dispatcher are collected into a
 * single PushWrapper.
 */
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Candle;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.Candle.Intraday;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Dispatcher;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Candle;

public static class CandleExtention
{
    #region Request Candle
    /// <summary>
    /// These dispatcher instances are created once when the class is initialised and are shared by
    /// every call.
    /// </summary>
    internal static List<IDataDispatcher> IntradayCandleRequestDispatchers { get; } = new List<IDataDispatcher>()
    {
        new IntradayCandleV4Dispatcher(),
    };

    /// <summary>
    /// Fetches the dispatchers for uId and starts a request for each one that returns parameters.
    /// It waits for all of them, then parses their replies in dispatcher order into a single result
    /// passed by ref.
    /// </summary>
    private static async Task<ICandleReplyData> HandleRequestCandleAsync(this DataCenter dataCenter, Guid uId, ICandleQuoteParameters requestData)
    {
        // Parsers get this by ref and may create or fill it, so it stays null when no dispatcher
        // takes the parameters.
        ICandleReplyData result = null;
        var dispatchers = DataCenterService.GetDispatcher<ICandleRequestDispatcher>(uId, true);

        var models = new List<ICandleQuoteParameters>
        {
            requestData
        };

        var requestTasks = new List<Task<IList<IResponseMessage>>>();
        // Links each task to the parser of the dispatcher that started it, so every reply is
        // parsed in that dispatcher's format after WhenAll.
        var parserOperations = new Dictionary<Task<IList<IResponseMessage>>, ICandleParser>();
        foreach (var dispatcher in dispatchers)
        {
            if (!models.Any())
            {
                break;
            }
            var parameters = dispatcher.GetRequestParameters(models);
            // A dispatcher that supports none of the request gets no task and no parser entry.
            if (parameters.Any())
            {
                var requestTask = dispatcher.GetDataAsync(dataCenter, parameters);
                requestTasks.Add(requestTask);
                parserOperations[requestTask] = dispatcher.ParserOperation;
            }
        }
        // If any request faults, awaiting WhenAll rethrows here and no reply is parsed.
        await Task.WhenAll(requestTasks).ConfigureAwait(false);
        // Every task already completed above, so reading each result here does not block.
        requestTasks.ForEach(task =>
        {
            foreach (var messages in task.Result)
            {
                messages.ForEach(data =>
                {
                    // Every message from every task is parsed into the same result object. A null
                    // parser causes that task's messages to be dropped.
                    parserOperations[task]?.Parse(data, ref result);
                });
            }
        });
        return result;
    }
    internal static async Task<ICandleReplyData> RequestCandleDataAsync(this DataCenter dataCenter, ICandleQuoteParameters parameters)
    {
        return await dataCenter.HandleRequestCandleAsync(ApiGuids.IntradayCandle, parameters);
    }
    #endregion Request Candle

    #region Subscribe Candle

    internal static List<IDataDispatcher> IntradayCandleSubscribeDispatchers { get; } = new List<IDataDispatcher>()
    {
        new IntradayCandleV4SubscribeDispatcher(),
        new IntradayCandleV2SubscribeDispatcher(),
    };

    /// <summary>
    /// Runs synchronously, unlike the request path. Each dispatcher that returns parameters adds
    /// its push jobs. With no match, the wrapper holds an empty job list.
    /// </summary>
    private static IPushWrapper<IQuoteSubscribeData> SubscribeCandle(this DataCenter dataCenter, Guid uId, ICandleQuoteParameters subscribeData)
    {
        var dataPushJobs = new List<DataPushJob>();
        var dispatchers = DataCenterService.GetDispatcher<ICandleSubscribeDispatcher>(uId, true);
        var models = new List<ICandleQuoteParameters>()
        {
            subscribeData,
        };
        foreach (var dispatcher in dispatchers)
        {
            if (!models.Any())
            {
                break;
            }
            var parameters = dispatcher.GetRequestParameters(models);
            if (parameters.Any())
            {
                var pushJobs = dispatcher.DoSubScribe(dataCenter, parameters);
                dataPushJobs.AddRange(pushJobs);
            }
        }
        return new PushWrapper<IQuoteSubscribeData>(dataPushJobs);
    }

    internal static IPushWrapper<IQuoteSubscribeData> SubscribeIntradayCandle(this DataCenter dataCenter, ICandleQuoteParameters subscibeData)
        => dataCenter.SubscribeCandle(ApiGuids.SubscribeIntradayCandle, subscibeData);

    #endregion Subscribe Candle
}
