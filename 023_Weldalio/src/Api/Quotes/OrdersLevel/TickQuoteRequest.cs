/*
 * Parameters for a tick quote request: one security, the quote fields to fetch and an optional
 * time range. TimeRange stays null until one of the setters creates it. While it is null, the
 * getters return 0 for the begin and end times and -1 for the trade date.
 */
using App.Dispatchers;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace Api.Quotes.OrdersLevel
{
    internal class TickQuoteRequest : ITickQuoteParameter
    {
        public TickQuoteRequest(Security security, IReadOnlyCollection<QuoteField> fields)
        {
            this.SetSingleSecurity(security);
            Fields = fields;
        }

        public void SetSingleSecurity(Security security)
        {
            // Replaces any earlier list, so Securities holds exactly one security after each call.
            Securities = new List<Security>() { security };
        }

        public IReadOnlyCollection<Security> Securities { get; set; }

        public IReadOnlyCollection<QuoteField> Fields { get; set; }

        public long GetBeginTime()
        {
            return TimeRange is null ? 0 : TimeRange.BeginTime;
        }

        public void SetBeginTime(long time)
        {
            // Setting only one bound creates the range, and the other members keep the initial
            // values of TimeRange2.
            if (TimeRange is null)
                TimeRange = new TimeRange2();
            TimeRange.BeginTime = time;
        }

        public long GetEndTime()
        {
            return TimeRange is null ? 0 : TimeRange.EndTime;
        }

        public void SetEndTime(long time)
        {
            if (TimeRange is null)
                TimeRange = new TimeRange2();
            TimeRange.EndTime = time;
        }

        public int GetTradeDate()
        {
            return TimeRange is null ? -1 : TimeRange.TradeDate;
        }

        public void SetTradeDate(int date)
        {
            if (TimeRange is null)
                TimeRange = new TimeRange2();
            TimeRange.TradeDate = date;
        }

        public IBaseTimeRange TimeRange { get; set; }
    }
}
