/*
 * Serves market-quote and market-information requests behind the IDataAccessor interface, drawing
 * on two sources. Quote requests and push subscriptions (candle, code status, realtime, sort,
 * tick, trend, option block) go straight to the shared DataCenter.Current. The remaining queries
 * go to optional providers in the injected IDataProviders. The tick and trend methods that take a
 * TradeClass use a switch to pick the session-specific method and fall back to the intraday
 * variant for any other value. Every provider-backed query checks its provider first: it returns a
 * ConfigError result when the provider is missing, and otherwise wraps the awaited provider
 * response in a fresh Result.
 */
using System;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Candle;
using Weldalio.Api.Quotes.Protocols.CodeStatus;
using Weldalio.Api.Quotes.Protocols.DataAccess;
using Weldalio.Api.Quotes.Protocols.Dto;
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

namespace Weldalio.Api.Quotes.Protocols.Api
{
    /// <summary>
    /// Holds no mutable state of its own. DataCenter.Current is read anew on every call, so
    /// requests go to whatever instance is current at call time, not one captured at construction.
    /// </summary>
    internal class WeldalioDataAccessor : IDataAccessor
    {
        /// <summary>
        /// Supplied by the caller through the constructor; nothing in this class reads it.
        /// </summary>
        public IDataParameterFactory ParameterFactory { get; }

        /// <summary>
        /// Source of every provider used by the Query methods below. Each of those methods reads
        /// the specific provider from here at call time, so providers set later on this object are
        /// picked up.
        /// </summary>
        public IDataProviders DataProviders { get; }

        /// <summary>
        /// The initializer runs once per accessor instance, so each accessor owns its own
        /// DataContextProvider rather than sharing one.
        /// </summary>
        public IContextProvider ContextProvider { get; } = new DataContextProvider();

        /// <summary>
        /// Like ContextProvider, this is created per instance and not read anywhere in this class.
        /// </summary>
        public IToolsProviders ToolsProviders { get; } = new ToolsProviders();

        /// <summary>
        /// Neither argument is checked. Every Query method dereferences DataProviders before its
        /// null test on the provider, so providers must be non-null before any of those methods
        /// run.
        /// </summary>
        public WeldalioDataAccessor(IDataParameterFactory parameterFactory, IDataProviders providers)
        {
            ParameterFactory = parameterFactory;
            DataProviders = providers;
        }

        /// <summary>
        /// Awaits the DataCenter task without ConfigureAwait, so the continuation resumes on the
        /// caller's captured context if there is one. Exceptions from DataCenter reach the caller
        /// unchanged.
        /// </summary>
        public async Task<ICandleReplyData> RequestCandleDataAsync(ICandleQuoteParameters parameters)
        {
            return await DataCenter.Current.RequestCandleDataAsync(parameters);
        }

        /// <summary>
        /// Returns the push wrapper synchronously. Managing the subscription's lifetime through the
        /// wrapper is left to the caller.
        /// </summary>
        public IPushWrapper<IQuoteSubscribeData> SubscribeIntradayCandle(ICandleQuoteParameters subscibeData)
        {
            return DataCenter.Current.SubscribeIntradayCandle(subscibeData);
        }

        public async Task<ICodeStatusReplyData> RequestCodeStatusDataAsync(ICodeParameters parameters)
        {
            return await DataCenter.Current.RequestCodeStatusDataAsync(parameters);
        }

        public IPushWrapper<ICodeStatusSubscribeData> SubscribeCodeStatus(ICodeParameters parameter)
        {
            return DataCenter.Current.SubscribeCodeStatus(parameter);
        }

        public IPushWrapper<IRealtimeSubScribeData> SubscribeRealtime(IRealtimeQuoteParameters parameter)
        {
            return DataCenter.Current.SubscribeRealtime(parameter);
        }

        public async Task<IRealtimeReplyData> RequestRealtimeDataAsync(IRealtimeQuoteParameters requestParameter)
        {
            return await DataCenter.Current.RequestRealtimeDataAsync(requestParameter);
        }

