/*
 * Secure-settings type with no members, used as the options' secure half.
 */
namespace Weldalio.Plugins
{
    /// <summary>
    /// 异动监控多品种专有数据
    /// </summary>

    public class WatchAssistMTSecureSettings
    {
        public WatchAssistMTSecureSettings()
        {
        }
    }
}
