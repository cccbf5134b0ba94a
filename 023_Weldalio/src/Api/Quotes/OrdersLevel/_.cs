/*
 * Builds the parameter objects that describe quote and business data requests, one factory class
 * per request family. DataParameterFactory creates one instance of each sub-factory when it is
 * constructed and exposes them through read-only properties, so callers reach every family from a
 * single object. Each factory method creates a new parameter object on every call, copies its
 * arguments onto it and returns it behind an interface, so returned objects share no state with
 * each other. The candle and order factories build their time ranges by chaining calls on builders
 * obtained from ParamFactory.Builders and finishing with Build().
 */
using System;
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Factory;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Factory.sub;
using Weldalio.Core.Interfaces.Interface.Factory;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Models;

namespace Api.Quotes.OrdersLevel
{
    /// <summary>
    /// Hands out a new builder on every call, so two callers chaining From/To on their own builders
    /// never see each other's settings.
    /// </summary>
    class BuildersFactory : IBuildersFactory
    {
        public ITimeRangeBuilder CreateTimeRange() => new App.Dispatchers.TimeRangeBuilder();
        public IIntervalTimeRangeBuilder CreateIntervalTimeRange() => new App.Dispatchers.IntervalTimeRangeBuilder();
        public IIntervalIndexBuilder CreateIntervalIndex() => new App.Dispatchers.IntervalIndexBuilder();
        public ISpecificIndexesBuilder CreateSpecificIndexes() => new App.Dispatchers.SpecificIndexesBuilder();
        public ISpecificPageInfoBuilder CreateSpecificPageInfo() => new App.Dispatchers.SpecificPageInfoBuilder();
        public ISpecificSortBuilder CreateSpecificSort() => new App.Dispatchers.SpecificSortBuilder();
        /// <summary>
        /// These two builders are named without the App.Dispatchers prefix used by the six above,
        /// so they resolve through this namespace or one of the imported ones.
        /// </summary>
        public ISpecificFiltersBuilder CreateSpecificFilters() => new SpecificFiltersBuilder();
        public ISpecificCodeSelectorsBuilder CreateSpecificCodeSelectors() => new SpecificCodeSelectorsBuilder();
    }
    /// <summary>
    /// Turns loose business-query arguments into query objects, mostly by copying each argument
    /// onto a same-named property.
    /// </summary>
    class BusinessParametersFactory : IBusinessParametersFactory
    {
        public IQueryLimitUpperParameters CreateQueryLimitUpperParameter(DateTimeOffset? timeOffset, List<string> filter) => new LimitUpperQuery();
        /// <summary>
        /// The Culture argument lands on the CultureInfo property, while the news flash query below
        /// keeps the name Culture.
        /// </summary>
        public IQueryNewsConfigParameters CreateQueryNewsConfigParameter(string business, System.Globalization.CultureInfo Culture)
            => new NewsConfigQuery() { Business = business, CultureInfo = Culture };
        public IQueryNewsFlashParameters CreateQueryNewsFlashParameter(string startNewsId, int infoListCount, List<string> tabs, System.Globalization.CultureInfo Culture, DateTimeOffset? tradeTime)
            => new NewsFlashQuery { StartNewsId = startNewsId, InfoListCount = infoListCount, Tabs = tabs, Culture = Culture, TradeTime = tradeTime };
        public IQueryKeyRemindersDetailParameters CreateKeyRemindersDetailParameter(Security security) => new KeyRemindersDetailQuery() { Security = security };
        public IQueryKeyRemindersIndexParameters CreateKeyRemindersIndexParameter(Security security, int page, int size) => new KeyRemindersIndexQuery() { Security = security, Page = page, Size = size };
        public IQueryVolumeProfileParameters CreateVolumeProfileParameter(Security security, string tradeDate, string tradePeriod,
            int count, int combine) => new VolumeProfileQuery { Security = security, TradeDate = tradeDate, TradePeriod = tradePeriod, Count = count, Combine = combine };
        /// <summary>
        /// Option block parameters reuse the snapshot SecuritiesHolder type, wrapping the one
        /// security in a one-element list.
        /// </summary>
        public IOptionBlockParameters CreateOptionBlockParameters(Security security) => new Snapshots.SecuritiesHolder() { Securities = new List<Security>() { security } };
        /// <summary>
        /// The defaults are passed positionally to the TradeDateQuery constructor, so
        /// CreateTradeDateParameters(d) yields TradeDateQuery(d, 10, 10) and
        /// CreateTradeDateParameters(d, 5) yields TradeDateQuery(d, 5, 10).
        /// </summary>
        public IQueryTradeDateParameters CreateTradeDateParameters(DateTime tradeDate, long next = 10, long prev = 10)
            => new TradeDateQuery(tradeDate, next, prev);
        /// <summary>
        /// All five arguments are forwarded in the same order; with only the first three given,
        /// minOrdersPerLevel is 200 and allOrders is false.
        /// </summary>
        public IOrdersLevelParameters CreateOrdersLevelParameters(Security security, int orderSide, string orderLevels, int minOrdersPerLevel = 200, bool allOrders = false)
            => new OrdersLevelQuery(security, orderSide, orderLevels, minOrdersPerLevel, allOrders);
        /// <summary>
        /// Without an explicit limit the search is built with a limit of 20.
        /// </summary>
        public ISearchSecuritiesParameters CreateSecuritiesSearchParameters(string keyword, int limit = 20) => new Snapshots.SearchSecuritiesParameters(keyword, limit);
    }
    /// <summary>
    /// All four methods build the same object and differ only in the two flags: opening passes
    /// (false, false), closing (true, false), history opening (false, true) and history closing
    /// (true, true) to SetPreOpen and SetPostClose, so the flags follow the method chosen, not the
    /// flag names.
    /// </summary>
    class CallAuctionParameterFactory : ICallAuctionParameterFactory
    {
        public ICallAuctionParameters CreateOpeningAuction(Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange)
        {
            // Security goes in through SetSecurity rather than a property, and the flags are set
            // explicitly on every path instead of relying on defaults.
            CallAuctionParameters parameters = new CallAuctionParameters();
            parameters.SetSecurity(security);
            parameters.Fields = fields;
            parameters.TimeRange = timeRange;
            parameters.SetPreOpen(false);
            parameters.SetPostClose(false);
            return parameters;
        }
        public ICallAuctionParameters CreateClosingAuction(Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange)
        {
            CallAuctionParameters parameters = new CallAuctionParameters();
            parameters.SetSecurity(security);
            parameters.Fields = fields;
            parameters.TimeRange = timeRange;
            // SetPreOpen(true) is what distinguishes the closing variants from the opening ones
            // here.
            parameters.SetPreOpen(true);
            parameters.SetPostClose(false);
            return parameters;
        }
        public ICallAuctionParameters CreateHistoryOpeningAuction(Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange)
        {
            CallAuctionParameters parameters = new CallAuctionParameters();
            parameters.SetSecurity(security);
            parameters.Fields = fields;
            parameters.TimeRange = timeRange;
            parameters.SetPreOpen(false);
            // SetPostClose(true) is what distinguishes the history variants from the live ones.
            parameters.SetPostClose(true);
            return parameters;
        }
        public ICallAuctionParameters CreateHistoryClosingAuction(Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange)
        {
            CallAuctionParameters parameters = new CallAuctionParameters();
            parameters.SetSecurity(security);
            parameters.Fields = fields;
            parameters.TimeRange = timeRange;
            parameters.SetPreOpen(true);
            parameters.SetPostClose(true);
            return parameters;
        }
    }
    /// <summary>
    /// Overloads differ only in how the time range is given: two long bounds, a count of periods
    /// ending at a DateTime, two DateTime bounds, no range at all, or a range the caller already
    /// built.
    /// </summary>
    class CandleParameterFactory : ICandleParameterFactory
    {
        public ICandleQuoteParameters Create(Security security, IReadOnlyCollection<QuoteField> fields, RightStatus status, Period period,
            long beginTime, long endTime)
        {
            CandleQuoteParameters parameters = new CandleQuoteParameters();
            parameters.SetSecurity(security);
            parameters.Fields = fields;
            parameters.TimePeriod = period;
            // The long bounds go straight into From and To, so the range is exactly [beginTime,
            // endTime] in whatever unit the time range builder expects for longs.
            parameters.TimeRange = ParamFactory.Builders.CreateTimeRange().From(beginTime).To(endTime).Build();
            parameters.AdjustTtype = status;
            return parameters;
        }

