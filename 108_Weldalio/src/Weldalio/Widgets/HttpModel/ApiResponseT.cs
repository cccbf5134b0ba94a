using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Widgets.HttpModel
{
    /// <summary>
    /// API响应模型
    /// </summary>
    public class ApiResponse<T>
    {
        /// <summary>
        /// 状态码（0表示成功）
        /// </summary>
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }

        /// <summary>
        /// 状态消息
        /// </summary>
        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }

        /// <summary>
        /// 响应数据
        /// </summary>
        [JsonPropertyName("data")]
        public T Data { get; set; }

        /// <summary>
        /// 是否成功
        /// </summary>
        [JsonIgnore]
        public bool IsSuccess => StatusCode == 0;
    }

    /// <summary>
    /// 财务数据详情模型
    /// </summary>
    public class FinancialData
    {
        /// <summary>
        /// 财务数据详情列表
        /// </summary>
        [JsonPropertyName("details")]
        public List<FinancialDetail> Details { get; set; } = new();
    }

    /// <summary>
    /// 财务数据详情
    /// </summary>
    public class FinancialDetail
    {
        /// <summary>
        /// 时间戳
        /// </summary>
        [JsonPropertyName("timestamp")]
        public string Timestamp { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        [JsonPropertyName("unit")]
        public string Unit { get; set; }

        /// <summary>
        /// 数据类型
        /// </summary>
        [JsonPropertyName("type")]
        public string Type { get; set; }

        /// <summary>
        /// 数据ID（用于数值类指标的value查询参数）
        /// </summary>
        [JsonPropertyName("data_id")]
        public string DataId { get; set; }

        /// <summary>
        /// 指标名称
        /// </summary>
        [JsonPropertyName("index_name")]
        public string IndexName { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        [JsonPropertyName("show_name")]
        public string ShowName { get; set; }

        /// <summary>
        /// 颜色配置
        /// </summary>
        [JsonPropertyName("color_configuration")]
        public bool ColorConfiguration { get; set; }

        /// <summary>
        /// 是否财务指标
        /// </summary>
        [JsonPropertyName("is_financial_index")]
        public bool IsFinancialIndex { get; set; }

        /// <summary>
        /// 年报配置
        /// </summary>
        [JsonPropertyName("partition_configuration")]
        public bool PartitionConfiguration { get; set; }

        /// <summary>
        /// 是否显示角标
        /// </summary>
        [JsonPropertyName("show_mark")]
        public bool ShowMark { get; set; }

        /// <summary>
        /// 显示类型
        /// </summary>
        [JsonPropertyName("show_type")]
        public string ShowType { get; set; }

        /// <summary>
        /// 溯源标识
        /// </summary>
        [JsonPropertyName("tracesource_flag")]
        public bool TracesourceFlag { get; set; }
    }
}
