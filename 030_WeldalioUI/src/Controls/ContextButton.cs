using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// A context button to display in context menu.
    /// </summary>
    public class ContextButton : Button
    {
        /// <summary>
        /// Default constructor to initialize member properties and set default style.
        /// </summary>
        public ContextButton()
        {
            base.SetResourceReference(StyleProperty, typeof(Button));
            this.Background = Brushes.Transparent;
            this.BorderThickness = new Thickness(0);
            this.FontFamily = new System.Windows.Media.FontFamily("Webdings");
            this.Content = DropDown;
        }

        /// <summary>
        /// Shown in the Webdings font, so this character renders as an arrow glyph, not a digit.
        /// </summary>
        private static char DropDown { get; } = '\u0036';
    }
}
