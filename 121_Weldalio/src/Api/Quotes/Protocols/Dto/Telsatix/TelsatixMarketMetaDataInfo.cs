/*
 * JSON description of one metadata column for a single market: value type, unit and timestamp, all
 * kept as strings.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Telsatix;
public class TelsatixMarketMetaDataInfo
{
    [JsonPropertyName("market")]
    public string Market { get; set; }
    [JsonPropertyName("value_type")]
    public string ValueType { get; set; }
    [JsonPropertyName("unit")]
    public string Unit { get; set; }
    [JsonPropertyName("timestamp")]
    public string Timestamp { get; set; }
}
