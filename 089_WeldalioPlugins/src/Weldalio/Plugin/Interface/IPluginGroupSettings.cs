namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// The part of a plug-in's general settings that links it with other plug-ins.
    /// </summary>
    public interface IPluginGroupSettings
    {
        ChannelIDs ChannelID { get; set; }

        PluginGroupIDs PluginGroupID { get; set; }
    }
}
