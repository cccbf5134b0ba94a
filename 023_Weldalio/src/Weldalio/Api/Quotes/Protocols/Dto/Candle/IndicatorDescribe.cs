/*
 * Describes one indicator from the describes array: the data field it fills, its tunable inputs,
 * its plot options, its profile titles and colour, and its horizontal reference lines.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle;

public class IndicatorDescribe
{
    [JsonPropertyName("data_field")]
    public string DataField { get; set; }
    [JsonPropertyName("inputs")]
    public List<IndicatorInput> Inputs { get; set; }
    [JsonPropertyName("plot_options")]
    public List<IndicatorPlotOption> PlotOptions { get; set; }
    [JsonPropertyName("profile")]
    public IndicatorProfile Profile { get; set; }
    [JsonPropertyName("hlines")]
    public List<IndicatorHLine> HLines { get; set; }
}
