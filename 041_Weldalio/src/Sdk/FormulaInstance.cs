/*
 * Maps formula field names to numeric ids through two static tables. The name table accepts the
 * Chinese labels plus English aliases, some single-letter.
 */
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public class FormulaInstance
    {
        public static readonly Dictionary<uint, string> DicIdToName = new Dictionary<uint, string>
        {
            {1,"时间"}, {5,"代码"}, {6,"昨收"},{7,"开盘价"},{8,"最高价"},{9,"最低价"},{10,"最新"},
            {11,"收盘价"},{13,"成交量"},{19,"成交额"} 
        };

        public static readonly Dictionary<string, uint> DicNameToId = new Dictionary<string, uint>
        {
            {"时间",1},{"TIME",1},{"代码",5},{"CODE",5},{"昨收",6},{"PRECLOSE",6},{"开盘价",7},{"OPEN",7},{"O",7},{"最高价",8},{"HIGH",8},{"H",8},
            {"最低价",9},{"LOW",9},{"L",9},{"最新",10},{"NEW",10},{"收盘价",11},{"CLOSE",11},{"C",11},{"成交量",13},{"VOL",13},{"V",13},{"成交额",19},{"AMOUNT",19},{"MONEY",19}
        };
        private static FormulaInstance instance = null;
        /// <summary>
        /// Lazily creates one shared instance; it holds no state beyond the static tables.
        /// </summary>
        public static FormulaInstance get_instance()
        {
            if(instance == null)
            {
                instance = new FormulaInstance();
            }
            return instance;
        }
        public uint GetId(string name)
        {
            uint temp = 0;
            // Keys are compared case-sensitively, so "O" yields 7 but "o" yields 0. Any unknown
            // name also yields 0, and a null name throws ArgumentNullException.
            DicNameToId.TryGetValue(name, out temp);            
            return temp;
        }


    }
}
