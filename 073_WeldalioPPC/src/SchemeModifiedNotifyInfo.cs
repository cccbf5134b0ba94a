/*
 * Version, time and sender client id of a change notice, read by both the header scheme and the
 * self-stock strategies.
 */
using System.Text.Json.Serialization;

namespace Weldalio.PPC
{
    public class SchemeModifiedNotifyInfo : IParseData
    {
        [JsonPropertyName("ver")]
        public long Ver { get; set; }
        [JsonPropertyName("time")]
        public long Time { get; set; }
        [JsonPropertyName("client_id")]
        public string ClientId { get; set; }
    }
}
