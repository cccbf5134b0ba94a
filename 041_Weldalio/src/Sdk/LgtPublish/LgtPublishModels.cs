using System.Text.Json.Serialization;

namespace Weldalio.Sdk.LgtPublish
{
    // The publish request and the two replies that LgtPublishManager reads, in the form of the
    // models beside them (LandgentData.cs): their JSON names are lower-case, as the siblings'.

    /// <summary>
    /// A post about a security for the community feed: the security's code and market id, the
    /// post's type and text, the machine's publish token and the attached images.
    /// </summary>
    class RequestLgtPublishModel
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }
        [JsonPropertyName("market")]
        public string Market { get; set; }
        [JsonPropertyName("type")]
        public long Type { get; set; }
        [JsonPropertyName("content")]
        public string Content { get; set; }
        [JsonPropertyName("token")]
        public string Token { get; set; }
        [JsonPropertyName("ext_info")]
        public RequestLgtPublishExtInfoModel ExtInfo { get; set; } = new RequestLgtPublishExtInfoModel();
    }

    /// <summary>
    /// The reply to a publish: 0 is published, other codes are refusals (VertifyLgtPublish).
    /// </summary>
    class ResponseLgtPublishModel
    {
        [JsonPropertyName("status_code")]
        public long StatusCode { get; set; }
        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }
        [JsonPropertyName("data")]
        public ResponseLgtPublishData Data { get; set; }
    }

    /// <summary>
    /// The uploaded image's address.
    /// </summary>
    class ResponseBase64UploadDataModel
    {
        [JsonPropertyName("url")]
        public string Url { get; set; }
    }
}
