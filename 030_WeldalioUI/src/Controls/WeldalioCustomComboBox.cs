/*
 * Shows a title text followed by a small drop-down arrow button in a horizontal row, with a
 * transparent background. The title can come either from a resource key through NameKey or from a
 * direct string through Text.
 */
using Weldalio.Theme;
using Weldalio.Theme.Converter;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    public class WeldalioCustomComboBox : UserControl
    {
        public TransparentButton DropDownButton { get; } = new TransparentButton
        {
            MinWidth = 16
        };

        public TextBlock TitleBlock = new TextBlock { Padding = new Thickness(0, 0, 3, 0) };

        /// <summary>
        /// Initializes a new instance of the <see cref="WeldalioCustomComboBox" /> class.
        /// </summary>
        public WeldalioCustomComboBox()
        {
            var arrow = new WeldalioIcon("Geometry.DropDownArrow") { Height = 8, Width = 8 };
            // With ClickMode.Release, the button's Click fires only when the mouse button is
            // released over the arrow.
            DropDownButton.ClickMode = ClickMode.Release;
            DropDownButton.Content = arrow;
            TitleBlock.SetResourceReference(Control.FontSizeProperty, "FontSize.Smaller");

            var controlStackPanel = new StackPanel { Orientation = Orientation.Horizontal };
            controlStackPanel.Children.Add(TitleBlock);
            controlStackPanel.Children.Add(this.DropDownButton);
            this.SetResourceReference(Control.BackgroundProperty, "Brush.Transparent");
            this.Content = controlStackPanel;
        }

        private string _NameKey = string.Empty;
        /// <summary>
        /// Setting a key binds the title to that dynamic resource, so it updates when the resource
        /// changes. Assigning Text afterward replaces that binding with a fixed string.
        /// </summary>
        public string NameKey { get { return _NameKey; } set { _NameKey = value; TitleBlock.SetResourceReference(TextBlock.TextProperty, value); } }
        public string Text
        {
            get { return this.TitleBlock.Text; }
            set { this.TitleBlock.Text = value; }
        }

    }
}
