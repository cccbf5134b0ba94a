/*
 * Groups login, device and client details plus a free-form extended string into the JSON object
 * that GmsInitial.InitAuth serializes and submits through SetAuthInfo.
 */
using System.Text.Json.Serialization;

namespace CSharpGMS.Business.Auth;

public class AuthInfoModel
{
    [JsonPropertyName("login_info")]
    public LoginInfo LoginInfo { get; set; } = new LoginInfo();

    [JsonPropertyName("device_info")]
    public DeviceInfo DeviceInfo { get; set; } = new DeviceInfo();

    [JsonPropertyName("client_info")]
    public ClienInfo ClienInfo { get; set; } = new ClienInfo();

    [JsonPropertyName("extended_info")]
    public string ExtendedInfo { get; set; } = string.Empty;
}
