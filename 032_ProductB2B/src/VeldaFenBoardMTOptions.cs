/*
 * Defines this plugin's settings: a general group that reports itself as a widget group and
 * carries a channel id, and an empty secure part. An options object builds the pair either from
 * serialized plugin settings or from the two objects directly.
 */
using Weldalio.Plugin.Interface;
using Weldalio.Plugin.Settings;
using Weldalio.Plugins;
using System.ComponentModel.DataAnnotations;

namespace Product.B2B
{
    /// <summary>
    /// Settings for VeldaFen
    /// </summary>
    public class VeldaFenBoardMTGeneralSettings : IPluginGroupSettings
    {
        /// <summary>
        /// Defaults to Widget; ChannelID keeps its type's default until it is set.
        /// </summary>
        public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.Widget;

        public ChannelIDs ChannelID { get; set; }
    }

    public class VeldaFenBoardMTSecureSettings
    {
    }


    internal class VeldaFenBoardMTOptions
        : PluginSettingsObject<VeldaFenBoardMTGeneralSettings, VeldaFenBoardMTSecureSettings>
    {

        public VeldaFenBoardMTOptions(global::Weldalio.Plugin.Settings.PluginSettings serializedSettings)
            : base(serializedSettings)
        {
        }

        public VeldaFenBoardMTOptions(VeldaFenBoardMTGeneralSettings generalSettings, VeldaFenBoardMTSecureSettings secureSettings)
            : base(generalSettings, secureSettings)
        {
        }
    }
}
