/*
 * JSON shape of one security row. Market and code identify it, and Values holds its raw values in
 * metadata order.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Telsatix;
public class TelsatixCodeValue
{
    [JsonPropertyName("market")]
    public string Market { get; set; }
    [JsonPropertyName("code")]
    public string Code { get; set; }
    [JsonPropertyName("values")]
    public List<object> Values { get; set; }
}
