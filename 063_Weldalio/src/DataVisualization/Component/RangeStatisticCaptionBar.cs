/*
 * A 32-pixel caption bar with a title label on the left and a close button on the right. Pressing
 * the left mouse button on the bar drags the hosting window when that window is a WeldalioWindow.
 */
using Weldalio.Sdk;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component
{
    public class RangeStatisticCaptionBar: UserControl
    {
        public DockPanel dock_panel;
        public Label title_label;
        public SystemButtonGroup sys_group;
        public SystemButton close_button;

        public RangeStatisticCaptionBar()
        {
            dock_panel = new DockPanel();
            title_label = new Label
            {
                Padding = new Thickness(6, 3, 6, 3),
            };
            sys_group = new SystemButtonGroup();
            close_button = new SystemButton("DrawingGroup.CloseBtn", "")
            {
                MinHeight = 24,
                MinWidth = 24,
            };
            title_label.SetFontSizeKey(FontKeys.Smaller);
            Height = 32;
            // With fill turned off, the title stays on the left at its own width instead of
            // stretching toward the close button.
            dock_panel.LastChildFill = false;
            Content = dock_panel;
            title_label.Content = " ";
            close_button.SetFontSizeKey(FontKeys.Normal);
            dock_panel.Children.Add(close_button);
            DockPanel.SetDock(close_button, Dock.Right);
            dock_panel.Children.Add(title_label);
            DockPanel.SetDock(title_label, Dock.Left);
            MouseDown += on_mouse_down;
        }

        private void on_mouse_down(object sender, MouseButtonEventArgs e)
        {
            // Window.DragMove throws unless the left button is down, hence this check. Hosts that
            // are not a WeldalioWindow are left alone through the null-conditional call.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                (Window.GetWindow(sender as DependencyObject) as WeldalioWindow)?.DragMove();
            }
        }
    }
}
