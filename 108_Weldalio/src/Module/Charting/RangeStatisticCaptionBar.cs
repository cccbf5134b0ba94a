/*
 * Builds a 32-pixel caption bar with a title label docked left and a close button docked right.
 * Pressing the left mouse button anywhere on the bar drags the hosting window. The constructor
 * fills the dock panel and wires on_mouse_down, which looks up the window at the moment of each
 * press.
 */
using System.Windows.Controls;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace Module.Charting
{
    public class RangeStatisticCaptionBar : UserControl
    {
        public DockPanel dock_panel = new DockPanel();
        public Label title_label = new Label { Padding = new Thickness(6, 3, 6, 3) };
        public SystemButtonGroup sys_group = new SystemButtonGroup();
        public SystemButton close_button = new SystemButton { ButtonType = SystemButtonType.close, MinHeight = 24, MinWidth = 24 };

        public RangeStatisticCaptionBar()
        {
            ControlExtension.SetFontSizeKey(title_label, FontKeys.Smaller);
            Height = 32;
            // With LastChildFill false, the title label, the last child added, keeps its natural
            // width instead of stretching across the space between the edges.
            dock_panel.LastChildFill = false;
            Content = dock_panel;
            title_label.Content = " ";
            ControlExtension.SetFontSizeKey(close_button, FontKeys.Normal);
            // Children claim their docked edges in the order they are added, so the close button
            // takes the right edge before the title is placed.
            dock_panel.Children.Add(close_button);
            DockPanel.SetDock(close_button, Dock.Right);

            dock_panel.Children.Add(title_label);
            DockPanel.SetDock(title_label, Dock.Left);
            this.MouseDown += on_mouse_down;
        }
        void on_mouse_down(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down. Windows that are not a WeldalioWindow
            // are not dragged.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var window = Window.GetWindow(sender as DependencyObject) as WeldalioWindow;
                if (window != null)
                {
                    window.DragMove();
                }
            }
        }
        Button make_system_button(System.Windows.Thickness padding, FrameworkElement image)
        {
            return new Button { Padding = padding, Content = image, Background = Brushes.Transparent, BorderThickness = ThickNessHelper.zero, Focusable = false };
        }
    }
}
