/*
 * Classes that mirror a JSON document for Newtonsoft deserialization. The root holds an "output"
 * list. Each item in it has "lines" and an "info" block; a line has a name and a template of named
 * styles plus points, and the info block gives pattern type, tendency and start/end dates.
 * JsonProperty attributes map the lower-case or snake_case keys onto PascalCase properties, so the
 * JSON key names must match these strings exactly. The later pattern classes use a flatter shape
 * with one Color and Size per line instead of a style dictionary.
 */
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Weldalio.Sdk
{
    public class JsonAiPoint
    {
        /// <summary>
        /// The value is read as a number, and a non-numeric value in the JSON makes deserialization
        /// fail.
        /// </summary>
        [JsonProperty("value")]
        public double Value { get; set; }

        /// <summary>
        /// The timestamp is kept as the raw string, with no date parsing.
        /// </summary>
        [JsonProperty("timestamp")]
        public string Timestamp { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }
    }

    public class JsonAiLineStyle
    {
        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("size")]
        public int Size { get; set; }
    }

    public class JsonAiTemplate
    {
        /// <summary>
        /// Dictionary keys come straight from the property names of the "styles" JSON object.
        /// </summary>
        [JsonProperty("styles")]
        public Dictionary<string, JsonAiLineStyle> Styles { get; set; }

        /// <summary>
        /// The same point type is reused by the flat JsonAiPatternLine shape.
        /// </summary>
        [JsonProperty("points")]
        public List<JsonAiPoint> Points { get; set; }
    }

    public class JsonAiLine
    {
        [JsonProperty("template")]
        public JsonAiTemplate Template { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class JsonAiInfo
    {
        /// <summary>
        /// Dates are kept as strings exactly as they arrive in the JSON.
        /// </summary>
        [JsonProperty("end_date")]
        public string EndDate { get; set; }

        [JsonProperty("pattern_type")]
        public string PatternType { get; set; }

        [JsonProperty("tendency")]
        public string Tendency { get; set; }

        [JsonProperty("start_date")]
        public string StartDate { get; set; }
    }

    public class JsonAiOutputItem
    {
        /// <summary>
        /// A missing "lines" key leaves this list null rather than empty.
        /// </summary>
        [JsonProperty("lines")]
        public List<JsonAiLine> Lines { get; set; }

        [JsonProperty("info")]
        public JsonAiInfo Info { get; set; }
    }

    /// <summary>
    /// Entry type for deserializing a whole response, whose top-level "output" array becomes
    /// Output.
    /// </summary>
    public class JsonAiDataRoot
    {
        [JsonProperty("output")]
        public List<JsonAiOutputItem> Output { get; set; }
    }

    /// <summary>
    /// AI识别的形态线条（用于绘图）
    /// </summary>
    public class JsonAiPatternLine
    {
        /// <summary>
        /// 线条名称（如"颈线"、"上轨"、"下轨"、"趋势线"等）
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 线条颜色（十六进制格式）
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// 线条大小
        /// </summary>
        public int Size { get; set; } = 2;

        /// <summary>
        /// 线条上的点列表
        /// </summary>
        public List<JsonAiPoint> Points { get; set; } = new List<JsonAiPoint>();
    }

    /// <summary>
    /// AI识别的形态绘图数据
    /// </summary>
    public class JsonAiPattern
    {
        /// <summary>
        /// 形态类型（如"锥形"、"三角形"等）
        /// </summary>
        public string PatternType { get; set; }

        /// <summary>
        /// 趋势方向（如"看涨"、"看跌"、"收窄"等）
        /// </summary>
        public string Tendency { get; set; }

        /// <summary>
        /// 形态开始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 形态结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 形态包含的线条列表
        /// </summary>
        public List<JsonAiPatternLine> Lines { get; set; } = new List<JsonAiPatternLine>();
    }
}
