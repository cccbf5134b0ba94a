namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// What the plug-in library shows of a plug-in before one is created: its id, name, icon,
    /// first size and string table.
    /// </summary>
    public interface IPluginDirectorCommon
    {
        string PluginID { get; }

        string FriendlyName { get; }

        IEnvironment Environment { get; }

        object DisplayIcon { get; }

        PluginSize DefaultSize { get; }

        string CopyrightText { get; }
    }
}
