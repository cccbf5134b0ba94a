using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The sector-introduction plugin's settings: its group and channel, nothing stored securely.
    /// </summary>
    public class BlockIntroductionMTOptions : PluginSettingsObject<BlockIntroductionMTGeneralSettings, BlockIntroductionMTSecureSettings>
    {
        public BlockIntroductionMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {
        }

        public BlockIntroductionMTOptions(BlockIntroductionMTGeneralSettings generalSettings, BlockIntroductionMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
        {
        }
    }

    public class BlockIntroductionMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }

        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
    }

    public class BlockIntroductionMTSecureSettings
    {
    }
}
