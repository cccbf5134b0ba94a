using System.Text.Json;

namespace Weldalio.Core.Helpers
{
    /// <summary>
    /// JSON reading of the quote replies: a reply body parsed to a document, or read into a model
    /// by property names as written (case-insensitive), so an empty body gives the type's default.
    /// </summary>
    public static class JsonHelper
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
        };

        public static JsonDocument Parse(string json) => JsonDocument.Parse(json);

        public static T NewDeserializeObjectByString<T>(string json) =>
            string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, Options);

        public static string SerializeObjectByModel(object model) => JsonSerializer.Serialize(model, Options);
    }
}
