using System.Text.Json.Serialization;

namespace CSharpGMS.Business.Auth;

/// <summary>
/// 设备信息
/// </summary>
public class DeviceInfo
{
    /// <summary>
    /// 当前设备操作系统名称。(必须)
    /// </summary>
    [JsonPropertyName("sys_name")]
    public string SystemName { get; set; }

    /// <summary>
    /// 当前设备操作系统版本。(必须)
    /// </summary>
    [JsonPropertyName("sys_verison")]
    public string SystemVerison { get; set; }

    /// <summary>
    /// 国际移动设备身份码。(必须)
    /// </summary>
    [JsonPropertyName("imei")]
    public string Imei { get; set; }

    /// <summary>
    /// 设备MAC地址。(必须)
    /// </summary>
    [JsonPropertyName("mac_address")]
    public string  MacAddress { get; set; }

    /// <summary>
    /// 国际移动用户识别码。
    /// </summary>
    [JsonPropertyName("imsi")]
    public string Imsi { get; set; }= string.Empty;

    /// <summary>
    /// 终端硬件的品牌和型号。(可选)
    /// </summary>
    [JsonPropertyName("phone_model")]
    public string PhoneModel { get; set; } = string.Empty;
}
