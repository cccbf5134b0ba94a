/*
 * Realtime quote requests and subscriptions are sent through dispatchers registered for an API id,
 * and the results are combined into one reply. GetGroupedRealtimeAsync splits the requested fields
 * by trade class and passes each group to the session handler found in quoteOpDic. Each handler
 * validates its parameters and calls SendRequestForRealtime, which lets dispatchers claim
 * parameters, runs their requests concurrently and parses every response into one shared reply.
 * After that, securities or fields still missing are filled from calculators or from DataPool.
 * Subscriptions follow the same claiming loop but gather push jobs into a wrapper instead of
 * awaiting results.
 */
using Api.Quotes.OrdersLevel;
using App.Dispatchers;
using App.Parsing;
using App.Text;
using Dispatching;
using Weldalio.Api.Quotes.Protocols.Api;
using Weldalio.Api.Quotes.Protocols.Api.Define;
using Weldalio.Api.Quotes.Protocols.Api.Request.Realtime;
using Weldalio.Api.Quotes.Protocols.Factory;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dispatcher;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Param;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Parser;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using RealtimeCalcFields;
using Snapshots;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Weldalio.Api.Quotes.Protocols.Realtime
{
    /// <summary>
    /// 实时行情数据扩展
    /// </summary>
    public static class RealtimeExtention
    {
        /// <summary>
        /// Session dispatcher lists, built once in the static constructor. Nothing in this class
        /// reads them except the internal getters, which hand every caller the same list instance.
        /// </summary>
        private static readonly List<IDataDispatcher> mintradayDisp;
        private static readonly List<IDataDispatcher> premarketDisp;
        private static readonly List<IDataDispatcher> aftmarketDisp;
        /// <summary>
        /// Maps a trade class to its session handler. A field whose class has no entry here is
        /// silently left out by GetGroupedRealtimeAsync.
        /// </summary>
        private static Dictionary<TradeClass, Func<DataCenter, IRealtimeQuoteParameters, Task<IRealtimeReplyData>>> quoteOpDic;
        private static readonly List<IDataDispatcher> gwDisp;

        internal static List<IDataDispatcher> GetIntradayDispatchers() => mintradayDisp;

        internal static List<IDataDispatcher> GetPostMarketDispatchers() => aftmarketDisp;

        internal static List<IDataDispatcher> GetPreMarketDispatchers() => premarketDisp;

        internal static List<IDataDispatcher> GetSubscribeDispatchers() => gwDisp;

        static RealtimeExtention()
        {
            // Each getter returns this exact instance, so a change made through one caller is seen
            // by every other caller.
            mintradayDisp = new List<IDataDispatcher>
            {
                new RealtimeRequestDispatcher(),
                new global::App.Dispatchers.RealtimeQuoteDispatcher(),
                new IntradayRealtimeDispatcher(),
                new RealtimeV4Dispatcher(),
                new RealtimeDataApiDispatcher(),
                new RealtimeIndustryDispatcher(),
                new global::App.Parsing.RealtimeQuoteDispatcher(),
                new RealtimeV2Dispatcher(),
                new RealtimeV1Dispatcher(),
                new global::App.Parsing.RealtimeQuoteV1Dispatcher()
            };

            premarketDisp = new List<IDataDispatcher>
            {
                new RealtimeRequestDispatcher(),
                new RealtimeQuoteSubscriber(),
                new PreMarketRealtimeDispatcher()
            };

            aftmarketDisp = new List<IDataDispatcher>
            {
                 new RealtimeRequestDispatcher(),
                 new RealtimeQuoteStreamDispatcher(),
                 new PostMarketRealtimeDispatcher()
            };

            // Only these three trade classes can be requested through the grouped path.
            quoteOpDic = new Dictionary<TradeClass, Func<DataCenter, IRealtimeQuoteParameters, Task<IRealtimeReplyData>>>
            {
                {TradeClass.Mintraday, GetIntradayRealtimeAsync},
                { TradeClass.AM, GetPreMarketRealtimeAsync},
                { TradeClass.PM, GetPostMarketRealtimeAsync }
            };

            gwDisp = new List<IDataDispatcher>
            {
                new RealtimeSubscribeV4Dispatcher(),
                new RealtimeSubscribeV2Dispatcher(),
                new RealtimeSubscribeDispatcher(),
                new RealtimeQuoteDispatcherV2(),
                new global::Dispatching.RealtimeQuoteDispatcherV1()
            };
        }

        /// <summary>
        /// Throws when param is null or when Securities or Fields is null or empty, because a null
        /// collection makes "?.Any() != true" true. Callers pass an explicit string instead of
        /// relying on the caller-name default.
        /// </summary>
        private static void CheckParamWhenRequstion(IRealtimeQuoteParameters param, [System.Runtime.CompilerServices.CallerMemberName] string callerName = "")
        {
            if (param == null || param.Securities?.Any() != true || param.Fields?.Any() != true)
            {
                throw new ArgumentException(callerName + StringTable.Text11());
            }
        }

        /// <summary>
        /// 获取指定交易时段的行情数据
        /// </summary>
        private static async Task<global::Api.Quotes.OrdersLevel.RealtimeReplyData> SendRequestForRealtime(this DataCenter center, Guid apiId, IRealtimeQuoteParameters param)
        {
            // Every parser writes into this one reply object, so results from all dispatchers end
            // up in the same Data map.
            var r = new global::Api.Quotes.OrdersLevel.RealtimeReplyData
            {
                RequestModel = param
            };


            var dispatchers = DataCenterService.GetDispatcher<IRealtimeRequestDispatcher>(apiId, true);
            // The same list is offered to every dispatcher in turn. If it has become empty, no
            // later dispatcher is asked.
            var currentParam = new List<IRealtimeQuoteParameters> { param };
            var executing = new List<Task<IList<IResponseMessage>>>();

            // Keys are the task objects themselves, so after WhenAll each result can be parsed by
            // the dispatcher that produced it.
            var dispatcherResponseDic = new Dictionary<Task<IList<IResponseMessage>>, IRealtimeParser>();

            foreach (var dispatcher in dispatchers)
            {
                if (!currentParam.Any())
                {
                    break;
                }

                // An empty result means this dispatcher handles none of the parameters and sends
                // no request.
                var first = dispatcher.GetRequestParameters(currentParam);
                if (first.Any())
                {
                    var request = dispatcher.GetDataAsync(center, first);
                    executing.Add(request);

                    dispatcherResponseDic[request] = dispatcher.ParserOperation;
                }
            }


            // If any request faults, the exception surfaces here and none of the responses are
            // parsed.
            await Task.WhenAll(executing).ConfigureAwait(false);

            // Every task in executing has already finished at this point, so reading each result
            // inside the lambda does not block. Each message is parsed into the shared reply r by
            // the parser of the dispatcher that produced that task.
            executing.ForEach(k =>
            {
                foreach (var message in k.Result)
                {
                    // A null parser for a task skips that task's messages without error.
                    message.ForEach(p => dispatcherResponseDic[k]?.Parse(p, r));
                }
            });

            // Filling runs only when at least one request was sent. Otherwise the reply carries
            // only RequestModel.
            if (executing.Any())
            {
                TrySetPreMarketFields(param, r);
            }

            return r;
        }

        /// <summary>
        /// 设置获取不到的盘前字段值
        /// </summary>
        private static void TrySetPreMarketFields(IRealtimeQuoteParameters param, IRealtimeReplyData replyData)
        {
            // A null reply or one flagged IsBad is left untouched.
            if (replyData != null && !replyData.IsBad)
            {
                foreach (var code in param.Securities)
                {
                    // A security missing from the reply gets a calculated row only if at least one
                    // requested field is calculable; otherwise it stays absent.
                    if (!replyData.Data.ContainsKey(code))
                    {
                        var supple = TryCalcPremarketFields(param, replyData, code);
                        if (supple != null)
                        {
                            replyData.Data[code] = supple;
                        }
                    }
                    else if (replyData.Data[code] != null)
                    {
                        var data = replyData.Data[code];
                        // Example: fields {A, B, C} were requested and data holds only A, so B and
                        // C are read from DataPool. A null entry in Data is skipped entirely.
                        var fields = param.Fields.Except(data.Keys);
                        if (fields == null || !fields.Any())
                        {
                            continue; 
                        }
                        foreach (var field in fields)
                        {
                            if (!data.TryGetValue(field, out _))
                            {
                                data[field] = DataPool.GetValue(code, field);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 尝试补充计算盘前数据
        /// </summary>
        private static Dictionary<QuoteField, object> TryCalcPremarketFields(IRealtimeQuoteParameters param, IRealtimeReplyData replyData, Security code)
        {
            // The row starts with full_code so it identifies its security even when it holds only
            // calculated values.
            var tmp = new Dictionary<QuoteField, object> { [QuoteFields.full_code] = code };
            var change = false;
            foreach (var field in param.Fields)
            {
                // Fields without a calculator are left out of the row rather than set to null.
                if (CalculatorCenter.IsCalclatorId(field))
                {
                    tmp[field] = CalculatorCenter.Calc(field, code);
                    change = true;
                }
            }

            if (change)
            {
                // The calculated values are also stored in DataPool, so later reads of this
                // security can see them.
                DataPool.MergeDataTable(code, tmp, false);
            }

            // Returns null when no field was calculable, even though tmp already holds full_code.
            return change ? tmp : null;
        }

        /// <summary>
        /// 本函数会分发指令到各个服务，收集结果后返回
        /// </summary>
        internal static async Task<IRealtimeReplyData> GetGroupedRealtimeAsync(this DataCenter center, IRealtimeQuoteParameters param)
        {

            CheckParamWhenRequstion(param, StringTable.GetString753());

            var tasks = new List<Task<IRealtimeReplyData>>();

            // Example: two intraday fields and one AM field give two groups, each sent to its own
            // session handler.
            var groups = param.Fields.GroupBy(k => k.FieldTradeClass);

            // With a single group, the original param goes straight to its handler and that reply
            // is returned as is, skipping the IRealtimeCalculator step. If that one group's class
            // is not in quoteOpDic, no task is added and the method returns null.
            var singleGroup = groups.Count() == 1;

            foreach (var group in groups)
            {
                if (quoteOpDic.TryGetValue(group.Key, out var func))
                {
                    if (singleGroup)
                    {
                        var r = await func(center, param);
                        return r;
                    }
                    else
                    {
                        // Each group request keeps every security but carries only that group's
                        // fields.
                        var tmpParam = ParamFactory.Realtime.Create(param.Securities, group.ToList());
                        var task = func(center, tmpParam);
                        tasks.Add(task);
                    }
                }
            }
            await Task.WhenAll(tasks).ConfigureAwait(false);
            // The first reply becomes the sum and the later ones are merged into it, so the first
            // task's reply object is itself modified.
            IRealtimeReplyData sum = null;

            foreach (var task in tasks)
            {
                var result = task.Result;
                if (sum == null)
                {
                    sum = result;
                }
                else
                {
                    sum.Merge(result.Data);
                }
            }

            // sum stays null when no group matched a handler, and then the calculator is not run.
            if (sum != null)
            {
                var calc = DataCenterService.Current.Resolve<IRealtimeCalculator>();
                calc.Do(param, sum);
            }

            return sum;
        }

        /// <summary>
        /// 盘中行情
        /// </summary>
        internal static async Task<IRealtimeReplyData> GetIntradayRealtimeAsync(this DataCenter center, IRealtimeQuoteParameters param)
        {
            // Validation repeats here, so a direct call outside the grouped path fails in the same
            // way.
            CheckParamWhenRequstion(param, StringTable.GetString750());

            return await center.SendRequestForRealtime(ApiGuids.IntradayRealtime, param);
        }

        /// <summary>
        /// 盘前行情
        /// </summary>
        internal static async Task<IRealtimeReplyData> GetPreMarketRealtimeAsync(this DataCenter center, IRealtimeQuoteParameters param)
        {
            // Uses the pre-market API id, so only dispatchers registered for that session are
            // asked.
            CheckParamWhenRequstion(param, StringTable.GetString752());

            return await center.SendRequestForRealtime(ApiGuids.PreMarketRealtime, param);
        }

        /// <summary>
        /// 盘后行情
        /// </summary>
        internal static async Task<IRealtimeReplyData> GetPostMarketRealtimeAsync(this DataCenter center, IRealtimeQuoteParameters param)
        {
            // Uses the post-market API id, so only dispatchers registered for that session are
            // asked.
            CheckParamWhenRequstion(param, StringTable.GetString751());

            return await center.SendRequestForRealtime(ApiGuids.PostMarkeRealtimet, param);
        }

        /// <summary>
        /// 实时行情订阅功能
        /// </summary>
        private static IPushWrapper<IRealtimeSubScribeData> SubScribeQuotes(this DataCenter center, Guid apiId, IRealtimeQuoteParameters param)
        {
            // Push jobs are collected from each dispatcher that claims parameters. They are not
            // awaited here.
            var tasks = new List<DataPushJob>();

            var dispatchers = DataCenterService.GetDispatcher<IRealtimeSubscribeDispatcher>(apiId, true);
            var currentParam = new List<IRealtimeQuoteParameters> { param };
            foreach (var dispatcher in dispatchers)
            {
                if (!currentParam.Any())
                {
                    break;
                }

                var requestParam = dispatcher.GetRequestParameters(currentParam);
                if (requestParam.Any())
                {
                    // A dispatcher may contribute several jobs, and all of them go into one
                    // wrapper.
                    tasks.AddRange(dispatcher.DoSubScribe(center, requestParam));
                }
            }

            // The wrapper holds jobs from every claiming dispatcher. If none claimed anything, it
            // holds an empty list.
            return new PushWrapper<IRealtimeSubScribeData>(tasks);
        }

        /// <summary>
        /// 实时行情订阅
        /// </summary>
        internal static IPushWrapper<IRealtimeSubScribeData> SubscribeRealtime(this DataCenter center, IRealtimeQuoteParameters param)
        {
            // Realtime subscriptions always use this fixed API id when looking up dispatchers.
            var apiId = ApiGuids.SubscribeRealtime;

            return center.SubScribeQuotes(apiId, param);
        }
    }
}
