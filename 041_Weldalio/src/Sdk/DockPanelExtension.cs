/*
 * Docks a WPF element in a DockPanel in one call, setting its attached Dock value before adding it
 * to the panel's children.
 */
namespace Weldalio.Sdk
{
    using System.Windows;
    using System.Windows.Controls;

    public static class DockPanelExtension
    {
        public static void AddChild(this DockPanel dock_panel, UIElement element, Dock dock_position)
        {
            DockPanel.SetDock(element, dock_position);
            dock_panel.Children.Add(element);
        }
    }
}
