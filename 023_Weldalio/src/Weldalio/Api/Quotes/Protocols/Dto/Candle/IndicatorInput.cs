using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle;

/// <summary>
/// Represents an input parameter for a technical indicator.
/// </summary>
public class IndicatorInput
{
    /// <summary>
    /// Default value for this input parameter.
    /// </summary>
    [JsonPropertyName("default")]
    public int DefaultValue { get; set; }
    
    /// <summary>
    /// Group name of this input parameter.
    /// </summary>
    [JsonPropertyName("group")]
    public string Group { get; set; }

    /// <summary>
    /// Maximum allowed value for this input parameter.
    /// </summary>
    [JsonPropertyName("max")]
    public int Max { get; set; }
    
    /// <summary>
    /// Minimum allowed value for this input parameter.
    /// </summary>
    [JsonPropertyName("min")]
    public int Min { get; set; }
    
    /// <summary>
    /// Display title for this input parameter.
    /// </summary>
    [JsonPropertyName("title")]
    public string Title { get; set; }   
}
