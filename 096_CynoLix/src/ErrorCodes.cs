/*
 * Holds four Chinese result messages, not numeric codes, for install and update success or
 * failure.
 */
namespace CynoLix
{
    public sealed class ErrorCodes
    {
        public const string InstallSuccess = "安装成功";
        public const string InstallFailed = "安装失败";
        public const string UpdateSuccess = "升级成功";
        public const string UpdateFailed = "升级失败";

        private ErrorCodes()
        {

        }
    }
}
