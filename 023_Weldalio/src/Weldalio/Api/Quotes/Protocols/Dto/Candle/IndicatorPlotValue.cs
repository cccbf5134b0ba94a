/*
 * One plotted value in a cell. Value is typed object, so System.Text.Json binds it as a
 * JsonElement of any JSON kind, next to colour, offset, location, position and shape.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle;

public class IndicatorPlotValue
{
    [JsonPropertyName("color")]
    public string Color { get; set; }
    [JsonPropertyName("offset")]
    public int Offset { get; set; }
    [JsonPropertyName("value")]
    public object Value { get; set; }
    [JsonPropertyName("location")]
    public string Location { get; set; }
    [JsonPropertyName("position")]
    public double Position { get; set; }
    [JsonPropertyName("shape")]
    public string Shape { get; set; }
}
