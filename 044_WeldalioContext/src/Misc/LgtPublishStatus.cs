/*
 * Publish outcome codes: 0 means success, and 1 to 5 name distinct failure causes.
 */
namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 发布状态
    /// </summary>
    public enum LgtPublishStatus
    {
        PublishedSucess = 0,
        LoginFailed = 1,
        PhoneAuthFailed = 2,
        AccountBaned = 3,
        PublishedFail = 4,
        ServerInnerError = 5,
    }
}
