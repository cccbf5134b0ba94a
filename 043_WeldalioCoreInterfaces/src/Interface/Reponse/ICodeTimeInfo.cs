using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// 代码交易时间信息
    /// </summary>
    public interface ICodeTimeInfo
    {
        /// <summary>
        /// 时间索引
        /// </summary>
        int TimeIndex { get; set; }

        /// <summary>
        /// 时区
        /// </summary>
        string TimeZone { get; set; }

        /// <summary>
        /// 交易日
        /// 格式: YYYYMMDD
        /// </summary>
        int TradeDate { get; set; }

        /// <summary>
        /// 交易时间段范围集合
        /// </summary>
        IDictionary<string, IList<ICodeTimeRange>> Ranges { get; set; }
    }
}
