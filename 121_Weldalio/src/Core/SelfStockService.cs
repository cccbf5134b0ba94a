/*
 * JSON models for self-stock version replies. SelfStockVersionData pairs a status code and message
 * with a data object. Its list holds one item per version, carrying a timestamp, version number,
 * stock count and expiry timestamp. SelfStockVersionRevertErrorHttpResponse carries only the
 * status pair returned when a version revert fails.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weldalio.Core
{
    public class SelfStockVersionData
    {
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }

        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }

        [JsonPropertyName("data")]
        public SelfStockVersionSecondData Data { get; set; }
    }
    public class SelfStockVersionSecondData
    {
        /// <summary>
        /// Stays null when the JSON has no list property, since no default is set.
        /// </summary>
        [JsonPropertyName("list")]
        public List<SelfStockVersionItemData> Values { get; set; }

    }


    public class SelfStockVersionItemData
    {
        /// <summary>
        /// 时间戳
        /// </summary>
        [JsonPropertyName("timestamp")]
        public long Timestamp { get; set; }

        /// <summary>
        /// 版本号
        /// </summary>
        [JsonPropertyName("version")]
        public int Version { get; set; }

        /// <summary>
        /// 此版本内存在的股票数量
        /// </summary>
        [JsonPropertyName("num")]
        public int Num { get; set; }

        /// <summary>
        /// 当前版本失效的时间, 取时间戳
        /// </summary>
        [JsonPropertyName("deadline_timestamp")]
        public long DeadlineTimestamp { get; set; }
    }


    /// <summary>
    /// Has the same two JSON keys as the status part of SelfStockVersionData, without a data
    /// object.
    /// </summary>
    public class SelfStockVersionRevertErrorHttpResponse
    {
        /// <summary>
        /// 如果版本回退失败, 返回该结果
        /// </summary>
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }

        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }
    }
}
