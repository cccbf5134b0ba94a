using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Turns trade sessions into the x axis of a ChartCore trend.
    /// </summary>
    public static class OpsDataConverter
    {
        /// <summary>
        /// Every minute of the sessions, each from its start to its stop inclusive, as local Unix
        /// seconds in ascending order (a minute two sessions share comes once), and the index of
        /// each session's first minute and of the last minute, where the axis puts its ticks.
        /// </summary>
        public static (List<double> times, List<int> indices) GetXAxis(TradeTimeSpanCollection tradeTime)
        {
            var minutes = new SortedSet<DateTime>();
            var starts = new List<DateTime>();
            foreach (TradeTimeSpan span in tradeTime ?? new TradeTimeSpanCollection())
            {
                starts.Add(span.start);
                for (DateTime minute = span.start; minute <= span.stop; minute = minute.AddMinutes(1))
                {
                    minutes.Add(minute);
                }
            }
            List<DateTime> ordered = minutes.ToList();
            var indices = starts.Select(start => ordered.IndexOf(start)).Where(i => i >= 0).ToList();
            if (ordered.Count > 0)
            {
                indices.Add(ordered.Count - 1);
            }
            var times = ordered.Select(minute => (double)WeldalioHelper.DateTimeToLocalUnixTimeStamp(minute)).ToList();
            return (times, indices.Distinct().OrderBy(i => i).ToList());
        }
    }
}
