/*
 * A horizontal reference line bound from JSON: a numeric level, with title, colour and line style
 * as strings and an integer width.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle;

public class IndicatorHLine
{
    [JsonPropertyName("color")]
    public string Color { get; set; }
    [JsonPropertyName("line_style")]
    public string LineStyle { get; set; }
    [JsonPropertyName("line_width")]
    public int LineWidth { get; set; }
    [JsonPropertyName("title")]
    public string Title { get; set; }
    [JsonPropertyName("value")]
    public double Value { get; set; }
}
