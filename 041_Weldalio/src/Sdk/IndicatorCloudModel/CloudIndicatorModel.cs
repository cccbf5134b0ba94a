/*
 * Plain JSON data shapes for cloud indicator records. System.Text.Json maps each snake_case key
 * named in a JsonPropertyName attribute onto its property, so C# names can differ from wire names:
 * id fills IndicatorId and category fills CategoryId, while category_name fills Category.
 */
using System.Text.Json.Serialization;
using System;

namespace Weldalio.Sdk.IndicatorCloudModel
{
    /// <summary>
    /// Every string property starts as an empty string rather than null, so a key missing from the
    /// JSON leaves an empty value, and missing numeric keys stay 0.
    /// </summary>
    public class CloudAvailableIndicatorModel
    {
        [JsonPropertyName("version")]
        public int Version { get; set; }
        [JsonPropertyName("id")]
        public string IndicatorId { get; set; } = String.Empty;
        [JsonPropertyName("category_name")]
        public string Category { get; set; } = String.Empty;
        [JsonPropertyName("name")]
        public string IndicatorName { get; set; } = String.Empty;
        [JsonPropertyName("attribute")]
        public string Attribute { get; set; } = String.Empty;
        [JsonPropertyName("position_period")]
        public int PositionPeriod { get; set; }
        [JsonPropertyName("protocol")]
        public string Protocol { get; set; } = String.Empty;
        [JsonPropertyName("business_type")]
        public string BusinessType { get; set; } = string.Empty;
        [JsonPropertyName("indicator_type")]
        public string IndicatorType { get; set; } = String.Empty;
        [JsonPropertyName("source_code_lang")]
        public string SourceCodeLanguage { get; set; } = String.Empty;
        [JsonPropertyName("category")]
        public string CategoryId { get; set; } = String.Empty;
        [JsonPropertyName("protocol_version")]
        public string ProtocolVersion { get; set; } = String.Empty;
    }

    /// <summary>
    /// Uses the same attribute mapping for precision, line and axis fields; absent keys keep their
    /// empty-string and zero defaults.
    /// </summary>
    public class CloudIndicatorAtrributeModel
    {
        [JsonPropertyName("precision")]
        public int Precision { get; set; }
        [JsonPropertyName("line_style")]
        public string LineStyle { get; set; } = String.Empty;
        [JsonPropertyName("draw_line_type")]
        public int DrawLineType { get; set; }
        [JsonPropertyName("extra_yaxis_value")]
        public string ExtraYAxisValue { get; set; } = String.Empty;
        [JsonPropertyName("tags")]
        public string Tags { get; set; } = String.Empty;

    }


}
