namespace CSharpGMS.Business.Session.Enum;


/// <summary>
/// 状态
/// </summary>
public enum GmsRequestResult
{
    /// <summary>
    /// OK
    /// </summary>
    OK,
    /// <summary>
    /// 超时
    /// </summary>
    TimeOut,
    /// <summary>
    /// 回话连接失败
    /// </summary>
    SessionError
};
