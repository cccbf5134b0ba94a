using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Candle;

/// <summary>
/// Represents the complete response data structure for indicator replies.
/// This class models the response format read by the indicator parser.
/// </summary>
public class CandleIndicatorReplyData
{
    /// <summary>
    /// Status code indicating the success or failure of the request.
    /// Zero indicates successful processing.
    /// </summary>
    [JsonPropertyName("status_code")]
    public int StatusCode { get; set; }

    /// <summary>
    /// The actual indicator data payload containing all indicator information.
    /// </summary>
    [JsonPropertyName("data")]
    public IndicatorData Data { get; set; }
}
