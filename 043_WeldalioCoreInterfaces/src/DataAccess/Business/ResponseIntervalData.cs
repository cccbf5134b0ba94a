/*
 * JSON model of indicator values across time ranges: TimeRanges lists the periods, Indexes
 * describes each indicator's value type and ID, and Data carries the value rows.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    /// <summary>
    /// Attribute is typed object, so System.Text.Json hands back a JsonElement that callers must
    /// inspect themselves.
    /// </summary>
    public class ResponseIntervalMetaIndex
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
        /// 附加特性
        /// </summary>
        [JsonPropertyName("attribute")]
        public object Attribute { get; set; }

    }

    /// <summary>
    /// Values holds double? items, so a JSON null inside the array becomes null instead of failing
    /// deserialization.
    /// </summary>
    public class IntervalMataValueData
    {
        /// <summary>
        /// 指标索引
        /// </summary>
        [JsonPropertyName("idx")]
        public int Idx { get; set; }

        /// <summary>
        /// 值
        /// </summary>
        [JsonPropertyName("values")]
        public List<double?> Values { get; set; }

    }

    /// <summary>
    /// Each list stays null if its JSON property is missing.
    /// </summary>
    public class ResponseIntervalData
    {
        /// <summary>
        /// 时间区间
        /// </summary>
        [JsonPropertyName("time_range")]
        public List<string> TimeRanges { get; set; }

        /// <summary>
        /// 指标列表
        /// </summary>
        [JsonPropertyName("indexes")]
        public List<ResponseIntervalMetaIndex> Indexes { get; set; }

        /// <summary>
        /// 数据列表
        /// </summary>
        [JsonPropertyName("data")]
        public List<ResponseIntervalMataData> Data { get; set; }
        
    }
}
