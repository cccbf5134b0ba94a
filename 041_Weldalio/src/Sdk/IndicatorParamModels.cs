using System.Text.Json.Serialization;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One parameter of a custom indicator as its Params JSON keeps it: the names are the ones the formula
    /// editor writes the parameter rows under (MyLanguageEditor.GetParamJsonStr).
    /// </summary>
    public class IndicatorParamModel
    {
        [JsonPropertyName("param_name")]
        public string ParamName { get; set; }
        [JsonPropertyName("default")]
        public double Default { get; set; }
        [JsonPropertyName("low")]
        public double Low { get; set; }
        [JsonPropertyName("high")]
        public double High { get; set; }
    }

    /// <summary>
    /// The style of one curve of a custom indicator as its LineStyles JSON keeps it (the editor fills it
    /// from the drawn lines' LineInfo).
    /// </summary>
    public class IndicatorLineInfoModel
    {
        public string LineName { get; set; }
        public string ColorKey { get; set; }
        public int LineThick { get; set; }
        public double Opacity { get; set; }
        /// <summary>1 when the line is shown.</summary>
        public int IsSelected { get; set; }
    }
}
