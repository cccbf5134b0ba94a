/*
 * Declares the settings of the LgtCumulativeDataAnalysisMT plugin: a general part with channel and
 * plugin group, and a secure part with no members. The options type combines them.
 * LgtCumulativeDataAnalysisMTDirector passes all three as type arguments to DataAnalysisMTPlugin.
 */
using Weldalio.Plugin.Settings;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins;

#region GeneralSettings

public class LgtCumulativeDataAnalysisMTGeneralSettings : IPluginGroupSettings
{
    public ChannelIDs ChannelID { get; set; }

    /// <summary>
    /// Freshly created settings start in group One until changed.
    /// </summary>
    public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
}

#endregion

#region Options

public class LgtCumulativeDataAnalysisMTSecureSettings
{
}

public class LgtCumulativeDataAnalysisMTOptions
    : PluginSettingsObject<LgtCumulativeDataAnalysisMTGeneralSettings, LgtCumulativeDataAnalysisMTSecureSettings>
{
    public LgtCumulativeDataAnalysisMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
    {
    }

    public LgtCumulativeDataAnalysisMTOptions(LgtCumulativeDataAnalysisMTGeneralSettings generalSettings, LgtCumulativeDataAnalysisMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
    {
    }
}

#endregion
