/*
 * Declares the NetDataAnalysMT settings. The general part holds channel and plugin group, and the
 * secure part is empty. The options type combines both and is built from serialized PluginSettings
 * or from the two parts directly.
 */
using Weldalio.Plugin.Settings;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins;

#region GeneralSettings

public class NetDataAnalysMTGeneralSettings : IPluginGroupSettings
{
    public ChannelIDs ChannelID { get; set; }

    /// <summary>
    /// Defaults to group One.
    /// </summary>
    public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
}

#endregion

#region Options

public class NetDataAnalysMTSecureSettings
{
}

public class NetDataAnalysMTOptions
    : PluginSettingsObject<NetDataAnalysMTGeneralSettings, NetDataAnalysMTSecureSettings>
{
    public NetDataAnalysMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
    {
    }

    public NetDataAnalysMTOptions(NetDataAnalysMTGeneralSettings generalSettings, NetDataAnalysMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
    {
    }
}

#endregion
