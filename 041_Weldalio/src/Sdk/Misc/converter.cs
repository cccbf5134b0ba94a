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
        public static DateTime to_datetime(long timestamp)
        {
            return Epoch.AddSeconds(timestamp).ToLocalTime();
        }

        /// <summary>The timestamp as the wall-clock time of the zone given (seconds west of UTC).</summary>
        public static DateTime to_datetime(long timestamp, int timezone, bool daylight = false)
        {
            var time = Epoch.AddSeconds(timestamp - timezone + (daylight ? 3600 : 0));
            return DateTime.SpecifyKind(time, DateTimeKind.Unspecified);
        }

        /// <summary>The timestamp of a local time (a UTC time is taken as it is).</summary>
        public static long to_timestamp(this DateTime time)
        {
            return (long)(time.ToUniversalTime() - Epoch).TotalSeconds;
        }
    }
}
