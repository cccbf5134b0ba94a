/*
 * Shape of a realtime analysis push: notification texts and pictures, a custom key of any JSON
 * kind, and the protocol kept as raw text in ProtocolRaw. ProtocolInfo and ClientLocalExtra
 * describe the structure of that protocol as separate types.
 */
using System.Text.Json.Serialization;

namespace Weldalio.PPC
{
    public class RealtimeAnalysisInfo : IParseData
    {
        [JsonPropertyName("title")]
        public string Title { get; set; }

        [JsonPropertyName("alert")]
        public string Alert { get; set; }

        [JsonPropertyName("notify_id")]
        public string NotifyId { get; set; }

        [JsonPropertyName("small_pic")]
        public string SmallPic { get; set; }

        [JsonPropertyName("big_pic")]
        public string BigPic { get; set; }

        /// <summary>
        /// Declared as object, so any JSON value here is kept as a JsonElement.
        /// </summary>
        [JsonPropertyName("custom_key")]
        public object CustomKey { get; set; }

        [JsonPropertyName("protocol")]
        public string ProtocolRaw { get; set; }

        /// <summary>
        /// Has no JSON name attribute, unlike the properties above.
        /// </summary>
        public ProtocolInfo ProtocolObj { get; set; }
    }
    public class ProtocolInfo
    {
        /// <summary>
        /// Nested object under the underscore-prefixed key _client_local_extra.
        /// </summary>
        [JsonPropertyName("_client_local_extra")]
        public ClientLocalExtra ClientLocalExtra { get; set; }

        [JsonPropertyName("aid")]
        public int Aid { get; set; }

        [JsonPropertyName("handletype")]
        public int HandleType { get; set; }

        /// <summary>
        /// A long, unlike the int fields Aid and HandleType.
        /// </summary>
        [JsonPropertyName("time")]
        public long Time { get; set; }

        [JsonPropertyName("url")]
        public string Url { get; set; }
    }

    public class ClientLocalExtra
    {
        [JsonPropertyName("seqid")]
        public string Seqid { get; set; }

        [JsonPropertyName("stayTime")]
        public int StayTime { get; set; }
    }
}
