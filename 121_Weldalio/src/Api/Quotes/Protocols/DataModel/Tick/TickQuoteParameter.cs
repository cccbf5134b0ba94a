/*
 * Holds the request parameters for a tick quote query: the securities, the fields and a time
 * range. BeginTime, EndTime and TradeDate forward to TimeRange. When TimeRange is null, the
 * getters return 0 for the two times and -1 for TradeDate.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Tick;

class TickQuoteParameter : ITickQuoteParameter
{
    public Security Security
    {
        // Write-only. Each assignment replaces any earlier Securities with a new one-item list.
        set { Securities = new List<Security>() { value }; }
    }

    public IReadOnlyCollection<Security> Securities { get; set; }

    public IReadOnlyCollection<QuoteField> Fields { get; set; }

    public long BeginTime
    {
        get
        {
            return TimeRange == null? 0 : TimeRange.BeginTime;
        }
        set
        {
            // Creates the range on first use, so any of the three setters can run first. Later
            // setters write into the same range.
            TimeRange ??= new BaseTimeRange();
            TimeRange.BeginTime = value;
        }
    }

    public long EndTime
    {
        get
        {
            return TimeRange == null ? 0 : TimeRange.EndTime;
        }
        set
        {
            TimeRange ??= new BaseTimeRange();
            TimeRange.EndTime = value;
        }
    }

    public int TradeDate
    {
        get
        {
            // With no range, TradeDate reads -1, while BeginTime and EndTime read 0.
            return TimeRange == null ? -1 : TimeRange.TradeDate;
        }
        set
        {
            TimeRange ??= new BaseTimeRange();
            TimeRange.TradeDate = value;
        }
    }

    public IBaseTimeRange TimeRange { get; set; }

    public TickQuoteParameter(Security security, IReadOnlyCollection<QuoteField> fields)
    {
        Security = security;
        Fields = fields;
    }
}