        /// <summary>
        /// Post-market, pre-market and intraday realtime snapshots each map to their own DataCenter
        /// method with the same parameter type. Only the method chosen decides the session.
        /// </summary>
        public async Task<IRealtimeReplyData> RequestPostMarketRealtimeDataAsync(IRealtimeQuoteParameters requestParameter)
        {
            return await DataCenter.Current.RequestPostMarketRealtimeDataAsync(requestParameter);
        }

        public async Task<IRealtimeReplyData> RequestPreMarketRealtimeDataAsync(IRealtimeQuoteParameters requestParameter)
        {
            return await DataCenter.Current.RequestPreMarketRealtimeDataAsync(requestParameter);
        }

        public async Task<IRealtimeReplyData> RequestIntradayRealtimeDataAsync(IRealtimeQuoteParameters requestParameter)
        {
            return await DataCenter.Current.RequestIntradayRealtimeDataAsync(requestParameter);
        }

        /// <summary>
        /// The sort request is passed through unchanged. Whatever ranking or filtering applies is
        /// decided by the parameters and DataCenter.
        /// </summary>
        public async Task<ISortMarketReplyData> RequestSortDataAsync(ISortQuoteParmeters parameters)
        {
            return await DataCenter.Current.RequestSortDataAsync(parameters);
        }

        public async Task<ITickMarketReplyData> RequestIntradayTickDataAsync(ITickQuoteParameter requestParameter)
        {
            return await DataCenter.Current.RequestIntradayTickDataAsync(requestParameter);
        }

        public async Task<ITickMarketReplyData> RequestPreMarketTickDataAsync(ITickQuoteParameter parameters)
        {
            return await DataCenter.Current.RequestPreMarketTickDataAsync(parameters);
        }

        public async Task<ITickMarketReplyData> RequestPostMarketTickDataAsync(ITickQuoteParameter parameters)
        {
            return await DataCenter.Current.RequestPostMarketTickDataAsync(parameters);
        }

        public IPushWrapper<IQuoteSubscribeData> SubscribeIntradayTick(ITickQuoteParameter parameters)
        {
            return DataCenter.Current.SubscribeIntradayTick(parameters);
        }

        public IPushWrapper<IQuoteSubscribeData> SubscribePreMarketTick(ITickQuoteParameter parameters)
        {
            return DataCenter.Current.SubscribePreMarketTick(parameters);
        }

        /// <summary>
        /// Chooses the tick request by session. For example, TradeClass.PostMarket calls
        /// RequestPostMarketTickDataAsync, while any value outside the three listed cases is
        /// treated as Intraday rather than rejected. ConfigureAwait(false) lets the awaited result
        /// continue on any thread.
        /// </summary>
        public async Task<ITickMarketReplyData> RequestTickDataAsync(ITickQuoteParameter parameters, TradeClass tradeClass)
        {
            return tradeClass switch
            {
                TradeClass.PreMarket => await RequestPreMarketTickDataAsync(parameters).ConfigureAwait(false),
                TradeClass.Intraday => await RequestIntradayTickDataAsync(parameters).ConfigureAwait(false),
                TradeClass.PostMarket => await RequestPostMarketTickDataAsync(parameters).ConfigureAwait(false),
                _ => await RequestIntradayTickDataAsync(parameters).ConfigureAwait(false)
            };
        }

        /// <summary>
        /// Mirrors RequestTickDataAsync for push data. PreMarket, Intraday and PostMarket each get
        /// their own subscription, and any other TradeClass subscribes to intraday ticks.
        /// </summary>
        public IPushWrapper<IQuoteSubscribeData> SubscribeTick(ITickQuoteParameter parameters, TradeClass tradeClass)
        {
            return tradeClass switch
            {
                TradeClass.PreMarket => SubscribePreMarketTick(parameters),
                TradeClass.Intraday => SubscribeIntradayTick(parameters),
                TradeClass.PostMarket => SubscribePostMarketTick(parameters),
                _ => SubscribeIntradayTick(parameters)
            };
        }

