/*
 * Holds two fixed period lists: a shorter default set and the complete set.
 */
using Weldalio.Core.Interfaces;
using System.Collections.Generic;

namespace Weldalio.Core
{
    public sealed class DefaultPeriods
    {
        /// <summary>
        /// Six entries, week and month first, then the minute periods from five to sixty. readonly
        /// guards only the reference; the list itself is shared and mutable, so Add or Remove
        /// affects every user.
        /// </summary>
        public static readonly List<Period> periods = new List<Period>()
        {
            Periods.week,
            Periods.month,
            Periods.five_min,
            Periods.fifteen_min,
            Periods.thirty_min,
            Periods.sixty_min
        };

        /// <summary>
        /// All fifteen periods, starting with tick; shared and mutable in the same way.
        /// </summary>
        public static readonly List<Period> all_periods = new List<Period>()
        {
            Periods.tick,
            Periods.week,
            Periods.month,
            Periods.season,
            Periods.year,
            Periods.five_sec,
            Periods.ten_sec,
            Periods.fifteen_sec,
            Periods.thirty_sec,
            Periods.one_min,
            Periods.three_min,
            Periods.five_min,
            Periods.fifteen_min,
            Periods.thirty_min,
            Periods.sixty_min
        };
    }
}
