/*
 * Declares the MarginNetDataAnalysisMT settings: a general part with channel and plugin group, and
 * an empty secure class. The options type can be built from serialized PluginSettings or from two
 * settings objects. Its base takes the general settings type for both of its parts.
 */
using Weldalio.Plugin.Settings;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins;

#region GeneralSettings

public class MarginNetDataAnalysisMTGeneralSettings : IPluginGroupSettings
{
    public ChannelIDs ChannelID { get; set; }

    /// <summary>
    /// New settings begin in group One.
    /// </summary>
    public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
}

#endregion

#region Options

public class MarginNetDataAnalysisMTSecureSettings
{
}

public class MarginNetDataAnalysisMTOptions
    : PluginSettingsObject<MarginNetDataAnalysisMTGeneralSettings, MarginNetDataAnalysisMTGeneralSettings>
{
    public MarginNetDataAnalysisMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
    {
    }

    public MarginNetDataAnalysisMTOptions(MarginNetDataAnalysisMTGeneralSettings generalSettings, MarginNetDataAnalysisMTGeneralSettings secureSettings) : base(generalSettings, secureSettings)
    {
    }
}

#endregion
