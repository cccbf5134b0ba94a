using Flight.Base;
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Plain settable data holder with no validation. Price and Volume apply to trade-point marks,
    /// Transactions to connection marks, so fields for the other kind are left at their defaults.
    /// </summary>
    public class BSMarkModel
    {
        /// <summary>
        /// 标记符号索引
        /// </summary>
        public Core.Security Security { get; set; }
        /// <summary>
        /// 买卖点标记类型
        /// </summary>
        public BSMarkType BSMarkType { get; set; }
        /// <summary>
        /// 当标记类型为成交点时， 成交价格
        /// </summary>
        public double Price { get; set; }
        /// <summary>
        /// 当标记类型为成交点时， 成交量
        /// </summary>
        public int Volume { get; set; }
        /// <summary>
        /// 当标记类型为连接点时， 成交点信息集合
        /// </summary>
        public List<TransactionInfo> Transactions { get; set; }
        /// <summary>
        /// 对应成交周期的时间，从k线数据上获取
        /// </summary>
        public DateTime RoundTime { get; set; }
        /// <summary>
        /// 确切成交时间，从k线明细或者成交明细上获取，比RoundTime的时间更精确
        /// </summary>
        public DateTime ExactTime { get; set; }
    }
}
