using System.Windows;
using System.Windows.Controls;

namespace PrefabComponent.Plugin.Interface
{
    /// <summary>
    /// The settings object a ready-made component reads (its text form in PluginSetting).
    /// </summary>
    public interface IPluginSetting
    {
        string PluginSetting { get; set; }
    }

    /// <summary>
    /// Lets a ready-made component fill its host's context menus.
    /// </summary>
    public interface IFrameMenuCreator
    {
        void CreateFrameContextMenu(ContextMenu contextMenu);

        void CreateSubFrameContextMenu(ContextMenu contextMenu);
    }

    /// <summary>
    /// A ready-made component while it is shown.
    /// </summary>
    public interface IPlugin
    {
        UIElement PluginContent { get; }

        void InitPluginComponent();
    }

    /// <summary>
    /// A component whose data feed starts and stops with its plug-in's.
    /// </summary>
    public interface IDataFeedControl
    {
        void StartDataFeed();

        void StopDataFeed();
    }

    /// <summary>
    /// Describes one ready-made component of a component library and creates it; the program
    /// lists each creator it finds as a plug-in.
    /// </summary>
    public interface IPluginCreator
    {
        string PluginID { get; }

        string FriendlyName { get; }

        object DisplayIcon { get; }

        Size DefaultSize { get; }

        string CopyrightText { get; }

        bool IsPopDelEnabled { get; }

        IPlugin CreatePlugin(IPluginSetting settings, IPluginMessageCenter messageCenter, IFrameMenuCreator menuCreator);
    }
}
