using System.Windows;

namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// What a render pass works with: the plot area, the visible ranges, the formatters and the
    /// coordinate systems that map values to pixels.
    /// </summary>
    public class RenderContext
    {
        public Rect ChartArea { get; set; }
        public AxisRange XRange { get; set; }
        public AxisRange YRange { get; set; }
        public AxisRange DataBounds { get; set; }
        public AxisRange ConfigBounds { get; set; }
        public IValueFormatter YFormatter { get; set; }
        public IXLabelFormatter XFormatter { get; set; }
        public IXLabelFormatter XTooltipFormatter { get; set; }
        public IXLabelFormatter XValueFormatter { get; set; }
        public bool HasMoreHistory { get; set; }
        public double MinVisualRange { get; set; }
        public string[] CategoryLabels { get; set; } = [];
        public ICoordinateSystem XCoordinateSystem { get; set; }
        public ICoordinateSystem YCoordinateSystem { get; set; }

        /// <summary>
        /// A point of the canvas in the plot area's own space (its top left corner at 0, 0).
        /// </summary>
        public Point ToPlotSpace(Point point) => new Point(point.X - ChartArea.Left, point.Y - ChartArea.Top);
    }
}
