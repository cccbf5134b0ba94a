/*
 * Holds a y-axis ratio value and its brush, which defaults to the theme's T2 brush.
 */
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    public class YAxisParameter
    {
        public double YRatioValue { get; set; }
        public Brush YRatioColor { get; set; } = Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.T2];
    }
}
