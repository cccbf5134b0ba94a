/*
 * Declares the SellingShortDataAnalysisMT settings. The general part holds channel and plugin
 * group, and the secure part has no members. The options type pairs them and is built from
 * serialized PluginSettings or from both parts. The director uses all three as type arguments for
 * DataAnalysisMTPlugin.
 */
using Weldalio.Plugin.Settings;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins;

#region GeneralSettings

public class SellingShortDataAnalysisMTGeneralSettings : IPluginGroupSettings
{
    public ChannelIDs ChannelID { get; set; }

    /// <summary>
    /// New settings start in group One until changed.
    /// </summary>
    public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
}

#endregion

#region Options

public class SellingShortDataAnalysisMTSecureSettings
{
}

public class SellingShortDataAnalysisMTOptions
    : PluginSettingsObject<SellingShortDataAnalysisMTGeneralSettings, SellingShortDataAnalysisMTSecureSettings>
{
    public SellingShortDataAnalysisMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
    {
    }

    public SellingShortDataAnalysisMTOptions(SellingShortDataAnalysisMTGeneralSettings generalSettings, SellingShortDataAnalysisMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
    {
    }
}

#endregion
