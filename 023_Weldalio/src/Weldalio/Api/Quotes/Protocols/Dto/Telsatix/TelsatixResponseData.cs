/*
 * The top-level Telsatix JSON reply: a status code, its message and the data collection. The
 * parser treats any StatusCode other than zero as an error and reads Data only when it is zero.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Api.Quotes.Protocols.Dto.Telsatix
{
    public class TelsatixResponseData
    {
        /// <summary>
        /// 状态码
        /// </summary>
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }

        /// <summary>
        /// 状态描述
        /// </summary>
        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }

        /// <summary>
        /// 数据
        /// </summary>
        [JsonPropertyName("data")]
        public TelsatixDataCollection Data { get; set; }
    }
}
