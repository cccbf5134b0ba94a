namespace Syleren.Identity.Client.Application.Contracts.Dto;

/// <summary>
/// 应用参数
/// </summary>
public interface IAppInfo//业务端的请求参数数据信息
{
    /// <summary>
    /// 应用ID编号
    /// </summary>
    string Appid { get; set; }
    /// <summary>
    /// 加密验证秘钥
    /// </summary>
    string EncryptedKey { get; set; }
    /// <summary>
    /// 安全秘钥
    /// </summary>
    string InitialValue { get; set; }
    /// <summary>
    /// 产品名称
    /// </summary>
    string ProductName { get; set; }
}
