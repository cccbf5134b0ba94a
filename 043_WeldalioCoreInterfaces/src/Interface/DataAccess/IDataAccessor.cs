/*
 * Declares the single entry point through which callers fetch and stream market data and business
 * query results. Market data comes in two shapes: Request...Async methods return a Task that
 * completes with one reply object, and Subscribe... methods return an IPushWrapper over a
 * push-data type. Many feeds have pre-market, intraday and post-market variants next to an
 * overload that takes a TradeClass instead. Business queries carry a BusinessService attribute
 * naming a service, and most of them return their payload wrapped in IResult. This accessor is
 * what plugins receive through IPluginLoader.Run.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Api.Quotes.Protocols.Api.AspectProxy;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.DataAccess.Context;
using Weldalio.Core.Interfaces.Interface.Models;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Interfaces.Reponse;

namespace Weldalio.Core.Interfaces.Interface.DataAccess
{
    /// <summary>
    /// 数据获取器接口
    /// </summary>
    public interface IDataAccessor
    {
        /// <summary>
        /// 参数工厂
        /// </summary>
        IDataParameterFactory ParameterFactory { get; }

        /// <summary>
        /// Get-only, like ParameterFactory and ToolsProviders; ContextProvider below is the only
        /// one of these four properties that callers may replace.
        /// </summary>
        Weldalio.Core.Interfaces.DataAccess.DataProviders.IDataProviders DataProviders { get; }

        /// <summary>
        /// Has a setter, so the context provider can be swapped after the accessor has been
        /// created.
        /// </summary>
        Weldalio.Core.Interfaces.DataAccess.Context.IContextProvider ContextProvider { get; set; }

        /// <summary>
        /// Bundles the JSON provider and the data-convert provider; see IToolsProviders.
        /// </summary>
        IToolsProviders ToolsProviders { get; }

        #region K线

        /// <summary>
        /// K线数据异步请求
        /// </summary>
        /// <param name="parameters">K线请求参数</param>
        /// <returns>返回K线数据</returns>
        Task<ICandleReplyData> RequestCandleDataAsync(ICandleQuoteParameters parameters);

        /// <summary>
        /// Reuses the candle request parameters but pushes the generic IQuoteSubscribeData rather
        /// than a candle reply type.
        /// </summary>
        IPushWrapper<IQuoteSubscribeData> SubscribeIntradayCandle(ICandleQuoteParameters subscibeData);

        #endregion

        #region 代码状态

        /// <summary>
        /// 请求代码状态
        /// </summary>
        /// <param name="parameters">请求参数</param>
        /// <returns>代码状态数据</returns>
        Task<ICodeStatusReplyData> RequestCodeStatusDataAsync(ICodeParameters parameters);

        /// <summary>
        /// Push counterpart of RequestCodeStatusDataAsync and takes the same ICodeParameters.
        /// </summary>
        IPushWrapper<ICodeStatusSubscribeData> SubscribeCodeStatus(ICodeParameters parameters);

        #endregion

        #region 实时行情

        /// <summary>
        /// 订阅实时行情
        /// </summary>
        /// <param name="parameters">查询参数</param>
        /// <returns>订阅结果</returns>
        IPushWrapper<IRealtimeSubScribeData> SubscribeRealtime(IRealtimeQuoteParameters parameters);

        /// <summary>
        /// One-shot realtime snapshot; the post-market, pre-market and intraday methods below take
        /// the same parameter type and return the same reply type.
        /// </summary>
        Task<IRealtimeReplyData> RequestRealtimeDataAsync(IRealtimeQuoteParameters requestParameter);

        Task<IRealtimeReplyData> RequestPostMarketRealtimeDataAsync(IRealtimeQuoteParameters requestParameter);

        Task<IRealtimeReplyData> RequestPreMarketRealtimeDataAsync(IRealtimeQuoteParameters requestParameter);

        Task<IRealtimeReplyData> RequestIntradayRealtimeDataAsync(IRealtimeQuoteParameters requestParameter);

        #endregion

        #region 排序

        /// <summary>
        /// ISortQuoteParmeters is also the type that ISortMarketRequestDispatcher.GetRequestParam
        /// groups into ISortRequestParam tables.
        /// </summary>
        Task<ISortMarketReplyData> RequestSortDataAsync(ISortQuoteParmeters parameters);



        #endregion

        #region 逐笔成交

        Task<ITickMarketReplyData> RequestL2TickDataAsync(ITickQuoteParameter requestData);

        Task<ITickMarketReplyData> RequestIntradayTickDataAsync(ITickQuoteParameter requestData);


        Task<ITickMarketReplyData> RequestPreMarketTickDataAsync(ITickQuoteParameter parameters);

        Task<ITickMarketReplyData> RequestPostMarketTickDataAsync(ITickQuoteParameter parameters);

        /// <summary>
        /// Takes the same parameters as the session-named tick requests above, plus a TradeClass
        /// argument.
        /// </summary>
        Task<ITickMarketReplyData> RequestTickDataAsync(ITickQuoteParameter parameters, TradeClass tradeClass);

        #endregion

        #region 逐笔委托

        /// <summary>
        /// The reply is IOrderReplyData: an ErrorCode and a list of IOrderReplyItem rows.
        /// </summary>
        Task<IOrderReplyData> RequestOrderDataAsync(IOrderQuoteParameter parameters);

        #endregion

        #region L2静态数据(熔断数据)

        IPushWrapper<IQuoteSubscribeData> SubscribeL2Tick(ITickQuoteParameter parameters);

        /// <summary>
        /// Unlike the other L2 subscriptions here, this one takes IOrderQuoteParameter and pushes
        /// IOrderSubscribeData.
        /// </summary>
        IPushWrapper<IOrderSubscribeData> SubscribeL2Order(IOrderQuoteParameter parameters);

        Task<ITickMarketReplyData> RequestL2OrderTickDataAsync(ITickQuoteParameter parameters);

        IPushWrapper<IQuoteSubscribeData> SubscribeL2OrderTick(ITickQuoteParameter parameters);

        #endregion

        #region 委托买卖

        /// <summary>
        /// Takes realtime quote parameters, not tick ones; the push counterpart below yields
        /// IRankSubscribeData, which adds an IsFull flag to the quote push map.
        /// </summary>
        Task<IRankReplyData> RequestL2BidAsk500RankDataAsync(IRealtimeQuoteParameters parameters);

        IPushWrapper<IRankSubscribeData> SubscribeL2BidAsk500Rank(IRealtimeQuoteParameters parameters);

        #endregion

        #region L2大单

        /// <summary>
        /// L2 买单撤单
        /// </summary>
        /// <param name="parameters">实时行情请求参数</param>
        /// <returns> 返回路由买卖撤单</returns>
        Task<ITickMarketReplyData> RequestL2BuyWithdrawDataAsync(ITickQuoteParameter parameters);

        /// <summary>
        /// Buy and sell withdrawal data use the same tick parameter and reply types, so a caller
        /// can tell them apart only by which method it called.
        /// </summary>
        IPushWrapper<IQuoteSubscribeData> SubscribeL2BuyWithdraw(ITickQuoteParameter parameters);

        /// <summary>
        /// L2 卖单撤单
        /// </summary>
        /// <param name="parameters">实时行情请求参数</param>
        /// <returns> 返回路由买卖撤单</returns>
        Task<ITickMarketReplyData> RequestL2SellWithdrawDataAsync(ITickQuoteParameter parameters);

        IPushWrapper<IQuoteSubscribeData> SubscribeL2SellWithdraw(ITickQuoteParameter parameters);

        #endregion

        #region 成交

        /// <summary>
        /// Takes a TradeClass argument; the three methods below put the session in their names
        /// instead.
        /// </summary>
        IPushWrapper<IQuoteSubscribeData> SubscribeTick(ITickQuoteParameter parameters, TradeClass tradeClass);

        IPushWrapper<IQuoteSubscribeData> SubscribeIntradayTick(ITickQuoteParameter parameters);

        IPushWrapper<IQuoteSubscribeData> SubscribePreMarketTick(ITickQuoteParameter parameters);

        IPushWrapper<IQuoteSubscribeData> SubscribePostMarketTick(ITickQuoteParameter parameters);

        #endregion

        #region 分时行情

        Task<ITrendReplyData> RequestIntradayTrendDataAsync(ITrendQuotePamameters parameters);

        /// <summary>
        /// 盘前分时行情
        /// </summary>
        Task<ITrendReplyData> RequestPreMarketTrendDataAsync(ITrendQuotePamameters parameters);

        /// <summary>
        /// 盘后分时行情
        /// </summary>
        Task<ITrendReplyData> RequestPostMarketTrendDataAsync(ITrendQuotePamameters parameters);

        /// <summary>
        /// Same parameters as the session-named trend requests above, plus a TradeClass argument.
        /// </summary>
        Task<ITrendReplyData> RequestTrendDataAsync(ITrendQuotePamameters parameters, TradeClass tradeClass);

        #endregion

        #region 集合竞价

        Task<ICallAuctionReplyData> RequestCallAuctionDataAsync(ICallAuctionParameters parameters);

        #endregion

        #region 订阅分时

        IPushWrapper<IQuoteSubscribeData> SubscribeIntradayTrend(ITrendQuotePamameters parameters);

        IPushWrapper<IQuoteSubscribeData> SubscribePreMarketTrend(ITrendQuotePamameters parameters);

        IPushWrapper<IQuoteSubscribeData> SubscribePostMarketTrend(ITrendQuotePamameters parameters);

        IPushWrapper<IQuoteSubscribeData> SubscribeTrend(ITrendQuotePamameters parameters, TradeClass tradeClass);

        #endregion

        #region 期权大宗交易

        /// <summary>
        /// Option block trades push IOptionPushData, which is a separate type from the quote push
        /// data used by the other subscriptions.
        /// </summary>
        IPushWrapper<IOptionPushData> SubscribeOptionBlock(IOptionBlockParameters parameters);

        #endregion

        #region 业务请求

        /// <summary>
        /// Several methods share a service string: NewsFlash tags this method,
        /// QueryLimitUpperInfoAsync and QueryNewsConfigAsync, while KeyReminders and CommonTelsatix
        /// each tag two methods.
        /// </summary>
        [BusinessService("NewsFlash")]
        Task<IResult<IQueryNewsFlashResponse>> QueryNewsFlashAsync(IQueryNewsFlashParameters parameters);

        [BusinessService("HotDiagram")]
        Task<IResult<IQueryHotDiagramResponse>> QueryPlateHotDiagramAsync(IQueryHotDiagramParameters parameters);

        [BusinessService("NewsFlash")]
        Task<IResult<IQueryLimitUpperResponse>> QueryLimitUpperInfoAsync(IQueryLimitUpperParameters parameters);

        /// <summary>
        /// requestUrl and headerParams default to null, so callers may omit them and leave the URL
        /// and any extra headers to the implementation.
        /// </summary>
        [BusinessService("CommonTelsatix")]
        Task<IResult<ITelsatixIntervalDataResponse>> QueryTelsatixIntervalDataAsync(IQueryTelsatixIntervalParameters parameters,
            string requestUrl = null, IDictionary<string, string> headerParams = null);

        /// <summary>
        /// Shares the CommonTelsatix service name with QueryTelsatixIntervalDataAsync.
        /// </summary>
        [BusinessService("CommonTelsatix")]
        Task<IResult<ITelsatixSpecificDataResponse>> QueryTelsatixSpecificDataAsync(
            IQueryTelsatixSpecificParameters parameters, string requestUrl = null,
            IDictionary<string, string> headerParams = null);

        [BusinessService("NewsFlash")]
        Task<IResult<IQueryNewsConfigResponse>> QueryNewsConfigAsync(IQueryNewsConfigParameters parameters);

        /// <summary>
        /// T is only constrained to IFinanceDataResponse; the declared result stays
        /// IResult&lt;IFinanceDataResponse&gt;, so a caller has to cast to reach members that exist
        /// only on T.
        /// </summary>
        [BusinessService("FinanceData")]
        Task<IResult<IFinanceDataResponse>> QueryFinanceDataAsync<T>(IFinanceDataParameters parameters)
            where T : IFinanceDataResponse;

        [BusinessService("HeatMap")]
        Task<IResult<IQueryCloudMapResponse>> QueryCloudMapInfoAsync(IQueryCloudMapParameters parameters);

        /// <summary>
        /// Carries a BusinessService tag like the queries around it, but returns
        /// IOrdersLevelReplyData directly rather than inside an IResult.
        /// </summary>
        [BusinessService("OrdersLevel")]
        Task<IOrdersLevelReplyData> QueryOrdersLevelAsync(IOrdersLevelParameters parameters);

        [BusinessService("KeyReminders")]
        Task<IResult<IQueryKeyRemindersDetailResponse>> QueryKeyRemindersDetailAsync(
            IQueryKeyRemindersDetailParameters parameters);

        [BusinessService("KeyReminders")]
        Task<IResult<IQueryKeyRemindersIndexResponse>> QueryKeyRemindersIndexAsync(
            IQueryKeyRemindersIndexParameters parameters);

        [BusinessService("VolumeProfile")]
        Task<IResult<IQueryVolumeProfileResponse>> QueryVolumeProfileAsync(
            IQueryVolumeProfileParameters parameters);

        [BusinessService("TradeDate")]
        Task<IResult<IQueryTradeDateResponse>> QueryTradeDateAsync(IQueryTradeDateParameters parameters);

        #endregion

        #region 证券搜索

        /// <summary>
        /// The search, history snapshot and candle indicator methods have no BusinessService
        /// attribute and no IResult wrapper.
        /// </summary>
        Task<ISearchSecuritiesResponse> SearchSecuritiesAsync(ISearchSecuritiesParameters parameters);

        #endregion

        #region 历史快照

        Task<IHistorySnapshotReplyData> QueryHistorySnapshotAsync(IHistorySnapshotParameters parameters);

        #endregion

        #region K线指标

        Task<ICandleIndicatorReplyData> RequestCandleIndicatorDataAsync(ICandleIndicatorQuoteParameters parameters);

        #endregion

    }
}
