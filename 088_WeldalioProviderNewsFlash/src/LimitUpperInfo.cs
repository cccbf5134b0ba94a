using System.Text.Json.Serialization;

namespace Weldalio.Provider.NewsFlash
{
    /// <summary>
    /// Envelope of the limit-strength reply (the service's status_code/status_msg/data envelope).
    /// </summary>
    internal class LimitUpperInfo
    {
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }

        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }

        [JsonPropertyName("data")]
        public LimitUpperData Data { get; set; }
    }
}
