using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Weldalio.Core.Interfaces.DataAccess.Business;
namespace Weldalio.Sdk.DataApi
{
    public class ResponseSpecificMetaIndex
    {
        /// <summary>
        /// 值类型 char，integer
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("value_type")]
        public string ValueType { get; set; }

        /// <summary>
        /// 指标id
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("index_id")]
        public string IndexId { get; set; }

        /// <summary>
        /// int时间戳
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("timestamp")]
        public string TimeStamp { get; set; }

        /// <summary>
        /// 时间类型,目前支持: day, min, week, month
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("time_type")]
        public string TimeType { get; set; }

        /// <summary>
        /// 扩展信息,自定义kv格式,value必须是字符串或数组
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("attribute")]
        public object Attribute { get; set; }
    }

    /// <summary>
    /// Idx points into meta.indexes, so a value is matched to its indicator by position and not by
    /// id.
    /// </summary>
    public class ResponseSpecificValueData
    {
        /// <summary>
        /// 指标标签下标, 按meta.indexes的顺序
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("idx")]
        public int Idx { get; set; }

        /// <summary>
        /// 指标值
        /// </summary>
        [System.Text.Json.Serialization.JsonConverter(typeof(StringConvert))]
        [System.Text.Json.Serialization.JsonPropertyName("value")]
        public string Value { get; set; }
    }

    public class ResponseIntervalMetaIndex
    {
        /// <summary>
        /// 值类型 char，integer
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("value_type")]
        public string ValueType { get; set; }

        /// <summary>
        /// 指标id
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("index_id")]
        public string IndexId { get; set; }

        /// <summary>
        /// 扩展信息,自定义kv格式,value必须是字符串或数组
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("attribute")]
        public object Attribute { get; set; }


    }

    /// <summary>
    /// Values keeps one entry per point in the time range; null entries mark points with no value.
    /// </summary>
    public class IntervalMataValueData
    {
        /// <summary>
        /// 指标标签下标, 按meta.indexes的顺序
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("idx")]
        public int Idx { get; set; }

        /// <summary>
        /// 指标值
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("values")]
        public List<double?> Values { get; set; }
    }

    /// <summary>
    /// TimeRanges, Indexes and Data can all be null on the empty object returned after a server
    /// error status, so check them before use.
    /// </summary>
    public class ResponseIntervalData
    {
        /// <summary>
        /// 时间范围，当meta.time_type字段为day，格式为yyyyMMdd-yyyyMMdd
        /// 当为min，格式为 yyyyMMddHHmmss - yyyyMMddHHmmss
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("time_range")]
        public List<string> TimeRanges { get; set; }

        /// <summary>
        /// 指标头
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("indexes")]
        public List<ResponseIntervalMetaIndex> Indexes { get; set; }

        /// <summary>
        /// 指标数据
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("data")]
        public List<ResponseIntervalMataData> Data { get; set; }

    }
}
