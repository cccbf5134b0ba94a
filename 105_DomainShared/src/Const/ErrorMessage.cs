/*
 * Fixed Chinese message texts for failed HTTP calls, empty responses and warning API failures.
 */
namespace Domain.Shared.Const
{
    public static class ErrorMessage
    {
        public const string HttpFailed = "http请求失败";
        public const string HttpReturnNullOrEmpty = "接口返回内容为空";
        public const string WarnGetFailed = "预警接口调用失败";
    }
}
