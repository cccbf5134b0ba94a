/*
 * Payload of an indicator reply, where describes holds the indicator descriptions and plot_data
 * holds the values grouped by code.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle;

public class IndicatorData
{
    [JsonPropertyName("describes")]
    public List<IndicatorDescribe> Describes { get; set; }
    
    [JsonPropertyName("plot_data")]
    public List<IndicatorPlotData> PlotData { get; set; }
}
