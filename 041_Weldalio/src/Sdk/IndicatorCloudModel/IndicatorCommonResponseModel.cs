using System.Text.Json.Serialization;

namespace Weldalio.Sdk.IndicatorCloudModel
{
    /// <summary>
    /// The reply of an indicator cloud call: status_code 0 (RequestCloudStatusEnum.Success) with its
    /// data, else the code and message of the refusal.
    /// </summary>
    public class IndicatorCommonResponseModel
    {
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }
        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }
        [JsonPropertyName("data")]
        public object Data { get; set; }
    }

    /// <summary>The data of a successful save: the version the cloud now holds.</summary>
    public class SaveIndicatorResponseModel
    {
        [JsonPropertyName("version")]
        public int Version { get; set; }
    }
}