        public ICandleQuoteParameters Create(Security security, IReadOnlyCollection<QuoteField> fields, RightStatus status, Period period,
            uint periodCount, DateTime endTime)
        {
            CandleQuoteParameters parameters = new CandleQuoteParameters();
            parameters.SetSecurity(security);
            parameters.Fields = fields;
            parameters.TimePeriod = period;
            // The start is given as FromOffSet(periodCount) rather than a time, so the range is
            // described as periodCount steps back from endTime; for example periodCount 100
            // produces FromOffSet(100).To(endTime).
            parameters.TimeRange = ParamFactory.Builders.CreateTimeRange().FromOffSet(periodCount).To(endTime).Build();
            parameters.AdjustTtype = status;
            return parameters;
        }

        public ICandleQuoteParameters Create(Security security, IReadOnlyCollection<QuoteField> fields, RightStatus status, Period period,
            DateTime beginTime, DateTime endTime)
        {
            CandleQuoteParameters parameters = new CandleQuoteParameters();
            parameters.SetSecurity(security);
            parameters.Fields = fields;
            parameters.TimePeriod = period;
            parameters.TimeRange = ParamFactory.Builders.CreateTimeRange().From(beginTime).To(endTime).Build();
            parameters.AdjustTtype = status;
            return parameters;
        }

