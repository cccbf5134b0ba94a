/*
 * Defines the shared Period instances used across the core, each pairing a numeric id with a name
 * from the string table. SetPeridsName later replaces those names in place from a dictionary keyed
 * by period id. Because each Period is a single shared instance, every holder of it sees the new
 * name.
 */
using System.Collections.Generic;

namespace Weldalio.Core{
    public sealed class Periods{
        public static readonly Period day = new Period(5, Resources.StringTable.GetString55());
        
        /// <summary>
        /// The multi-day periods Day5 through Day250 are not passed to SetPeridsName, so they keep
        /// their string-table names.
        /// </summary>
        public static readonly Period Day5 = new Period(16389, Resources.StringTable.GetString56());
        public static readonly Period Day10 = new Period(16394, Resources.StringTable.GetString57());
        public static readonly Period Day20 = new Period(16404, Resources.StringTable.GetString58());
        public static readonly Period Day60 = new Period(16444, Resources.StringTable.GetString59());
        public static readonly Period Day120 = new Period(16504, Resources.StringTable.GetString60());
        public static readonly Period Day250 = new Period(16634, Resources.StringTable.GetString61());


        /// <summary>
        /// trend and tick are the only periods here with negative ids.
        /// </summary>
        public static readonly Period trend = new Period(-1, Resources.StringTable.GetString62());
        public static readonly Period week = new Period(11, Resources.StringTable.GetString63());
        public static readonly Period month = new Period(12, Resources.StringTable.GetString64());
        public static readonly Period season = new Period(13, Resources.StringTable.GetString65());
        public static readonly Period year = new Period(14, Resources.StringTable.GetString66());
        public static readonly Period one_min = new Period(15, Resources.StringTable.GetString67());
        public static readonly Period three_min = new Period(20, Resources.StringTable.GetString68());
        public static readonly Period five_min = new Period(16, Resources.StringTable.GetString69());
        public static readonly Period fifteen_min = new Period(17, Resources.StringTable.GetString70());
        public static readonly Period thirty_min = new Period(18, Resources.StringTable.GetString71());
        public static readonly Period sixty_min = new Period(19, Resources.StringTable.GetString72());
        public static readonly Period candle_financial = new Period(50, Resources.StringTable.GetString73());
        public static readonly Period tick = new Period(-2, Resources.StringTable.GetString74());
        public static readonly Period five_sec = new Period(21, Resources.StringTable.GetString75());
        public static readonly Period ten_sec = new Period(22, Resources.StringTable.GetString76());
        public static readonly Period fifteen_sec = new Period(23, Resources.StringTable.GetString77());
        public static readonly Period thirty_sec = new Period(24, Resources.StringTable.GetString78());
        

        /// <summary>
        /// 设置周期名称为固定语言
        /// </summary>
        public static void SetPeridsName(Dictionary<int, string> dicName)
        {
            // Lists the periods to rename one by one, so a new Period field is renamed only if it
            // is also added to this list.
            SetPeridsName(Periods.day, dicName);
            SetPeridsName(Periods.trend, dicName);
            SetPeridsName(Periods.week, dicName);
            SetPeridsName(Periods.month, dicName);
            SetPeridsName(Periods.season, dicName);
            SetPeridsName(Periods.year, dicName);
            SetPeridsName(Periods.one_min, dicName);
            SetPeridsName(Periods.three_min, dicName);
            SetPeridsName(Periods.five_min, dicName);
            SetPeridsName(Periods.fifteen_min, dicName);
            SetPeridsName(Periods.thirty_min, dicName);
            SetPeridsName(Periods.sixty_min, dicName);
            SetPeridsName(Periods.candle_financial, dicName);
            SetPeridsName(Periods.tick, dicName);
            SetPeridsName(Periods.five_sec, dicName);
            SetPeridsName(Periods.ten_sec, dicName);
            SetPeridsName(Periods.fifteen_sec, dicName);
            SetPeridsName(Periods.thirty_sec, dicName);
            
        }
        /// <summary>
        /// Renames only when the period's id is a key in dicName; ids missing from the dictionary
        /// leave the name unchanged. For example, a dictionary holding only id 11 renames week and
        /// nothing else. A null dicName throws on the first lookup.
        /// </summary>
        private static void SetPeridsName(Period period, Dictionary<int, string> dicName)
        {
            string newName;
            if (dicName.TryGetValue(period.Id(), out newName))
            {
                period.name =newName;
            }
        }
    }
}
