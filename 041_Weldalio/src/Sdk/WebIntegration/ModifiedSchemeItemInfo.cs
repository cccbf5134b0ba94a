using System.Text.Json.Serialization;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// A column the page added to a scheme: the id the client gave it and the page's data id, so the
    /// page can map its column to the new id. The keys are the page's column keys ("id", "data_id").
    /// </summary>
    class ModifiedSchemeItemInfo
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("data_id")]
        public string DataId { get; set; }
    }
}
