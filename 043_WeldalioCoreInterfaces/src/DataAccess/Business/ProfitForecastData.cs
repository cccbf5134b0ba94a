/*
 * JSON model of one earnings forecast row per year and report period. The figures and the date
 * arrive as strings for callers to parse, and an absent boolean or count stays null instead of
 * taking a default.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public class ProfitForecastData
    {
        /// <summary>
        /// 年份
        /// </summary>
        [JsonPropertyName("year")]
        public string Year { get; set; }

        /// <summary>
        /// 1.年报，2.中报，3.一季报，4.三季报
        /// </summary>
        [JsonPropertyName("report")]
        public string Report { get; set; }

        /// <summary>
        /// 预测指标值
        /// </summary>
        [JsonPropertyName("forecastIndexValue")]
        public string ForecastIndexValue { get; set; }

        /// <summary>
        /// 实际指标值
        /// </summary>
        [JsonPropertyName("actualIndexValue")]
        public string ActualIndexValue { get; set; }

        /// <summary>
        /// 意外值
        /// </summary>
        [JsonPropertyName("surpriseValue")]
        public string SurpriseValue { get; set; }

        /// <summary>
        /// 意外值百分比
        /// </summary>
        [JsonPropertyName("surprisePercentage")]
        public string SurprisePercentage { get; set; }

        /// <summary>
        /// 是否预测报告
        /// </summary>
        [JsonPropertyName("isForecastReport")]
        public bool? IsForecastReport { get; set; }

        /// <summary>
        /// 预测日期
        /// </summary>
        [JsonPropertyName("forecastDate")]
        public string ForecastDate { get; set; }

        /// <summary>
        /// Nullable, so a missing or null analystNum in the JSON leaves null rather than 0, which
        /// lets callers tell an absent value from zero.
        /// </summary>
        [JsonPropertyName("analystNum")]
        public long? AnalystNum { get; set; }



    }
}