        /// <summary>
        /// Completes the tick session set used by SubscribeTick's PostMarket branch.
        /// </summary>
        public IPushWrapper<IQuoteSubscribeData> SubscribePostMarketTick(ITickQuoteParameter parameters)
        {
            return DataCenter.Current.SubscribePostMarketTick(parameters);
        }

        public async Task<ITrendReplyData> RequestIntradayTrendDataAsync(ITrendQuotePamameters parameters)
        {
            return await DataCenter.Current.RequestIntradayTrendDataAsync(parameters);
        }

        public async Task<ITrendReplyData> RequestPreMarketTrendDataAsync(ITrendQuotePamameters parameters)
        {
            return await DataCenter.Current.RequestPreMarketTrendDataAsync(parameters);
        }

        public async Task<ITrendReplyData> RequestPostMarketTrendDataAsync(ITrendQuotePamameters parameters)
        {
            return await DataCenter.Current.RequestPostMarketTrendDataAsync(parameters);
        }


        /// <summary>
        /// The three trend subscription methods differ only in which DataCenter session method they
        /// call. SubscribeTrend picks among them.
        /// </summary>
        public IPushWrapper<IQuoteSubscribeData> SubscribeIntradayTrend(ITrendQuotePamameters parameters)
        {
            return DataCenter.Current.SubscribeIntradayTrend(parameters);
        }

        public IPushWrapper<IQuoteSubscribeData> SubscribePreMarketTrend(ITrendQuotePamameters parameters)
        {
            return DataCenter.Current.SubscribePreMarketTrend(parameters);
        }

        public IPushWrapper<IQuoteSubscribeData> SubscribePostMarketTrend(ITrendQuotePamameters parameters)
        {
            return DataCenter.Current.SubscribePostMarketTrend(parameters);
        }

        /// <summary>
        /// Same session routing as SubscribeTick. An unrecognised TradeClass ends up on the
        /// intraday trend subscription.
        /// </summary>
        public IPushWrapper<IQuoteSubscribeData> SubscribeTrend(ITrendQuotePamameters parameters, TradeClass tradeClass)
        {
            return tradeClass switch
            {
                TradeClass.PreMarket => SubscribePreMarketTrend(parameters),
                TradeClass.Intraday => SubscribeIntradayTrend(parameters),
                TradeClass.PostMarket => SubscribePostMarketTrend(parameters),
                _ => SubscribeIntradayTrend(parameters)
            };
        }

        /// <summary>
        /// Defaults to Intraday when no session is given. Unlike RequestTickDataAsync, these awaits
        /// keep the captured context.
        /// </summary>
        public async Task<ITrendReplyData> RequestTrendDataAsync(ITrendQuotePamameters parameters, TradeClass tradeClass = TradeClass.Intraday)
        {
            return tradeClass switch
            {
                TradeClass.PreMarket => await RequestPreMarketTrendDataAsync(parameters),
                TradeClass.Intraday => await RequestIntradayTrendDataAsync(parameters),
                TradeClass.PostMarket => await RequestPostMarketTrendDataAsync(parameters),
                _ => await RequestIntradayTrendDataAsync(parameters),
            };
        }

        /// <summary>
        /// Option block pushes use their own payload type, IOptionPushData, rather than
        /// IQuoteSubscribeData.
        /// </summary>
        public IPushWrapper<IOptionPushData> SubscribeOptionBlock(IOptionBlockParameters parameters)
        {
            return DataCenter.Current.SubscribeOptionBlock(parameters);
        }

        /// <summary>
        /// Each provider-backed query follows one shape: a missing provider gives a Result whose
        /// only field set is InvokeCode = ConfigError, with no Value. Otherwise the provider is
        /// awaited, and its response becomes Value with InvokeCode left at Result's default. A
        /// provider exception is not caught, so it surfaces through the returned task instead of as
        /// a result code.
        /// </summary>
        public async Task<IResult<IQueryNewsFlashResponse>> QueryNewsFlashAsync(IQueryNewsFlashParameters parameters)
        {
            if (DataProviders.QueryNewsProvider == null)
            {
                return new Result<IQueryNewsFlashResponse>
                {
                    InvokeCode = ResultCode.ConfigError,
                };
            }

            // The Result is built only after the null check, so the ConfigError path never touches
            // the provider.
            var result = new Result<IQueryNewsFlashResponse>();
            result.Value = await DataProviders.QueryNewsProvider?.QueryNewsFlash(parameters);
            return result;
        }

