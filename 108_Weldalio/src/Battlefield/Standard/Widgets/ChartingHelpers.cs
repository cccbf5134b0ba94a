/*
 * Drawing helpers shared by the chart code: one builds a polyline geometry, one makes 12-point
 * labels in a single cached typeface, and two split a span into evenly spaced numbers or points.
 * ContinuousAxis pairs the last two, taking tick values from one and tick positions from the other
 * with the same number of intervals, so that each label lines up with its position.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Battlefield.Standard.Widgets
{
    public static class ChartingHelpers
    {
        /// <summary>
        /// Created once in the static constructor and reused for every label, so it is never
        /// rebuilt per draw.
        /// </summary>
        private static Typeface TypeFace
        {
            get;
        }

        static ChartingHelpers()
        {
            TypeFace = new Typeface("Microsoft Yahei");
        }

        public static void PlotPolyLine(this DrawingContext dc, double[] values, Brush brush, Pen pen)
        {
        }

        public static void DrawPolyLine(this DrawingContext dc, Point[] points, Brush brush, Pen pen)
        {
            var geo = new StreamGeometry();
            using (var geo_context = geo.Open())
            {
                // The points array must hold at least one point, since the first point opens the
                // figure and the rest follow as line segments. The figure is filled but not
                // closed: the brush covers the area the path encloses, while the pen strokes only
                // the open line.
                geo_context.BeginFigure(points[0], isFilled: true, isClosed: false);
                geo_context.PolyLineTo(points.Skip(1).ToArray(), true, false);
            }
            dc.DrawGeometry(brush, pen, geo);
        }

        internal static FormattedText CreateFormattedText(string content, Brush brush)
        {
            return new FormattedText(content, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, TypeFace, 12, brush);
        }

        internal static IEnumerable<double> CaculateAverageDoubles(double start, double end, int interval_count)
        {
            var total_span = end - start;
            // The method yields interval_count + 1 values that include both ends. For example,
            // start 0, end 10 and count 4 give 0, 2.5, 5, 7.5 and 10. The count must be positive.
            // Values are produced lazily on each enumeration.
            var total_point_count = interval_count + 1;
            var dx_interval = total_span / interval_count;
            for (var point_index = 0; point_index < total_point_count; ++point_index)
            {
                yield return start + dx_interval * point_index;
            }
        }

        internal static IEnumerable<Point> CaculateAveragePoints(Point start_point, Point end_point, int interval_count)
        {
            var total_span_x = end_point.X - start_point.X;
            var total_span_y = end_point.Y - start_point.Y;
            var total_point_count = interval_count + 1;
            var dx_interval = total_span_x / interval_count;
            var dy_interval = total_span_y / interval_count;
            for (var point_index = 0; point_index < total_point_count; ++point_index)
            {
                // Point is a struct, so this copy is offset while start_point itself stays the
                // same for the next step.
                var offseted_point = start_point;
                offseted_point.Offset(dx_interval * point_index, dy_interval * point_index);
                yield return offseted_point;
            }
        }
    }
}
