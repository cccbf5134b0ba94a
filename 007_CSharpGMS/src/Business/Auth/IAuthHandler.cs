namespace CSharpGMS.Business.Auth;

/// <summary>
/// A null AuthInfo makes InitAuth return false.
/// </summary>
public interface IAuthHandler
{
    /// <summary>
    /// 授权信息
    /// </summary>
    AuthInfoModel AuthInfo { get; set; }
}
