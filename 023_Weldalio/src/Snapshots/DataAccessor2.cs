/*
 * Implements the quote data-access interface by forwarding each quote request or subscription to a
 * static helper. Each call passes DataCenter.Current, read fresh at call time, and returns the
 * helper's task or push wrapper unchanged. Business queries instead read a provider from the
 * IDataProviders given at construction. When that provider is null they return a BusinessResult
 * marked ClientInvalid; otherwise they wrap the provider's awaited answer as Value. Tick and trend
 * requests and subscriptions also have TradeClass dispatchers that pick the pre-market, intraday
 * or post-market variant and fall back to intraday for any other value. Beyond the two injected
 * references, the instance holds only a replaceable context provider and a tools provider, both
 * created with it.
 */
using System;
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Candle;
using Weldalio.Api.Quotes.Protocols.CodeStatus;
using Weldalio.Api.Quotes.Protocols.Realtime;
using Weldalio.Api.Quotes.Protocols.Tick;
using Weldalio.Api.Quotes.Protocols.Trend;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Context;
using Weldalio.Core.Interfaces.DataAccess.DataProviders;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;

namespace Snapshots
{
    /// <summary>
    /// Holds no per-request state, so the same instance serves any number of concurrent calls as
    /// far as its own fields go. Which data center answers is decided by DataCenter.Current at each
    /// call, not at construction.
    /// </summary>
    internal class DataAccessor2 : global::Weldalio.Core.Interfaces.Interface.DataAccess.IDataAccessor
    {
        /// <summary>
        /// Stores both references exactly as given, with no null check. A null dataProviders only
        /// shows up later, as a NullReferenceException when a business query reads one of its
        /// provider properties. Field initializers for contextProvider and toolsProviders have
        /// already run by the time this body executes.
        /// </summary>
        public DataAccessor2(global::Weldalio.Core.Interfaces.IDataParameterFactory parameterFactory, global::Weldalio.Core.Interfaces.DataAccess.DataProviders.IDataProviders dataProviders)
        {
            this.parameterFactory = parameterFactory;
            this.dataProviders = dataProviders;
        }

        /// <summary>
        /// Exposes the factory handed to the constructor; no method in this class reads it, since
        /// every request here uses the parameters its caller supplies.
        /// </summary>
        public global::Weldalio.Core.Interfaces.IDataParameterFactory ParameterFactory
        {
            get
            {
                return parameterFactory;
            }
        }

        /// <summary>
        /// The business query methods below read their providers through this property on every
        /// call, so providers set on this object after construction are seen by later queries.
        /// </summary>
        public global::Weldalio.Core.Interfaces.DataAccess.DataProviders.IDataProviders DataProviders
        {
            get
            {
                return dataProviders;
            }
        }

        /// <summary>
        /// Starts as a SessionContextProvider created for this instance. A set replaces it for
        /// every later reader, and null is accepted because the setter does no check.
        /// </summary>
        public global::Weldalio.Core.Interfaces.DataAccess.Context.IContextProvider ContextProvider
        {
            get
            {
                return contextProvider;
            }
            set
            {
                contextProvider = value;
            }
        }

        /// <summary>
        /// Returns the single ToolsProviders object created with this accessor, so repeated reads
        /// yield the same instance.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.DataAccess.IToolsProviders ToolsProviders
        {
            get
            {
                return toolsProviders;
            }
        }

        /// <summary>
        /// Awaits the candle helper against the current data center and hands back its reply
        /// unchanged. Exceptions from the helper surface through the returned task. The await has
        /// no ConfigureAwait(false), so it resumes on the caller's captured context if there is
        /// one.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ICandleReplyData> RequestCandleDataAsync(Weldalio.Core.Interfaces.Model.ICandleQuoteParameters parameters)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ICandleReplyData result = await global::Weldalio.Api.Quotes.Protocols.Candle.CandleExtention.GetCandleAsync(global::Weldalio.Core.DataCenter.Current, parameters);
            return result;
        }

