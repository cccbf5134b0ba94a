/*
 * Sets up one vector arrow: a triangular head arrowWidth wide and arrowHeight tall with its tip at
 * arrowPoint, and a bodyWidth by bodyHeight stem behind it.
 */
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Interface
{
    public class ArrowHeadParameter
    {
        public Point arrowPoint;
        public ArrowDirection arrowDirection;
        public Brush arrowBrush { get; set; } = Weldalio.UI.Theme.Brushes[BrushKeys.DataRise];
        public double arrowWidth = 4.0;
        public double arrowHeight = 4.0;
        public double bodyWidth = 2.0;
        public double bodyHeight = 6.0;
    }
}
