using Weldalio.Util;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace Weldalio.Sdk
{
    //
    // 摘要:
    //     最近关注证券
    public class RecentSecurityFocus
    {
        /// <summary>
        /// 证券
        /// </summary>
        public Weldalio.Core.Security Code { get; set; }

        /// <summary>
        /// 停留时间
        /// </summary>
        public int DwellTime { get; set; }

        /// <summary>
        /// 进入时间
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// 页签名称
        /// </summary>
        public string SourceGroup { get; set; }

    }

    /// <summary>
    /// 股票搜索结果
    /// </summary>
    public class StockSearchResult
    {
        /// <summary>
        /// 股票代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 股票名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 市场枚举
        /// </summary>
        public string Market { get; set; }

        /// <summary>
        /// 市场展示
        /// </summary>
        public string MarketDisplay { get; set; }

        /// <summary>
        /// 代码展示
        /// </summary>
        public string CodeDisplay { get; set; }

        /// <summary>
        /// 特殊标记
        /// </summary>
        public string SpecialTag { get; set; }
    }
}
