/*
 * Pairs the theme plugin's general and secure settings for serialization, built either from stored
 * PluginSettings or directly from the two settings objects.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 序列化处理
    /// </summary>
    public class ThemeDiyMTOptions : PluginSettingsObject<ThemeDiyMTGeneralSettings, ThemeDiyMTSecureSettings>
    {
        public ThemeDiyMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        {

        }

        public ThemeDiyMTOptions(ThemeDiyMTGeneralSettings generalSettings, ThemeDiyMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {

        }

    }
}
