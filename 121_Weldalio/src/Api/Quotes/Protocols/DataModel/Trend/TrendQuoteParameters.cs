/*
 * Trend quote request parameters whose time values are read-only views of TimeRange, each 0 when
 * TimeRange is null.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Serialization;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Trend;

class TrendQuoteParameters : ITrendQuotePamameters
{
    public Security Security
    {
        // Assigning replaces Securities with a one-item list.
        set { Securities = new List<Security>() { value }; }
    }

    public IReadOnlyCollection<Security> Securities { get; set; }

    public IReadOnlyCollection<QuoteField> Fields { get; set; }

    public long BeginTime => TimeRange?.BeginTime ?? 0;

    public long EndTime => TimeRange?.EndTime ?? 0;

    /// <summary>
    /// Unlike TickQuoteParameter, TradeDate falls back to 0 here, not -1.
    /// </summary>
    public long TradeDate => TimeRange?.TradeDate ?? 0;

    public IBaseTimeRange TimeRange { get; set; }
}
