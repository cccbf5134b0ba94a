/*
 * Plain settable implementation of the time range interface, from which candle parameters read
 * their begin time, end time and trade date.
 */
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Api.Quotes.Protocols
{
    internal class BaseTimeRange : IBaseTimeRange
    {
        public long BeginTime { get; set; }

        public long EndTime { get; set; }

        public int TradeDate { get; set; }

        public TimeValueKind BeginTimeKind { get; set; }

        public TimeValueKind EndTimeKind { get; set; }
    }
}
