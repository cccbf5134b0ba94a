using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    public interface ICodeStatusInfo
    {
        /// <summary>
        /// Security this status belongs to.
        /// </summary>
        Security Security { get; set; }

        /// <summary>
        /// 行情自然日 
        /// 格式：yyyy-MM-dd
        /// </summary>
        DateTime TradeTime { get; set; }

		/// <summary>
		/// 数字化行情自然日 
		/// 格式：yyyyMMdd
		/// </summary>
		int TradeDate { get; set; }

		/// <summary>
		/// 时间段
		/// </summary>
		string TradePeriod { get; set; }

        /// <summary>
        /// 品种交易状态
        /// </summary>
        string TradeStatus { get; set; }

        /// <summary>
        /// 品种时区 本地时区
        /// </summary>
        string TimeZone { get; set; }

        /// <summary>
        /// 额外信息
        /// </summary>
        Dictionary<string, string> Extra { get; set; }
    }
}
