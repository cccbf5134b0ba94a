/*
 * Deserializes the hot recommendation response: status, timing and a "result" list of
 * RecommendResult entries whose Questions text UpdateLanguageText translates in place.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using static Weldalio.UI.Theme;

namespace Weldalio.Widgets
{
    public class SmartStockHotRecommendModel : IUpdateLanguage
    {
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }

        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }
        [JsonPropertyName("cost_time")]
        public double CostTime { get; set; }
        [JsonPropertyName("result")]
        public List<RecommendResult> Result { get; set; }

        public void UpdateLanguageText()
        {
            // When Result is null, Result?.Count is null and the lifted comparison is false, so
            // nothing runs and no exception is thrown.
            for (int i = 0; i < Result?.Count; i++)
            {
                Result[i].Questions = Languages.GetCurrentLanguageText(Result[i].Questions);
            }
        }
    }
    /// <summary>
    /// Plain JSON row with no change notification; Hot and Quantity arrive as strings, Rate as a
    /// number.
    /// </summary>
    public class RecommendResult
    {
        /// <summary>
        /// 推荐问句
        /// </summary>
        [JsonPropertyName("questions")]
        public string Questions { get; set; }

        [JsonPropertyName("unscramble")] public string Unscramble { get; set; }

        [JsonPropertyName("hot")] public string Hot { get; set; }

        [JsonPropertyName("quantity")]
        public string Quantity { get; set; }

        [JsonPropertyName("rate")] public double Rate { get; set; }

    }
}
