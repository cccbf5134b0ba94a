using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Battlefield.Standard.Widgets
{
    /// <summary>
    /// One line of a chart: its values, drawn by PlotCanvas in the chart's plot area as a
    /// polyline from left to right, evenly spaced, scaled between their own lowest and highest
    /// value (top = highest). QuoteChart's main series, ChartScript and PlotCanvas.FullPlot use it,
    /// with the chart's helpers (ChartingHelpers, NumericRange).
    /// </summary>
    public class Series : IChartElement
    {
        public List<double> Values { get; } = new List<double>();

        public Pen LinePen { get; set; } = new Pen(Factory.CreateFrozenSolidColorBrush(Color.FromRgb(255, 255, 255)), 1);

        public bool IsVisible { get; set; } = true;

        public void Plot(DrawingContext dc, Rect plot_area)
        {
            // A line needs two points; a flat line (one value repeated) is drawn at mid height.
            if (!IsVisible || Values.Count < 2 || plot_area.IsEmpty)
            {
                return;
            }
            var value_range = new NumericRange { MinValue = Values.Min(), MaxValue = Values.Max() };
            var x_points = ChartingHelpers.CaculateAverageDoubles(plot_area.Left, plot_area.Right, Values.Count - 1).ToList();
            var points = Values.Select((value, i) => new Point(
                x_points[i],
                value_range.Span == 0
                    ? plot_area.Top + plot_area.Height / 2
                    : plot_area.Bottom - value_range.ValueToRatio(value) * plot_area.Height)).ToArray();
            dc.DrawPolyLine(points, null, LinePen);
        }
    }

    /// <summary>
    /// An axis of a cartesian chart: where it stands and how it maps values to pixels and back
    /// (ContinuousAxis implements it).
    /// </summary>
    public interface ICartesianAxis
    {
        AxisPosition Position { get; set; }

        double ValueToPixel(double value);

        double PixelToValue(double pixel);
    }
}
