/*
 * Holds a monitoring response (error code, message and a list of stock items) and can reduce that
 * list to one item per stock. Disinct sorts result by ctime, then removes duplicates with
 * PoolComparer, which treats two items as equal when their Stock strings match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 监控数据
    /// </summary>
    public class PoolData
    {
        /// <summary>
        /// 错误码
        /// </summary>
        public string errorcode = string.Empty;

        /// <summary>
        /// 错误消息
        /// </summary>
        public string errormsg = string.Empty;

        /// <summary>
        /// 结果
        /// </summary>
        public List<Poolitem> result = new List<Poolitem>();

        public PoolData()
        {
        }

        public void Disinct()
        {
            // Sorts ctime as text, not as parsed times via Time(), so the newest-looking string
            // comes first.
            result = result.OrderByDescending(re => re.ctime).ToList();
            // Distinct keeps the first item it meets for each Stock, so after the sort above the
            // kept item is the one with the highest ctime string.
            result = result.Distinct(new PoolComparer()).ToList();
        }
    }

    public class Poolitem
    {
        /// <summary>
        /// 股票
        /// </summary>
        public string Stock = string.Empty;

        /// <summary>
        /// 挂载时间
        /// </summary>
        public string ctime = string.Empty;

        /// <summary>
        /// 避雷原因
        /// </summary>
        public string avoid_reason = string.Empty;

        /// <summary>
        /// 避雷周期
        /// </summary>
        public string avoid_cycle = string.Empty;

        /// <summary>
        /// 名字
        /// </summary>
        public string stock_name = string.Empty;

        /// <summary>
        /// 剩余时间
        /// </summary>
        public string remain_avoid_cycle = string.Empty;

        /// <summary>
        /// 市场
        /// </summary>
        public string market = string.Empty;

        /// <summary>
        /// 避雷原因详情
        /// </summary>
        public string avoid_reason_detail = string.Empty;

        public Poolitem(string Stock, string market, string ctime, string avoid_reason, string avoid_reason_detail, string avoid_cycle, string stock_name, string remain_avoid_cycle)
        {
            this.Stock = Stock;
            this.market = market;
            this.ctime = ctime;
            this.avoid_reason = avoid_reason;
            this.avoid_reason_detail = avoid_reason_detail;
            this.avoid_cycle = avoid_cycle;
            this.stock_name = stock_name;
            this.remain_avoid_cycle = remain_avoid_cycle;
        }

        public DateTime Time()
        {
            // Parses with the current culture's date format. Text that doesn't parse, including
            // the empty default, throws FormatException.
            return Convert.ToDateTime(ctime);
        }
    }

    public class PoolComparer : EqualityComparer<Poolitem>
    {
        /// <summary>
        /// Both items must be non-null. Matching is case-sensitive exact string equality on Stock;
        /// all other fields are ignored.
        /// </summary>
        public override bool Equals(Poolitem x, Poolitem y)
        {
            return x.Stock == y.Stock;
        }

        public override int GetHashCode(Poolitem obj)
        {
            // Hashes only Stock, which keeps it consistent with Equals. A null Stock throws here.
            return obj.Stock.GetHashCode();
        }
    }
}
