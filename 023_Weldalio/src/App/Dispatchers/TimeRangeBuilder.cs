/*
 * Fluent builder that records a begin point, an end point and a trade-date selector, then produces
 * a TimeRange2. Every setter returns the same builder, so calls chain and a later call overwrites
 * an earlier one. Build needs both a begin and an end call first.
 */
using App.Text;
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Protocols;
using System;
using Weldalio.Api.Quotes.Protocols.Api.Define;

#nullable enable

namespace App.Dispatchers
{
    /// <summary>
    /// Times are stored as Unix timestamps; each From or To call also records the matching kind for
    /// the same end.
    /// </summary>
    internal  class TimeRangeBuilder : ITimeRangeBuilder
    {
        public ITimeRangeBuilder To(DateTime timeStamp)
        {
            // DateTime inputs are converted through WeldalioHelper, while long overloads store the
            // value as given.
            _endTime = WeldalioHelper.DateTimeToUnixTimeStamp(timeStamp);
            _endTimeKind = TimeValueKind.Absolute;
            return this;
        }

        public ITimeRangeBuilder To(long timeStamp)
        {
            _endTime = timeStamp;
            _endTimeKind = TimeValueKind.Absolute;
            return this;
        }
        /// <summary>
        /// Zero with Unknown kind marks an open end; it still counts as set for Build.
        /// </summary>
        public ITimeRangeBuilder ToLatest()
        {
            _endTime = 0;
            _endTimeKind = TimeValueKind.Unknown;
            return this;
        }
        /// <summary>
        /// Zero with Unknown kind marks an open start; it still counts as set for Build.
        /// </summary>
        public ITimeRangeBuilder FromEarliest()
        {
            _beginTime = 0;
            _beginTimeKind = TimeValueKind.Unknown;
            return this;
        }
        public ITimeRangeBuilder From(long timeStamp)
        {
            _beginTime = timeStamp;
            _beginTimeKind = TimeValueKind.Absolute;
            return this;
        }

        public ITimeRangeBuilder From(DateTime timeStamp)
        {
            _beginTime = WeldalioHelper.DateTimeToUnixTimeStamp(timeStamp);
            _beginTimeKind = TimeValueKind.Absolute;
            return this;
        }

        /// <summary>
        /// Stores the offset as a negative number with the relative-offset kind.
        /// </summary>
        public ITimeRangeBuilder FromOffSet(uint offsetDuration)
        {
            // The conditional mixes uint and long, so it yields a long. A uint is never below
            // zero, so the negated branch is taken and 300 becomes -300.
            _beginTime = offsetDuration < 0 ? offsetDuration : (-offsetDuration);
            _beginTimeKind = TimeValueKind.ReleatedOffset;
            return this;
        }

        public ITimeRangeBuilder OnTradeDate(uint tradeDate)
        {
            _tradeDateId = (int)tradeDate;
            return this;
        }

        /// <summary>
        /// Encodes the date as an eight-digit yyyymmdd integer: year times 10000 plus month times
        /// 100 plus day.
        /// </summary>
        public ITimeRangeBuilder OnTradeDate(DateTime tradeDate)
        {
            // The time of day is dropped and only the calendar parts are used.
            _tradeDateId = tradeDate.Year * 10000 + tradeDate.Month * 100 + tradeDate.Day;
            return this;
        }

        /// <summary>
        /// Zero selects today, -1 (the field default) means no date was chosen, and other values
        /// are yyyymmdd numbers.
        /// </summary>
        public ITimeRangeBuilder OnToday()
        {
            _tradeDateId = 0;
            return this;
        }

        /// <summary>
        /// Throws unless both a From-style and a To-style call were made; the trade date is
        /// optional.
        /// </summary>
        public IBaseTimeRange Build()
        {
            // The nullable fields tell 'never set' apart from an explicit zero set by FromEarliest
            // or ToLatest.
            if (!_beginTime.HasValue || !_endTime.HasValue)
            {
                throw new InvalidOperationException(StringTable.Text68());
            }

            return new TimeRange2()
            {
                BeginTime = _beginTime.Value,
                EndTime = _endTime.Value,
                TradeDate = _tradeDateId,
                BeginTimeKind = _beginTimeKind,
                EndTimeKind = _endTimeKind
            };
        }

        /// <summary>
        /// Null until a From-style call sets it.
        /// </summary>
        private long? _beginTime;
        private long? _endTime;
        /// <summary>
        /// -1 stays in place until an OnTradeDate or OnToday call replaces it.
        /// </summary>
        private int _tradeDateId = -1;
        private TimeValueKind _beginTimeKind = TimeValueKind.Unknown;
        private TimeValueKind _endTimeKind = TimeValueKind.Unknown;
    }
}