        /// <summary>
        /// TimeRange is never assigned here, so it stays at whatever CandleQuoteParameters sets by
        /// default.
        /// </summary>
        public ICandleQuoteParameters Create(Security security, IReadOnlyCollection<QuoteField> fields, RightStatus status, Period period)
        {
            CandleQuoteParameters parameters = new CandleQuoteParameters();
            parameters.SetSecurity(security);
            parameters.Fields = fields;
            parameters.TimePeriod = period;
            parameters.AdjustTtype = status;
            return parameters;
        }
        /// <summary>
        /// Uses the constructor that takes security, fields and the range together instead of
        /// SetSecurity, and assigns the caller's range as given without building a new one.
        /// </summary>
        public ICandleQuoteParameters Create(Security security, IReadOnlyCollection<QuoteField> fields, RightStatus status, Period period, IBaseTimeRange timeRange)
            => new CandleQuoteParameters(security, fields, timeRange) { TimePeriod = period, AdjustTtype = status };
        /// <summary>
        /// Indicator requests use a different type: the security is wrapped in a one-element
        /// Securities list, CalcFields carries the indicator field classes, and no quote field list
        /// is set.
        /// </summary>
        public ICandleIndicatorQuoteParameters CreateIndicator(Security security, RightStatus status, Period period, IBaseTimeRange timeRange,
            List<CalcFieldsClass> fieldsClassArray) => new KlineRequests.IndicatorKlineRequest
            {
                Securities = new List<Security> { security }, TimePeriod = period, CalcFields = fieldsClassArray, TimeRange = timeRange, AdjustTtype = status
            };
    }
    /// <summary>
    /// Both overloads produce the same shape; the single-security form wraps its argument in a
    /// one-element list.
    /// </summary>
    class CodeParameterFactory : ICodeParameterFactory
    {
        public ICodeParameters Create(IReadOnlyCollection<Security> securities) => new CodeParameters { Securities = securities };
        public ICodeParameters Create(Security security) => new CodeParameters { Securities = new List<Security> { security } };
    }

    /// <summary>
    /// Both methods only assemble request data models; page info, sort and filters default to null
    /// and are stored as null, so any handling of their absence happens wherever the model is
    /// consumed.
    /// </summary>
    class TelsatixParameterFactory : ITelsatixParameterFactory
    {
        public IQueryTelsatixSpecificParameters CreateSpecificParameters(SpecificCodeSelectors codeSelectors, List<SpecificIndexes> Indexes, SpecificPageInfo PageInfo = null, List<SpecificSort> Sort = null, SpecificFilters Filters = null)
        {
            RequestSpecificDataModel specificParameters = new RequestSpecificDataModel()
            {
                CodeSelectors = codeSelectors,
                Indexes = Indexes,
                PageInfo = PageInfo,
                Sort = Sort,
                Filters = Filters
            };
            return specificParameters;
        }

        /// <summary>
        /// The interval request carries just a time range and the index list, with no code
        /// selectors, paging, sort or filters.
        /// </summary>
        public IQueryTelsatixIntervalParameters CreateIntervalParameters(IntervalTimeRange TimeRange, List<IntervalIndex> Indexes)
        {
            RequestIntervalDataModel intervalParameters = new RequestIntervalDataModel
            {
                TimeRange = TimeRange,
                Indexes = Indexes
            };
            return intervalParameters;
        }
    }
    /// <summary>
    /// Each sub-factory is created once in a field initializer, so repeated reads of a property on
    /// one DataParameterFactory return the same instance, while two DataParameterFactory objects
    /// hold separate sets.
    /// </summary>
    class DataParameterFactory : IDataParameterFactory
    {
        private readonly IRealtimeParameterFactory realtime = new RealtimeQuoteParameterFactory();
        public IRealtimeParameterFactory Realtime => realtime;

