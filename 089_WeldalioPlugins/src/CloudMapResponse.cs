/*
 * JSON reply envelope read with System.Text.Json: a status code where 1 means normal, a status
 * message used when it is not, and an IndustryData payload.
 */
using System.Text.Json.Serialization;

namespace Weldalio.Plugins
{
    public class CloudMapResponse
    {

        /// <summary>
        /// 状态码 1:正常；其他代表异常
        /// </summary>   
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }


        /// <summary>
        /// 相应数据
        /// </summary>
        [JsonPropertyName("data")]
        public IndustryData Data { get; set; }


        /// <summary>
        /// 接口异常时，状态不为正常，此字段代表状态信息
        /// </summary>
        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }

    }

}
