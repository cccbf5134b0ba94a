/*
 * Holds the pen, plot area, axes, triangle data and bar width, gap and margin for a triangle
 * marker series. TriangleWidth and TriangleHeight can be set only from inside this assembly.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    public class TriangleParameter
    {
        public Pen series_pen;
        public Rect plot_area;
        public NumericAxis axis_y;
        public DateTimeDiscreteAxis axis_x;
        public int TriangleWidth { get; internal set; }
        public double TriangleHeight { get; internal set; }
        public TriangleDataSet SeriesData = new TriangleDataSet();
        public double stickWidth = 5;
        public double stickInterval = 2;
        public double lineWidth = 5;
        public double leftDefaultMargin = ChartHelpers.KlineDefaultMargin;
    }
}
