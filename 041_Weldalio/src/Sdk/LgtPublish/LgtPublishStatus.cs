namespace Weldalio.Sdk.LgtPublish
{
    /// <summary>
    /// Outcome of publishing a post; only 0 is success.
    /// </summary>
    public enum LgtPublishStatus
    {
        /// <summary>
        /// The failure codes separate login, phone binding, account limits and server errors.
        /// </summary>
        PublishedSucess = 0, //发布股精华成功
        LoginFailed = 1, //发布股精华失败-登陆验证失败
        PhoneAuthFailed = 2, //发布股精华失败-手机号未绑定
        AccountBaned = 3, //发布股精华失败-账号被禁用或限制
        PublishedFail = 4, //发布股精华失败
        ServerInnerError = 5, //系统内部错误
    }
}
