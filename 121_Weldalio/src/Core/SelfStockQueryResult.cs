/*
 * JSON model for a self-stock query reply, filled by System.Text.Json through the attribute names.
 * SelfStockStamp.ParseSecurities reads its status and data.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Core
{
    public class SelfStockQueryResult
    {
        [JsonPropertyName("status_code")]
        /// <summary>
        /// 执行结果状态码
        /// </summary>
        public int StatusCode { get; set; }

        [JsonPropertyName("status_msg")]
        /// <summary>
        /// 此次请求的状态描述, 如果失败会提示错误信息
        /// </summary>
        public string StatusMsg { get; set; }

        [JsonPropertyName("data")]
        /// <summary>
        /// 自选股数据
        /// </summary>
        public SelfStockQueryResultData Data { get; set; }
    }
}
