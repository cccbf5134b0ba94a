using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Sdk.Controls
{
    /// <summary>
    /// A flat text button that lies on its panel with no frame or background of its own (the quote
    /// header's add/remove watch-list button). Its text is set by its owner, as Content.
    /// </summary>
    public class FloatButton : Button
    {
        public FloatButton(string text)
        {
            Content = text;
            Background = Brushes.Transparent;
            BorderThickness = new Thickness(0);
            Cursor = Cursors.Hand;
        }
    }
}
