using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The day stepping of the history trend window (NewHistoryTrendWidget) over the days that the
    /// candle chart handed it (INewHistoryTrendDate.AllDates): Page Up shows the day before, Page
    /// Down the day after, and the first and last days stop the step, as in the older history
    /// trend window.
    /// </summary>
    public static class NewHistoryTrendDates
    {
        /// <summary>
        /// The day step places from current among dates (taken by day, in order), or current where
        /// the step leaves the days or current is not one of them.
        /// </summary>
        public static DateTime Step(IEnumerable<DateTime> dates, DateTime current, int step)
        {
            var days = (dates ?? Enumerable.Empty<DateTime>()).Select(d => d.Date).Distinct().OrderBy(d => d).ToList();
            int index = days.IndexOf(current.Date);
            if (index < 0 || index + step < 0 || index + step >= days.Count)
            {
                return current;
            }
            return days[index + step];
        }
    }
}
