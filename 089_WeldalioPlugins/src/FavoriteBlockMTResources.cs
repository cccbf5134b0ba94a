/*
 * Declares the saved settings of the FavoriteBlockMT plugin. The general part holds channel,
 * plugin group and block id, and the secure part has no members. The options type pairs the two
 * and is built either from serialized PluginSettings or from both parts given directly.
 */
using Weldalio.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.Plugin.Settings;

using Weldalio.Plugin.Interface;
namespace Weldalio.Plugins;

#region GeneralSettings

public class FavoriteBlockMTGeneralSettings : IPluginGroupSettings
{
    public ChannelIDs ChannelID { get; set; }

    public PluginGroupIDs PluginGroupID { get; set; } = PluginGroupIDs.One;

    /// <summary>
    /// New settings point at the id of Blocks.my_favourite until another block id is stored.
    /// </summary>
    public int BlockId { get; set; } = Blocks.my_favourite.id;
}

#endregion

#region Options

public class FavoriteBlockMTSecureSettings
{
}

public class FavoriteBlockMTOptions
    : PluginSettingsObject<FavoriteBlockMTGeneralSettings, FavoriteBlockMTSecureSettings>
{
    public FavoriteBlockMTOptions(PluginSettings serializedSettings) : base(serializedSettings)
    {
    }

    public FavoriteBlockMTOptions(FavoriteBlockMTGeneralSettings generalSettings, FavoriteBlockMTSecureSettings secureSettings) : base(generalSettings, secureSettings)
    {
    }
}

#endregion
