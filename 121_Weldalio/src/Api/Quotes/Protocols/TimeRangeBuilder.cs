/*
 * Fluent builder for a time range plus a trade date. Begin and end times are longs, and
 * FromEarliest and ToLatest store 0. The DateTime overloads convert through WeldalioHelper. Both
 * ends must be set before Build. The trade date defaults to -1, OnToday stores 0, and the DateTime
 * overload packs the date into one integer.
 */
using Weldalio.Core.Interfaces;
using Weldalio.Core.Interfaces.Model;
using System;

using Weldalio.Core.Protocols;

namespace Weldalio.Api.Quotes.Protocols
{
    class TimeRangeBuilder : ITimeRangeBuilder
    {
        private long? _beginTime;
        private long? _endTime;

        public ITimeRangeBuilder To(DateTime timeStamp)
        {
            _endTime = WeldalioHelper.DateTimeToUnixTimeStamp(timeStamp);
            return this;
        }

        public ITimeRangeBuilder To(long timeStamp)
        {
            _endTime = timeStamp;
            return this;
        }

        public ITimeRangeBuilder ToLatest()
        {
            _endTime = 0;
            return this;
        }


        public ITimeRangeBuilder FromEarliest()
        {
            _beginTime = 0;
            return this;
        }

        public ITimeRangeBuilder From(long timeStamp)
        {
            _beginTime = timeStamp;
            return this;
        }

        public ITimeRangeBuilder From(DateTime timeStamp)
        {
            _beginTime = WeldalioHelper.DateTimeToUnixTimeStamp(timeStamp);
            return this;
        }

        public ITimeRangeBuilder FromOffSet(uint offsetDuration)
        {
            // Example: FromOffSet(300) stores a begin time of -300; negating a uint yields a long,
            // so large offsets do not wrap.
            _beginTime = offsetDuration < 0 ? offsetDuration : -offsetDuration;
            return this;
        }

        private int _tradeDate = -1;

        public ITimeRangeBuilder OnTradeDate(uint tradeDate)
        {
            _tradeDate = (int)tradeDate;
            return this;
        }


        public ITimeRangeBuilder OnTradeDate(DateTime tradeDate)
        {
            // Year Y, month M and day D give Y*10000 + M*100 + D, so month and day each take two
            // decimal digits.
            _tradeDate = tradeDate.Year * 10000 + tradeDate.Month * 100 + tradeDate.Day;
            return this;
        }

        public ITimeRangeBuilder OnToday()
        {
            _tradeDate = 0;
            return this;
        }

        public IBaseTimeRange Build()
        {
            // Build throws unless both ends were set by some From and To call; the trade date
            // needs no call and falls back to -1.
            if (_beginTime == null || _endTime == null)
            {
                throw new InvalidOperationException("BeginTime and EndTime must be set.");
            }
            return new BaseTimeRange
            {
                BeginTime = _beginTime.Value,
                EndTime = _endTime.Value,
                TradeDate = _tradeDate
            };
        }
    }
}
