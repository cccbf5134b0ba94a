/*
 * Builds tick quote requests for one security and a field list, and the overloads differ only in
 * the TimeRange they attach. Each range is either built with the shared ParamFactory time-range
 * builder or taken ready-made from the caller. Every builder chain ends with OnToday or
 * OnTradeDate and then Build.
 */
using System;
using System.Collections.Generic;
using Weldalio.Api.Quotes.Protocols.Factory;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;

namespace Api.Quotes.OrdersLevel;

/// <summary>
/// 分笔参数工厂类
/// </summary>
internal class TickQuoteParameterFactory : ITickParameterFactory
{
    /// <summary>
    /// In the count form, FromOffSet starts the range count entries back, and it runs to the latest
    /// entry on today.
    /// </summary>
    public ITickQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count)
    {
        return new TickQuoteRequest(security, fields)
        {
            TimeRange = ParamFactory.Builders.CreateTimeRange().FromOffSet(count).ToLatest().OnToday().Build()
        };
    }

    /// <summary>
    /// No TimeRange is assigned, so the request keeps whatever range its constructor sets.
    /// </summary>
    public ITickQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields)
    {
        return new TickQuoteRequest(security, fields);
    }

    public ITickQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime)
    {
        var param = new TickQuoteRequest(security, fields)
        {
            TimeRange = ParamFactory.Builders.CreateTimeRange().From(startTime).To(endTime).OnToday().Build()
        };
        return param;
    }

    /// <summary>
    /// 获取某日分笔
    /// </summary>
    /// <param name="fields"></param>
    /// <param name="startTime"></param>
    /// <param name="endTime"></param>
    /// <param name="tradeDate"></param>
    /// <returns>分笔参数</returns>
    public ITickQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, DateTime startTime, DateTime endTime, DateTime tradeDate)
    {
        // This matches the start/end overload, except that the range is pinned to tradeDate
        // instead of today.
        var param = new TickQuoteRequest(security, fields)
        {
            TimeRange = ParamFactory.Builders.CreateTimeRange().From(startTime).To(endTime).OnTradeDate(tradeDate).Build()
        };
        return param;
    }

    public ITickQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, IBaseTimeRange timeRange)
    {
        return new TickQuoteRequest(security, fields)
        {
            TimeRange = timeRange
        };
    }

    /// <summary>
    /// This works like the count form, but the range ends at the given endTime value instead of the
    /// latest entry.
    /// </summary>
    public ITickQuoteParameter Create(Security security, IReadOnlyCollection<QuoteField> fields, uint count, long endTime)
    {
        return new TickQuoteRequest(security, fields)
        {
            TimeRange = ParamFactory.Builders.CreateTimeRange().FromOffSet(count).To(endTime).OnToday().Build()
        };
    }
}
