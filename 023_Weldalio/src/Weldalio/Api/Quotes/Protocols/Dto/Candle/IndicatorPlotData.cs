/*
 * Groups the field value sets reported under one code string in the plot_data array.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle;

public class IndicatorPlotData
{
    [JsonPropertyName("code")]
    public string Code { get; set; }
    [JsonPropertyName("field_values")]
    public List<IndicatorFieldValues> FieldValues { get; set; }
}
