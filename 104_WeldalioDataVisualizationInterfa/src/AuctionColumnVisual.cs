/*
 * Draws one vertical column per data point between its begin and end values, for a chart that
 * supplies axes, plot area and spacing through columnParameter. DoPlot turns each point's date
 * into a slot index on the x axis and its values into y pixels on the y axis. When LineWidth
 * exceeds one pixel it draws a rectangle, and otherwise a single line. Set columnParameter before
 * calling DoPlot.
 */
using GalvoLin.Interface;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
	public class AuctionColumnVisual : DrawingVisual, IColumnVisual, IPaintDrawingVisual
	{
        public CandleColumnLineParameter columnParameter { get; set; } = new CandleColumnLineParameter();
        public void DoPlot()
        {
            // Returning before RenderOpen leaves whatever this visual drew last time on screen.
            if (columnParameter.series_data == null)
            {
                return;
            }
            // RenderOpen discards the previous content, and nothing is shown until the context is
            // closed at the end.
            DrawingContext dc = RenderOpen();

            Rect plot_area = columnParameter.plot_area;
            var plot_area_basex = plot_area.TopLeft.X;
            var plot_area_basey = plot_area.TopLeft.Y;
            double plot_area_width = plot_area.Width;
            double plot_area_height = plot_area.Height;
            int drawCount = 0;
            foreach (var node in columnParameter.series_data.points)
            {
                // A result of -1 means the date has no slot on the x axis, so the point is skipped
                // below.
                int xindex = columnParameter.axis_x.value_to_index(node.date_time, false);

                if (double.IsNaN(node.endValue) || double.IsNaN(node.beginValue) || xindex == -1)
                {
                    continue;
                }

				// Screen y grows downward, so the ratio is flipped: with ratio 0.25, height 200
				// and top 10, y = 200 × 0.75 + 10 = 160.
				double end_y = plot_area_height * (1.0 - columnParameter.axis_y.ConvertValueToRatio(node.endValue, double.NaN,false)) + plot_area_basey;
				double begin_y = plot_area_height * (1.0 - columnParameter.axis_y.ConvertValueToRatio(node.beginValue, double.NaN, false)) + plot_area_basey;

                if (columnParameter.LineWidth > 1.0)
                {
                    // Slots are evenly spaced: with index 3, stickWidth 6, stickInterval 2, margin
                    // 4 and base 0, x1 = 3 × 8 + 4 = 28, and the center is 31.
                    double x1 = xindex * (columnParameter.stickWidth + columnParameter.stickInterval) + columnParameter.leftDefaultMargin + plot_area_basex;
                    double centerPos = x1 + columnParameter.stickWidth / 2;
                    // A point's own columnWidth wins if it is positive, and otherwise LineWidth
                    // sets the width around the slot center.
                    double realWidth = node.columnWidth <= 0.0 ? columnParameter.LineWidth : node.columnWidth;
                    x1 = centerPos - realWidth / 2;
                    double x2 = centerPos + realWidth / 2;
                    // A null brush draws only the outline with node.Pen.
                    var color= node.isFill ? node.Pen.Brush : null;
                    Point p1 = new Point(ChartHelpers.fix_delta_value(x1), ChartHelpers.fix_delta_value(end_y));
                    Point p2 = new Point(ChartHelpers.fix_delta_x_value(x2), ChartHelpers.fix_delta_value(begin_y));
                    dc.DrawRectangle(color, node.Pen, new Rect(p1, p2));
                }
                else
                {
                    double x = xindex * (columnParameter.stickWidth + columnParameter.stickInterval) + columnParameter.leftDefaultMargin + plot_area_basex + columnParameter.stickWidth / 2;

                    Point p1 = new Point(x, end_y);
                    Point p2 = new Point(x, begin_y);
                    // The endpoints are adjusted for the stroke width before the line is drawn.
                    Point[] pts = ChartHelpers.FixStraightLinePoints(p1, p2, node.columnWidth < 0.0 ? columnParameter.LineWidth : node.columnWidth);
                    dc.DrawLine(node.Pen, pts[0], pts[1]);
                }
                ++drawCount;
            }

            // Closing the context commits the drawing to the visual.
            dc.Close();
        }

        /// <summary>
        /// The visual itself is its own DrawingVisual.
        /// </summary>
        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }
    }
}
