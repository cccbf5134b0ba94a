/*
 * Defines the status fields that every service reply shares, the reply to each write request, and
 * a way to build a failure when a request cannot be sent or its reply cannot be read.
 */
using Newtonsoft.Json;

namespace Weldalio.UGC.Service
{
    public abstract class ResponseBase
    {
        [JsonProperty("status_code")]
        public double StateCode { get; set; }

        [JsonProperty("status_msg")]
        public string StatusMsg { get; set; }

        /// <summary>
        /// This field is never read from or written to JSON; only the failure builders here set it.
        /// </summary>
        [JsonIgnore]
        public System.Exception Exception { get; set; } = null;
    }

    public class ResponseDto : ResponseBase
    {
        [JsonProperty("data")]
        public ResponseDataDto Data { get; set; }

        /// <summary>
        /// Data is null in this result, so anyone reading Version or ID must check StateCode first.
        /// </summary>
        public static ResponseDto CreareDefault(string message, System.Exception e) => new ResponseDto
        {
            StateCode = -1,
            StatusMsg = message,
            Exception = e,
            Data = null
        };
    }

    public class ResponseDataDto
    {
        [JsonProperty("version")]
        public long Version { get; set; }

        [JsonProperty("update_num")]
        public int UpdateNum { get; set; }

        [JsonProperty("new_order")]
        public int NewOrder { get; set; }

        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("used_id")]
        public string UsedId { get; set; }

        [JsonProperty("delete_num")]
        public string DeleteNum { get; set; }
    }
}