        /// <summary>
        /// Reads QueryHotDiagramProvider for plate hot-diagram data. The rest of the flow is the
        /// same as QueryNewsFlashAsync.
        /// </summary>
        public async Task<IResult<IQueryHotDiagramResponse>> QueryPlateHotDiagramAsync(IQueryHotDiagramParameters parameters)
        {
            if (DataProviders.QueryHotDiagramProvider == null)
            {
                return new Result<IQueryHotDiagramResponse>
                {
                    InvokeCode = ResultCode.ConfigError,
                };
            }

            var result = new Result<IQueryHotDiagramResponse>();
            result.Value = await DataProviders.QueryHotDiagramProvider?.QueryPlateHotDiagram(parameters);
            return result;
        }

        /// <summary>
        /// Uses QueryLimitUpperProvider. A null provider yields ConfigError before any request is
        /// made.
        /// </summary>
        public async Task<IResult<IQueryLimitUpperResponse>> QueryLimitUpperInfoAsync(IQueryLimitUpperParameters parameters)
        {
            if (DataProviders.QueryLimitUpperProvider == null)
            {
                return new Result<IQueryLimitUpperResponse>
                {
                    InvokeCode = ResultCode.ConfigError,
                };
            }

            var result = new Result<IQueryLimitUpperResponse>();
            result.Value = await DataProviders.QueryLimitUpperProvider.QueryLimitUpperInfoAsync(parameters);
            return result;
        }

        /// <summary>
        /// Uses QueryCloudMapProvider in the same guard-then-wrap pattern.
        /// </summary>
        public async Task<IResult<IQueryCloudMapResponse>> QueryCloudMapInfoAsync(IQueryCloudMapParameters parameters)
        {
            if (DataProviders.QueryCloudMapProvider == null)
            {
                return new Result<IQueryCloudMapResponse>
                {
                    InvokeCode = ResultCode.ConfigError,
                };
            }

            var result = new Result<IQueryCloudMapResponse>();
            result.Value = await DataProviders.QueryCloudMapProvider.QueryCloudMapInfoAsync(parameters);
            return result;
        }

        /// <summary>
        /// Shares QueryNewsProvider with QueryNewsFlashAsync, so configuring or removing that one
        /// provider enables or disables both queries together.
        /// </summary>
        public async Task<IResult<IQueryNewsConfigResponse>> QueryNewsConfigAsync(IQueryNewsConfigParameters parameters)
        {
            if (DataProviders.QueryNewsProvider == null)
            {
                return new Result<IQueryNewsConfigResponse>
                {
                    InvokeCode = ResultCode.ConfigError,
                };
            }

            var result = new Result<IQueryNewsConfigResponse>();
            result.Value = await DataProviders.QueryNewsProvider.QueryNewsConfigAsync(parameters);
            return result;
        }

        /// <summary>
        /// requestUrl defaults to null and is handed to the provider as is. How a null value is
        /// treated is up to the provider.
        /// </summary>
        public async Task<IResult<ITelsatixIntervalDataResponse>> QueryTelsatixIntervalDataAsync(IQueryTelsatixIntervalParameters parameters, string requestUrl = null)
        {
            // QueryTelsatixIntervalDataAsync and QueryTelsatixSpecificDataAsync both depend on
            // TelsatixDataProvider. Without it, both return ConfigError.
            if (DataProviders.TelsatixDataProvider == null)
            {
                return new Result<ITelsatixIntervalDataResponse>
                {
                    InvokeCode = ResultCode.ConfigError,
                };
            }

            var result = new Result<ITelsatixIntervalDataResponse>();
            result.Value = await DataProviders.TelsatixDataProvider.RequestTelsatixIntervalDataAsync(parameters, requestUrl);
            return result;
        }

