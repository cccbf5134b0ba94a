/*
 * Two shared period lists for K-line display: a short default set of six periods, and a full set
 * of fifteen that starts with tick. The fields are readonly, but the lists themselves can be
 * changed, and any change is seen by every user of them.
 */
using System.Collections.Generic;

namespace Weldalio.Core
{
    public sealed class DefaultPeriods
    {
        /// <summary>
        /// K线数据里显示的周期组合
        /// </summary>
        public static readonly List<Period> periods = new List<Period>() {
            Periods.week, Periods.month,  Periods.five_min, Periods.fifteen_min, Periods.thirty_min, Periods.sixty_min };
        /// <summary>
        /// K线数据里显示的周期组合
        /// </summary>
        public static readonly List<Period> all_periods = new List<Period>() {
            Periods.tick,Periods.week, Periods.month, Periods.season, Periods.year, Periods.five_sec, Periods.ten_sec, Periods.fifteen_sec, Periods.thirty_sec,  Periods.one_min, Periods.three_min,  Periods.five_min, Periods.fifteen_min, Periods.thirty_min, Periods.sixty_min
        };
    }
}
