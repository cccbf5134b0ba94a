/*
 * Holds one notice formula entry, bound by System.Text.Json to snake_case names; its strings
 * default to empty rather than null.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Sdk
{
    public class NoticeFunctionModel
    {
        [JsonPropertyName("line_number")]
        public int LineNumber { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; } = string.Empty;

        [JsonPropertyName("notice_id")]
        public string Id { get; set; } = string.Empty;

        [JsonPropertyName("formula")]
        public string Formula { get; set; } = string.Empty;
    }
}
