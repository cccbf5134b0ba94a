using System;
using System.Xml.Serialization;

namespace Weldalio.Core.Protocols
{
    /// <summary>
    /// 转换时间的参数
    /// </summary>
    public class ConvertTimeArg
    {
        /// <summary>
        /// 时间戳
        /// </summary>
        public int TimeStamp { get; set; } = 0;

        /// <summary>
        /// 原时间
        /// </summary>
        public DateTime Time { get; set; } = new DateTime(1970, 01, 01);

        /// <summary>
        /// 时区范围
        /// </summary>
        public int TimeZone { get; set; } = -28800;

        /// <summary>
        /// 是否为夏令时
        /// </summary>
        public bool IsDayLight { get; set; } = false;

        /// <summary>
        /// 取得时区范围
        /// </summary>
        public int TimeZoneConvert { get; set; } = -28800;

        /// <summary>
        /// 是否为夏令时
        /// </summary>
        public bool IsDayLightConvert { get; set; } = false;
    }
}
