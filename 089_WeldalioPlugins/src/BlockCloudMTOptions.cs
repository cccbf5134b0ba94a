/*
 * Pairs the plugin's general and secure settings types in PluginSettingsObject. It can be built
 * from serialized PluginSettings or from two settings objects, and either way the arguments go
 * straight to the base constructor.
 */
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    public class BlockCloudMTOptions : PluginSettingsObject<BlockCloudMTGeneralSettings, BlockCloudMTSecureSettings>
    {
        public BlockCloudMTOptions(PluginSettings serializedSettings)
            : base(serializedSettings)
        {
        }

        public BlockCloudMTOptions(BlockCloudMTGeneralSettings generalSettings, BlockCloudMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {
        }
    }
}
