using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace WelmeVan
{
    /// <summary>
    /// One row of the UI tool page: the brush key, a swatch that also shows the linked key, and an
    /// editable colour value that starts from the live brush.
    /// </summary>
    partial class ToolItem
    {
        public ToolItem(string brushKey)
        {
            BrushKey = brushKey;
            KeyValueBox = new TextBox { Text = brushKey, Width = 110, IsReadOnly = true, VerticalAlignment = VerticalAlignment.Center };
            ColorBlock = new TextBlock { Width = 75, Margin = new Thickness(4) };
            ColorBlock.SetBackgroundKey(brushKey);
            BrushValueBox = new TextBox { Width = 110, Margin = new Thickness(0, 4, 4, 4), Text = $"{Theme.SolidColorBrushes[brushKey]}" };
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(KeyValueBox);
            panel.Children.Add(ColorBlock);
            panel.Children.Add(BrushValueBox);
            Padding = new Thickness(4, 2, 4, 2);
            Content = panel;
        }
    }
}
