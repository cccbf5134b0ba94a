using Weldalio.Core;

namespace Weldalio.Sdk.Auth
{
    /// <summary>
    /// Authentication result codes. OK is zero and every failure is negative.
    /// </summary>
    public enum AuthErrorCode
    {

        /// <summary>
        /// OK is the only success value.
        /// </summary>
        OK = 0,
        //内部错误
        SystemError = -1, //系统内部错误
        /// <summary>
        /// -3 marks a wrong account or password from the business layer.
        /// </summary>
        PasswordError = -3, //业务错误（账户或密码错误）

        //登录认证相关
        ParameterError = -10000 - 1, //参数错误
        UserPasswordError = -10000 - 2, //账户或密码错误
        CreateSessionError = -10000 - 3, //服务端创建会话错误
        /// <summary>
        /// -10025 is a signature verification failure.
        /// </summary>
        HandleSignatureError = -10025, // 验签失败
    }
}
