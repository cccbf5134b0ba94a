using System.Text.Json.Serialization;
using System;

namespace Weldalio.Sdk.IndicatorCloudModel
{
    /// <summary>
    /// A pushed notice that a user indicator changed on the indicator cloud (016 MyLanguageEditor's push handler):
    /// the client that changed it, the indicator's id, the business type (Create) and its version, which is
    /// IndicatorConfig.GMSIndicatorPushDeleteCode when the indicator was deleted.
    /// </summary>
    public class GMSIndicatorPushModel
    {
        [JsonPropertyName("client_id")]
        public string ClientId { get; set; } = String.Empty;
        [JsonPropertyName("meta_id")]
        public string MetaId { get; set; } = String.Empty;
        [JsonPropertyName("sub_type")]
        public string SubType { get; set; } = String.Empty;
        [JsonPropertyName("version")]
        public string Version { get; set; } = String.Empty;
    }
}
