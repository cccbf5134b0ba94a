using Weldalio.Core.Interfaces.DataAccess.Business;
using System.Text.Json.Serialization;

namespace Weldalio.Provider.NewsFlash
{
    /// <summary>
    /// 昨日/今日涨跌停信息
    /// </summary>
    internal class LimitTwoDayInfo : ILimitTwoDayInfo
    {
        /// <summary>
        /// 今日
        /// 今日涨停 即时 涨停数量
        /// 今日跌停 即时 跌停数量
        /// </summary>
        [JsonPropertyName("today")]
        [JsonConverter(typeof(CustomInterfaceConverter<ILimitInfo, LimitInfo>))]
        public ILimitInfo Today { get; set; }

        /// <summary>
        /// 昨日
        /// 昨日涨停 昨日收盘 涨停数量
        /// 昨日跌停 昨日收盘 跌停数量
        /// </summary>
        [JsonPropertyName("yesterday")]
        [JsonConverter(typeof(CustomInterfaceConverter<ILimitInfo, LimitInfo>))]
        public ILimitInfo Yesterday { get; set; }
    }

    /// <summary>
    /// 涨跌停的具体统计信息
    /// </summary>
    internal class LimitInfo : ILimitInfo
    {
        /// <summary>
        /// 开板(打开涨停的封死状态) 数量
        /// </summary>
        [JsonConverter(typeof(DoubleConvert))]
        [JsonPropertyName("open_num")]
        public double FaledLimitCount { get; set; } = double.NaN;

        /// <summary>
        /// 涨停 或 跌停数量
        /// </summary>
        [JsonConverter(typeof(DoubleConvert))]
        [JsonPropertyName("num")]
        public double ToLimitPriceCount { get; set; } = double.NaN;

        /// <summary>
        /// 接近涨停 或 跌停数量
        /// </summary>
        [JsonConverter(typeof(DoubleConvert))]
        [JsonPropertyName("history_num")]
        public double HistoryLimitPriceCount { get; set; } = double.NaN;

        /// <summary>
        /// 涨停的封单强度数字
        /// </summary>
        [JsonConverter(typeof(DoubleConvert))]
        [JsonPropertyName("rate")]
        public double lockingRate { get; set; } = double.NaN;
    }
}
