using System;

namespace Weldalio.Sdk.Misc
{
    /// <summary>
    /// Unix timestamps (seconds since 1970-01-01 UTC) to and from DateTime. A zone is given as C's
    /// <c>timezone</c>/<c>daylight</c> pair, as the quote callers pass it: seconds west of UTC
    /// (-28800 for UTC+8) and whether summer time adds an hour; without one, the machine's zone.
    /// </summary>
    public static class converter
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>The timestamp as the machine's local time.</summary>
        public static DateTime to_datetime(this long timestamp)
        {
            return Epoch.AddSeconds(timestamp).ToLocalTime();
        }

        /// <summary>The timestamp as the wall-clock time of the zone given (seconds west of UTC).</summary>
        public static DateTime to_datetime(long timestamp, int timezone, bool daylight = false)
        {
            var time = Epoch.AddSeconds(timestamp - timezone + (daylight ? 3600 : 0));
            return DateTime.SpecifyKind(time, DateTimeKind.Unspecified);
        }

        /// <summary>
        /// The start of the bar of the period that holds time: the day for an over-day period, the time floored to a
        /// whole number of the period's minutes since midnight for a minute period, else the time itself.
        /// </summary>
        public static DateTime calc_base_time(Weldalio.Core.Security security, Weldalio.Core.Period period, DateTime time)
        {
            if (period == null || period.IsBad)
            {
                return time;
            }
            if (period.IsOverDay)
            {
                return time.Date;
            }
            if (period.IsMinute)
            {
                int minutes = (int)time.TimeOfDay.TotalMinutes;
                return time.Date.AddMinutes(minutes - minutes % Math.Max(1, period.GetCount()));
            }
            return time;
        }

        /// <summary>Minutes one bar spans: its count for a minute period, a day for an over-day period, else 0.</summary>
        public static int GetMinutes(Weldalio.Core.Period period)
        {
            if (period == null) return 0;
            if (period.IsMinute) return period.GetCount();
            return period.IsOverDay ? 1440 : 0;
        }

        /// <summary>The bar boundary after the bar that holds time (5-minute bars: 10:05 and 10:07 give 10:10).</summary>
        public static DateTime GetNextRoundMinuteTime(Weldalio.Core.Security security, DateTime time, int minutes)
        {
            if (minutes <= 0) return time;
            int passed = (int)time.TimeOfDay.TotalMinutes;
            return time.Date.AddMinutes(passed - passed % minutes + minutes);
        }

        /// <summary>
        /// The last bar's time: kept when it is one bar after the previous bar (previous), else the boundary after the
        /// previous bar; with no previous bar (DateTime.MaxValue), the boundary after time.
        /// </summary>
        public static DateTime GetNextRoundMinuteTime(Weldalio.Core.Security security, DateTime time, DateTime previous, int minutes)
        {
            if (previous == DateTime.MaxValue) return GetNextRoundMinuteTime(security, time, minutes);
            if ((time - previous).TotalMinutes == minutes) return time;
            return GetNextRoundMinuteTime(security, previous, minutes);
        }

        /// <summary>The timestamp of a local time (a UTC time is taken as it is).</summary>
        public static long to_timestamp(this DateTime time)
        {
            return (long)(time.ToUniversalTime() - Epoch).TotalSeconds;
        }
    }
}
