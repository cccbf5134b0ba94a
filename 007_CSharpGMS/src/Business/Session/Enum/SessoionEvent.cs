namespace CSharpGMS.Business.Session.Enum;

/// <summary>
/// 会话事件
/// </summary>
public enum SessoionEvent
{
    /// <summary>
    /// 已连接
    /// </summary>
    Ready,
    /// <summary>
    /// 连接失败
    /// </summary>
    ConnectFailed,
    /// <summary>
    /// 断开连接
    /// </summary>
    Break,
    /// <summary>
    /// 被踢下线
    /// </summary>
    KickedOut,
    /// <summary>
    /// 用户退出登录
    /// </summary>
    Logouted
}
