/*
 * JSON payload of a self-stock query. SelfStockStamp.ParseSecurities splits Selfstock on commas
 * and spaces, copies version and num into its stamp, and parses rtime. merge_status, alert_text
 * and tops are not read there.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Core
{
    public class SelfStockQueryResultData
    {
        [JsonPropertyName("selfstock")]
        /// <summary>
        /// 自选股总串, 形如: CS_SH_600588|SH_603816 CA_SH_000001|CS_SZ_002402
        /// </summary>
        public string Selfstock { get; set; }

        /// <summary>
        /// Parsed with the format yyyyMMddHHmm; a value that does not fit leaves the stamp's
        /// UpdateTime at the moment of parsing.
        /// </summary>
        [JsonPropertyName("rtime")]
        public string ModifyTime { get; set; }

        [JsonPropertyName("version")]
        public int version { get; set; }

        [JsonPropertyName("num")]
        /// <summary>
        /// 自选股内股票数量
        /// </summary>
        public int Count { get; set; }

        [JsonPropertyName("merge_status")]
        public int MergeStatus { get; set; }
        [JsonPropertyName("alert_text")]
        public string AlertText { get; set; }
        [JsonPropertyName("tops")]
        public string TopList { get; set; }
    }
}
