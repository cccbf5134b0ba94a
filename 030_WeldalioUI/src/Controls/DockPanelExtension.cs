/*
 * Extension helpers for DockPanel: one adds a child already assigned to a dock side, and the other
 * ties the panel's background to a dynamically resolved resource key.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public static class DockPanelExtension
    {
        public static void AddChild(this DockPanel dock_panel, UIElement element, Dock dock)
        {
            // Dock is an attached property stored on the child, so it can be set before the child
            // joins the panel's Children.
            DockPanel.SetDock(element, dock);
            dock_panel.Children.Add(element);
        }
        public static void SetBackgroundKey(this DockPanel dock_panel, string background_key)
        {
            dock_panel.SetResourceReference(DockPanel.BackgroundProperty, background_key);
        }
    }
}
