/*
 * Holds a start and a stop DateTime, built from free-form strings, from "yyyyMMddHHmm" strings or
 * directly. Nothing checks that start comes before stop.
 */
using System;
using System.Globalization;

namespace Weldalio.Core
{
    public class TradeTimeSpan
    {
        public DateTime start;
        public DateTime stop;

        public TradeTimeSpan(string today_start_string, string today_stop_string)
        {
            // Parsed in the current culture; a time-only string takes today's date.
            start = DateTime.Parse(today_start_string);
            stop = DateTime.Parse(today_stop_string);
        }

        public static TradeTimeSpan from_field_string(string start_string, string stop_string)
        {
            // The input must be exactly twelve digits, year down to minute, or ParseExact throws
            // FormatException.
            DateTime start = DateTime.ParseExact(start_string, "yyyyMMddHHmm", CultureInfo.CurrentCulture);
            DateTime stop = DateTime.ParseExact(stop_string, "yyyyMMddHHmm", CultureInfo.CurrentCulture);
            return new TradeTimeSpan(start, stop);
        }

        public TradeTimeSpan(DateTime start, DateTime stop)
        {
            this.start = start;
            this.stop = stop;
        }
    }
}
