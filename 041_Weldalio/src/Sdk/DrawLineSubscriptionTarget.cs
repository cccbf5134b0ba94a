using System;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Weldalio.Sdk
{
    /// <summary>
    /// 行情订阅目标数据类
    /// </summary>
    public class DrawLineSubscriptionTarget
    {
        /// <summary>
        /// 市场（如 "SZ", "SH"）
        /// </summary>
        public string Market { get; set; }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// K线周期（如 "Day", "Minute1"）
        /// </summary>
        public string Period { get; set; }

        /// <summary>
        /// 云端ID
        /// </summary>
        public string CloudId { get; set; }

        /// <summary>
        /// 指标键
        /// </summary>
        public string IndicatorKey { get; set; }

        /// <summary>
        /// 订阅时间
        /// </summary>
        public DateTime SubscribedAt { get; set; }

        /// <summary>
        /// 上次推送的格式化key_points字符串（用于去重）
        /// </summary>
        public string LastKeyPointsRaw { get; set; }

        /// <summary>
        /// 对应的图表XML文件路径
        /// </summary>
        public string XmlFilePath { get; set; }
    }
}