        /// <summary>
        /// Same pattern as RequestCandleDataAsync, but with indicator parameters and the indicator
        /// helper; the reply type differs, not the flow.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ICandleIndicatorReplyData> RequestCandleIndicatorDataAsync(Weldalio.Core.Interfaces.Model.ICandleIndicatorQuoteParameters parameters)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ICandleIndicatorReplyData result = await global::Weldalio.Api.Quotes.Protocols.Candle.CandleExtention.GetCandleIndicatorAsync(global::Weldalio.Core.DataCenter.Current, parameters);
            return result;
        }

        /// <summary>
        /// Synchronous: the push wrapper built by SubscribeCandles is returned as is. This class
        /// keeps no reference to it, so any cleanup the subscription needs falls to the caller that
        /// holds the wrapper.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> SubscribeIntradayCandle(Weldalio.Core.Interfaces.Model.ICandleQuoteParameters subscibeData)
        {
            return global::Weldalio.Api.Quotes.Protocols.Candle.CandleExtention.SubscribeCandles(global::Weldalio.Core.DataCenter.Current, subscibeData);
        }

        /// <summary>
        /// One-shot code-status query; the live counterpart is SubscribeCodeStatus, which takes the
        /// same ICodeParameters.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ICodeStatusReplyData> RequestCodeStatusDataAsync(Weldalio.Core.Interfaces.Model.ICodeParameters parameters)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ICodeStatusReplyData result = await global::Weldalio.Api.Quotes.Protocols.CodeStatus.CodeStatusExtention.RequestCodeStatusAsync(global::Weldalio.Core.DataCenter.Current, parameters);
            return result;
        }

        /// <summary>
        /// Returns the code-status push wrapper directly; as with every Subscribe method here,
        /// nothing is cached, so two calls produce two separate helper calls.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Reponse.ICodeStatusSubscribeData> SubscribeCodeStatus(Weldalio.Core.Interfaces.Model.ICodeParameters parameter)
        {
            return global::Weldalio.Api.Quotes.Protocols.CodeStatus.CodeStatusExtention.SubscribeCodeStatus(global::Weldalio.Core.DataCenter.Current, parameter);
        }

        /// <summary>
        /// Live realtime feed for the given parameters; the matching one-shot request is
        /// RequestRealtimeDataAsync.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IRealtimeSubScribeData> SubscribeRealtime(Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters parameter)
        {
            return global::Weldalio.Api.Quotes.Protocols.Realtime.RealtimeExtention.SubscribeRealtime(global::Weldalio.Core.DataCenter.Current, parameter);
        }

        /// <summary>
        /// Uses the grouped realtime helper, unlike the three session-specific methods that follow.
        /// All four take the same IRealtimeQuoteParameters and differ only in which helper they
        /// call.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Reponse.IRealtimeReplyData> RequestRealtimeDataAsync(Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters requestParameter)
        {
            Weldalio.Core.Interfaces.Reponse.IRealtimeReplyData result = await global::Weldalio.Api.Quotes.Protocols.Realtime.RealtimeExtention.GetGroupedRealtimeAsync(global::Weldalio.Core.DataCenter.Current, requestParameter);
            return result;
        }

        /// <summary>
        /// Post-market snapshot. Realtime has no TradeClass dispatcher in this class, so callers
        /// choose between this, the pre-market and the intraday method themselves.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Reponse.IRealtimeReplyData> RequestPostMarketRealtimeDataAsync(Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters requestParameter)
        {
            Weldalio.Core.Interfaces.Reponse.IRealtimeReplyData result = await global::Weldalio.Api.Quotes.Protocols.Realtime.RealtimeExtention.GetPostMarketRealtimeAsync(global::Weldalio.Core.DataCenter.Current, requestParameter);
            return result;
        }

        /// <summary>
        /// Pre-market counterpart of RequestPostMarketRealtimeDataAsync; same parameters, different
        /// helper.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Reponse.IRealtimeReplyData> RequestPreMarketRealtimeDataAsync(Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters requestParameter)
        {
            Weldalio.Core.Interfaces.Reponse.IRealtimeReplyData result = await global::Weldalio.Api.Quotes.Protocols.Realtime.RealtimeExtention.GetPreMarketRealtimeAsync(global::Weldalio.Core.DataCenter.Current, requestParameter);
            return result;
        }

        /// <summary>
        /// Intraday session variant, separate from the grouped request in RequestRealtimeDataAsync.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Reponse.IRealtimeReplyData> RequestIntradayRealtimeDataAsync(Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters requestParameter)
        {
            Weldalio.Core.Interfaces.Reponse.IRealtimeReplyData result = await global::Weldalio.Api.Quotes.Protocols.Realtime.RealtimeExtention.GetIntradayRealtimeAsync(global::Weldalio.Core.DataCenter.Current, requestParameter);
            return result;
        }

        /// <summary>
        /// Market sort request forwarded to SortMarketAsync with the current data center.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ISortMarketReplyData> RequestSortDataAsync(Weldalio.Core.Interfaces.Model.ISortQuoteParmeters parameters)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ISortMarketReplyData result = await global::Weldalio.Api.Quotes.Protocols.Sort.SortExtention.SortMarketAsync(global::Weldalio.Core.DataCenter.Current, parameters);
            return result;
        }

        /// <summary>
        /// Level-2 tick detail goes through TickDetailExtention, not the OrderExtention session
        /// helpers used by the three tick methods below, even though the parameter type is the
        /// same.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData> RequestL2TickDataAsync(Weldalio.Core.Interfaces.Model.ITickQuoteParameter requestData)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData result = await global::Weldalio.Api.Quotes.TickDetailExtention.RequestTickAsync(global::Weldalio.Core.DataCenter.Current, requestData);
            return result;
        }

        /// <summary>
        /// Intraday tick request; RequestTickDataAsync calls this for Intraday and for any
        /// TradeClass it does not otherwise recognise.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData> RequestIntradayTickDataAsync(Weldalio.Core.Interfaces.Model.ITickQuoteParameter requestParameter)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData result = await global::Weldalio.Api.Quotes.Protocols.Tick.OrderExtention.GetIntradayTickAsync(global::Weldalio.Core.DataCenter.Current, requestParameter);
            return result;
        }

        /// <summary>
        /// Pre-market tick request, reached through RequestTickDataAsync when TradeClass is
        /// PreMarket.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData> RequestPreMarketTickDataAsync(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameters)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData result = await global::Weldalio.Api.Quotes.Protocols.Tick.OrderExtention.GetPreMarketTickAsync(global::Weldalio.Core.DataCenter.Current, parameters);
            return result;
        }

        /// <summary>
        /// Post-market tick request, reached through RequestTickDataAsync when TradeClass is
        /// PostMarket.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData> RequestPostMarketTickDataAsync(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameters)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData result = await global::Weldalio.Api.Quotes.Protocols.Tick.OrderExtention.GetPostMarketTickAsync(global::Weldalio.Core.DataCenter.Current, parameters);
            return result;
        }

        /// <summary>
        /// Live level-2 tick feed; its one-shot counterpart is RequestL2TickDataAsync.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> SubscribeL2Tick(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameters)
        {
            return global::Weldalio.Api.Quotes.Protocols.Tick.L2TickExtention.SubscribeL2Tick(global::Weldalio.Core.DataCenter.Current, parameters);
        }

        /// <summary>
        /// Not async: the helper's task is returned directly, with no extra state machine. An
        /// exception the helper throws before producing its task therefore comes straight out of
        /// this call instead of being stored in a task.
        /// </summary>
        public global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.IOrderReplyData> RequestOrderDataAsync(Weldalio.Core.Interfaces.Model.IOrderQuoteParameter parameters)
        {
            return global::Weldalio.Api.Quotes.OrderLevelExtention.RequestL2OrderDataAsync(global::Weldalio.Core.DataCenter.Current, parameters);
        }

        /// <summary>
        /// Live level-2 order feed, paired with RequestOrderDataAsync through the same
        /// IOrderQuoteParameter.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IOrderSubscribeData> SubscribeL2Order(Weldalio.Core.Interfaces.Model.IOrderQuoteParameter parameters)
        {
            return global::Weldalio.Api.Quotes.Protocols.Tick.L2OrderExtention.SubscribeOrder(global::Weldalio.Core.DataCenter.Current, parameters);
        }

        /// <summary>
        /// Order-tick data arrives as an ITickMarketReplyData, the same reply type as the plain
        /// tick requests, although it comes from a different helper.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData> RequestL2OrderTickDataAsync(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameters)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData result = await global::Weldalio.Api.Quotes.OrderTickLevelExtention.RequestL2OrderTickDataAsync(global::Weldalio.Core.DataCenter.Current, parameters);
            return result;
        }

        /// <summary>
        /// Live order-tick feed matching RequestL2OrderTickDataAsync.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> SubscribeL2OrderTick(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameters)
        {
            return global::Weldalio.Api.Quotes.Protocols.Tick.L2OrderTickExtention.SubscribeOrderTick(global::Weldalio.Core.DataCenter.Current, parameters);
        }

        /// <summary>
        /// The bid/ask rank request takes IRealtimeQuoteParameters rather than a tick parameter, so
        /// callers build it the way they build a realtime request.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.IRankReplyData> RequestL2BidAsk500RankDataAsync(Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters parameters)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.IRankReplyData result = await global::Weldalio.Api.Quotes.BidAsk500RankLevelExtention.RequestL2BidAsk500RankDataAsync(global::Weldalio.Core.DataCenter.Current, parameters);
            return result;
        }

        /// <summary>
        /// Live rank feed; same parameter type as RequestL2BidAsk500RankDataAsync.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IRankSubscribeData> SubscribeL2BidAsk500Rank(Weldalio.Core.Interfaces.Model.IRealtimeQuoteParameters parameters)
        {
            return global::Weldalio.Api.Quotes.Protocols.Tick.L2BidAsk500RankExtention.SubscribeL2BidAsk500Rank(global::Weldalio.Core.DataCenter.Current, parameters);
        }

        /// <summary>
        /// Buy-side withdrawal data is returned in the shared tick reply shape.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData> RequestL2BuyWithdrawDataAsync(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameters)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData result = await global::Weldalio.Api.Quotes.BuyWithdrawLevelExtention.RequestL2BuyWithdrawDataAsync(global::Weldalio.Core.DataCenter.Current, parameters);
            return result;
        }

        /// <summary>
        /// Live buy-withdrawal feed paired with RequestL2BuyWithdrawDataAsync.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> SubscribeL2BuyWithdraw(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameters)
        {
            return global::Weldalio.Api.Quotes.Protocols.Tick.L2BuyWithdrawExtention.SubscribeBuyWithdraw(global::Weldalio.Core.DataCenter.Current, parameters);
        }

        /// <summary>
        /// Sell-side mirror of RequestL2BuyWithdrawDataAsync: same parameter and reply types,
        /// different helper.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData> RequestL2SellWithdrawDataAsync(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameters)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData result = await global::Weldalio.Api.Quotes.SellWithdrawLevelExtention.RequestL2SellWithdrawDataAsync(global::Weldalio.Core.DataCenter.Current, parameters);
            return result;
        }

        /// <summary>
        /// Live sell-withdrawal feed paired with RequestL2SellWithdrawDataAsync.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> SubscribeL2SellWithdraw(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameters)
        {
            return global::Weldalio.Api.Quotes.Protocols.Tick.L2SellWithdrawExtention.SubscribeSellWithdraw(global::Weldalio.Core.DataCenter.Current, parameters);
        }

        /// <summary>
        /// Intraday tick subscription; SubscribeTick calls this for Intraday and for any
        /// unrecognised TradeClass.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> SubscribeIntradayTick(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameters)
        {
            return global::Weldalio.Api.Quotes.Protocols.Tick.OrderExtention.SubscribeIntradayTick(global::Weldalio.Core.DataCenter.Current, parameters);
        }

        /// <summary>
        /// Pre-market tick subscription, reached through the PreMarket case of SubscribeTick.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> SubscribePreMarketTick(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameters)
        {
            return global::Weldalio.Api.Quotes.Protocols.Tick.OrderExtention.SubscribePreMarketTick(global::Weldalio.Core.DataCenter.Current, parameters);
        }

        /// <summary>
        /// Routes to one of the session tick requests by TradeClass. Each await uses
        /// ConfigureAwait(false), so the code after it may run on a pool thread rather than the
        /// caller's context. The default case covers any value outside the three named ones: for
        /// example, a TradeClass cast from an integer with no matching member takes that branch and
        /// yields intraday ticks.
        /// </summary>
        public async System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData> RequestTickDataAsync(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameters, Weldalio.Core.TradeClass tradeClass)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData result;
            switch (tradeClass)
            {
                case Weldalio.Core.TradeClass.PreMarket:
                    {
                        Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData item = await this.RequestPreMarketTickDataAsync(parameters).ConfigureAwait(false);
                        result = item;
                        // Clearing item after the copy does not change result, which already holds
                        // the same reference; the reply returned is the one the chosen method
                        // produced.
                        item = null;
                        break;
                    }
                case Weldalio.Core.TradeClass.Intraday:
                    {
                        Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData item = await this.RequestIntradayTickDataAsync(parameters).ConfigureAwait(false);
                        result = item;
                        item = null;
                        break;
                    }
                case Weldalio.Core.TradeClass.PostMarket:
                    {
                        Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData item = await this.RequestPostMarketTickDataAsync(parameters).ConfigureAwait(false);
                        result = item;
                        item = null;
                        break;
                    }
                // Same call as the Intraday case, so intraday is the fallback for anything
                // unmatched.
                default:
                    {
                        Weldalio.Core.Interfaces.Interface.Reponse.ITickMarketReplyData item = await this.RequestIntradayTickDataAsync(parameters).ConfigureAwait(false);
                        result = item;
                        item = null;
                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// Picks a tick subscription by TradeClass. PreMarket is matched in the switch; everything
        /// else enters default and is tested with ifs. For example, PostMarket fails the Intraday
        /// test, passes the PostMarket test and calls SubscribePostMarketTick. A value matching
        /// none of the three falls to the final else and gets the intraday feed.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> SubscribeTick(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameters, Weldalio.Core.TradeClass tradeClass)
        {
            global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> weldalio;
            switch (tradeClass)
            {
                case global::Weldalio.Core.TradeClass.PreMarket:
                    weldalio = SubscribePreMarketTick(parameters);
                    break;
                default:
                    if (tradeClass == global::Weldalio.Core.TradeClass.Intraday)
                    {
                        global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> weldalio2 = SubscribeIntradayTick(parameters);
                        weldalio = weldalio2;
                        weldalio2 = null;
                        // This break leaves the whole switch, so the PostMarket test below is
                        // skipped once Intraday has matched.
                        break;
                    }
                    if (tradeClass == global::Weldalio.Core.TradeClass.PostMarket)
                    {
                        global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> weldalio2 = SubscribePostMarketTick(parameters);
                        weldalio = weldalio2;
                        weldalio2 = null;
                    }
                    else
                    {
                        global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> weldalio2 = SubscribeIntradayTick(parameters);
                        weldalio = weldalio2;
                        weldalio2 = null;
                    }
                    break;
            }

            return weldalio;
        }

        /// <summary>
        /// Post-market tick subscription used by SubscribeTick; it sits after SubscribeTick in the
        /// class, but member order has no effect on the call.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> SubscribePostMarketTick(Weldalio.Core.Interfaces.Model.ITickQuoteParameter parameters)
        {
            return global::Weldalio.Api.Quotes.Protocols.Tick.OrderExtention.SubscribePostMarketTick(global::Weldalio.Core.DataCenter.Current, parameters);
        }

        /// <summary>
        /// Intraday trend request; RequestTrendDataAsync uses it for Intraday, for its default
        /// argument, and for any unrecognised TradeClass.
        /// </summary>
        public async System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ITrendReplyData> RequestIntradayTrendDataAsync(Weldalio.Core.Interfaces.Model.ITrendQuotePamameters parameters)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ITrendReplyData trendResultData = await global::Weldalio.Api.Quotes.Protocols.Trend.TrendExtention.GetIntradayTrendAsync(global::Weldalio.Core.DataCenter.Current, parameters);
            return trendResultData;
        }

        /// <summary>
        /// Pre-market trend request, reached through RequestTrendDataAsync with PreMarket.
        /// </summary>
        public async System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ITrendReplyData> RequestPreMarketTrendDataAsync(Weldalio.Core.Interfaces.Model.ITrendQuotePamameters parameters)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ITrendReplyData trendResultData = await global::Weldalio.Api.Quotes.Protocols.Trend.TrendExtention.GetPreMarketTrendAsync(global::Weldalio.Core.DataCenter.Current, parameters);
            return trendResultData;
        }

        /// <summary>
        /// Post-market trend request, reached through RequestTrendDataAsync with PostMarket.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ITrendReplyData> RequestPostMarketTrendDataAsync(Weldalio.Core.Interfaces.Model.ITrendQuotePamameters parameters)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ITrendReplyData trendResultData = await global::Weldalio.Api.Quotes.Protocols.Trend.TrendExtention.GetPostMarketTrendAsync(global::Weldalio.Core.DataCenter.Current, parameters);
            return trendResultData;
        }

        /// <summary>
        /// Call-auction data goes through CallAuctionExtensions in this project's own Snapshots
        /// namespace, not through a Weldalio protocol helper, though it still receives the current
        /// data center.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ICallAuctionReplyData> RequestCallAuctionDataAsync(Weldalio.Core.Interfaces.Model.ICallAuctionParameters parameters)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ICallAuctionReplyData result = await global::Snapshots.CallAuctionExtensions.CallAuctionDataAsync(global::Weldalio.Core.DataCenter.Current, parameters);
            return result;
        }

        /// <summary>
        /// Intraday trend subscription; SubscribeTrend calls this for Intraday and for any
        /// unmatched TradeClass.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> SubscribeIntradayTrend(Weldalio.Core.Interfaces.Model.ITrendQuotePamameters parameters)
        {
            return global::Weldalio.Api.Quotes.Protocols.Trend.TrendExtention.SubscribeIntradayTrend(global::Weldalio.Core.DataCenter.Current, parameters);
        }

        /// <summary>
        /// Pre-market trend subscription, chosen by the PreMarket case of SubscribeTrend.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> SubscribePreMarketTrend(Weldalio.Core.Interfaces.Model.ITrendQuotePamameters parameters)
        {
            return global::Weldalio.Api.Quotes.Protocols.Trend.TrendExtention.SubscribePreMarketTrend(global::Weldalio.Core.DataCenter.Current, parameters);
        }

        /// <summary>
        /// Post-market trend subscription, chosen by the PostMarket test in SubscribeTrend.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> SubscribePostMarketTrend(Weldalio.Core.Interfaces.Model.ITrendQuotePamameters parameters)
        {
            return global::Weldalio.Api.Quotes.Protocols.Trend.TrendExtention.SubscribePostMarketTrend(global::Weldalio.Core.DataCenter.Current, parameters);
        }

        /// <summary>
        /// Same routing as SubscribeTick, but for trend feeds. PreMarket is matched by the case
        /// label; Intraday and PostMarket are tested inside default; any other value gets the
        /// intraday feed. If a session is added, it has to be handled in both places for the two
        /// dispatchers to stay aligned.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> SubscribeTrend(Weldalio.Core.Interfaces.Model.ITrendQuotePamameters parameters, Weldalio.Core.TradeClass tradeClass)
        {
            global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> weldalio;
            switch (tradeClass)
            {
                case global::Weldalio.Core.TradeClass.PreMarket:
                    weldalio = SubscribePreMarketTrend(parameters);
                    break;
                default:
                    if (tradeClass == global::Weldalio.Core.TradeClass.Intraday)
                    {
                        global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> weldalio2 = SubscribeIntradayTrend(parameters);
                        weldalio = weldalio2;
                        weldalio2 = null;
                        // Exits the switch once Intraday has matched, skipping the PostMarket
                        // test.
                        break;
                    }
                    if (tradeClass == global::Weldalio.Core.TradeClass.PostMarket)
                    {
                        global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> weldalio2 = SubscribePostMarketTrend(parameters);
                        weldalio = weldalio2;
                        weldalio2 = null;
                    }
                    else
                    {
                        global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Interface.Models.IQuoteSubscribeData> weldalio2 = SubscribeIntradayTrend(parameters);
                        weldalio = weldalio2;
                        weldalio2 = null;
                    }
                    break;
            }

            return weldalio;
        }

        /// <summary>
        /// Defaults to Intraday when no TradeClass is given. Unlike RequestTickDataAsync, these
        /// awaits have no ConfigureAwait(false), so each continuation resumes on the caller's
        /// captured context where one exists.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ITrendReplyData> RequestTrendDataAsync(Weldalio.Core.Interfaces.Model.ITrendQuotePamameters parameters, Weldalio.Core.TradeClass tradeClass = Weldalio.Core.TradeClass.Intraday)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.ITrendReplyData result;
            switch (tradeClass)
            {
                case Weldalio.Core.TradeClass.PreMarket:
                    {
                        Weldalio.Core.Interfaces.Interface.Reponse.ITrendReplyData item = await this.RequestPreMarketTrendDataAsync(parameters);
                        result = item;
                        item = null;
                        break;
                    }
                case Weldalio.Core.TradeClass.Intraday:
                    {
                        Weldalio.Core.Interfaces.Interface.Reponse.ITrendReplyData item = await this.RequestIntradayTrendDataAsync(parameters);
                        result = item;
                        item = null;
                        break;
                    }
                case Weldalio.Core.TradeClass.PostMarket:
                    {
                        Weldalio.Core.Interfaces.Interface.Reponse.ITrendReplyData item = await this.RequestPostMarketTrendDataAsync(parameters);
                        result = item;
                        item = null;
                        break;
                    }
                // An unmatched TradeClass receives the same intraday trend reply as the Intraday
                // case.
                default:
                    {
                        Weldalio.Core.Interfaces.Interface.Reponse.ITrendReplyData item = await this.RequestIntradayTrendDataAsync(parameters);
                        result = item;
                        item = null;
                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// Option-block feed, returned as the helper's push wrapper with IOptionPushData items.
        /// </summary>
        public global::Weldalio.Core.Interfaces.Interface.IPushWrapper<Weldalio.Core.Interfaces.Models.IOptionPushData> SubscribeOptionBlock(Weldalio.Core.Interfaces.Models.IOptionBlockParameters parameters)
        {
            return global::Weldalio.Api.Quotes.Protocols.OptionBlock.OptionBlockExtention.SubscribeOptionBlock(global::Weldalio.Core.DataCenter.Current, parameters);
        }

        /// <summary>
        /// A null QueryNewsProvider yields a result with InvokeCode set to ClientInvalid and no
        /// Value, and the provider is never called. Otherwise only Value is set, so InvokeCode
        /// keeps whatever default BusinessResult gives it. Exceptions from the provider propagate
        /// through the returned task and are not turned into a result code.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryNewsFlashResponse>> QueryNewsFlashAsync(Weldalio.Core.Interfaces.DataAccess.Business.IQueryNewsFlashParameters parameters)
        {
            Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryNewsFlashResponse> result;
            if (this.DataProviders.QueryNewsProvider == null)
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryNewsFlashResponse>
                {
                    InvokeCode = Weldalio.Core.Interfaces.DataAccess.Business.ResultCode.ClientInvalid
                };
            }
            else
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryNewsFlashResponse>
                {
                    // The provider property is read a second time here, after the null check
                    // above, so each successful query evaluates it twice.
                    Value = await this.DataProviders.QueryNewsProvider?.QueryNewsFlash(parameters)
                };
            }

            return result;
        }

        /// <summary>
        /// Same null-check-then-wrap pattern as QueryNewsFlashAsync, using the hot-diagram
        /// provider.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryHotDiagramResponse>> QueryPlateHotDiagramAsync(Weldalio.Core.Interfaces.DataAccess.Business.IQueryHotDiagramParameters parameters)
        {
            Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryHotDiagramResponse> result;
            if (this.DataProviders.QueryHotDiagramProvider == null)
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryHotDiagramResponse>
                {
                    InvokeCode = Weldalio.Core.Interfaces.DataAccess.Business.ResultCode.ClientInvalid
                };
            }
            else
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryHotDiagramResponse>
                {
                    Value = await this.DataProviders.QueryHotDiagramProvider?.QueryPlateHotDiagram(parameters)
                };
            }

            return result;
        }

        /// <summary>
        /// A missing limit-up provider gives ClientInvalid; otherwise the provider's answer becomes
        /// Value without any check of its contents.
        /// </summary>
        public async System.Threading.Tasks.Task<Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryLimitUpperResponse>> QueryLimitUpperInfoAsync(Weldalio.Core.Interfaces.DataAccess.Business.IQueryLimitUpperParameters parameters)
        {
            Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryLimitUpperResponse> result;
            if (this.DataProviders.QueryLimitUpperProvider == null)
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryLimitUpperResponse>
                {
                    InvokeCode = Weldalio.Core.Interfaces.DataAccess.Business.ResultCode.ClientInvalid
                };
            }
            else
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryLimitUpperResponse>
                {
                    Value = await this.DataProviders.QueryLimitUpperProvider.QueryLimitUpperInfoAsync(parameters)
                };
            }

            return result;
        }

        /// <summary>
        /// Returns early when the provider is missing, but the outcome matches the if/else form of
        /// the other queries: ClientInvalid without Value, or a result whose only set member is
        /// Value.
        /// </summary>
        public async System.Threading.Tasks.Task<Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryCloudMapResponse>> QueryCloudMapInfoAsync(Weldalio.Core.Interfaces.DataAccess.Business.IQueryCloudMapParameters parameters)
        {
            if (this.DataProviders.QueryCloudMapProvider == null)
            {
                return new global::Api.Quotes.OrdersLevel.BusinessResult<global::Weldalio.Core.Interfaces.DataAccess.Business.IQueryCloudMapResponse>
                {
                    InvokeCode = Weldalio.Core.Interfaces.DataAccess.Business.ResultCode.ClientInvalid
                };
            }

            global::Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryCloudMapResponse> result = new global::Api.Quotes.OrdersLevel.BusinessResult<global::Weldalio.Core.Interfaces.DataAccess.Business.IQueryCloudMapResponse>
            {
                Value = await this.DataProviders.QueryCloudMapProvider.QueryCloudMapInfoAsync(parameters)
            };
            return result;
        }

        /// <summary>
        /// Shares QueryNewsProvider with QueryNewsFlashAsync, so registering or removing that one
        /// provider switches both news queries on or off together.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryNewsConfigResponse>> QueryNewsConfigAsync(Weldalio.Core.Interfaces.DataAccess.Business.IQueryNewsConfigParameters parameters)
        {
            Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryNewsConfigResponse> result;
            if (this.DataProviders.QueryNewsProvider == null)
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryNewsConfigResponse>
                {
                    InvokeCode = Weldalio.Core.Interfaces.DataAccess.Business.ResultCode.ClientInvalid
                };
            }
            else
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryNewsConfigResponse>
                {
                    Value = await this.DataProviders.QueryNewsProvider.QueryNewsConfigAsync(parameters)
                };
            }

            return result;
        }

        /// <summary>
        /// Financial data through the finance provider; a missing provider yields ClientInvalid
        /// with no Value, as the other provider calls do.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IFinanceDataResponse>> QueryFinanceDataAsync<T>(Weldalio.Core.Interfaces.DataAccess.Business.IFinanceDataParameters parameters) where T : Weldalio.Core.Interfaces.DataAccess.Business.IFinanceDataResponse
        {
            // T is passed only to the provider call; the returned result is built with the
            // interface type, not with T.
            if (this.DataProviders.FinanceDataProvider == null)
            {
                return new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IFinanceDataResponse>
                {
                    InvokeCode = Weldalio.Core.Interfaces.DataAccess.Business.ResultCode.ClientInvalid
                };
            }
            return new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IFinanceDataResponse>
            {
                Value = await this.DataProviders.FinanceDataProvider.QueryFinanceData<T>(parameters)
            };
        }

        /// <summary>
        /// requestUrl and headerParams are passed through to the provider unchanged, nulls
        /// included. Any meaning of a null URL or null header set is up to the provider. A missing
        /// TelsatixDataProvider yields ClientInvalid with no Value.
        /// </summary>
        public async System.Threading.Tasks.Task<Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.ITelsatixIntervalDataResponse>> QueryTelsatixIntervalDataAsync(Weldalio.Core.Interfaces.DataAccess.Business.IQueryTelsatixIntervalParameters parameters, string requestUrl = null, System.Collections.Generic.IDictionary<string, string> headerParams = null)
        {
            Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.ITelsatixIntervalDataResponse> result;
            // A null provider is reported through InvokeCode, not by throwing, so callers must
            // check the code before reading Value.
            if (this.DataProviders.TelsatixDataProvider == null)
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.ITelsatixIntervalDataResponse>
                {
                    InvokeCode = Weldalio.Core.Interfaces.DataAccess.Business.ResultCode.ClientInvalid
                };
            }
            else
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.ITelsatixIntervalDataResponse>
                {
                    Value = await this.DataProviders.TelsatixDataProvider.RequestTelsatixIntervalDataAsync(parameters, requestUrl, headerParams)
                };
            }

            return result;
        }

        /// <summary>
        /// Shares TelsatixDataProvider with QueryTelsatixIntervalDataAsync, so both depend on the same
        /// registration. requestUrl and headerParams pass through unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task<Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.ITelsatixSpecificDataResponse>> QueryTelsatixSpecificDataAsync(Weldalio.Core.Interfaces.DataAccess.Business.IQueryTelsatixSpecificParameters parameters, string requestUrl = null, System.Collections.Generic.IDictionary<string, string> headerParams = null)
        {
            Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.ITelsatixSpecificDataResponse> result;
            // The same null test as the interval query; with no TelsatixDataProvider both Telsatix
            // queries return ClientInvalid.
            if (this.DataProviders.TelsatixDataProvider == null)
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.ITelsatixSpecificDataResponse>
                {
                    InvokeCode = Weldalio.Core.Interfaces.DataAccess.Business.ResultCode.ClientInvalid
                };
            }
            else
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.ITelsatixSpecificDataResponse>
                {
                    Value = await this.DataProviders.TelsatixDataProvider.RequestTelsatixSpecificDataAsync(parameters, requestUrl, headerParams)
                };
            }

            return result;
        }

        /// <summary>
        /// The detail and index queries both use QueryKeyRemindersProvider, so one registration
        /// serves both and a null one disables both.
        /// </summary>
        public async System.Threading.Tasks.Task<Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryKeyRemindersDetailResponse>> QueryKeyRemindersDetailAsync(Weldalio.Core.Interfaces.DataAccess.Business.IQueryKeyRemindersDetailParameters parameters)
        {
            Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryKeyRemindersDetailResponse> result;
            if (this.DataProviders.QueryKeyRemindersProvider == null)
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryKeyRemindersDetailResponse>
                {
                    InvokeCode = Weldalio.Core.Interfaces.DataAccess.Business.ResultCode.ClientInvalid
                };
            }
            else
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryKeyRemindersDetailResponse>
                {
                    Value = await this.DataProviders.QueryKeyRemindersProvider.QueryKeyRemindersDetail(parameters)
                };
            }

            return result;
        }

        /// <summary>
        /// Index counterpart of QueryKeyRemindersDetailAsync, with the same provider and the same
        /// ClientInvalid path.
        /// </summary>
        public async System.Threading.Tasks.Task<Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryKeyRemindersIndexResponse>> QueryKeyRemindersIndexAsync(Weldalio.Core.Interfaces.DataAccess.Business.IQueryKeyRemindersIndexParameters parameters)
        {
            Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryKeyRemindersIndexResponse> result;
            if (this.DataProviders.QueryKeyRemindersProvider == null)
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryKeyRemindersIndexResponse>
                {
                    InvokeCode = Weldalio.Core.Interfaces.DataAccess.Business.ResultCode.ClientInvalid
                };
            }
            else
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryKeyRemindersIndexResponse>
                {
                    Value = await this.DataProviders.QueryKeyRemindersProvider.QueryKeyRemindersIndex(parameters)
                };
            }

            return result;
        }

        /// <summary>
        /// Volume-profile query via QueryVolumeProfileProvider; with no provider it returns
        /// ClientInvalid and makes no call.
        /// </summary>
        public async System.Threading.Tasks.Task<Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryVolumeProfileResponse>> QueryVolumeProfileAsync(Weldalio.Core.Interfaces.DataAccess.Business.IQueryVolumeProfileParameters parameters)
        {
            Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryVolumeProfileResponse> result;
            if (this.DataProviders.QueryVolumeProfileProvider == null)
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryVolumeProfileResponse>
                {
                    InvokeCode = Weldalio.Core.Interfaces.DataAccess.Business.ResultCode.ClientInvalid
                };
            }
            else
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryVolumeProfileResponse>
                {
                    Value = await this.DataProviders.QueryVolumeProfileProvider.QueryVolumeProfile(parameters)
                };
            }

            return result;
        }

        /// <summary>
        /// Trade-date query via TradeDateProvider; on success the provider's answer becomes Value,
        /// unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task<Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryTradeDateResponse>> QueryTradeDateAsync(Weldalio.Core.Interfaces.DataAccess.Business.IQueryTradeDateParameters parameters)
        {
            Weldalio.Core.Interfaces.DataAccess.Business.IResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryTradeDateResponse> result;
            if (this.DataProviders.TradeDateProvider == null)
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryTradeDateResponse>
                {
                    InvokeCode = Weldalio.Core.Interfaces.DataAccess.Business.ResultCode.ClientInvalid
                };
            }
            else
            {
                result = new global::Api.Quotes.OrdersLevel.BusinessResult<Weldalio.Core.Interfaces.DataAccess.Business.IQueryTradeDateResponse>
                {
                    Value = await this.DataProviders.TradeDateProvider.QueryTradeDateAsync(parameters)
                };
            }

            return result;
        }

        /// <summary>
        /// Not provider-based: it calls the orders-level extension with the current data center and
        /// returns its reply directly. There is no ClientInvalid wrapping here, so failures come
        /// only from the helper itself.
        /// </summary>
        public async System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.IOrdersLevelReplyData> QueryOrdersLevelAsync(Weldalio.Core.Interfaces.DataAccess.Business.IOrdersLevelParameters parameters)
        {
            Weldalio.Core.Interfaces.Interface.Reponse.IOrdersLevelReplyData result = await global::Api.Quotes.OrdersLevel.OrdersLevelExtensions.RequestOrdersLevelAsync(global::Weldalio.Core.DataCenter.Current, parameters);
            return result;
        }

        /// <summary>
        /// Security search goes to the static SecuritySearch helper with only the caller's
        /// parameters; neither the data center nor any provider is involved, and the task is
        /// returned without awaiting.
        /// </summary>
        public System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Interface.Reponse.ISearchSecuritiesResponse> SearchSecuritiesAsync(Weldalio.Core.Interfaces.DataAccess.Business.ISearchSecuritiesParameters parameters)
        {
            return global::Snapshots.SecuritySearch.SearchSecuritiesAsync(parameters);
        }

        /// <summary>
        /// History snapshots come from SnapshotLoader with the caller's parameters alone; the task
        /// is passed through directly, as in SearchSecuritiesAsync.
        /// </summary>
        public System.Threading.Tasks.Task<Weldalio.Core.Interfaces.Reponse.IHistorySnapshotReplyData> QueryHistorySnapshotAsync(Weldalio.Core.Interfaces.Model.IHistorySnapshotParameters parameters)
        {
            return global::Snapshots.SnapshotLoader.LoadHistorySnapshotAsync(parameters);
        }

        /// <summary>
        /// Set once in the constructor. DebuggerBrowsable Never hides it from debugger variable
        /// views, so inspect it through the ParameterFactory property instead.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly global::Weldalio.Core.Interfaces.IDataParameterFactory parameterFactory;

        /// <summary>
        /// Set once in the constructor; every business query reads its provider through this
        /// reference on each call.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly global::Weldalio.Core.Interfaces.DataAccess.DataProviders.IDataProviders dataProviders;

        /// <summary>
        /// Not readonly, because the ContextProvider setter replaces it. The initializer runs
        /// before the constructor body, so each accessor starts with its own
        /// SessionContextProvider.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private global::Weldalio.Core.Interfaces.DataAccess.Context.IContextProvider contextProvider = new global::Api.Quotes.OrdersLevel.SessionContextProvider();

        /// <summary>
        /// Created once per accessor by its initializer and never reassigned, so ToolsProviders
        /// always returns this same object.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly global::Weldalio.Core.Interfaces.Interface.DataAccess.IToolsProviders toolsProviders = new global::Snapshots.ToolsProviders();
    }
}
