/*
 * Response shapes for System.Text.Json: a status code and message wrapper around a data payload,
 * with JSON names mapped by JsonPropertyName.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes
{
    public class SelfStockPostResult
    {
        [JsonPropertyName("status_code")] public int StatusCode { get; set; }

        [JsonPropertyName("status_msg")] public string StatusMsg { get; set; }

        [JsonPropertyName("data")] public SelfStockPostResultData Data { get; set; }
    }

    public class SelfStockPostResultData
    {
        [JsonPropertyName("rtime")] public string ModifyTime { get; set; }

        [JsonPropertyName("version")] public int version { get; set; }

        [JsonPropertyName("num")] public int Count { get; set; }

        /// <summary>
        /// Both current_selfstock and current_tops stay as raw strings and are not parsed here.
        /// </summary>
        [JsonPropertyName("current_selfstock")]
        public string CurrentSelfstock { get; set; }

        [JsonPropertyName("current_tops")]
        public string CurrentTops { get; set; }
    }
}
