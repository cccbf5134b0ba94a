using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Sdk.Quotes
{
    /// <summary>
    /// The candles a candle request got back for one security and period: one row of fields per
    /// bar (date_time, open, high, low, close, ... as asked), in the order the server sent them.
    /// </summary>
    public class CandleReplyData : ReplyData
    {
        public CandleReplyData(Security security, Period period)
        {
            this.security = security;
            this.period = period;
        }

        public Security security { get; }

        public Period period { get; }

        public List<Dictionary<Field, FieldValue>> data { get; } = new List<Dictionary<Field, FieldValue>>();
    }
}