        /// <summary>
        /// Same guard and wrapping as QueryTelsatixIntervalDataAsync, calling the provider's
        /// specific-data request with the caller's optional requestUrl.
        /// </summary>
        public async Task<IResult<ITelsatixSpecificDataResponse>> QueryTelsatixSpecificDataAsync(IQueryTelsatixSpecificParameters parameters, string requestUrl = null)
        {
            if (DataProviders.TelsatixDataProvider == null)
            {
                return new Result<ITelsatixSpecificDataResponse>
                {
                    InvokeCode = ResultCode.ConfigError,
                };
            }

            var result = new Result<ITelsatixSpecificDataResponse>();
            result.Value = await DataProviders.TelsatixDataProvider.RequestTelsatixSpecificDataAsync(parameters, requestUrl);
            return result;
        }

        /// <summary>
        /// T is forwarded to the provider's generic QueryFinanceData, and the constraint keeps T an
        /// IFinanceDataResponse. The returned Result is still typed to the interface, so callers
        /// cast Value to T if they need the concrete type.
        /// </summary>
        public async Task<IResult<IFinanceDataResponse>> QueryFinanceDataAsync<T>(IFinanceDataParameters parameters) where T : IFinanceDataResponse
        {
            if (DataProviders.FinanceDataProvider == null)
            {
                return new Result<IFinanceDataResponse>
                {
                    InvokeCode = ResultCode.ConfigError,
                };
            }

            var result = new Result<IFinanceDataResponse>();
            result.Value = await DataProviders.FinanceDataProvider.QueryFinanceData<T>(parameters);
            return result;
        }

        /// <summary>
        /// The detail and index queries both rely on QueryKeyRemindersProvider. Without it, both
        /// return ConfigError.
        /// </summary>
        public async Task<IResult<IQueryKeyRemindersDetailResponse>> QueryKeyRemindersDetailAsync(IQueryKeyRemindersDetailParameters parameters)
        {
            if (DataProviders.QueryKeyRemindersProvider == null)
            {
                return new Result<IQueryKeyRemindersDetailResponse>
                {
                    InvokeCode = ResultCode.ConfigError,
                };
            }

            var result = new Result<IQueryKeyRemindersDetailResponse>();
            result.Value = await DataProviders.QueryKeyRemindersProvider.QueryKeyRemindersDetail(parameters);
            return result;
        }

        /// <summary>
        /// Index counterpart of QueryKeyRemindersDetailAsync. It differs only in its parameter and
        /// response types and in which provider method it calls.
        /// </summary>
        public async Task<IResult<IQueryKeyRemindersIndexResponse>> QueryKeyRemindersIndexAsync(IQueryKeyRemindersIndexParameters parameters)
        {
            if (DataProviders.QueryKeyRemindersProvider == null)
            {
                return new Result<IQueryKeyRemindersIndexResponse>
                {
                    InvokeCode = ResultCode.ConfigError,
                };
            }

            var result = new Result<IQueryKeyRemindersIndexResponse>();
            result.Value = await DataProviders.QueryKeyRemindersProvider.QueryKeyRemindersIndex(parameters);
            return result;
        }

        /// <summary>
        /// Uses QueryVolumeProfileProvider. As with the other queries, the response is wrapped
        /// unmodified and only a missing provider is turned into a result code.
        /// </summary>
        public async Task<IResult<IQueryVolumeProfileResponse>> QueryVolumeProfileAsync(IQueryVolumeProfileParameters parameters)
        {
            if (DataProviders.QueryVolumeProfileProvider == null)
            {
                return new Result<IQueryVolumeProfileResponse>
                {
                    InvokeCode = ResultCode.ConfigError,
                };
            }

            var result = new Result<IQueryVolumeProfileResponse>();
            result.Value = await DataProviders.QueryVolumeProfileProvider.QueryVolumeProfile(parameters);
            return result;
        }
    }
}
