/*
 * Borderless, transparent button whose content is the Webdings glyph for the character '6'.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Theming.Controls
{
    public class ContextButton : Button
    {
        private static char DropDown { get; } = '6';

        public ContextButton()
        {
            // Dynamic reference keyed by the Button type, so this subclass still picks up the
            // shared Button style.
            this.SetResourceReference(StyleProperty, typeof(Button));
            this.Background = Brushes.Transparent;
            this.BorderThickness = new Thickness(0);
            this.FontFamily = new FontFamily("Webdings");
            this.Content = DropDown;
        }
    }
}
