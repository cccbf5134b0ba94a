/*
 * Implements IDataAccessor as a routing layer that sends each market-data call to one of two
 * backends and adds no logic of its own. Quote requests and subscriptions (candles, code status,
 * realtime snapshots, sort, tick, trend, call auction, option blocks, order levels) are forwarded
 * unchanged to whatever DataCenter.Current returns at call time, and their replies come back
 * as-is. Board, news, finance, key-reminder, volume-profile, trade-date and Telsatix queries go
 * instead to a provider held by the injected IDataProviders. If that provider is null, the method
 * returns a Result whose InvokeCode is ResultCode.InvalidProvider; otherwise it wraps the
 * provider's response in Result.Value. The TradeClass overloads for tick and trend pick the
 * pre-market, intraday or post-market method and fall back to intraday, while security search and
 * history snapshots are delegated to helpers outside both backends.
 */
using Weldalio.Api.Quotes.Protocols.Api.Request.HistorySnapshot;
using Weldalio.Api.Quotes.Protocols.Api.Request.SearchSecurities;
using Weldalio.Api.Quotes.Protocols.Candle;
using Weldalio.Api.Quotes.Protocols.CodeStatus;
using Weldalio.Api.Quotes.Protocols.DataAccess;
using Weldalio.Api.Quotes.Protocols.Dto;
using Weldalio.Api.Quotes.Protocols.OrdersLevel;
using Weldalio.Api.Quotes.Protocols.Realtime;
using Weldalio.Api.Quotes.Protocols.Sort;
using Weldalio.Api.Quotes.Protocols.Tick;
using Weldalio.Api.Quotes.Protocols.Trend;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.DataAccess.Context;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using Weldalio.Core.Interfaces.Interface;
using Weldalio.Core.Interfaces.Interface.DataAccess;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Interfaces.Reponse;
using System.Collections.Generic;
using System.Threading.Tasks;
using SearchSecuritiesExtention = Weldalio.Api.Quotes.Protocols.Api.Request.SearchSecurities.SearchSecuritiesExtention;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    #region WeldalioDataAccessor 类型

    /// <summary>
    /// 标准数据访问实现。
    /// </summary>
    internal class WeldalioDataAccessor : IDataAccessor
    {
        #region 构造函数

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="parameterFactory"></param>
        /// <param name="providers"></param>
        public WeldalioDataAccessor(IDataParameterFactory parameterFactory, IDataProviders providers)
        {
            // Both dependencies are stored without a null check. If providers is null,
            // construction still succeeds, and the first provider-backed query throws a
            // NullReferenceException when it reads a provider from DataProviders.
            ParameterFactory = parameterFactory;
            // No provider is cached here: each provider-backed query reads its provider from
            // DataProviders at call time, so the null checks below see the provider as it is when
            // the query runs.
            DataProviders = providers;
        }

        #endregion
        #region 行情数据接口

        /// <summary>
        /// 请求K线。
        /// </summary>
        /// <param name="parameters">K线参数。</param>
        /// <returns>通过 Task.InvokeCode 了解调用状态。</returns>
        public async Task<ICandleReplyData> RequestCandleDataAsync(ICandleQuoteParameters parameters)
        {
            // DataCenter.Current is evaluated on every call, so the request goes to whichever
            // instance it returns at that moment. The reply, including its InvokeCode status, is
            // returned untouched, and an exception from the awaited task propagates to the caller
            // because nothing here catches it.
            return await DataCenter.Current.RequestCandleDataAsync(parameters);
        }

        /// <summary>
        /// 请求K线指标。
        /// </summary>
        /// <param name="parameters">K线指标参数。</param>
        /// <returns>通过 Task.InvokeCode 了解调用状态。</returns>
        public async Task<ICandleIndicatorReplyData> RequestCandleIndicatorDataAsync(ICandleIndicatorQuoteParameters parameters)
        {
            // Indicator requests take the same path as plain candles, and this wrapper does not
            // validate parameters before handing them on.
            return await DataCenter.Current.RequestCandleIndicatorDataAsync(parameters);
        }
        /// <summary>
        /// 订阅盘中K线。
        /// </summary>
        /// <param name="subscibeData">订阅参数。</param>
        /// <returns>通过 SubscribeId 唯一标示一次订阅，通过 SubscribeResult 了解订阅状态。</returns>
        public IPushWrapper<IQuoteSubscribeData> SubscribeIntradayCandle(ICandleQuoteParameters subscibeData)
        {
            // Subscriptions return synchronously with the push wrapper that DataCenter.Current
            // creates. This class keeps no reference to it, so the returned wrapper is the
            // caller's only handle on the subscription from here.
            return DataCenter.Current.SubscribeIntradayCandle(subscibeData);
        }
        /// <summary>
        /// 请求代码状态变化
        /// </summary>
        /// <param name="parameters">代码参数。</param>
        /// <returns>通过 Task.InvokeCode 了解调用状态。</returns>
        public async Task<ICodeStatusReplyData> RequestCodeStatusDataAsync(ICodeParameters parameters)
        {
            // A one-shot request for the current status. It takes the same ICodeParameters type as
            // SubscribeCodeStatus below, so one parameter object can serve both the initial read
            // and the live subscription.
            return await DataCenter.Current.RequestCodeStatusDataAsync(parameters);
        }
        /// <summary>
        /// 订阅代码状态变化
        /// </summary>
        /// <param name="parameter">订阅参数。</param>
        /// <returns>通过 SubscribeId 唯一标示一次订阅，通过 SubscribeResult 了解订阅状态。</returns>
        public IPushWrapper<ICodeStatusSubscribeData> SubscribeCodeStatus(ICodeParameters parameter)
        {
            // Nothing about the subscription is recorded in this class; repeated calls with the
            // same parameter are each forwarded as separate subscriptions.
            return DataCenter.Current.SubscribeCodeStatus(parameter);
        }

        /// <summary>
        /// 订阅实时行情。
        /// </summary>
        /// <param name="parameter">订阅参数。</param>
        /// <returns>通过 SubscribeId 唯一标示一次订阅，通过 SubscribeResult 了解订阅状态。</returns>
        public IPushWrapper<IRealtimeSubScribeData> SubscribeRealtime(IRealtimeQuoteParameters parameter)
        {
            // Realtime pushes use IRealtimeSubScribeData, a different payload type from the
            // IQuoteSubscribeData shared by the candle, tick and trend subscriptions.
            return DataCenter.Current.SubscribeRealtime(parameter);
        }

        /// <summary>
        /// 请求最新行情的快照。
        /// </summary>
        /// <param name="requestParameter"> 最新行情参数包括证券代码，需要返回的数据。</param>
        /// <returns>通过 Task.InvokeCode 了解调用状态。</returns>
        public async Task<IRealtimeReplyData?> RequestRealtimeDataAsync(IRealtimeQuoteParameters requestParameter)
        {
            // The reply type is declared nullable, so callers need to handle a null result as well
            // as checking InvokeCode on a non-null reply.
            return await DataCenter.Current.RequestRealtimeDataAsync(requestParameter);
        }

        /// <summary>
        /// 请求最新行情的快照。
        /// </summary>
        /// <param name="requestParameter"> 最新行情参数包括证券代码，需要返回的数据。</param>
        /// <returns>通过 Task.InvokeCode 了解调用状态。</returns>
        public async Task<IRealtimeReplyData?> RequestPostMarketRealtimeDataAsync(IRealtimeQuoteParameters requestParameter)
        {
            // The post-market, pre-market and intraday snapshot methods share parameter and reply
            // types. The session is chosen only by which DataCenter method is called, not by any
            // field on requestParameter.
            return await DataCenter.Current.RequestPostMarketRealtimeDataAsync(requestParameter);
        }
        /// <summary>
        /// 请求最新行情的快照。
        /// </summary>
        /// <param name="requestParameter"> 最新行情参数包括证券代码，需要返回的数据。</param>
        /// <returns>通过 Task.InvokeCode 了解调用状态。</returns>
        public async Task<IRealtimeReplyData?> RequestPreMarketRealtimeDataAsync(IRealtimeQuoteParameters requestParameter)
        {
            // Pre-market variant of the same forwarding pattern; the reply may also be null.
            return await DataCenter.Current.RequestPreMarketRealtimeDataAsync(requestParameter);
        }

        /// <summary>
        /// 请求最新行情的快照。
        /// </summary>
        /// <param name="requestParameter"> 最新行情参数包括证券代码，需要返回的数据。</param>
        /// <returns>通过 Task.InvokeCode 了解调用状态。</returns>
        public async Task<IRealtimeReplyData?> RequestIntradayRealtimeDataAsync(IRealtimeQuoteParameters requestParameter)
        {
            // Realtime snapshots have no TradeClass router like the tick and trend methods, so
            // callers choose among these session-specific methods themselves.
            return await DataCenter.Current.RequestIntradayRealtimeDataAsync(requestParameter);
        }

        /// <summary>
        /// 请求按照种类进行排序的行情。
        /// </summary>
        /// <param name="parameters">指定排序行情参数包括排序方式，降序或升序，需要返回的数据。</param>
        /// <returns>通过 Task.InvokeCode 了解调用状态。</returns>
        public async Task<ISortMarketReplyData?> RequestSortDataAsync(ISortQuoteParmeters parameters)
        {
            // Sort key, ascending or descending order and the returned fields all travel inside
            // parameters; this method does not inspect them.
            return await DataCenter.Current.RequestSortDataAsync(parameters);
        }
        /// <summary>
        /// 请求盘中逐笔成交数据。
        /// </summary>
        /// <param name="requestParameter">指定的交易代码。</param>
        /// <returns>通过 Task.InvokeCode 了解调用状态。</returns>
        public async Task<ITickMarketReplyData?> RequestIntradayTickDataAsync(ITickQuoteParameter requestParameter)
        {
            // Intraday tick request. RequestTickDataAsync also lands here for TradeClass.Intraday
            // and for any value it does not name.
            return await DataCenter.Current.RequestIntradayTickDataAsync(requestParameter);
        }

        /// <summary>
        /// 请求盘前逐笔成交数据。
        /// </summary>
        /// <param name="parameters">指定的交易代码和时间范围。</param>
        /// <returns>通过 Task.InvokeCode 了解调用状态。</returns>
        public async Task<ITickMarketReplyData?> RequestPreMarketTickDataAsync(ITickQuoteParameter parameters)
        {
            // Pre-market tick request, reached from RequestTickDataAsync for
            // TradeClass.BeforeMarket.
            return await DataCenter.Current.RequestPreMarketTickDataAsync(parameters);
        }

        /// <summary>
        /// 请求盘后逐笔成交数据。
        /// </summary>
        /// <param name="parameters">指定的交易代码和时间范围。</param>
        /// <returns>通过 Task.InvokeCode 了解调用状态。</returns>
        public async Task<ITickMarketReplyData?> RequestPostMarketTickDataAsync(ITickQuoteParameter parameters)
        {
            // Post-market tick request, reached from RequestTickDataAsync for
            // TradeClass.AfterMarket.
            return await DataCenter.Current.RequestPostMarketTickDataAsync(parameters);
        }

        /// <summary>
        /// 订阅盘中逐笔成交数据。
        /// </summary>
        /// <param name="parameters">指定的交易代码。</param>
        /// <returns>通过 SubscribeId 唯一标示一次订阅，通过 SubscribeResult 了解订阅状态。</returns>
        public IPushWrapper<IQuoteSubscribeData> SubscribeIntradayTick(ITickQuoteParameter parameters)
        {
            // Intraday tick subscription, also the fallback target of SubscribeTick.
            return DataCenter.Current.SubscribeIntradayTick(parameters);
        }

        /// <summary>
        /// 订阅盘前逐笔成交数据。
        /// </summary>
        /// <param name="parameters">指定的交易代码。</param>
        /// <returns>通过 SubscribeId 唯一标示一次订阅，通过 SubscribeResult 了解订阅状态。</returns>
        public IPushWrapper<IQuoteSubscribeData> SubscribePreMarketTick(ITickQuoteParameter parameters)
        {
            // Pre-market tick subscription, chosen by SubscribeTick for TradeClass.BeforeMarket.
            return DataCenter.Current.SubscribePreMarketTick(parameters);
        }

        /// <summary>
        /// 请求逐笔成交数据。
        /// </summary>
        /// <param name="parameters">指定的交易代码。</param>
        /// <param name="tradeClass">交易时间区分。</param>
        /// <returns>通过 InvokeCode 了解调用状态。</returns>
        public async Task<ITickMarketReplyData?> RequestTickDataAsync(ITickQuoteParameter parameters, TradeClass tradeClass)
        {
            // Example: TradeClass.AfterMarket routes to RequestPostMarketTickDataAsync, while any
            // value not named in the arms, such as an integer cast to TradeClass, falls through to
            // the intraday request. ConfigureAwait(false) lets each continuation resume without
            // returning to the caller's synchronization context.
            return tradeClass switch
            {
                TradeClass.BeforeMarket => await RequestPreMarketTickDataAsync(parameters).ConfigureAwait(false),
                TradeClass.Intraday => await RequestIntradayTickDataAsync(parameters).ConfigureAwait(false),
                TradeClass.AfterMarket => await RequestPostMarketTickDataAsync(parameters).ConfigureAwait(false),
                _ => await RequestIntradayTickDataAsync(parameters).ConfigureAwait(false),
            };
        }

        /// <summary>
        /// 订阅逐笔成交数据。
        /// </summary>
        /// <param name="parameters">指定的交易代码和交易时间区分。</param>
        /// <param name="tradeClass">交易时间区分。</param>
        /// <returns>通过 SubscribeId 唯一标示一次订阅，通过 SubscribeResult 了解订阅状态。</returns>
        public IPushWrapper<IQuoteSubscribeData> SubscribeTick(ITickQuoteParameter parameters, TradeClass tradeClass)
        {
            // Mirrors RequestTickDataAsync but hands back the subscription wrapper synchronously.
            // For example, TradeClass.BeforeMarket gives SubscribePreMarketTick, and unnamed
            // values fall back to SubscribeIntradayTick.
            return tradeClass switch
            {
                TradeClass.BeforeMarket => SubscribePreMarketTick(parameters),
                TradeClass.Intraday => SubscribeIntradayTick(parameters),
                TradeClass.AfterMarket => SubscribePostMarketTick(parameters),
                _ => SubscribeIntradayTick(parameters),
            };
        }
        /// <summary>
        /// 订阅盘后逐笔成交数据。
        /// </summary>
        /// <param name="parameters">指定的交易代码。</param>
        /// <returns>通过 SubscribeId 唯一标示一次订阅，通过 SubscribeResult 了解订阅状态。</returns>
        public IPushWrapper<IQuoteSubscribeData> SubscribePostMarketTick(ITickQuoteParameter parameters)
        {
            // Post-market tick subscription, chosen by SubscribeTick for TradeClass.AfterMarket.
            return DataCenter.Current.SubscribePostMarketTick(parameters);
        }

        /// <summary>
        /// 请求盘中成交数据。
        /// </summary>
        /// <param name="parameters">指定的交易代码。</param>
        /// <returns>通过 Task.InvokeCode 了解调用状态。</returns>
        public async Task<ITrendReplyData?> RequestIntradayTrendDataAsync(ITrendQuotePamameters parameters)
        {
            // Intraday trend request, also the default and fallback target of
            // RequestTrendDataAsync.
            return await DataCenter.Current.RequestIntradayTrendDataAsync(parameters);
        }
        /// <summary>
        /// 请求盘前成交数据。
        /// </summary>
        /// <param name="parameters">指定的交易代码。</param>
        /// <returns>通过 InvokeCode 了解调用状态。</returns>
        public async Task<ITrendReplyData?> RequestPreMarketTrendDataAsync(ITrendQuotePamameters parameters)
        {
            // Pre-market trend request, chosen by RequestTrendDataAsync for
            // TradeClass.BeforeMarket.
            return await DataCenter.Current.RequestPreMarketTrendDataAsync(parameters);
        }
        /// <summary>
        /// 请求盘后成交数据。
        /// </summary>
        /// <param name="parameters">指定的交易代码。</param>
        /// <returns>通过 InvokeCode 了解调用状态。</returns>
        public async Task<ITrendReplyData?> RequestPostMarketTrendDataAsync(ITrendQuotePamameters parameters)
        {
            // Post-market trend request, chosen by RequestTrendDataAsync for
            // TradeClass.AfterMarket.
            return await DataCenter.Current.RequestPostMarketTrendDataAsync(parameters);
        }

        /// <summary>
        /// 请求分时集合竞价。
        /// </summary>
        /// <param name="parameters">指定的交易代码和日期范围。</param>
        /// <returns>通过获取的 InvokeCode 可以获取调用状态。</returns>
        public async Task<ICallAuctionReplyData?> RequestCallAuctionDataAsync(ICallAuctionParameters parameters)
        {
            // Call-auction requests have no session variants and are forwarded directly; the code
            // and date range are read only by the DataCenter side.
            return await DataCenter.Current.RequestCallAuctionDataAsync(parameters);
        }

        /// <summary>
        /// 订阅盘中成交数据。
        /// </summary>
        /// <param name="parameters">指定的交易代码。</param>
        /// <returns>通过 SubscribeId 可以取消这个订阅。</returns>
        public IPushWrapper<IQuoteSubscribeData> SubscribeIntradayTrend(ITrendQuotePamameters parameters)
        {
            // Intraday trend subscription, also the fallback target of SubscribeTrend.
            return DataCenter.Current.SubscribeIntradayTrend(parameters);
        }

        /// <summary>
        /// 订阅盘前成交数据。
        /// </summary>
        /// <param name="parameters">指定的交易代码。</param>
        /// <returns>通过 SubscribeId 可以取消这个订阅。</returns>
        public IPushWrapper<IQuoteSubscribeData> SubscribePreMarketTrend(ITrendQuotePamameters parameters)
        {
            // Pre-market trend subscription, chosen by SubscribeTrend for TradeClass.BeforeMarket.
            return DataCenter.Current.SubscribePreMarketTrend(parameters);
        }

        /// <summary>
        /// 订阅盘后成交数据。
        /// </summary>
        /// <param name="parameters">指定的交易代码。</param>
        /// <returns>通过 SubscribeId 可以取消这个订阅。</returns>
        public IPushWrapper<IQuoteSubscribeData> SubscribePostMarketTrend(ITrendQuotePamameters parameters)
        {
            // Post-market trend subscription, chosen by SubscribeTrend for TradeClass.AfterMarket.
            return DataCenter.Current.SubscribePostMarketTrend(parameters);
        }

        /// <summary>
        /// 订阅分时成交数据。
        /// </summary>
        /// <param name="parameters">指定的交易代码和交易时间区分。</param>
        /// <param name="tradeClass">交易时间区分。</param>
        /// <returns>通过 SubscribeId 可以取消这个订阅。</returns>
        public IPushWrapper<IQuoteSubscribeData> SubscribeTrend(ITrendQuotePamameters parameters, TradeClass tradeClass)
        {
            // Same routing table as SubscribeTick, applied to the trend subscriptions. A value
            // outside the three named sessions subscribes to intraday trend data instead of
            // failing.
            return tradeClass switch
            {
                TradeClass.BeforeMarket => SubscribePreMarketTrend(parameters),
                TradeClass.Intraday => SubscribeIntradayTrend(parameters),
                TradeClass.AfterMarket => SubscribePostMarketTrend(parameters),
                _ => SubscribeIntradayTrend(parameters),
            };
        }

        /// <summary>
        /// 请求分时成交数据。
        /// </summary>
        /// <param name="parameters">指定的交易代码。</param>
        /// <param name="tradeClass">交易时间区分。</param>
        /// <returns>通过获取的 InvokeCode 可以获取调用状态。</returns>
        public async Task<ITrendReplyData?> RequestTrendDataAsync(ITrendQuotePamameters parameters, TradeClass tradeClass = TradeClass.Intraday)
        {
            // Because tradeClass defaults to Intraday, a call with only parameters reaches the
            // same method as the fallback arm. Unlike the tick router, these awaits omit
            // ConfigureAwait(false), so their continuations resume on the captured context when
            // one exists.
            return tradeClass switch
            {
                TradeClass.BeforeMarket => await RequestPreMarketTrendDataAsync(parameters),
                TradeClass.Intraday => await RequestIntradayTrendDataAsync(parameters),
                TradeClass.AfterMarket => await RequestPostMarketTrendDataAsync(parameters),
                // 第一版默认时间范围都是盘中
                _ => await RequestIntradayTrendDataAsync(parameters)
            };
        }
        #endregion
        #region 期权数据接口

        /// <summary>
        /// 订阅期权
        /// </summary>
        /// <param name="parameters">订阅参数。</param>
        /// <returns>通过 SubscribeId 唯一标示一次订阅，通过 SubscribeResult 了解订阅状态。</returns>
        public IPushWrapper<IOptionPushData> SubscribeOptionBlock(IOptionBlockParameters parameters)
        {
            // Option pushes are typed as IOptionPushData. The wrapper is returned synchronously,
            // and nothing about it is stored here.
            return DataCenter.Current.SubscribeOptionBlock(parameters);
        }
        #endregion

        #region 盘面数据接口

        /// <summary>
        /// 请求快讯。
        /// </summary>
        /// <param name="parameters">快讯参数。</param>
        /// <returns>调用结果。</returns>
        public async Task<IResult<IQueryNewsFlashResponse>> QueryNewsFlashAsync(IQueryNewsFlashParameters parameters)
        {
            // Provider-backed queries check for a missing provider first, so a null provider
            // becomes a ResultCode.InvalidProvider result instead of a NullReferenceException.
            if (this.DataProviders.QueryNewsProvider is null)
            {
                // Only InvokeCode is set on this path; Value keeps its default.
                return new Result<IQueryNewsFlashResponse>
                {
                    InvokeCode = ResultCode.InvalidProvider
                };
            }
            else
            {
                // The provider was checked non-null above, so the provider call is made here.
                // InvokeCode is not assigned on this path and keeps whatever default Result gives
                // it, and the provider's response becomes Value.
                return new Result<IQueryNewsFlashResponse>()
                {
                    Value = await this.DataProviders.QueryNewsProvider?.QueryNewsFlash(parameters)!
                };
            }
        }

        /// <summary>
        /// 请求热力图。
        /// </summary>
        /// <param name="parameters">热力图。</param>
        /// <returns>调用结果。</returns>
        public async Task<IResult<IQueryHotDiagramResponse>> QueryPlateHotDiagramAsync(IQueryHotDiagramParameters parameters)
        {
            // Same guard pattern as QueryNewsFlashAsync, using QueryHotDiagramProvider.
            if (this.DataProviders.QueryHotDiagramProvider is null)
            {
                // Returned without calling any provider; Value keeps its default.
                return new Result<IQueryHotDiagramResponse>
                {
                    InvokeCode = ResultCode.InvalidProvider
                };
            }
            else
            {
                // Wraps the hot-diagram response in Value and leaves InvokeCode at Result's
                // default.
                return new Result<IQueryHotDiagramResponse>()
                {
                    Value = await this.DataProviders.QueryHotDiagramProvider?.QueryPlateHotDiagram(parameters)!
                };
            }
        }
        #endregion
        #region 打板数据接口

        /// <summary>
        /// 请求打板快照流。
        /// </summary>
        /// <param name="parameters">打板快照流查询条件</param>
        /// <returns>调用结果。</returns>
        public async Task<IResult<IQueryLimitUpperResponse>> QueryLimitUpperInfoAsync(IQueryLimitUpperParameters parameters)
        {
            // A missing QueryLimitUpperProvider short-circuits here, so the call below can
            // dereference the provider directly.
            if (this.DataProviders.QueryLimitUpperProvider is null)
            {
                // The early return means no provider call is made when the provider is absent.
                return new Result<IQueryLimitUpperResponse>
                {
                    InvokeCode = ResultCode.InvalidProvider
                };
            }

            // The provider is awaited before the Result is built, so an exception from the
            // provider propagates to the caller and no Result is returned.
            Result<IQueryLimitUpperResponse> result = new Result<IQueryLimitUpperResponse>
            {
                Value = await this.DataProviders.QueryLimitUpperProvider.QueryLimitUpperInfoAsync(parameters)
            };

            // Only Value is populated on success.
            return result;

        }
        #endregion

        #region 龙虎板数据接口

        /// <summary>
        /// 请求龙虎板快照流。
        /// </summary>
        /// <param name="parameters">龙虎板快照流查询条件</param>
        /// <returns>调用结果。</returns>
        public async Task<IResult<IQueryCloudMapResponse>> QueryCloudMapInfoAsync(IQueryCloudMapParameters parameters)
        {
            // A missing QueryCloudMapProvider yields InvalidProvider instead of an exception.
            if (this.DataProviders.QueryCloudMapProvider is null)
            {
                // Value keeps its default on this path.
                return new Result<IQueryCloudMapResponse>
                {
                    InvokeCode = ResultCode.InvalidProvider
                };
            }

            // The provider response is stored as Value; InvokeCode is not set here.
            Result<IQueryCloudMapResponse> result = new Result<IQueryCloudMapResponse>
            {
                Value = await this.DataProviders.QueryCloudMapProvider.QueryCloudMapInfoAsync(parameters)
            };

            // Returned as IResult, with the concrete Result type hidden from the caller.
            return result;

        }

        #endregion
        #region 阿斯达克财经数据

        /// <summary>
        /// 请求阿斯达克财经数据。
        /// </summary>
        /// <param name="parameters">查询条件。</param>
        /// <returns>调用结果。</returns>
        public async Task<IResult<IQueryNewsConfigResponse>> QueryNewsConfigAsync(IQueryNewsConfigParameters parameters)
        {
            // Reads QueryNewsProvider, the same provider QueryNewsFlashAsync uses, so one missing
            // provider makes both methods return InvalidProvider.
            if (this.DataProviders.QueryNewsProvider is null)
            {
                // Same InvalidProvider result shape as the other guarded queries.
                return new Result<IQueryNewsConfigResponse>
                {
                    InvokeCode = ResultCode.InvalidProvider
                };
            }

            // QueryNewsConfigAsync on the provider is awaited here; its exceptions propagate
            // unchanged.
            Result<IQueryNewsConfigResponse> result = new Result<IQueryNewsConfigResponse>
            {
                Value = await this.DataProviders.QueryNewsProvider.QueryNewsConfigAsync(parameters)
            };

            // Success is signalled only by the presence of Value, since InvokeCode is left at its
            // default.
            return result;
        }

        #endregion
        #region 扶摇接口

        /// <summary>
        /// 请求扶摇区间数据。
        /// </summary>
        /// <param name="parameters">查询参数。</param>
        /// <param name="requestUrl">URL。</param>
        /// <param name="headerParams">头参数。</param>
        /// <returns>调用结果。</returns>
        public async Task<IResult<ITelsatixIntervalDataResponse>> QueryTelsatixIntervalDataAsync(IQueryTelsatixIntervalParameters parameters, string? requestUrl = default, IDictionary<string, string>? headerParams = default)
        {
            // Both Telsatix queries depend on the same TelsatixDataProvider; when it is null, each
            // returns InvalidProvider without touching requestUrl or headerParams.
            if (this.DataProviders.TelsatixDataProvider is null)
            {
                // Value keeps its default when the provider is missing.
                return new Result<ITelsatixIntervalDataResponse>
                {
                    InvokeCode = ResultCode.InvalidProvider
                };
            }

            // requestUrl and headerParams are passed through unchanged, including when they are
            // left at their null defaults.
            Result<ITelsatixIntervalDataResponse> result = new Result<ITelsatixIntervalDataResponse>
            {
                Value = await this.DataProviders.TelsatixDataProvider.RequestTelsatixIntervalDataAsync(parameters, requestUrl, headerParams)
            };

            // Only Value is populated on the success path.
            return result;
        }

        /// <summary>
        /// 请求扶摇指定数据。
        /// </summary>
        /// <param name="parameters">查询参数。</param>
        /// <param name="requestUrl">URL。</param>
        /// <param name="headerParams">头参数。</param>
        /// <returns>调用结果。</returns>
        public async Task<IResult<ITelsatixSpecificDataResponse>> QueryTelsatixSpecificDataAsync(IQueryTelsatixSpecificParameters parameters, string? requestUrl = default, IDictionary<string, string>? headerParams = default)
        {
            // Same TelsatixDataProvider guard as the interval query.
            if (this.DataProviders.TelsatixDataProvider is null)
            {
                // No provider call is made on this path.
                return new Result<ITelsatixSpecificDataResponse>
                {
                    InvokeCode = ResultCode.InvalidProvider
                };
            }

            // Same pass-through of requestUrl and headerParams as the interval query; only the
            // provider method and response type differ.
            Result<ITelsatixSpecificDataResponse> result = new Result<ITelsatixSpecificDataResponse>
            {
                Value = await this.DataProviders.TelsatixDataProvider.RequestTelsatixSpecificDataAsync(parameters, requestUrl, headerParams)
            };

            // The result is returned with InvokeCode at Result's default.
            return result;
        }
        #endregion
        #region 财务数据接口

        /// <summary>
        /// 请求财务数据。
        /// </summary>
        /// <typeparam name="T">查询返回类型</typeparam>
        /// <param name="parameters">查询条件。</param>
        /// <returns>调用结果。</returns>
        public async Task<IResult<IFinanceDataResponse>> QueryFinanceDataAsync<T>(IFinanceDataParameters parameters) where T : IFinanceDataResponse
        {
            // T is forwarded to QueryFinanceData<T> to select the concrete response, but the
            // result is still typed IResult<IFinanceDataResponse>, so callers cast Value to T to
            // reach its own members.
            if (this.DataProviders.FinanceDataProvider is null)
            {
                // The InvalidProvider result is returned for every T when FinanceDataProvider is
                // null.
                return new Result<IFinanceDataResponse>
                {
                    InvokeCode = ResultCode.InvalidProvider
                };
            }

            // The generic argument is used only in this provider call; the wrapping Result stays
            // non-generic over T.
            Result<IFinanceDataResponse> result = new Result<IFinanceDataResponse>
            {
                Value = await this.DataProviders.FinanceDataProvider.QueryFinanceData<T>(parameters)
            };

            // Returned with Value holding the provider's finance response.
            return result;
        }
        #endregion
        #region 板块接口

        /// <summary>
        /// 查询关键点位详情。
        /// </summary>
        /// <param name="parameters">查询条件。</param>
        /// <returns>调用结果。</returns>
        public async Task<IResult<IQueryKeyRemindersDetailResponse>> QueryKeyRemindersDetailAsync(IQueryKeyRemindersDetailParameters parameters)
        {
            // Detail and index queries share QueryKeyRemindersProvider, so one missing provider
            // makes both return InvalidProvider.
            if (this.DataProviders.QueryKeyRemindersProvider is null)
            {
                // Value keeps its default on this path.
                return new Result<IQueryKeyRemindersDetailResponse>
                {
                    InvokeCode = ResultCode.InvalidProvider
                };
            }

            // The provider's detail response becomes Value; InvokeCode is not assigned.
            Result<IQueryKeyRemindersDetailResponse> result = new Result<IQueryKeyRemindersDetailResponse>
            {
                Value = await this.DataProviders.QueryKeyRemindersProvider.QueryKeyRemindersDetail(parameters)
            };

            // Returned as IResult with only Value set.
            return result;
        }

        /// <summary>
        /// 查询关键点位指数。
        /// </summary>
        /// <param name="parameters">查询条件。</param>
        /// <returns>调用结果。</returns>
        public async Task<IResult<IQueryKeyRemindersIndexResponse>> QueryKeyRemindersIndexAsync(IQueryKeyRemindersIndexParameters parameters)
        {
            // Same QueryKeyRemindersProvider guard as the detail query.
            if (this.DataProviders.QueryKeyRemindersProvider is null)
            {
                // No provider call is made when the provider is missing.
                return new Result<IQueryKeyRemindersIndexResponse>
                {
                    InvokeCode = ResultCode.InvalidProvider
                };
            }

            // Calls QueryKeyRemindersIndex on the same provider instance the detail query uses.
            Result<IQueryKeyRemindersIndexResponse> result = new Result<IQueryKeyRemindersIndexResponse>
            {
                Value = await this.DataProviders.QueryKeyRemindersProvider.QueryKeyRemindersIndex(parameters)
            };

            // Returned with the index response as Value.
            return result;
        }
        #endregion
        #region

        /// <summary>
        /// 查询沪深市场集合竞价数据。
        /// </summary>
        /// <param name="parameters">查询条件。</param>
        /// <returns>调用结果。</returns>
        public async Task<IResult<IQueryVolumeProfileResponse>> QueryVolumeProfileAsync(IQueryVolumeProfileParameters parameters)
        {
            // A missing QueryVolumeProfileProvider yields InvalidProvider.
            if (this.DataProviders.QueryVolumeProfileProvider is null)
            {
                // Value keeps its default on this path.
                return new Result<IQueryVolumeProfileResponse>
                {
                    InvokeCode = ResultCode.InvalidProvider
                };
            }

            // The provider's volume-profile response is stored as Value.
            Result<IQueryVolumeProfileResponse> result = new Result<IQueryVolumeProfileResponse>
            {
                Value = await this.DataProviders.QueryVolumeProfileProvider.QueryVolumeProfile(parameters)
            };

            // InvokeCode stays at Result's default on success.
            return result;
        }
        #endregion
        #region 交易日接口

        /// <summary>
        /// 请求交易日信息。
        /// </summary>
        /// <param name="parameters">查询参数。</param>
        /// <returns>交易日快讯。</returns>
        public async Task<IResult<IQueryTradeDateResponse>> QueryTradeDateAsync(IQueryTradeDateParameters parameters)
        {
            // A missing TradeDateProvider yields InvalidProvider instead of an exception.
            if (this.DataProviders.TradeDateProvider is null)
            {
                // Value keeps its default on this path.
                return new Result<IQueryTradeDateResponse>
                {
                    InvokeCode = ResultCode.InvalidProvider
                };
            }

            // The provider method shares this method's name, QueryTradeDateAsync; its exceptions
            // propagate to the caller.
            Result<IQueryTradeDateResponse> result = new Result<IQueryTradeDateResponse>
            {
                Value = await this.DataProviders.TradeDateProvider.QueryTradeDateAsync(parameters)
            };

            // Returned with the trade-date response as Value.
            return result;
        }
        #endregion
        #region 数据获取成员

        /// <summary>
        /// 请求实时买卖数列。
        /// </summary>
        /// <param name="parameters">请求参数。</param>
        /// <returns>数据获取结果。</returns>
        public async Task<IOrdersLevelReplyData?> QueryOrdersLevelAsync(IOrdersLevelParameters parameters)
        {
            // Order levels bypass DataProviders and go through DataCenter.Current like the quote
            // methods, so no InvalidProvider check applies; this calls
            // RequestOrdersLevelDataAsync, a differently named method, and the reply may be null.
            return await DataCenter.Current.RequestOrdersLevelDataAsync(parameters);
        }
        #endregion
        #region 标的接口

        /// <summary>
        /// 查请求票池交易数据。
        /// </summary>
        /// <param name="parameters">票池交易查询参数。</param>
        /// <returns>返回票池交易数据。</returns>
        public Task<ISearchSecuritiesResponse?> SearchSecuritiesAsync(ISearchSecuritiesParameters parameters)
        {
            // Returns the helper's task directly with no async/await, so an exception the helper
            // throws before producing its task reaches the caller at call time instead of being
            // stored in a task. Neither DataCenter nor DataProviders is involved.
            return SearchSecuritiesExtention.SearchSecuritiesAsync(parameters);
        }
        #endregion

        #region 信息声明成员

        /// <summary>
        /// 请求创建历史快照。
        /// </summary>
        /// <param name="parameters">请求参数。</param>
        /// <returns>请求结果。</returns>
        public Task<IHistorySnapshotReplyData?> QueryHistorySnapshotAsync(IHistorySnapshotParameters parameters)
        {
            // Delegates to the parameters object's own QueryHistorySnapshotAsync and returns that
            // task directly, with the same synchronous-exception behaviour as
            // SearchSecuritiesAsync.
            return parameters.QueryHistorySnapshotAsync();
        }


        #endregion

        #region 公共成员

        #region IDataAccessor接口

        #region DataCenter成员

        /// <summary>
        /// 上下文提供程序。
        /// </summary>
        public IContextProvider ContextProvider { get; } = new DataContextProvider();

        /// <summary>
        /// 工具类集合。
        /// </summary>
        public IToolsProviders ToolsProviders { get; } = new ToolsProviders();


        #endregion

        #region 数据访问器成员

        /// <summary>
        /// 获取数据访问的参数工厂。
        /// </summary>
        public IDataParameterFactory ParameterFactory { get; }

        /// <summary>
        /// 获取数据访问的实现工厂。
        /// </summary>
        public IDataProviders DataProviders { get; }

        #endregion //数据访问器

        #endregion

        #endregion

    }
    #endregion
}
