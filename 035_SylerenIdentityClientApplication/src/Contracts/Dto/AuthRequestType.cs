namespace Syleren.Identity.Client.Application.Contracts.Dto;

/// <summary>
/// 携带安全验证的请求加密方式
/// </summary>
public enum AuthRequestType
{
    /// <summary>
    /// md5验证方式
    /// </summary>
    MD5,
    /// <summary>
    /// 使用registerKey做AES加密Secret登录
    /// </summary>
    Salt,
    /// <summary>
    /// 使用appid+SecretKey做自生成AES key登录
    /// </summary>
    SaltTest,
    /// <summary>
    /// 使用明文AES密钥登录
    /// </summary>
    SaltDebug,

    /// <summary>
    /// 直接密文登录
    /// </summary>
    Pwd,

    // The sign-in modes that the program's login screens pass (AuthLoginTokenV1.LoginMode) and
    // AuthCenter retries with.
    Common,
    General,
    SmsVerificationCode,
    TwoStepAuthentication,
    Login,
    AccountToken
}
