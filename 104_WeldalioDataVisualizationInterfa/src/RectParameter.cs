using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{

    public class RectParameter
    {
        public Rect rect;
        /// <summary>
        /// Corner radii. RectSplitVisual ignores them and draws square corners.
        /// </summary>
        public double radiusX;
        public double radiusY;
        public Pen pen;
        public Brush brush;
        /// <summary>
        /// Draws with the corner radii when set; else a square rectangle.
        /// </summary>
        public bool UseDrawRoundedRectangle;
    }
}
