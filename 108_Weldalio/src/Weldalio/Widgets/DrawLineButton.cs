using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Weldalio.Sdk;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The chart grid's draw-line button: a press on its "画线" part
    /// raises DrawLineEvent (the draw-line tools open), and the arrow beside it drops a menu whose
    /// "画线预警" item raises WarningDrawLineEvent (the warning-line tool is chosen).
    /// </summary>
    public class DrawLineButton : Label
    {
        public event Action DrawLineEvent;
        public event Action WarningDrawLineEvent;

        public DrawLineButton()
        {
            // the themed icon and text are made when the button is first shown, once the theme's
            // drawings are loaded
            Loaded += (sender, e) =>
            {
                if (Content == null)
                    Content = MakeContent();
            };
        }

        UIElement MakeContent()
        {
            var text = new ThemeDraingImageLabel("DrawingGroup.DrawLineButton", "画线", null, true) { label_text_key = "Common.DrawLine" };
            var arrow = new Label() { Content = "▾", Padding = new Thickness(3, 0, 0, 0), VerticalContentAlignment = VerticalAlignment.Center };
            var menu = new ContextMenu() { PlacementTarget = this };
            var warning_item = new MenuItem() { Header = "画线预警" };
            warning_item.Click += (sender, e) => WarningDrawLineEvent?.Invoke();
            menu.Items.Add(warning_item);
            text.MouseLeftButtonDown += (sender, e) => DrawLineEvent?.Invoke();
            arrow.MouseLeftButtonDown += (sender, e) =>
            {
                menu.IsOpen = true;
                e.Handled = true;
            };
            var panel = new StackPanel() { Orientation = Orientation.Horizontal };
            panel.Children.Add(text);
            panel.Children.Add(arrow);
            return panel;
        }
    }
}
