/*
 * Top-level JSON envelope of a Telsatix reply. The parser treats a StatusCode of 0 as success and
 * only then reads Data.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Telsatix;
public class TelsatixResponseData
{
    [JsonPropertyName("status_code")]
    public int StatusCode { get; set; }
    [JsonPropertyName("status_msg")]
    public string StatusMsg { get; set; }
    [JsonPropertyName("data")]
    public TelsatixDataCollection Data { get; set; }
}
