using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// A flat button showing an icon before its text (the stock pick's reset, the indicator list's
    /// remove-all, the big-trade title's super-funds button). The text is a text resource key where
    /// the application holds a text under it, else shown as given; a tip, when given, is the tool tip.
    /// </summary>
    public class IconButton : Button
    {
        public IconButton(FrameworkElement icon, string tool_tip, string text)
        {
            var label = new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(3, 0, 0, 0) };
            if (!string.IsNullOrEmpty(text) && Application.Current?.TryFindResource(text) is string)
            {
                label.SetResourceReference(TextBlock.TextProperty, text);
            }
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            if (icon != null)
            {
                icon.VerticalAlignment = VerticalAlignment.Center;
                panel.Children.Add(icon);
            }
            panel.Children.Add(label);
            Content = panel;
            if (!string.IsNullOrEmpty(tool_tip))
            {
                ToolTip = tool_tip;
            }
        }
    }
}
