using Newtonsoft.Json;

namespace Weldalio.DataVisualization.Component
{
    /// <summary>
    /// The reply of the indicator error upload (ErrorMsgHttpUpload): its status code and message, in
    /// the form of the project's other error replies (status_code, status_msg); both empty where the
    /// upload failed.
    /// </summary>
    public class IndicatorErrorHttpResponse
    {
        [JsonConstructor]
        public IndicatorErrorHttpResponse(string statusCode, string statusMsg)
        {
            StatusCode = statusCode;
            StatusMsg = statusMsg;
        }

        [JsonProperty("status_code")]
        public string StatusCode { get; }

        [JsonProperty("status_msg")]
        public string StatusMsg { get; }
    }
}
