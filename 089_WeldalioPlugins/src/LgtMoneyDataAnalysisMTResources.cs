using Weldalio.Plugin.Settings;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins;

#region GeneralSettings

public class LgtMoneyDataAnalysisMTGeneralSettings : IPluginGroupSettings
{
    public ChannelIDs ChannelID { get; set; }

    /// <summary>
    /// Starts at group One unless stored settings say otherwise.
    /// </summary>
    public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;
}

#endregion

#region Options

public class LgtMoneyDataAnalysisMTSecureSettings
{
}

public class LgtMoneyDataAnalysisMTOptions
    : PluginSettingsObject<LgtMoneyDataAnalysisMTGeneralSettings, LgtMoneyDataAnalysisMTSecureSettings>
{
    public LgtMoneyDataAnalysisMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
    {
    }

    public LgtMoneyDataAnalysisMTOptions(LgtMoneyDataAnalysisMTGeneralSettings generalSettings, LgtMoneyDataAnalysisMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
    {
    }
}

#endregion
