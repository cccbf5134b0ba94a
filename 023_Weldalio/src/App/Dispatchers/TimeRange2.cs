/*
 * Describes a time range as a begin time and an end time stored as longs, each with its own
 * TimeValueKind that says how to read it, plus an int trading date. All five are plain get/set
 * properties with no checks, so nothing enforces BeginTime ≤ EndTime or a valid date.
 */
using Weldalio.Core.Interfaces.Model;
using System.Diagnostics;

namespace App.Dispatchers
{
    internal class TimeRange2 : IBaseTimeRange
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long beginTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private long endTime;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int tradeDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TimeValueKind beginTimeKind;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TimeValueKind endTimeKind;

        public long BeginTime { get => beginTime; set => beginTime=value; }

        public long EndTime { get => endTime; set => endTime=value; }

        public int TradeDate { get => tradeDate; set => tradeDate=value; }

        public TimeValueKind BeginTimeKind { get => beginTimeKind; set => beginTimeKind=value; }

        public TimeValueKind EndTimeKind { get => endTimeKind; set => endTimeKind=value; }
    }
}
