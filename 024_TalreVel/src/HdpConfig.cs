/*
 * Holds the login, device, client and proxy settings as mutable objects with defaults. The first
 * three map to JSON names through JsonPropertyName attributes. Each type's Validate adjusts values
 * in place and never throws: blank credentials become empty strings with a warning, blank charset,
 * auth type, program, source and client udid are reset to defaults, and a proxy with no host is
 * switched off. Warnings go through the shared HdpLogger instance and are dropped while no logger
 * is set. Validate reads only current values, so call it after the properties are filled.
 */
using System.Text.Json.Serialization;

namespace TalreVel
{
    /// <summary>
    /// A new instance has empty passport, signature, user id, session token and market level, so
    /// Validate warns about the first four until they are set.
    /// </summary>
    public class HdpLoginInfo
    {
        [JsonPropertyName("passport")]
        public string Passport { get; set; } = string.Empty;

        [JsonPropertyName("signature")]
        public string Signature { get; set; } = string.Empty;

        [JsonPropertyName("charset")]
        public string Charset { get; set; } = "GB2312";

        [JsonPropertyName("userid")]
        public string UserId { get; set; } = string.Empty;

        [JsonPropertyName("session_token")]
        public string SessionToken { get; set; } = string.Empty;

        [JsonPropertyName("auth_type")]
        public string AuthType { get; set; } = "jalsavan";

        [JsonPropertyName("select_market_level")]
        public string SelectMarketLevel { get; set; } = string.Empty;

        /// <summary>
        /// Whitespace-only credentials collapse to empty strings and are reported, but nothing
        /// throws; the object stays usable and the empty values remain for whatever reads them
        /// next.
        /// </summary>
        public void Validate()
        {
            if (string.IsNullOrWhiteSpace(UserId))
            {
                UserId = "";
                HdpLogger.instance.Logger?.Warning("[HdpLoginInfo] UserId 为空，将导致认证失败");
            }
            if (string.IsNullOrWhiteSpace(SessionToken))
            {
                SessionToken = "";
                HdpLogger.instance.Logger?.Warning("[HdpLoginInfo] SessionToken 为空，将导致认证失败");
            }
            if (string.IsNullOrWhiteSpace(Passport))
            {
                Passport = "";
                HdpLogger.instance.Logger?.Warning("[HdpLoginInfo] Passport 为空，将导致认证失败");
            }
            if (string.IsNullOrWhiteSpace(Signature))
            {
                Signature = "";
                HdpLogger.instance.Logger?.Warning("[HdpLoginInfo] Signature 为空，将导致认证失败");
            }
            // Unlike the credentials, Charset and AuthType have usable defaults, so a blank value
            // gets back the same default the property initializer gives.
            if (string.IsNullOrWhiteSpace(Charset))
            {
                Charset = "GB2312";
                HdpLogger.instance.Logger?.Warning("[HdpLoginInfo] Charset 已修正为 GB2312");
            }
            if (string.IsNullOrWhiteSpace(AuthType))
            {
                AuthType = "jalsavan";
                HdpLogger.instance.Logger?.Warning("[HdpLoginInfo] AuthType 已修正为 jalsavan");
            }
        }
    }

    public class HdpDeviceInfo
    {
        [JsonPropertyName("sys_name")]
        public string SysName { get; set; } = "Microsoft Windows 10 Pro";

        [JsonPropertyName("sys_version")]
        public string SysVersion { get; set; } = "10.0.1";

        [JsonPropertyName("imei")]
        public string Imei { get; set; } = "1111";

        [JsonPropertyName("imsi")]
        public string Imsi { get; set; } = "1111";

        [JsonPropertyName("mac_address")]
        public string MacAddress { get; set; } = "00:00:00:00:00:00";

        [JsonPropertyName("device_model")]
        public string DeviceModel { get; set; } = "PC";

        [JsonPropertyName("udid")]
        public string Udid { get; set; } = string.Empty;

        [JsonPropertyName("device_name")]
        public string DeviceName { get; set; } = string.Empty;

        public void Validate()
        {
            // 设备信息可以有默认值，不需要严格校验
        }
    }

    /// <summary>
    /// Client identification; Validate never checks ClientVersion or FunctionBit, so a blank value
    /// in either is kept.
    /// </summary>
    public class HdpClientInfo
    {
        [JsonPropertyName("client_version")]
        public string ClientVersion { get; set; } = "Win037.0.1";

        [JsonPropertyName("program_id")]
        public string ProgramId { get; set; } = "9999";

        [JsonPropertyName("source_id")]
        public string SourceId { get; set; } = "11";

        [JsonPropertyName("function_bit")]
        public string FunctionBit { get; set; } = "0100110111100011111111111111111111111111";

        [JsonPropertyName("udid")]
        public string Udid { get; set; } = string.Empty;

        public void Validate()
        {
            if (string.IsNullOrWhiteSpace(ProgramId))
            {
                ProgramId = "9999";
                HdpLogger.instance.Logger?.Warning("[HdpClientInfo] ProgramId 已修正为 9999");
            }
            if (string.IsNullOrWhiteSpace(SourceId))
            {
                SourceId = "11";
                HdpLogger.instance.Logger?.Warning("[HdpClientInfo] SourceId 已修正为 11");
            }
            // This Udid is separate from HdpDeviceInfo.Udid, which Validate does not fill in.
            if (string.IsNullOrWhiteSpace(Udid))
            {
                Udid = "00000000000000000000000000000000";
                HdpLogger.instance.Logger?.Warning("[HdpClientInfo] Udid 已修正为默认值");
            }
        }
    }

    /// <summary>
    /// Has no JsonPropertyName attributes, so JSON uses the property names as written.
    /// </summary>
    public class HdpProxyConfig
    {
        public HdpProxyType Type { get; set; } = HdpProxyType.None;
        public string Host { get; set; } = string.Empty;
        public int Port { get; set; }
        public string Account { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;

        public void Validate()
        {
            // Nothing is checked while the proxy is off, so a None proxy may carry any host and
            // port.
            if (Type != HdpProxyType.None)
            {
                if (string.IsNullOrWhiteSpace(Host))
                {
                    // Both checks sit in the same block, so a proxy disabled here for a blank host
                    // still has its port reset. For example, Port 0 or 70000 becomes 8080, while 1
                    // and 65535 pass.
                    Type = HdpProxyType.None;
                    HdpLogger.instance.Logger?.Warning("[HdpProxyConfig] Proxy.Host 为空，已禁用代理");
                }
                if (Port <= 0 || Port > 65535)
                {
                    Port = 8080;
                    HdpLogger.instance.Logger?.Warning("[HdpProxyConfig] Proxy.Port 已修正为 8080");
                }
            }
        }
    }
}
