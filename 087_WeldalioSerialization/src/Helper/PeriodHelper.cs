/*
 * Maps numeric period ids to global period names of the form unit_count, such as min_5 or week_1.
 * GetGlobalName first asks IsCutumPeriod whether the id lies in a custom band. If it does,
 * GetGlobalCustomPeriodName subtracts that band's start value to get the count; otherwise the id
 * is matched one by one against the fixed Periods ids. Ids that match nothing yield an empty
 * string. The Period extension and GetGlobalPeriodFromPeriodId both go through the int overload.
 */
using Weldalio.Core;
using System;

namespace Weldalio.Serialization.Helper
{
    public static class PeriodHelper
    {
        /// <summary>
        /// 分钟K线自定义周期起始位置
        /// </summary>
        private static readonly int MINUTE_START = 12288;

        /// <summary>
        /// 年K线自定义周期起始位置
        /// </summary>
        private static readonly int YEAR_START = 28672;

        /// <summary> 月K线自定义周期起始位置 </summary>
        private static readonly int MONTH_START = 24576;

        /// <summary> 周K线自定义周期起始位置 </summary>
        private static readonly int WEEK_START = 20480;

        /// <summary>日K线自定义周期起始位置 </summary>
        private static readonly int DAY_START = 16384;

        /// <summary>
        /// Unit labels that GetFormatName places before the underscore.
        /// </summary>
        private static readonly string _minute = "min";
        private static readonly string _hour = "hour";
        private static readonly string _day = "day";
        private static readonly string _week = "week";
        private static readonly string _month = "month";
        private static readonly string _year = "year";
        private static readonly string _second = "sec";
        private static readonly string _quarter = "quarter";
        /// <summary>
        /// Checks the bands from the highest start downward, so an id takes the first start it
        /// exceeds. For example, 20485 fails the year and month tests, exceeds 20480 and gives
        /// week_5.
        /// </summary>
        private static string GetGlobalCustomPeriodName(int id)
        {
            if (id > YEAR_START) // 28672为年下限
            {
                return GetFormatName(id - YEAR_START, _year); // 28673
            }
            if (id > MONTH_START) // 24576为月下限
            {
                return GetFormatName(id - MONTH_START, _month); // 24577
            }
            if (id > WEEK_START) // 20480为周下限
            {
                return GetFormatName(id - WEEK_START, _week); // 20481
            }
            if (id > DAY_START) // 16384为日下限
            {
                return GetFormatName(id - DAY_START, _day); // 16385
            }
            if (id > MINUTE_START) // 12288为分钟下限
            {
                return GetFormatName(id - MINUTE_START, _minute);
            }
            return String.Empty;

        }

        /// <summary>
        /// Joins the unit and the count with an underscore, so (15, "min") gives min_15.
        /// </summary>
        private static string GetFormatName(int count, string unit)
        {
            return $"{unit}_{count}";

        }

        /// <summary>
        /// True for 0x3000 to 0x30FF (12288 to 12543) and for any id from 0x4000 (16384) upward.
        /// Because &amp;&amp; binds tighter than ||, the two ranges are alternatives, and a custom
        /// minute count can reach at most 12543 - 12288 = 255.
        /// </summary>
        private static bool IsCutumPeriod(int periodId)
        {
            // 12288 - 12544 为分钟上下限
            return periodId >= 0x3000 && periodId < 0x3100 || periodId >= 0x4000;
        }

        /// <summary>
        /// Extension entry point that passes period.Id() to the int overload.
        /// </summary>
        public static string GetGlobalName(this Period period)
        {
            return GetGlobalName(period.Id());
        }

        internal static Period GetGlobalPeriodFromPeriodId(int id)
        {
            // Pairs the id with its computed name, which is empty for ids that match nothing.
            return new Period(id, GetGlobalName(id));
        }   
        
        internal static string GetGlobalName(int id)
        {
            // Custom bands are tested first, so a custom id never reaches the fixed comparisons
            // below.
            if (IsCutumPeriod(id))
            {
                return GetGlobalCustomPeriodName(id);
            }            
            // Fixed periods are compared in sequence and the first equal Id() wins; for example,
            // five_min gives min_5 and season gives quarter_1.
            if (id == Periods.trend.Id())
            {      
                return "trend";

            }
            if (id == Periods.five_sec.Id())
            {
                return GetFormatName(5, _second);
            } 
            if (id == Periods.ten_sec.Id())
            {
                return GetFormatName(10, _second);
            } 
            if (id == Periods.fifteen_sec.Id())
            {
                return GetFormatName(15, _second);
            } 
            if (id == Periods.thirty_sec.Id())
            {
                return GetFormatName(30, _second);
            } 
            if (id == Periods.one_min.Id())
            {
                return GetFormatName(1, _minute);
            } 
            if (id == Periods.three_min.Id())
            {
                return GetFormatName(3, _minute);
            } 
            if (id == Periods.five_min.Id())
            {
                return GetFormatName(5, _minute);
            } 
            if (id == Periods.fifteen_min.Id())
            {
                return GetFormatName(15, _minute);
            } 
            if (id == Periods.thirty_min.Id())
            {
                return GetFormatName(30, _minute);
            } 
            if (id == Periods.sixty_min.Id())
            {
                return GetFormatName(60, _minute);
            } 
            if (id == Periods.season.Id())
            {
                return GetFormatName(1, _quarter);
            } 
            if (id == Periods.year.Id())
            {
                return GetFormatName(1, _year);
            } 
            if (id == Periods.month.Id())
            {
                return GetFormatName(1, _month);
            } 
            if (id == Periods.week.Id())
            {
                return GetFormatName(1, _week);
            } 
            if (id == Periods.day.Id())
            {
                return GetFormatName(1, _day);
            }
            // Reached by ids outside the custom bands that match no fixed period.
            return String.Empty;
        }
    }
}
