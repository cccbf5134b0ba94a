using Syleren.Identity.Client.Domain.Shared.Enum;

namespace Syleren.Identity.Client.Application.Contracts.Dto;

/// <summary>
/// 调用SecurityHost的参数信息
/// </summary>
public class TrackInfo : CommonOptions
{
    /// <summary>
    /// Url, Path and Method are empty when the request message is null.
    /// </summary>
    public string Url { get; set; }
    public string Path { get; set; }
    /// <summary>
    /// 请求时间
    /// </summary>
    public long ElapsedMilliseconds { get; set; }
    /// <summary>
    /// 请求方式
    /// </summary>
    public string Method { get; set; }
    /// <summary>
    /// http的响应状态码
    /// </summary>
    public string StatusCode { get; set; }
    /// <summary>
    /// Track always sets this to AuthCenter.
    /// </summary>
    public AuthType Auth { get; set; }
    /// <summary>
    /// 返回状态码
    /// </summary>
    public string Code { get; set; }
    /// <summary>
    /// Holds the ret msg from the body, or the exception message when a failure left no code.
    /// </summary>
    public string Message { get; set; }
    /// <summary>
    /// 错误内容
    /// </summary>
    public string ErrorMessage { get; set; }
    /// <summary>
    /// 方法名
    /// </summary>
    public string Name { get; set; }
}
