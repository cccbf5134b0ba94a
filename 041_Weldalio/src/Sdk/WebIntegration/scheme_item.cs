using System.Text.Json.Serialization;

namespace Weldalio.Sdk.WebIntegration
{
    /// <summary>
    /// A column the header editor offers: its name, id and width, under the page's column keys.
    /// </summary>
    public class scheme_item
    {
        public string name { get; set; }

        [JsonPropertyName("id")]
        public string Id { get; set; }

        public double width { get; set; }
    }
}
