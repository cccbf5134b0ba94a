/*
 * Values for one data field of an indicator: its cells in array order, plus input parameters
 * mapped by name to integer values.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle;

public class IndicatorFieldValues
{
    [JsonPropertyName("cells")]
    public List<IndicatorCell> Cells { get; set; }
    [JsonPropertyName("data_field")]
    public string DataField { get; set; }
    [JsonPropertyName("input_params")]
    public Dictionary<string, int> InputParams { get; set; }
}
