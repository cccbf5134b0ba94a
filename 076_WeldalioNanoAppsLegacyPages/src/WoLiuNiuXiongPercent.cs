/*
 * Defines a System.Text.Json envelope: a numeric code, a message and a data object holding call,
 * put, cow and bear ratios with a quote code.
 */
namespace Weldalio.NanoApps.LegacyPages
{
    using System.Text.Json.Serialization;
    public class WoLiuNiuXiongPercent
    {

        [JsonPropertyName("code")]
        public int Code { get; set; }

        [JsonPropertyName("message")]
        public string Message { get; set; }

        [JsonPropertyName("data")]
        public WoLiuNiuXiongData Data { get; set; }
    }

    public class WoLiuNiuXiongData
    {
        /// <summary>
        /// The ratios are nullable, so a missing or null field stays null instead of reading as
        /// zero.
        /// </summary>
        [JsonPropertyName("callRatio")]
        public double? CallRatio { get; set; }

        [JsonPropertyName("putRatio")]
        public double? PutRatio { get; set; }

        [JsonPropertyName("cowRatio")]
        public double? CowRatio { get; set; }

        [JsonPropertyName("bearRatio")]
        public double? BearRatio { get; set; }

        [JsonPropertyName("stockHqCode")]
        public string StockHqCode { get; set; }

    }
}
