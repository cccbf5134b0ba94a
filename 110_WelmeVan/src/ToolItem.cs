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
        public ToolItem(string brushKey) : this()
        {
            BrushKey = brushKey;
            KeyValueBox.Text = brushKey;
            ColorBlock.SetBackgroundKey(brushKey);
            BrushValueBox.Text = $"{Theme.SolidColorBrushes[brushKey]}";
        }

        /// <summary>
        /// A row with no brush key: the colour calculator fills its boxes itself, and UpdateUI
        /// leaves it alone.
        /// </summary>
        public ToolItem()
        {
            BrushKey = string.Empty;
            KeyValueBox = new TextBox { Width = 110, IsReadOnly = true, VerticalAlignment = VerticalAlignment.Center };
            ColorBlock = new TextBlock { Width = 75, Margin = new Thickness(4) };
            BrushValueBox = new TextBox { Width = 110, Margin = new Thickness(0, 4, 4, 4) };
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(KeyValueBox);
            panel.Children.Add(ColorBlock);
            panel.Children.Add(BrushValueBox);
            Padding = new Thickness(4, 2, 4, 2);
            Content = panel;
        }
    }
}
