/*
 * Shifts times between zones: a DateTime or Unix timestamp moves by the difference of two second
 * offsets, each adding an hour when its daylight flag is set.
 */
using System;
using System.Globalization;

namespace Weldalio.Core
{
    public static class TimeConvertHelper
    {
        public static DateTime StringToDatetime(string time)
        {
            return DateTime.ParseExact(time, "yyyyMMddHHmm", CultureInfo.CurrentCulture);
        }
        public static DateTime TimeToOtherDateTime(ConvertTimeArg arg)
        {
            // A TimeStamp of zero means arg.Time is converted instead.
            if (arg.TimeStamp == 0)
            {
                return DateTimeToOtherDateTime(arg);
            }
            return UnixTimeStampToOtherDateTime(arg);
        }
        public static DateTime DateTimeToOtherDateTime(ConvertTimeArg arg)
        {
            // Offsets count negatively: TimeZone -28800, TimeZoneConvert 0 and no daylight give 0
            // - 28800 = -28800 seconds.
            int total_seconds_offset = -arg.TimeZoneConvert + (arg.IsDayLightConvert ? 3600 : 0) - (-arg.TimeZone + (arg.IsDayLight ? 3600 : 0));
            return arg.Time.AddSeconds(total_seconds_offset);
        }
        public static DateTime UnixTimeStampToOtherDateTime(ConvertTimeArg arg)
        {
            DateTime dateTime = UnixTimeStampToDateTime(arg.TimeStamp);

            int total_seconds_offset = -arg.TimeZoneConvert + (arg.IsDayLightConvert ? 3600 : 0) - (-arg.TimeZone + (arg.IsDayLight ? 3600 : 0));
            return dateTime.AddSeconds(total_seconds_offset);
        }
        public static DateTime UnixTimeStampToDateTime(long time_stamp)
        {
            // Counting starts at 08:00 on the epoch day, so stamp 0 yields 08:00 with Kind Utc.
            DateTime dt_start = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
            dt_start = dt_start.AddSeconds(time_stamp);
            return dt_start;
        }
    }
}