        readonly ICandleParameterFactory candle = new CandleParameterFactory();
        public ICandleParameterFactory Candle => candle;

        readonly ITrendParameterFactory trend = new TrendQuoteParameterFactory();
        public ITrendParameterFactory Trend => trend;

        readonly ICodeParameterFactory code = new CodeParameterFactory();
        public ICodeParameterFactory Code => code;

        readonly ITickParameterFactory tick = new TickQuoteParameterFactory();
        public ITickParameterFactory Tick => tick;

        readonly IOrderParameterFactory order = new OrderParameterFactory();
        public IOrderParameterFactory Order => order;

        readonly ISortParameterFactory sort = new SortQuoteParameterFactory();
        public ISortParameterFactory Sort => sort;

        /// <summary>
        /// The candle and order factories in this file reach builders through
        /// ParamFactory.Builders, not through this property.
        /// </summary>
        readonly IBuildersFactory builders = new BuildersFactory();
        public IBuildersFactory Builders => builders;

        readonly IBusinessParametersFactory business = new BusinessParametersFactory();
        public IBusinessParametersFactory Business => business;

        readonly ITelsatixParameterFactory telsatixBuilders = new TelsatixParameterFactory();
        public ITelsatixParameterFactory TelsatixBuilders => telsatixBuilders;

        readonly ICallAuctionParameterFactory callAuction = new CallAuctionParameterFactory();
        public ICallAuctionParameterFactory CallAuction => callAuction;

