/*
 * Holds a license as three nested sections plus an optional extended-info string. Validate
 * replaces missing sections and makes the udid values agree, and ToJson writes the whole object as
 * single-line JSON.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Encodings.Web;
using TalreVel;

namespace TalreVel
{
    /// <summary>
    /// HDP 平台许可证 JSON 结构。
    /// 三节点结构：login_info（登录）/ device_info（设备）/ client_info（客户端），
    /// 根节点另含 extended_info（可选）。
    /// 使用 <see cref="ToJson(HdpLicenseVersion)"/> 生成可序列化的 JSON 字符串。
    /// </summary>
        public class HdpLicense
        {
            /// <summary>登录信息（必需）。</summary>
            [JsonPropertyName("login_info")]
            public HdpLoginInfo LoginInfo { get; set; } = new();

            /// <summary>设备信息（必需）。</summary>
            [JsonPropertyName("device_info")]
            public HdpDeviceInfo DeviceInfo { get; set; } = new();

            /// <summary>客户端信息（必需）。</summary>
            [JsonPropertyName("client_info")]
            public HdpClientInfo ClientInfo { get; set; } = new();

        /// <summary>扩展信息 JSON 字符串（可选）。</summary>
        [JsonPropertyName("extended_info")]
        public string ExtendedInfo { get; set; } = string.Empty;

        /// <summary>
        /// 校验所有子组件的完整性，校验失败仅输出日志，不抛异常。
        /// </summary>
        public void Validate()
        {
            // Missing sections are replaced first, so the Validate calls below never run on null.
            if (LoginInfo == null)
            {
                LoginInfo = new HdpLoginInfo();
                HdpLogger.instance.Logger?.Warning("[HdpLicense] LoginInfo 为 null，已使用默认值");
            }
            if (DeviceInfo == null)
            {
                DeviceInfo = new HdpDeviceInfo();
                HdpLogger.instance.Logger?.Warning("[HdpLicense] DeviceInfo 为 null，已使用默认值");
            }
            if (ClientInfo == null)
            {
                ClientInfo = new HdpClientInfo();
                HdpLogger.instance.Logger?.Warning("[HdpLicense] ClientInfo 为 null，已使用默认值");
            }

            // 依次校验三个子组件
            LoginInfo.Validate();
            // The udid sync that follows runs on the values left after validation. A non-empty
            // device_info udid overwrites client_info's, and otherwise client_info's udid is
            // copied into device_info.
            DeviceInfo.Validate();
            ClientInfo.Validate();

            // 同步 udid（device_info 和 client_info 需保持一致）
            if (string.IsNullOrEmpty(DeviceInfo.Udid))
                DeviceInfo.Udid = ClientInfo.Udid;
            else
                ClientInfo.Udid = DeviceInfo.Udid;

        }

        /// <summary>
        /// 序列化为 JSON 格式字符串（一行）。
        /// </summary>
        public string ToJson(HdpLicenseVersion version = HdpLicenseVersion.V4)
            => JsonSerializer.Serialize(this, JsonOptions);

        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            WriteIndented = false
        };
    }
}
