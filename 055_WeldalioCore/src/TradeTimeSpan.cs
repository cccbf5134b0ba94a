/*
 * Stores trading sessions as start and stop DateTime pairs, and lists of such pairs. Text giving
 * only a time of day gets the current date when parsed, so sessions built on different days differ
 * in their date part.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Weldalio.Core
{
    /// <summary>
    /// 交易时间段
    /// </summary>
    public class TradeTimeSpan
    {
        public DateTime start;
        public DateTime stop;

        public TradeTimeSpan(string today_start_string, string today_stop_string)
        {
            // DateTime.Parse follows the current culture and throws FormatException on text it
            // cannot read.
            start = DateTime.Parse(today_start_string);
            stop = DateTime.Parse(today_stop_string);
        }

        public static TradeTimeSpan from_field_string(string start_string, string stop_string)
        {
            // The text must match HH:mm:ss.fff exactly, for example "09:30:00.000"; any other form
            // throws FormatException.
            DateTime start_time = DateTime.ParseExact(start_string, "HH:mm:ss.fff", System.Globalization.CultureInfo.CurrentCulture);
            DateTime end_time = DateTime.ParseExact(stop_string, "HH:mm:ss.fff", System.Globalization.CultureInfo.CurrentCulture);

            return new TradeTimeSpan(start_time, end_time);
        }
        public TradeTimeSpan(DateTime start, DateTime stop)
        {
            this.start = start;
            this.stop = stop;
        }
    }
    /// <summary>
    /// 交易时间段集合
    /// </summary>
    public class TradeTimeSpanCollection : List<TradeTimeSpan>
    {
        public TradeTimeSpanCollection(params string[] date_time_strings)
        {
            // Strings are taken as start, stop pairs, so ("09:30", "11:30", "13:00", "15:00")
            // gives two spans; an odd count throws on the last index.
            for (int i = 0; i < date_time_strings.Length; i += 2)
                this.Add(new TradeTimeSpan(date_time_strings[i], date_time_strings[i+1]));
        }
        public TradeTimeSpanCollection(TradeTimeSpan trade)
        {
            this.Add(trade);
        }

    }
}
