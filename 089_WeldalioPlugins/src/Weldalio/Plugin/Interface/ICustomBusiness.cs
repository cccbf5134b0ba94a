using System.Windows;
using System.Windows.Controls;

using Weldalio.LayoutManager.Interface;
using Weldalio.Plugins;

namespace Weldalio.Plugin.Interface
{
    /// <summary>
    /// A plug-in shown as a widget: its content, its context menu and the docking layout that
    /// holds it (null while it is not docked), and the saving of its settings.
    /// </summary>
    public interface ICustomBusiness
    {
        IPluginDirectorCommon Director { get; set; }

        UIElement MTPluginContent { get; }

        ContextMenu MTPluginContextMenu { get; }

        /// <summary>
        /// The plug-in's title bar (null for a plug-in shown without one).
        /// </summary>
        PluginTitleBar MTPluginTitleBar { get; }

        bool IsDockingLayout { get; }

        ILayoutContent DockingLayout { get; }

        bool IsVisible { get; }

        /// <summary>
        /// Writes the plug-in's settings to its settings file.
        /// </summary>
        void SaveSettings();
    }
}
