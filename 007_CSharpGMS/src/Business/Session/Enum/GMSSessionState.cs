namespace CSharpGMS.Business.Session.Enum;

/// <summary>
/// Compared as int with GetSessionState, so the order sets the values: Ready is 3.
/// </summary>
public enum GMSSessionState
{
    /// <summary>
    /// 创建
    /// </summary>
    Created,
    /// <summary>
    /// 连接中
    /// </summary>
    Connecting,
    /// <summary>
    /// 授权
    /// </summary>
    Authing,
    /// <summary>
    /// 准备完成
    /// </summary>
    Ready,
    /// <summary>
    /// 该会话不存在
    /// </summary>
    NotExist
};
