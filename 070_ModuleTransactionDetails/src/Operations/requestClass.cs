/*
 * Plain data holders for minute-level trade requests. RangInfo marks a range with its index, cache
 * index and last price. MinuteData and ResultMinuteData hold lists of times, prices, amounts,
 * buy/sell flags, cancels and counts. MinuteRequestInfo keeps the progress of a request: content
 * strings, last merged results and position, counts, and the date counters.
 */
using System.Collections.Generic;
using Weldalio.Sdk.Quotes;

namespace Module.TransactionDetails.Operations
{
    public struct RangInfo
    {
        public int Start;
        public int End;
        public int index;
        public int cacheIndex;
        public double lastprice;
    }
    /// <summary>
    /// MinuteData differs from ResultMinuteData only by the extra grossFlagArray list.
    /// </summary>
    public class MinuteData
    {
        public List<int> times = new List<int>();
        public List<double> prices = new List<double>();
        public List<double> amounts = new List<double>();
        public List<OrderBSFlags> bss = new List<OrderBSFlags>();
        public List<int> cancels = new List<int>();
        public List<int> timesCounts = new List<int>();
        public List<int> grossFlagArray = new List<int>(); // 可能为null
    }
    public class ChangePriceAndTime
    {
		public int Time = 0;
		public double preprice = -1;
    }
    public class ResultMinuteData
    {
        public List<int> times = new List<int>();
        public List<double> prices = new List<double>();
        public List<double> amounts = new List<double>();
        public List<OrderBSFlags> bss = new List<OrderBSFlags>();
        public List<int> cancels = new List<int>();
        public List<int> timesCounts = new List<int>();
    }
    class MinuteRequestInfo
    {
        public string _first_minute_data_content = "";
        public string _second_minute_data_content = "";
        public List<List<MinuteLineDataStruct>> _last_merge_results; // 上次合并的分时图数据
        public int _last_pos; // 上次合并结束的开始位置
        public int _all_request_count = 0;
        public MinuteData _cur_trade_md = new MinuteData();
        public int _begin_of_append = 0; // 历史数据请求中开始时间点索引

        public int _appending_of_first = 0;


        public int _filt_code_hours = -1;
        public int increment = 1;
        public int maxDateCount = 0;
        public int currentDateCount = 0;
    }
}
