using System;
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core;

namespace Api.Quotes.OrdersLevel
{
    /// <summary>
    /// Trading status of one trading day; a null Security means the status applies to the index.
    /// </summary>
    class CodeStatusRecord : ICodeStatusInfo
    {
        /// <summary>
        /// 交易日
        /// </summary>
        public DateTime TradeTime { get; set; }

        /// <summary>
        /// 交易日的intdate    
        /// </summary>
        public int TradeDate { get; set; }

        /// <summary>
        /// 交易时间段，如果完整交易日，则为TradePeriod.FullDay，针对上海期货交易所的话，则没有午盘
        /// </summary>
        public string TradePeriod { get; set; }

        /// <summary>
        /// 交易状态 正常交易，休市，假日休息
        /// </summary>
        public string TradeStatus { get; set; }

        /// <summary>
        /// 股票标识，如果为空，表示该状态适合点指数
        /// </summary>
        public Security Security { get; set; }

        /// <summary>
        /// 标准时间
        /// </summary>
        public string TimeZone { get; set; }

        /// <summary>
        /// 附加信息
        /// </summary>
        public Dictionary<string, string> Extra { get; set; } = new Dictionary<string, string>();
    }
}
