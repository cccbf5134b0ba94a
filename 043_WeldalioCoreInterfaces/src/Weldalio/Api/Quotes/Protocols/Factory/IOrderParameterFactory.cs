/*
 * Declares the order-quote request builders that IDataParameterFactory.Order exposes. The
 * overloads fall into six groups by how the data is bounded: a count, nothing, a start and end, a
 * start and end with a trade date, an IBaseTimeRange, or a count with a long end time. These are
 * ITickParameterFactory's six shapes. Each group comes three ways: plain, with an OrderType, and
 * with an OrderType plus an int superTrade.
 */
using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Api.Quotes.Protocols.Factory
{

    public interface IOrderParameterFactory
    {
        /// <summary>
        /// Bounded by a uint count; the next two overloads repeat it with an OrderType, then with
        /// superTrade as well.
        /// </summary>
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count);
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count, Core.Interfaces.Model.OrderType orderType);
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count, Core.Interfaces.Model.OrderType orderType, int superTrade);
        /// <summary>
        /// Takes no count and no time argument at all.
        /// </summary>
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields);
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, Core.Interfaces.Model.OrderType orderType);
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, Core.Interfaces.Model.OrderType orderType, int superTrade);
        /// <summary>
        /// Start and end are DateTime. superTrade is accepted only together with an OrderType,
        /// never on its own.
        /// </summary>
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime);
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime, Core.Interfaces.Model.OrderType orderType);
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime, Core.Interfaces.Model.OrderType orderType, int superTrade);
        /// <summary>
        /// Adds a separate tradeDate to the start and end.
        /// </summary>
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime, DateTime tradeDate);
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime, DateTime tradeDate, Core.Interfaces.Model.OrderType orderType);
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime, DateTime tradeDate, Core.Interfaces.Model.OrderType orderType, int superTrade);
        /// <summary>
        /// The range may come from ITimeRangeBuilder.Build.
        /// </summary>
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, Core.Interfaces.Model.IBaseTimeRange timeRange);
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, Core.Interfaces.Model.IBaseTimeRange timeRange, Core.Interfaces.Model.OrderType orderType);
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, Core.Interfaces.Model.IBaseTimeRange timeRange, Core.Interfaces.Model.OrderType orderType, int superTrade);
        /// <summary>
        /// The end is a long here, so a call that passes a DateTime with a count matches none of
        /// these three.
        /// </summary>
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count, long endTime);
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count, long endTime, Core.Interfaces.Model.OrderType orderType);
        Core.Interfaces.Model.IOrderQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count, long endTime, Core.Interfaces.Model.OrderType orderType, int superTrade);
    }
}
