using Weldalio.Util;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 股票交易时间状态信息
    /// </summary>
    public class StockTradeStatusInfo
    {
        /// <summary>
        /// 股票代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 市场代码
        /// </summary>
        public string Market { get; set; }

        /// <summary>
        /// 市场名称
        /// </summary>
        public string MarketName { get; set; }

        /// <summary>
        /// 当前时间
        /// </summary>
        public DateTime CurrentTime { get; set; }

        /// <summary>
        /// 是否为交易日
        /// </summary>
        public bool IsTradeDay { get; set; }

        /// <summary>
        /// 当前交易状态
        /// </summary>
        public TradeStatus TradeStatus { get; set; }

        /// <summary>
        /// 交易时段
        /// </summary>
        public string TradePeriod { get; set; }

        /// <summary>
        /// 市场时间偏移（秒）
        /// </summary>
        public double TimeZone { get; set; } = 28800; // 北京时间偏移8小时

        /// <summary>
        /// 是否为集合竞价时间
        /// </summary>
        public bool IsCallAuction => TradeStatus == TradeStatus.PhaseCall || TradeStatus == TradeStatus.PostMarket;
        /// <summary>
        /// Message has no default and stays null unless set. IsCallAuction above has no setter and
        /// is true for both PhaseCall and PostMarket. TimeZone 28800 s equals 8 × 3600.
        /// </summary>
        public string Message { get; set; }
    }
}
