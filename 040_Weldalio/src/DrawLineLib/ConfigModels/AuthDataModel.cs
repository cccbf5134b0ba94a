using System.Text.Json.Serialization;

namespace Weldalio.DrawLineLib.ConfigModels
{
    /// <summary>
    /// class AuthDataModel
    /// AuthDataModel
    /// </summary>
    public class AuthDataModel
    {
        /// <summary>
        /// StatusCode
        /// </summary>
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }
    }

    /// <summary>
    /// class AuthResponseModel
    /// AuthResponseModel
    /// </summary>
    public class AuthResponseModel
    {
        /// <summary>
        /// StatusCode
        /// </summary>
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }

        /// <summary>
        /// StatusMessage
        /// </summary>
        [JsonPropertyName("status_msg")]
        public string StatusMessage { get; set; }

        /// <summary>
        /// Gets AuthDataModel
        /// AuthDataModel
        /// </summary>
        [JsonPropertyName("data")]
        public AuthDataModel Data { get; set; }
    }
}
