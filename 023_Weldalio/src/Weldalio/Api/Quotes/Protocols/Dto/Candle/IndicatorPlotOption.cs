/*
 * Display settings for one plot of an indicator, bound from JSON: display type, plot type, style
 * and title as strings, plus an integer line width.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle;

public class IndicatorPlotOption
{
    [JsonPropertyName("display_type")]
    public string DisplayType { get; set; }
    [JsonPropertyName("line_width")]
    public int LineWidth { get; set; }
    [JsonPropertyName("plot_type")]
    public string PlotType { get; set; }
    [JsonPropertyName("style")]
    public string Style { get; set; }
    [JsonPropertyName("title")]
    public string Title { get; set; }
}