        readonly IHistorySnapshotParameterFactory historySnapshot = new HistorySnapshotParameterFactory();
        public IHistorySnapshotParameterFactory HistorySnapshot => historySnapshot;
    }
    /// <summary>
    /// The single-security overload wraps its security in a one-element list; both forward date,
    /// securities, fields and sourceId in the same order to one HistorySnapshot constructor.
    /// </summary>
    class HistorySnapshotParameterFactory : IHistorySnapshotParameterFactory
    {
        public IHistorySnapshotParameters Create(DateTime snapshotDate, Security security, IReadOnlyCollection<QuoteField> fields, string sourceId)
            => new Snapshots.HistorySnapshot(snapshotDate, new List<Security> { security }, fields, sourceId);
        public IHistorySnapshotParameters Create(DateTime snapshotDate, IReadOnlyCollection<Security> securities, IReadOnlyCollection<QuoteField> fields, string sourceId)
            => new Snapshots.HistorySnapshot(snapshotDate, securities, fields, sourceId);
    }
    /// <summary>
    /// Overloads combine a time-range choice with optional OrderType and SuperTrade: a count back
    /// to the latest entry on today, start and end on today, start and end on a given trade date, a
    /// caller-built range, a count back to a long end time on today, or no range at all; any
    /// property an overload does not set keeps the OrderQuoteParameter default.
    /// </summary>
    class OrderParameterFactory : IOrderParameterFactory
    {
        /// <summary>
        /// The chain FromOffSet(count).ToLatest().OnToday() counts back from the newest entry of
        /// today, so count 50 asks for FromOffSet(50) ending at the latest point.
        /// </summary>
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count) => new App.Dispatchers.OrderQuoteParameter(security, fields)
        {
            TimeRange = ParamFactory.Builders.CreateTimeRange().FromOffSet(count).ToLatest().OnToday().Build()
        };

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count, OrderType orderType) => new App.Dispatchers.OrderQuoteParameter(security, fields)
        {
            TimeRange = ParamFactory.Builders.CreateTimeRange().FromOffSet(count).ToLatest().OnToday().Build(),
            OrderType = orderType
        };

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count, OrderType orderType, int superTrade) => new App.Dispatchers.OrderQuoteParameter(security, fields)
        {
            TimeRange = ParamFactory.Builders.CreateTimeRange().FromOffSet(count).ToLatest().OnToday().Build(),
            OrderType = orderType, SuperTrade = superTrade
        };

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields) => new App.Dispatchers.OrderQuoteParameter(security, fields);

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, OrderType orderType) => new App.Dispatchers.OrderQuoteParameter(security, fields)
        {
            OrderType = orderType
        };

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, OrderType orderType, int superTrade)
            => new App.Dispatchers.OrderQuoteParameter(security, fields)
            {
                OrderType = orderType, SuperTrade = superTrade
            };

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime)
        {
            // Start and end come from the caller, but the date is pinned with OnToday, unlike the
            // tradeDate overloads further down that call OnTradeDate(tradeDate).
            App.Dispatchers.OrderQuoteParameter quteOrderParameters = new App.Dispatchers.OrderQuoteParameter(security, fields)
            {
                TimeRange = ParamFactory.Builders.CreateTimeRange().From(startTime).To(endTime).OnToday().Build()
            };
            return quteOrderParameters;
        }

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime,
            OrderType orderType)
        {
            // Same range as the previous overload with OrderType added; SuperTrade keeps its
            // default.
            App.Dispatchers.OrderQuoteParameter quteOrderParameters = new App.Dispatchers.OrderQuoteParameter(security, fields)
            {
                TimeRange = ParamFactory.Builders.CreateTimeRange().From(startTime).To(endTime).OnToday().Build(),
                OrderType = orderType
            };
            return quteOrderParameters;
        }

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime,
            OrderType orderType, int superTrade)
        {
            // The fullest same-day variant, setting range, OrderType and SuperTrade together in
            // one initializer.
            App.Dispatchers.OrderQuoteParameter quteOrderParameters = new App.Dispatchers.OrderQuoteParameter(security, fields)
            {
                TimeRange = ParamFactory.Builders.CreateTimeRange().From(startTime).To(endTime).OnToday().Build(),
                OrderType = orderType, SuperTrade = superTrade
            };
            return quteOrderParameters;
        }

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime, DateTime tradeDate)
        {
            // OnTradeDate(tradeDate) replaces OnToday, so the same start and end times can be
            // applied to an earlier session's date.
            App.Dispatchers.OrderQuoteParameter quteOrderParameters = new App.Dispatchers.OrderQuoteParameter(security, fields)
            {
                TimeRange = ParamFactory.Builders.CreateTimeRange().From(startTime).To(endTime).OnTradeDate(tradeDate).Build()
            };
            return quteOrderParameters;
        }

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime,
            DateTime tradeDate, OrderType orderType)
        {
            // Trade-date range plus OrderType; SuperTrade is left at its default.
            App.Dispatchers.OrderQuoteParameter quteOrderParameters = new App.Dispatchers.OrderQuoteParameter(security, fields)
            {
                TimeRange = ParamFactory.Builders.CreateTimeRange().From(startTime).To(endTime).OnTradeDate(tradeDate).Build(),
                OrderType = orderType
            };
            return quteOrderParameters;
        }

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime,
            DateTime tradeDate, OrderType orderType, int superTrade)
        {
            // Trade-date range with both OrderType and SuperTrade, mirroring the same-day overload
            // that also sets all three.
            App.Dispatchers.OrderQuoteParameter quteOrderParameters = new App.Dispatchers.OrderQuoteParameter(security, fields)
            {
                TimeRange = ParamFactory.Builders.CreateTimeRange().From(startTime).To(endTime).OnTradeDate(tradeDate).Build(),
                OrderType = orderType, SuperTrade = superTrade
            };
            return quteOrderParameters;
        }

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange) => new App.Dispatchers.OrderQuoteParameter(security, fields)
        {
            TimeRange = timeRange
        };

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange, OrderType orderType) =>
            new App.Dispatchers.OrderQuoteParameter(security, fields)
            {
                TimeRange = timeRange, OrderType = orderType
            };

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange, OrderType orderType, int superTrade) =>
            new App.Dispatchers.OrderQuoteParameter(security, fields)
            {
                TimeRange = timeRange, OrderType = orderType, SuperTrade = superTrade
            };

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count, long endTime) => new App.Dispatchers.OrderQuoteParameter(security, fields)
        {
            TimeRange = ParamFactory.Builders.CreateTimeRange().FromOffSet(count).To(endTime).OnToday().Build()
        };

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count, long endTime, OrderType orderType) =>
            new App.Dispatchers.OrderQuoteParameter(security, fields)
            {
                TimeRange = ParamFactory.Builders.CreateTimeRange().FromOffSet(count).To(endTime).OnToday().Build(), OrderType = orderType
            };

        /// <inheritdoc />
        public IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count, long endTime, OrderType orderType,
            int superTrade) => new App.Dispatchers.OrderQuoteParameter(security, fields)
        {
            TimeRange = ParamFactory.Builders.CreateTimeRange().FromOffSet(count).To(endTime).OnToday().Build(), OrderType = orderType,
            SuperTrade = superTrade
        };
    }
}
