using System.Text.Json.Serialization;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Sdk.DataApi
{
    /// <summary>
    /// Envelope of the specific-data reply: Data is read when StatusCode is 0, else StatusMsg tells
    /// why (the service's status_code/status_msg/data envelope, as the heat-map reply has it).
    /// </summary>
    public class ResponseSpecificModel
    {
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }

        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }

        [JsonPropertyName("data")]
        public ResponseSpecificData Data { get; set; }
    }
}
