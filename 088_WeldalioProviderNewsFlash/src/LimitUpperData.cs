using Weldalio.Core.Interfaces.DataAccess.Business;
using System.Text.Json.Serialization;

namespace Weldalio.Provider.NewsFlash
{
    /// <summary>
    /// 涨跌分析 / 涨跌停统计数据
    /// </summary>
    internal class LimitUpperData : ILimitUpAndLimitDownStatistics
    {
        /// <summary>
        /// 涨停股数
        /// </summary>
        [JsonPropertyName("limit_up_count")]
        [JsonConverter(typeof(CustomInterfaceConverter<ILimitTwoDayInfo, LimitTwoDayInfo>))]
        public ILimitTwoDayInfo LimitUpInfo { get; set; }

        /// <summary>
        /// 跌停股数
        /// </summary>
        [JsonPropertyName("limit_down_count")]
        [JsonConverter(typeof(CustomInterfaceConverter<ILimitTwoDayInfo, LimitTwoDayInfo>))]
        public ILimitTwoDayInfo LimitDownInfo { get; set; }
    }
}
