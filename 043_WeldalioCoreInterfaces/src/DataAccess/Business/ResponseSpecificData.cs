/*
 * JSON model of indicator values at one point in time: Indexes gives each indicator's type, ID,
 * timestamp and time type, Data holds the values, and Total carries a count.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// Attribute is object, so System.Text.Json yields a JsonElement, and TimeStamp stays as text
    /// for callers to parse.
    /// </summary>
    public class ResponseSpecificMetaIndex
    {
        /// <summary>
        /// 数据类型：int, double, string:
        /// </summary>
        [JsonPropertyName("value_type")]
        public string ValueType { get; set; }

        /// <summary>
        /// 指标ID
        /// </summary>
        [JsonPropertyName("index_id")]
        public string IndexId { get; set; }

        /// <summary>
        /// 时间戳
        /// </summary>
        [JsonPropertyName("timestamp")]
        public string TimeStamp { get; set; }

        /// <summary>
        /// 时间类型
        /// </summary>
        [JsonPropertyName("time_type")]
        public string TimeType { get; set; }

        /// <summary>
        /// 附加特性
        /// </summary>
        [JsonPropertyName("attribute")]
        public object Attribute { get; set; }
    }

    /// <summary>
    /// Value passes through the StringConvert converter and is stored as text, so callers parse it
    /// themselves and must allow for a NaN string.
    /// </summary>
    public class ResponseSpecificValueData
    {
        /// <summary>
        /// 指标索引
        /// </summary>
        [JsonPropertyName("idx")]
        public int Idx { get; set; }

        /// <summary>
        /// 值,默认值为0,可能存在NaN,需要传优秀解析器
        /// </summary>
        [JsonPropertyName("value")]
        [JsonConverter(typeof(StringConvert))]
        public string Value { get; set; }

        
    }

    /// <summary>
    /// Total is uint, so a negative or oversized JSON number makes System.Text.Json throw a
    /// JsonException rather than wrap around.
    /// </summary>
    public class ResponseSpecificData
    {
        /// <summary>
        /// 指标列表
        /// </summary>
        [JsonPropertyName("indexes")]
        public List<ResponseSpecificMetaIndex> Indexes { get; set; }

        /// <summary>
        /// 数据列表
        /// </summary>
        [JsonPropertyName("data")]
        public List<ResponseSpecificMataData> Data { get; set; }

        /// <summary>
        /// 股池成分总数量
        /// </summary>
        [JsonPropertyName("total")]
        public uint Total { get; set; }

    }
}
