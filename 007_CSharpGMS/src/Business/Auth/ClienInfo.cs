using System.Text.Json.Serialization;

namespace CSharpGMS.Business.Auth;

/// <summary>
/// 客户端信息
/// </summary>
public class ClienInfo
{
    /// <summary>
    /// SDK使用方自行生成的唯一标识(必须)(GUID)
    /// </summary>
    [JsonPropertyName("udid")]
    public string UdID { get; set; }

    /// <summary>
    /// 当前SDK所属客户端或产品的版本号，由客户自行设置。(必须)
    /// 与注册时对应的引用版本保持一致
    /// </summary>
    [JsonPropertyName("client_version")]
    public string ClientVersion { get; set; } = "8.8.1.0";

    /// <summary>
    /// 登录的客户端id
    /// </summary>
    [JsonPropertyName("program_id")]
    public string ProgramId { get; set; } = "7016";

    /// <summary>
    /// 该值默认为800，无需修改
    /// </summary>
    [JsonPropertyName("source_id")]
    public string SourceID { get; set; } = "800";


    /// <summary>
    /// 该值默认为空字符串，无需修改
    /// </summary>
    [JsonPropertyName("function_bit")]
    public string FunctionBit { get; set; } =string.Empty;
}
