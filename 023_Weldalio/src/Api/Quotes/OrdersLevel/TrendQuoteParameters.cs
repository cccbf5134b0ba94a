/*
 * Holds the parameters for a trend quote query: the securities, fields and time range, with the
 * begin, end and trade-date getters reading from TimeRange.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;

namespace Api.Quotes.OrdersLevel;

/// <summary>
/// 趋势行情查询参数
/// </summary>
internal class TrendQuoteParameters : ITrendQuotePamameters, ISerializer, ISecuritiesHolder, IFieldsHolder, ITimeRangeHolder
{
    public void SetSecurity(Security security)
    {
        Securities = new List<Security>() { security };
    }

    public IReadOnlyCollection<Security> Securities { get; set; }

    public IReadOnlyCollection<QuoteField> Fields { get; set; }

    /// <summary>
    /// With no TimeRange set, each of the three getters returns 0 instead of failing.
    /// </summary>
    public long GetBeginTime() => TimeRange?.BeginTime ?? 0L;

    public long GetEndTime() => TimeRange?.EndTime ?? 0L;

    public long GetTradeDate() => TimeRange?.TradeDate ?? 0;

    public IBaseTimeRange TimeRange { get; set; }
}
