/*
 * Extension helpers for building DockPanel layouts in code. AddChild sets the attached Dock value
 * before adding, so the child docks on first layout. SetBackgroundKey binds Background to a
 * resource key, so the panel follows changes to that resource.
 */
using System.Windows.Controls;
using System.Windows;

namespace QuaviRa
{
    public static class DockPanelExtension
    {
        public static void AddChild(this DockPanel dock_panel,
            UIElement element,
            Dock dock_position)
        {
            DockPanel.SetDock(element,dock_position);
            dock_panel.Children.Add(element);
        }

        public static void SetBackgroundKey(this DockPanel dock_panel, string background_key)
        {
            dock_panel.SetResourceReference(DockPanel.BackgroundProperty,background_key);
        }
    }
}
