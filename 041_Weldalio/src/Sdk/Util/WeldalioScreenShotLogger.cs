/*
 * Adapts the screenshot library's IHSLogger to the application Logger, passing Error and Info text
 * through unchanged.
 */
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk.Util
{
    /// <summary>
    /// 用于截屏显示日志
    /// </summary>
    internal class WeldalioScreenShotLogger : Weldalio.Screenshot.Interface.IHSLogger
    {
        public void Error(string content)
        {
            Logger.Error(content);
        }

        public void Info(string content)
        {
            Logger.Info(content);
        }
    }
}
