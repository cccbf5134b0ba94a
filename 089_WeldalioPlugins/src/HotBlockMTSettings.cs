/*
 * Declares the persisted settings of the hot-block plugin: a channel, a group that defaults to
 * group one, subtitle-bar settings for the stock part (also in group one), and two visibility
 * flags that start as true. The empty secure class and the options class wrap these for the
 * settings base, built from serialized or given objects.
 */
using Weldalio.Plugin.Settings;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins
{

    public class HotBlockMTGeneralSettings : IPluginGroupSettings
    {
        public ChannelIDs ChannelID { get; set; }
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;

        public PluginSubTitleBarSettings StockSubTitleBarSettings { get; set; } = new PluginSubTitleBarSettings{ PluginGroupID = PluginGroupIDs.One};

        public bool IsSubCategoryVisible { get; set; } = true;
        public bool IsConstituentStocksVisible { get; set; } = true;
    }

    public class HotBlockMTSecureSettings
    {

    }

    public class HotBlockMTOptions : PluginSettingsObject<HotBlockMTGeneralSettings, HotBlockMTSecureSettings>
    {
        public HotBlockMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
        {

        }

        public HotBlockMTOptions(HotBlockMTGeneralSettings generalSettings, HotBlockMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
        {

        }
    }
}
