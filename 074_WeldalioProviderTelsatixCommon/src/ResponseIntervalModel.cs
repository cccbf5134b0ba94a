using System.Text.Json.Serialization;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Provider.TelsatixCommon
{
    /// <summary>
    /// Envelope of the interval-data reply: Data is read when StatusCode is 0, else StatusMsg tells
    /// why (the service's status_code/status_msg/data envelope, as the heat-map reply has it).
    /// </summary>
    internal class ResponseIntervalModel
    {
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }

        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }

        [JsonPropertyName("data")]
        public ResponseIntervalData Data { get; set; }
    }
}
