/*
 * Defines the JSON shape of the login data and of the per-request header. AuthInfoModel groups
 * login, device and client sections, and InitAuth serializes it, encodes it as GB2312 and hands it
 * to the native SDK. SessionClient fills AuthHead with a trace id and the license version and
 * serializes it as each request's header. The JsonPropertyName strings fix the wire names, so
 * renaming a C# property leaves the JSON unchanged while editing an attribute string changes what
 * the SDK receives.
 */
using System;
using System.Text.Json.Serialization;

namespace CSharpGMS.Business.Auth
{
    public class AuthHead
    {
        [JsonPropertyName("trace_id")] public string TraceID { get; set; }

        [JsonPropertyName("license_version")] public int Version { get; set; }
    }
    public class AuthInfoModel
    {
        /// <summary>
        /// Never serialized. The session sets it when a connect event reports AuthExpired, and
        /// after that Connect refuses to run with this model.
        /// </summary>
        [JsonIgnore]
        internal bool IsExpired { get; set; }

        [JsonPropertyName("login_info")] 
        public LoginInfo LoginInfo { get; set; } = new LoginInfo();

        [JsonPropertyName("device_info")] 
        public DeviceInfo DeviceInfo { get; set; } = new DeviceInfo();

        [JsonPropertyName("client_info")] 
        public ClienInfo ClienInfo { get; set; } = new ClienInfo();

        [JsonPropertyName("extended_info")] 
        public string ExtendedInfo { get; set; } = string.Empty;
    }

    public class LoginInfo
    {
        [JsonPropertyName("passport")] 
        public string Passport { get; set; }

        [JsonPropertyName("signature")] 
        public string Signature { get; set; }

        /// <summary>
        /// When null, these three keys are left out of the JSON. A null or empty UserId or
        /// SessionToken also makes InitAuth switch the license version to V3.
        /// </summary>
        [JsonPropertyName("userid")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string UserId { get; set; }

        [JsonPropertyName("session_token")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string SessionToken { get; set; }

        [JsonPropertyName("select_market_level")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string MarketLevel { get; set; }

        [JsonPropertyName("charset")] 
        public string CharSet { get; set; } = "GB2312";
    }

    public class DeviceInfo
    {
        [JsonPropertyName("sys_name")] 
        public string SystemName { get; set; }

        [JsonPropertyName("sys_verison")] 
        public string SystemVerison { get; set; }

        [JsonPropertyName("imei")] 
        public string Imei { get; set; }

        [JsonPropertyName("mac_address")] 
        public string MacAddress { get; set; }

        [JsonPropertyName("imsi")] 
        public string Imsi { get; set; } = string.Empty;

        [JsonPropertyName("udid")] 
        public string DeviceId { get; set; } = string.Empty;

        [JsonPropertyName("device_model")]
        public string DeviceModel { get; set; } = string.Empty;

        [JsonPropertyName("device_name")] 
        public string DeviceName { get; set; } = string.Empty;

    }

    public class ClienInfo
    {
        /// <summary>
        /// InitAuth overwrites this with a fresh GUID on every call, so any value the caller set is
        /// replaced. SessionClient.GetTraceId also uses it as the trace-id prefix.
        /// </summary>
        [JsonPropertyName("udid")]
        public string UdID { get; set; }
        [JsonPropertyName("client_version")]
        public string ClientVersion { get; set; } = "8.8.1.0";

        [JsonPropertyName("program_id")]
        public string ProgramId { get; set; } = "7016";

        [JsonPropertyName("source_id")] 
        public string SourceID { get; set; } = "800";

        [JsonPropertyName("function_bit")] 
        public string FunctionBit { get; set; } = string.Empty;

        
    }
}
