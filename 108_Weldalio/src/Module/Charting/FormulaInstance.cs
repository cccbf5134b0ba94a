/*
 * Maps market-data field names to numeric field ids and back, and defines plain data holders for
 * formula results and chart series. DicIdToName gives one display name per id. DicNameToId accepts
 * several aliases per id: Chinese, upper- and lower-case English and single letters. It also lists
 * ids 1384 and 1385, which have no display name. get_instance creates one shared object on first
 * use, and GetId resolves a name through the alias table. SeriesPointItem holds the values for one
 * time point, and SeriesListPoint groups such items into a named series with line type, colors,
 * width, value bounds and visibility.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Module.Charting
{
    public class FormulaInstance
    {
        /// <summary>
        /// Shared object returned by get_instance; stays null until the first call.
        /// </summary>
        static FormulaInstance instance = null;
        //用于显示名称
        public static readonly Dictionary<uint, string> DicIdToName = new Dictionary<uint, string> {
            { 1		,"时间"		} ,
	        { 5		,"代码"		} ,
            { 6		,"昨收"		} ,//比 昨收价 这个字段名称更短
	        { 7		,"开盘价"	} ,
            { 8		,"最高价"	} ,
            { 9		,"最低价"	} ,
            { 10	,"最新" 	} ,
            { 11	,"收盘价"	} ,
            { 13	,"成交量"	} ,
            { 19	,"成交额"	} ,
        };
        /// <summary>
        /// Lookups use the default case-sensitive comparer, so only the listed spellings match:
        /// "OPEN" and "open" both give 7, but "Open" is not found.
        /// </summary>
        public static readonly Dictionary<string, uint> DicNameToId = new Dictionary<string, uint>
        {	
            { "时间"		, 1},
		    { "TIME"		, 1},
            { "代码"		, 5},
		    { "CODE"		, 5},
            { "昨收"		, 6},
		    { "昨收价"		, 6},
		    { "PRECLOSE"	, 6},
            { "开盘价"		, 7},
		    { "OPEN"		, 7},
		    { "open"		, 7},
		    { "O"			, 7},
            { "最高价"		, 8},
		    { "HIGH"		, 8},
		    { "high"		, 8},
		    { "H"			, 8},
            { "最低价"		, 9},
		    { "LOW"			, 9},
		    { "low"			,9},
		    { "L"			, 9},
            { "最新"		, 10},
		    { "NEW"			, 10},
            { "收盘价"		, 11},
		    { "CLOSE"		, 11},
		    { "close"		, 11},
		    { "C"			, 11},
            { "成交量"		, 13},
		    { "VOL"			, 13},
		    { "vol"			, 13},
		    { "VOLUME"		, 13},
		    { "volume"		, 13},
            { "成交额"		, 19},
		    { "AMOUNT"		, 19},
		    { "TURNOVER"	, 19},
		    { "turnover"	, 19},
		    { "MONEY"		, 19},
            { "融资余额"	, 1384},
		    { "fin_value"	, 1384},
            { "融券余额"	, 1385},
		    { "sec_value"	, 1385}
        };
        public static FormulaInstance get_instance()
        {
            // The object is built on the first call, and every later call returns that same
            // object.
            if (instance == null)
            {
                instance = new FormulaInstance();
            }
            return instance;
        }
        public uint GetId(string name)
        {
            // No key maps to 0, so 0 serves as the "unknown name" result. For example, GetId("C")
            // gives 11 and GetId("c") gives 0.
            uint result = 0;
            Dictionary<string, uint> dicNameToId = DicNameToId;
            // TryGetValue writes the default value 0 to result when the name is absent. A null
            // name throws ArgumentNullException from the dictionary.
            dicNameToId.TryGetValue(name, out result);
            return result;
        }
    }
    ///多线和图表公式的使用 异步过程计算的结果
    public class line_with_base_info
    {
        //计算的结果
        public List<double> ListData = new List<double>();
        //其他辅助数据
        public List<double> ListOtherData = new List<double>();
    }
    ///公式参数
    public class LineInfo
    {
        public string LineName = "";
        public string ColorSechm = "";
        public string Color = "";
        public string Type = "";
        public int Width = 1;
        public bool IsShow = true;
        public string UnitType = "";
        public string demical = "";
    }
    ///参数的结果
    public class formula_item_data
    {
        public double value1;
    }
    ///作图形数据的一个item
    public class SeriesPointItem
    {
        public DateTime time;
        /// <summary>
        /// Every constructor replaces this list with the caller's list. ListOtherData keeps its own
        /// empty list.
        /// </summary>
        public List<double> ListData = new List<double>();
        public List<double> ListOtherData = new List<double>();

        public int width = 1;
        public string Color = "";
        public string Text = "";


        public SeriesPointItem(DateTime ti, List<double> list)
        {
            this.time = ti;
            // Only the reference is stored, so later changes the caller makes to the list show up
            // in this item.
            this.ListData = list;
        }
        public SeriesPointItem(DateTime ti, List<double> list,string Co)
        {
            this.time = ti;
            this.ListData = list;
            this.Color = Co;
        }
        /// <summary>
        /// Text comes before color in this overload. wd defaults to 1, the same as the field's
        /// initial value.
        /// </summary>
        public SeriesPointItem(DateTime ti, List<double> list,string te,string Co,int wd=1)
        {
            this.time = ti;
            this.ListData = list;
            this.Color = Co;
            this.Text = te;
            this.width = wd;
        }
    }

    ///作图形数据(可能有多个数据序列的数据)
    public class SeriesListPoint
    {
        //数据系列的名字
        public string name;

        //数据系列的线型
        public LineType type;
        //颜色编码
        public Color color;
        //颜色方案
        public Color_Schemes schemes;
        //线条宽度[1,10]
        public int width = 1;
        //该数据序列的动态数据
        public List<SeriesPointItem> ListData = new List<SeriesPointItem>();
        /// <summary>
        /// low and high stay NaN until set. Any comparison with NaN is false, so callers must test
        /// double.IsNaN before using them.
        /// </summary>
        public double low = double.NaN;
        public double high = double.NaN;
        //是否显示该线条 默认为 显示
        public bool IsShow = true;

    }
}
