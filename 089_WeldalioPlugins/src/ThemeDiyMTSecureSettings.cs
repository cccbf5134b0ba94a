/*
 * Empty secure-settings type that fills the second settings slot of ThemeDiyMTOptions.
 */
namespace Weldalio.Plugins
{
    /// <summary>
    /// 安全配置
    /// </summary>
    public class ThemeDiyMTSecureSettings
    {
        public ThemeDiyMTSecureSettings()
        {
        }
    }
}
