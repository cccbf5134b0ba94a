/*
 * Factories that hand out the quote request builders and create parameter objects for business and
 * call auction queries. Each builder method returns a new instance, so a builder's stored settings
 * are not shared between queries. The parameter methods copy their arguments into a DataModel or
 * Protocols parameter type and return it behind an interface. The call auction methods differ only
 * in the values of two flags.
 */
using Weldalio.Api.Quotes.Protocols.V2;
using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Interface.Factory;
using Weldalio.Core.Interfaces.Models;
using Weldalio.Core.Protocols;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.Factory
{
    /// <summary>
    /// A fresh builder per call matters: builders keep their settings in fields, and some hand
    /// their own lists to the object they build, so reusing one would mix the contents of separate
    /// queries.
    /// </summary>
    internal class BuildersFactory : IBuildersFactory
    {
        public ITimeRangeBuilder CreateTimeRange()
        {
            return new TimeRangeBuilder();
        }

        public IIntervalTimeRangeBuilder CreateIntervalTimeRange()
        {
            return new IntervalTimeRangeBuilder();
        }

        public IIntervalIndexBuilder CreateIntervalIndex()
        {
            return new IntervalIndexBuilder();
        }

        public ISpecificIndexesBuilder CreateSpecificIndexes()
        {
            return new SpecificIndexesBuilder();
        }

        public ISpecificPageInfoBuilder CreateSpecificPageInfo()
        {
            return new SpecificPageInfoBuilder();
        }

        public ISpecificSortBuilder CreateSpecificSort()
        {
            return new SpecificSortBuilder();
        }

        public ISpecificFiltersBuilder CreateSpecificFilters()
        {
            return new SpecificFiltersBuilder();
        }

        public ISpecificCodeSelectorsBuilder CreateSpecificCodeSelectors()
        {
            return new SpecificCodeSelectorsBuilder();
        }
    }

    /// <summary>
    /// Most methods map their arguments onto a new parameter object, and the defaults in the
    /// signatures are the values used when a caller leaves those arguments out.
    /// </summary>
    internal class BusinessFactory : Weldalio.Core.Interfaces.Factory.sub.IBusinessParametersFactory
    {
        public IQueryLimitUpperParameters CreateQueryLimitUpperParameter(DateTimeOffset? timeOffset, List<string> filter)
        {
            return new DataModel.Params.QueryLimitUpperParameters();
        }

        public IQueryNewsConfigParameters CreateQueryNewsConfigParameter(string business, System.Globalization.CultureInfo Culture)
        {
            // The business key and the culture are copied as given, and a null culture is passed
            // through unchanged.
            return new DataModel.Params.QueryNewsConfigParameters
            {
                Business = business,
                CultureInfo = Culture
            };
        }

        public IQueryNewsFlashParameters CreateQueryNewsFlashParameter(string startNewsId, int infoListCount, List<string> tabs, System.Globalization.CultureInfo Culture, DateTimeOffset? tradeTime)
        {
            // All five arguments are copied unchanged, and tradeTime may be null.
            return new DataModel.Params.QueryNewsFlashParameters
            {
                StartNewsId = startNewsId,
                InfoListCount = infoListCount,
                Tabs = tabs,
                Culture = Culture,
                TradeTime = tradeTime
            };
        }

        public IQueryKeyRemindersDetailParameters CreateKeyRemindersDetailParameter(Security security)
        {
            return new DataModel.Params.QueryKeyRemindersDetailParameters { Security = security };
        }

        public IQueryKeyRemindersIndexParameters CreateKeyRemindersIndexParameter(Security security, int page, int size)
        {
            // Page and size are stored as given, with no range check here.
            return new DataModel.Params.QueryKeyRemindersIndexParameters
            {
                Security = security,
                Page = page,
                Size = size
            };
        }

        public IQueryVolumeProfileParameters CreateVolumeProfileParameter(
            Security security,
            string tradeDate,
            string tradePeriod,
            int count,
            int combine)
        {
            return new DataModel.Params.QueryVolumeProfileParameters
            {
                Security = security,
                TradeDate = tradeDate,
                TradePeriod = tradePeriod,
                Count = count,
                Combine = combine
            };
        }

        public IOptionBlockParameters CreateOptionBlockParameters(Security security)
        {
            // The single security is wrapped in a one-item list, because OptionBlockParameters
            // takes a list of securities.
            return new Protocols.Api.Subscribe.OptionBlockTrade.OptionBlockParameters()
            {
                Securities = new List<Security>() { security }
            };
        }

        /// <summary>
        /// next and prev both default to 10 and are passed directly to the constructor together
        /// with the trade date.
        /// </summary>
        public IQueryTradeDateParameters CreateTradeDateParameters(DateTime tradeDate, long next = 10, long prev = 10)
        {
            return new DataModel.Params.QueryTradeDateParameters(tradeDate, next, prev);
        }

        /// <summary>
        /// By default at least 200 orders are taken per level and allOrders is false. All five
        /// values go to the QueryOrdersLevelParameters constructor in this order.
        /// </summary>
        public IOrdersLevelParameters CreateOrdersLevelParameters(
            Security security,
            int orderSide,
            string orderLevels,
            int minOrdersPerLevel = 200,
            bool allOrders = false)
        {
            return new DataModel.Params.QueryOrdersLevelParameters(security, orderSide, orderLevels, minOrdersPerLevel, allOrders);
        }

        /// <summary>
        /// limit defaults to 20 when it is omitted.
        /// </summary>
        public ISearchSecuritiesParameters CreateSecuritiesSearchParameters(string keyword, int limit = 20)
        {
            return new Protocols.Api.Request.SearchSecurities.SearchSecuritiesParameters(keyword, limit);
        }


    }

    /// <summary>
    /// All four methods build the same CallAuctionParameters and change only two flags. Opening
    /// sets IsCloseAuction to false and closing sets it to true, while the history variants set
    /// IsHistory to true and the others set it to false.
    /// </summary>
    internal class CallAuctionParameterFacotry : Weldalio.Core.Interfaces.ICallAuctionParameterFactory
    {
        public ICallAuctionParameters CreateOpeningAuction(Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange)
        {
            return new DataModel.Trend.CallAuctionParameters()
            {
                Security = security,
                Fields = fields,
                TimeRange = timeRange,
                IsCloseAuction = false,
                IsHistory = false,
            };
        }

        public ICallAuctionParameters CreateClosingAuction(Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange)
        {
            return new DataModel.Trend.CallAuctionParameters()
            {
                Security = security,
                Fields = fields,
                TimeRange = timeRange,
                IsCloseAuction = true,
                IsHistory = false,
            };
        }

        public ICallAuctionParameters CreateHistoryOpeningAuction(Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange)
        {
            return new DataModel.Trend.CallAuctionParameters()
            {
                Security = security,
                Fields = fields,
                TimeRange = timeRange,
                IsCloseAuction = false,
                IsHistory = true,
            };
        }

        public ICallAuctionParameters CreateHistoryClosingAuction(Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange)
        {
            return new DataModel.Trend.CallAuctionParameters()
            {
                Security = security,
                Fields = fields,
                TimeRange = timeRange,
                IsCloseAuction = true,
                IsHistory = true,
            };
        }
    }
}
