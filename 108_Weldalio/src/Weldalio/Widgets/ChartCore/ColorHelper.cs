using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets.ChartCore
{
    public static class ColorHelper
    {
        /// <summary>
        /// A top-to-bottom fill of the theme colour under this key, fading to transparent; null when
        /// the key holds no plain colour.
        /// </summary>
        public static Brush GetLinearGradientBrush(string brushKey)
        {
            if (Theme.Brushes[brushKey] is not SolidColorBrush solid)
                return null;
            var color = solid.Color;
            var brush = new LinearGradientBrush(color, Color.FromArgb(0, color.R, color.G, color.B), new Point(0, 0), new Point(0, 1));
            brush.Freeze();
            return brush;
        }
    }
}
