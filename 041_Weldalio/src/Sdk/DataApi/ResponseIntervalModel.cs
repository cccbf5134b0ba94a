using System.Text.Json.Serialization;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Sdk.DataApi
{
    /// <summary>
    /// Envelope of the interval-data reply (status_code/status_msg/data): Data is read when
    /// StatusCode is EnumSuccess (0), else StatusMsg tells why.
    /// </summary>
    public class ResponseIntervalModel
    {
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }

        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }

        [JsonPropertyName("data")]
        public ResponseIntervalData Data { get; set; }
    }
}
