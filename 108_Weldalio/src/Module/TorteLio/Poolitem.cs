/*
 * One parsed record per flagged stock, keeping every field as the raw reply string. The
 * constructor takes market second and ctime third, an order unlike the field declarations, so
 * callers must match it.
 */
using System;

namespace Module.TorteLio
{
    public class Poolitem
    {
        public string Stock = string.Empty;
        public string ctime = string.Empty;
        public string avoid_reason = string.Empty;
        public string avoid_cycle = string.Empty;
        public string stock_name = string.Empty;
        public string remain_avoid_cycle = string.Empty;
        public string market = string.Empty;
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
        /// <summary>
        /// Parses ctime with the current culture. It throws FormatException on text it cannot read
        /// and returns DateTime.MinValue for null.
        /// </summary>
        public DateTime Time()
        {
            return Convert.ToDateTime(ctime);
        }
    }
}
