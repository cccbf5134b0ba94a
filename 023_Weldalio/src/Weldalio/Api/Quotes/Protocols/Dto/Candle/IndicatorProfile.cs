/*
 * Title, short title, version and background colour of an indicator, all bound from JSON as
 * strings under snake_case names.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle;

public class IndicatorProfile
{
    [JsonPropertyName("bg_color")]
    public string BgColor { get; set; }

    [JsonPropertyName("short_title")]
    public string ShortTitle { get; set; }

    [JsonPropertyName("title")]
    public string Title { get; set; }

    [JsonPropertyName("version")]
    public string Version { get; set; }
}
