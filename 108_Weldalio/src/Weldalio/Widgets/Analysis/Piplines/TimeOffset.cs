/*
 * Holds a time of day as hours, minutes and seconds and turns it into a DateTime by adding those
 * amounts to a given value, such as a midnight date.
 */
using System;

namespace Weldalio.Widgets.Analysis.Piplines
{
    public class TimeOffset
    {
        public TimeOffset(double hours, double minutes) : this(hours, minutes, 0) { }
        public TimeOffset(double hours, double minutes, double seconds)
        {
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
        }

        public double Hours { get; set; }
        public double Minutes { get; set; }
        public double Seconds { get; set; }

        /// <summary>
        /// 获取时间
        /// </summary>
        /// <param name="current"></param>
        /// <returns></returns>
        public DateTime GetTime(DateTime current)
        {
            // Fractional or negative parts are allowed; for (9, 30) on a midnight date the result
            // is 09:30.
            var time = current.AddHours(Hours);
            time = time.AddMinutes(Minutes);
            return time.AddSeconds(Seconds);
        }

    }
}
