/*
 * Adds DockPanel helpers. AddChild sets the attached Dock position before adding the element, and
 * SetBackgroundKey links Background to a named resource.
 */
using System.Windows;
using System.Windows.Controls;

namespace CynoLix
{
	public static class DockPanelExtension
	{
		public static void AddChild(this DockPanel dock_panel, UIElement element, Dock dock_position)
		{
			DockPanel.SetDock(element, dock_position);
			dock_panel.Children.Add(element);
		}

		public static void SetBackgroundKey(this DockPanel dock_panel, string background_key)
		{
			dock_panel.SetResourceReference(Panel.BackgroundProperty, background_key);
		}
	}

}
