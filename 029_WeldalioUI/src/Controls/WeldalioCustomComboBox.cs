/*
 * Builds a header row: a horizontal stack holds a title text block followed by a small button
 * showing a dropdown arrow. The title text comes either directly through Text or from a resource
 * key through NameKey. The arrow button is exposed so callers can attach its behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.UI.Controls
{
    public class WeldalioCustomComboBox : UserControl
    {
        public TextBlock TitleBlock = new() { Padding = new Thickness(0,0,3,0) };
        public TransparentButton DropDownButton { get; } = new() { MinWidth = 16 };

        string _NameKey = string.Empty;
        public WeldalioCustomComboBox()
        {
            // Content
            var arrow = new WeldalioIcon("Geometry.DropDownArrow") { Height = 8, Width=8 };
            // Visuals
            DropDownButton.ClickMode = ClickMode.Release;
            DropDownButton.Content = arrow;
            // Font size follows the shared smaller-font resource and updates when that resource
            // changes.
            TitleBlock.SetResourceReference(Control.FontSizeProperty, FontKeys.Smaller);
            var dockP = new StackPanel
            {                
                Orientation = Orientation.Horizontal,
                 
            };
            dockP.Children.Add(TitleBlock);
            dockP.Children.Add(DropDownButton);
            // Visuals 
            SetResourceReference(BackgroundProperty, BrushKeys.Transparent);
            // Content
            Content = dockP;
        }

        public string NameKey
        {
            get => _NameKey;
            set
            {
                _NameKey = value;
                // Title text follows the resource with this key and updates when that resource
                // changes. Setting Text afterwards replaces this reference with a fixed value, and
                // NameKey still returns the old key.
                TitleBlock.SetResourceReference(TextBlock.TextProperty, value);
            }

        }

        public string Text
        {
            get => TitleBlock.Text;
            set => TitleBlock.Text = value; 
        }
    }
}
