/*
 * Draws bars whose body spans from a smoothed open to a four-price average. The body starts at the
 * previous bar's (open+close)/2, or the bar's own for the first one, and ends at
 * (open+high+low+close)/4. DoPlot walks the points that fit the plot width. CalculatePointToList
 * computes each bar's high-low stick and body rectangle and sorts them into rise and fall lists,
 * or draws one-pixel bars directly. DoPlot then draws rise sticks, rise bodies, fall sticks and
 * fall bodies as four geometries, each with its own pens and brushes. Labels for the highest high
 * and lowest low are drawn during the walk.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;
namespace Weldalio.DataVisualization.Interface
{
    public class AverageKLineVisual : CandleVisual
    {
        /// <summary>
        /// Sticks and bodies per direction. Line lists hold segment ends; rectangle lists hold the
        /// body's left-edge and right-edge corners.
        /// </summary>
        private List<PointGroup> list_rise_line = new List<PointGroup>();
        private List<PointGroup> list_rise_rectangle = new List<PointGroup>();
        private List<PointGroup> list_fall_line = new List<PointGroup>();
        private List<PointGroup> list_fall_rectangle = new List<PointGroup>();
        private StreamGeometry streamGeoRedLine = new StreamGeometry();
        private StreamGeometry streamGeoRedRectangle = new StreamGeometry();
        private StreamGeometry streamGeoGreenLine = new StreamGeometry();
        private StreamGeometry streamGeoGreenRectangle = new StreamGeometry();
        /// <summary>
        /// Ensure only the first point matching the series high or low gets a label; reset at the
        /// start of each non-empty plot.
        /// </summary>
        private bool is_has_draw_highest;
        private bool is_has_draw_lowest;
        public override void DoPlot()
        {
            // Opened before the empty check, so an empty series still replaces the previous
            // drawing with an empty one.
            DrawingContext dc = base.RenderOpen();

            list_rise_line.Clear();
            list_rise_rectangle.Clear();
            list_fall_line.Clear();
            list_fall_rectangle.Clear();
            if (CandleParameter.series_data == null || CandleParameter.series_data.is_empty)
            {
                dc.Close();
                return;
            }

            is_has_draw_highest = false;
            is_has_draw_lowest = false;
            CandleLineDataSet series_data = CandleParameter.series_data;

            // Bars that fit: plot width over the bar pitch, truncated. Example: 600 / (2 + 8) =
            // 60.
            var eachWidith = (int)(CandleParameter.plot_area.Width / (series_data.stickInterval + series_data.stickWidth));
            var highest = series_data.highest;
            var lowest = series_data.lowest;
            int i = 0;
            foreach (CandlePoint point_data in series_data.points)
            {
                if (i == eachWidith)
                    break;

                CalculatePointToList(dc, i, point_data, series_data, CandleParameter.plot_area, highest, lowest);
                i++;
            }
            streamGeoRedLine.Clear();
            streamGeoRedRectangle.Clear();
            streamGeoGreenLine.Clear();
            streamGeoGreenRectangle.Clear();

            // One-pixel bars were drawn during the walk and fill no list, so nothing is left to
            // build.
            if (series_data.stickWidth <= 1)
            {
                dc.Close();
                return;
            }

            // Rise sticks are drawn before rise bodies, so an opaque body paints over the part of
            // the stick inside it. Each segment is an open, unfilled figure, so only the pen
            // shows.
            using (StreamGeometryContext sgc = streamGeoRedLine.Open())
            {
                foreach (PointGroup pg in list_rise_line)
                {
                    sgc.BeginFigure(pg.Start, false, false);
                    sgc.LineTo(pg.End, true, false);
                }
                sgc.Close();
            }
            dc.DrawGeometry(Theme.Brushes[BrushKeys.F2], CandleParameter.line_rise_pen, streamGeoRedLine);

            using (StreamGeometryContext sgc = streamGeoRedRectangle.Open())
            {
                foreach (PointGroup pg in list_rise_rectangle)
                {
                    Point p1 = pg.Start;
                    Point p2 = pg.End;
                    sgc.BeginFigure(new Point(p1.X, p1.Y), true, true);
                    sgc.LineTo(new Point(p2.X, p1.Y), true, false);
                    sgc.LineTo(new Point(p2.X, p2.Y), true, false);
                    sgc.LineTo(new Point(p1.X, p2.Y), true, false);
                    sgc.LineTo(new Point(p1.X, p1.Y), true, false);
                }
                sgc.Close();
            }
            // Bodies are filled with the rise brush and outlined with the rise border pen.
            dc.DrawGeometry(CandleParameter.body_rise_brush, CandleParameter.border_rise_pen, streamGeoRedRectangle);


            // Fall sticks and bodies follow the same order with the fall pens and brushes. The
            // brush given with the stick geometry does not paint its unfilled figures.
            using (StreamGeometryContext sgc = streamGeoGreenLine.Open())
            {
                foreach (PointGroup pg in list_fall_line)
                {
                    sgc.BeginFigure(pg.Start, false, false);
                    sgc.LineTo(pg.End, true, false);
                }
                sgc.Close();
            }
            dc.DrawGeometry(CandleParameter.body_fall_brush, CandleParameter.line_fall_pen, streamGeoGreenLine);

            using (StreamGeometryContext sgc = streamGeoGreenRectangle.Open())
            {
                foreach (PointGroup pg in list_fall_rectangle)
                {
                    Point p1 = pg.Start;
                    Point p2 = pg.End;
                    sgc.BeginFigure(new Point(p1.X, p1.Y), true, true);
                    sgc.LineTo(new Point(p2.X, p1.Y), true, false);
                    sgc.LineTo(new Point(p2.X, p2.Y), true, false);
                    sgc.LineTo(new Point(p1.X, p2.Y), true, false);
                    sgc.LineTo(new Point(p1.X, p1.Y), true, false);
                }
                sgc.Close();
            }
            dc.DrawGeometry(CandleParameter.body_fall_brush, CandleParameter.border_fall_pen, streamGeoGreenRectangle);

            // Commits everything; the labels and one-pixel lines drawn during the walk lie beneath
            // the geometries.
            dc.Close();
        }

        /// <summary>
        /// The visual itself is the drawing, so it is returned as is.
        /// </summary>
        public override DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        /// <summary>
        /// Computes one bar from its four prices and the previous bar. It then either draws the bar
        /// (one-pixel width) or adds its stick and body to the direction's lists, and also draws
        /// the first matching min/max labels. i must equal the point's position in points, since
        /// the previous bar is read as points[i - 1].
        /// </summary>
        private void CalculatePointToList(DrawingContext dc,
            int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area, double highest, double lowest)
        {
            Point plot_area_top_left = plot_area.TopLeft;
            double plot_area_width = plot_area.Width;
            double plot_area_height = plot_area.Height;

            double CPoint;
            // allPoint is the bar's four-price average and CPoint the body start. Example:
            // previous open 10 and close 12 give CPoint 11. Open 11, high 14, low 10 and close 13
            // give allPoint 12, so the bar rises and its body runs from 11 to 12.
            var allPoint = (point_data.open + point_data.close + point_data.high + point_data.low) / 4;
            if (i == 0)
            {
                CPoint = (point_data.open + point_data.close) / 2;
            }
            else
            {
                CPoint = (current_series_data.points[i - 1].open + current_series_data.points[i - 1].close) / 2;
            }
            bool is_rise = allPoint > CPoint;

            // On a tie after the first bar, direction comes from comparing the previous bar's
            // four-price average with CPoint. A first bar with open equal to close instead
            // compares its close with pre_close, whatever the averages give.
            if (allPoint == CPoint && i > 0)
            {
                is_rise = ((current_series_data.points[i - 1].open + current_series_data.points[i - 1].close + current_series_data.points[i - 1].high + current_series_data.points[i - 1].low) / 4) < CPoint;
            }
            else if (point_data.close == point_data.open && i == 0)
            {
                is_rise = point_data.close > current_series_data.pre_close;
            }

            // Only the one-pixel path uses this pen; wider bars use the line and border pens
            // chosen in DoPlot.
            Pen current_pen = is_rise ? CandleParameter.rise_pen : CandleParameter.fall_pen;

            // Position comes from the index for the main series and from a time lookup otherwise.
            // A negative index drops the bar and any label it would carry.
            int longitudinal_index = CandleParameter.isMainCandle ? i :
                CandleParameter.axis_x.value_to_index(point_data.date_time);
            if (longitudinal_index < 0)
                return;

            double stick_width = current_series_data.stickWidth;
            double stick_x = longitudinal_index * (stick_width + current_series_data.stickInterval)
                + current_series_data.leftDefaultMargin;
            double stick_center_x = stick_x + ((stick_width - 1) / 2);

            // Price to y as 1 - ratio scaled by height. Every conversion here passes the first
            // bar's (open+close)/2 as the second argument, so sticks and bodies share one scale.
            double hight_stick_y = plot_area_height * (1 -
                (CandleParameter.axis_y.ConvertValueToRatio(
                point_data.high, (current_series_data.points[0].open + current_series_data.points[0].close) / 2)));
            double hight_stick_center_x = stick_center_x;
            double low_stick_y = plot_area_height * (1 -
                (CandleParameter.axis_y.ConvertValueToRatio(
                point_data.low, (current_series_data.points[0].open + current_series_data.points[0].close) / 2)));

            Point hStickRenderPt = new Point(stick_center_x + plot_area_top_left.X, hight_stick_y + plot_area_top_left.Y);
            Point hEndRenderPt = new Point(hight_stick_center_x + plot_area_top_left.X, low_stick_y + plot_area_top_left.Y);
            // The helper's returned pair replaces the raw stick ends.
            Point[] fix_pos = ChartHelpers.FixStraightLinePoints(hStickRenderPt, hEndRenderPt, 1);
            Point stick_center_top_p = fix_pos[0];
            Point stick_center_bottom_p = fix_pos[1];

            if (stick_width == 1)
            {
                dc.DrawLine(current_pen, stick_center_top_p, stick_center_bottom_p);
            }
            else
            {
                if (is_rise)
                    list_rise_line.Add(new PointGroup { Start = stick_center_top_p, End = stick_center_bottom_p });
                else
                    list_fall_line.Add(new PointGroup { Start = stick_center_top_p, End = stick_center_bottom_p });

                // pt1.Y is the y of allPoint when rising and of CPoint when falling. pt2xy is the
                // gap to the other value, so pt2.Y lands on it.
                double pt1xy = double.NaN;
                double pt2xy = double.NaN;
                if (is_rise)
                {
                    pt1xy = plot_area_height * (1 - (CandleParameter.axis_y.ConvertValueToRatio(allPoint, (current_series_data.points[0].open + current_series_data.points[0].close) / 2)));
                    pt2xy = (plot_area_height * (1 - (CandleParameter.axis_y.ConvertValueToRatio(
                                CPoint,
                                (current_series_data.points[0].open + current_series_data.points[0].close) / 2)))) - pt1xy;
                }
                else
                {
                    pt1xy = plot_area_height * (1 - (CandleParameter.axis_y.ConvertValueToRatio(
                                CPoint,
                                (current_series_data.points[0].open + current_series_data.points[0].close) / 2)));
                    pt2xy = (plot_area_height * (1 - (CandleParameter.axis_y.ConvertValueToRatio(
                        allPoint,
                        (current_series_data.points[0].open + current_series_data.points[0].close) / 2)))) - pt1xy;
                }

                // pt1 sits at the bar's left edge and pt2 at left plus stick width; unlike the
                // stick, the body spans the full width.
                Point pt1 = new Point(stick_x + plot_area_top_left.X, pt1xy + plot_area_top_left.Y);
                Point pt2 = new Point(stick_x + plot_area_top_left.X + stick_width, pt1xy + pt2xy + plot_area_top_left.Y);
                pt1.X = ChartHelpers.fix_delta_value(pt1.X);
                pt1.Y = ChartHelpers.fix_delta_value(pt1.Y);
                pt2.X = ChartHelpers.fix_delta_x_value(pt2.X);
                pt2.Y = ChartHelpers.fix_delta_value(pt2.Y);

                if (is_rise)
                    list_rise_rectangle.Add(new PointGroup { Start = pt1, End = pt2 });
                else
                    list_fall_rectangle.Add(new PointGroup { Start = pt1, End = pt2 });
            }

            //画最大值
            if (CandleParameter.IsShowMinMax && !is_has_draw_highest && highest == point_data.high)
            {
                // The label goes on the right when 60 px of plot width remain past the centre,
                // measured as x inside the plot area. Otherwise it goes left of the bar, ending
                // RightArrXOffset before the centre. Values are shown with two decimals.
                if (plot_area_width >= (hight_stick_center_x + 60))
                {
                    FormattedText ft = ChartHelpers.GetFormattedText("←" + highest.ToString("F2"), Theme.Brushes[BrushKeys.F2], Theme.Fonts.Smallest);
                    Point p = new Point(hight_stick_center_x + plot_area_top_left.X+1, hight_stick_y + plot_area_top_left.Y - HighestArrowYOffset);
                    dc.DrawText(ft, p);
                }
                else
                {
                    FormattedText ft = ChartHelpers.GetFormattedText(highest.ToString("F2") + "→", Theme.Brushes[BrushKeys.F2], Theme.Fonts.Smallest);
                    Point p = new Point(hight_stick_center_x + plot_area_top_left.X - ft.Width - RightArrXOffset, hight_stick_y + plot_area_top_left.Y - HighestArrowYOffset);
                    dc.DrawText(ft, p);
                }

                is_has_draw_highest = true;
            }

            //画最小值
            if (CandleParameter.IsShowMinMax && !is_has_draw_lowest && lowest == point_data.low)
            {
                // The same rule applies to the low, placed at low_stick_y.
                if (plot_area_width >= (stick_center_x + 60))
                {
                    FormattedText ft = ChartHelpers.GetFormattedText("←" + lowest.ToString("F2"), Theme.Brushes[BrushKeys.F2], Theme.Fonts.Smallest);
                    Point p = new Point(stick_center_x + plot_area_top_left.X + 1, low_stick_y + plot_area_top_left.Y - LowestArrowYOffset);
                    dc.DrawText(ft, p);
                }
                else
                {
                    FormattedText ft = ChartHelpers.GetFormattedText(lowest.ToString("F2") + "→", Theme.Brushes[BrushKeys.F2], Theme.Fonts.Smallest);
                    Point p = new Point(stick_center_x + plot_area_top_left.X - ft.Width - RightArrXOffset, low_stick_y + plot_area_top_left.Y - LowestArrowYOffset);
                    dc.DrawText(ft, p);
                }

                is_has_draw_lowest = true;
            }
        }
    }
}
