/*
 * JSON data node of a Telsatix reply: metadata columns, value rows whose positions match those
 * columns, and the total count.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Telsatix;
public class TelsatixDataCollection
{
    [JsonPropertyName("meta_data")]
    public List<TelsatixMetaData> MetaData { get; set; }
    [JsonPropertyName("code_values")]
    public List<TelsatixCodeValue> CodeValues { get; set; }
    [JsonPropertyName("total")]
    public int Total { get; set; }
}
