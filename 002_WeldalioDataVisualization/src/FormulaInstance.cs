/*
 * Keeps a lazily created single object and two static tables: one from numeric field ids to a
 * display name, and one from the many accepted spellings of a name back to its id. GetId reads
 * only the name-to-id table.
 */
using System.Collections.Generic;

namespace Weldalio.DataVisualization
{
    public class FormulaInstance
    {
        public static FormulaInstance get_instance()
        {
            // The first call creates the object and stores it in the static field; later calls
            // return that same object.
            return instance ?? (instance = new FormulaInstance());
        }

        /// <summary>
        /// Holds one name per id, and only for ten ids; 1384 and 1385 appear in the reverse table
        /// but not here, so their ids can't be turned back into names.
        /// </summary>
        public static readonly Dictionary<uint, string> DicIdToName = new Dictionary<uint, string>() {
            { 1, "时间"},
            { 5, "代码" },
            { 6, "昨收" },
            { 7, "开盘价"},
            { 8, "最高价"},
            { 9, "最低价" },
            { 10, "最新" },
            { 11, "收盘价"},
            { 13, "成交量"},
            { 19, "成交额"},
        };
        /// <summary>
        /// Keys are case-sensitive: "OPEN" and "open" are listed separately, and a form not listed,
        /// such as "Open", is not found.
        /// </summary>
        public static readonly Dictionary<string, uint> DicNameToId = new Dictionary<string, uint>() {
            { "时间", 1 },
            { "TIME", 1 },
            { "代码", 5 },
            { "CODE", 5 },
            { "昨收", 6 },
            { "昨收价", 6 },
            { "PRECLOSE", 6 },
            { "开盘价", 7 },
            { "OPEN", 7 },
            { "open", 7 },
            { "O", 7 },
            { "最高价", 8 },
            { "HIGH", 8 },
            { "high", 8 },
            { "H", 8 },
            { "最低价", 9 },
            { "LOW", 9 },
            { "low", 9 },
            { "L", 9 },
            { "最新", 10 },
            { "NEW", 10 },
            { "收盘价", 11 },
            { "CLOSE", 11 },
            { "close", 11 },
            { "C", 11 },
            { "成交量", 13 },
            { "VOL", 13 },
            { "vol", 13 },
            { "VOLUME", 13 },
            { "volume", 13 },
            { "成交额", 19 },
            { "AMOUNT", 19 },
            { "TURNOVER", 19 },
            { "turnover", 19 },
            { "MONEY", 19 },
            { "融资余额", 1384},
            { "fin_value", 1384},
            { "融券余额", 1385 },
            { "sec_value", 1385 }
        };

        /// <summary>
        /// Stays null until get_instance first runs.
        /// </summary>
        private static FormulaInstance instance = null;
        public uint GetId(string name)
        {
            // Starts at 0 because no name in the table maps to 0, so 0 tells the caller the name
            // was not found.
            uint id = 0;
            // TryGetValue writes 0 on a miss, for example "Open", and 11 for "C"; a null name
            // throws ArgumentNullException instead.
            DicNameToId.TryGetValue(name, out id);
            return id;
        }
    }
}
