namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// A created plug-in: its director, instance guid, link group and channel, its settings file,
    /// and the messages it sends and receives through PluginsManagerCenter.
    /// </summary>
    public interface IPluginBusiness
    {
        IPluginDirectorCommon Director { get; set; }

        string PluginGuid { get; set; }

        int PluginGroupID { get; }

        int ChannelID { get; }

        string PluginSettingFilePath { get; }

        void SaveSettings();

        bool DeleteSettings();

        void CastMessage(PluginMessageArgs args);

        void ReceviceMessage(PluginMessageArgs args);
    }
}
