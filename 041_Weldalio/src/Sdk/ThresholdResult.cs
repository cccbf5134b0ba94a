/*
 * Declares plain data types: one internal environment setting record, and the shapes
 * System.Text.Json maps a threshold reply onto. A status code and message wrap a data object
 * holding a public key, its id and a list of per-module configurations.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;

using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk
{
    internal class ApmEnironmentConfigItem
    {
        public ApmEnironmentType Enironment { get; set; }
        public int LogLevel { get; set; }
        public string ProductDomain { get; set; }
        public string TestDomain { get; set; }
    }

    public class ThresholdResponseItem
    {
        [JsonPropertyName("status_code")]
        public int StatusCode { get; set; }
        [JsonPropertyName("status_msg")]
        public string StatusMsg { get; set; }
        [JsonPropertyName("data")]
        public ThresholdDataItem Data { get; set; }
    }

    public class ThresholdDataItem
    {
        [JsonPropertyName("pub_key_id")]
        public string PublicKeyId { get; set; }
        [JsonPropertyName("pub_key")]
        public string PublicKey { get; set; }
        /// <summary>
        /// Left null when the reply has no configs member, so readers check before enumerating.
        /// </summary>
        [JsonPropertyName("configs")]
        public List<ThresholdConfigsItem> Configs { get; set; }
    }

    public class ThresholdConfigsItem
    {
        [JsonPropertyName("module")]
        public string Module { get; set; }
        /// <summary>
        /// Each module's configuration arrives as one string.
        /// </summary>
        [JsonPropertyName("config")]
        public string Config { get; set; }
    }
}
