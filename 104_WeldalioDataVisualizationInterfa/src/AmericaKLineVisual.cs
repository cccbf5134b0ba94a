/*
 * Renders price bars as a vertical high-to-low stick with a left tick at the open and a right tick
 * at the close, plus optional text labels at the series' highest high and lowest low. DoPlot opens
 * the visual's render context and walks as many points as fit the plot width. It hands each point
 * to CalculatePointToList, which turns prices into pixel coordinates and sorts the segments into
 * rise or fall lists: thin lines, or small rectangles for wide bars without auto line width. After
 * the walk, DoPlot turns each list into one stream geometry and draws it with the rise or fall
 * pen. One-pixel-wide bars and the min/max labels are drawn straight into the context during the
 * walk.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;
namespace Weldalio.DataVisualization.Interface
{
    public class AmericaKLineVisual : CandleVisual
    {
        /// <summary>
        /// Segments collected during one plot. Each PointGroup holds either the two ends of a line
        /// or two opposite corners of a rectangle. Rise and fall are kept apart so each group is
        /// drawn with its own pen in a single call.
        /// </summary>
        private List<PointGroup> list_rise_line = new List<PointGroup>();
        private List<PointGroup> list_rise_rectangle = new List<PointGroup>();
        private List<PointGroup> list_fall_line = new List<PointGroup>();
        private List<PointGroup> list_fall_rectangle = new List<PointGroup>();
        /// <summary>
        /// Reused geometries, one per list, emptied and rebuilt from the lists on every DoPlot.
        /// </summary>
        private StreamGeometry streamGeoRedLine = new StreamGeometry();
        private StreamGeometry streamGeoRedRectangle = new StreamGeometry();
        private StreamGeometry streamGeoGreenLine = new StreamGeometry();
        private StreamGeometry streamGeoGreenRectangle = new StreamGeometry();
        /// <summary>
        /// Set once the label for the highest high (or lowest low) is drawn, so later points with
        /// the same value get no second label. Reset at the start of each non-empty plot.
        /// </summary>
        private bool is_has_draw_highest;
        private bool is_has_draw_lowest;
        public override void DoPlot()
        {
            // Opening the render context before the empty check means the early return still
            // closes a fresh, empty drawing, which replaces whatever the visual showed before.
            DrawingContext dc = base.RenderOpen();
            
            // The lists are fields reused across plots, so they are emptied first; otherwise
            // segments from the previous call would be drawn again.
            list_rise_line.Clear();
            list_rise_rectangle.Clear();
            list_fall_line.Clear();
            list_fall_rectangle.Clear();
            if(CandleParameter.series_data == null || CandleParameter.series_data.is_empty)
            {
                dc.Close();
                return;
            }
            is_has_draw_highest=false;
            is_has_draw_lowest = false;

            CandleLineDataSet series_data = CandleParameter.series_data;

            // Number of bars that fit: plot width divided by the pitch of one bar, truncated to
            // int. Example: width 600, interval 2 and stick width 8 give 600 / 10 = 60 bars; later
            // points are not drawn.
            var eachWidith = (int)(CandleParameter.plot_area.Width / (series_data.stickInterval + series_data.stickWidth));
            var highest = series_data.highest;
            var lowest = series_data.lowest;
            int i = 0;
            // i counts every visited point, so it equals the point's position in points;
            // CalculatePointToList relies on this to read the previous bar as points[i - 1].
            foreach (CandlePoint point_data in series_data.points)
            {
                if (i == eachWidith)
                    break;

                CalculatePointToList(dc, i, point_data, series_data, CandleParameter.plot_area, highest, lowest);
                i++;
            }
            streamGeoRedLine.Clear();
            streamGeoRedRectangle.Clear();
            streamGeoRedLine.Clear();
            streamGeoGreenRectangle.Clear();

            // One-pixel bars were already drawn line by line during the walk and add nothing to
            // the lists, so there is nothing left to build.
            if(series_data.stickWidth <= 1)
            {
                dc.Close();
                return;
            }
            // For whole-number widths this picks the same form as CalculatePointToList: above 5
            // without auto line width the rectangle lists were filled, otherwise the line lists.
            if (CandleParameter.auto_line_width || series_data.stickWidth < 6)
            {
                using (StreamGeometryContext sgc = streamGeoRedLine.Open())
                {
                    foreach (PointGroup pg in list_rise_line)
                    {
                        // Each segment is its own open, unfilled figure, so the brush passed to
                        // DrawGeometry paints nothing and only the pen strokes show.
                        sgc.BeginFigure(pg.Start, false, false);
                        sgc.LineTo(pg.End, true, false);
                    }
                    sgc.Close();
                }
                dc.DrawGeometry(Theme.Brushes[BrushKeys.F2], CandleParameter.rise_pen, streamGeoRedLine);

                using (StreamGeometryContext sgc = streamGeoGreenLine.Open())
                {
                    foreach (PointGroup pg in list_fall_line)
                    {
                        sgc.BeginFigure(pg.Start, false, false);
                        sgc.LineTo(pg.End, true, false);
                    }
                    sgc.Close();
                }
                dc.DrawGeometry(Theme.Brushes[BrushKeys.F2], CandleParameter.fall_pen, streamGeoGreenLine);
            }
            else
            {
                // Each rectangle is a closed, filled figure traced from Start round the other
                // three corners. Filling with the pen's own brush turns every stick and tick into
                // a solid block of the rise or fall colour.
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
                dc.DrawGeometry(CandleParameter.rise_pen.Brush, CandleParameter.rise_pen, streamGeoRedRectangle);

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
                dc.DrawGeometry(CandleParameter.fall_pen.Brush, CandleParameter.fall_pen, streamGeoGreenRectangle);
            }

            // Closing the context commits the labels, the one-pixel lines and the geometries as
            // the visual's content. Later drawing calls lie on top, so the geometries cover the
            // labels where they overlap.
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
        /// Works out one bar's pixel geometry. It either draws the bar directly (one-pixel width)
        /// or adds its stick and two ticks to the rise or fall lists. It also draws the min/max
        /// labels for the first matching point. plot_area supplies the offset and size; highest and
        /// lowest come from the series.
        /// </summary>
        private void CalculatePointToList(DrawingContext dc,
            int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area, double highest, double lowest)
        {
            Point plot_area_top_left = plot_area.TopLeft;
            double plot_area_width = plot_area.Width;
            double plot_area_height = plot_area.Height;

            // Direction: a close above the open rises. On a flat bar, a later bar rises if the
            // previous close is below this open, and the first bar rises if its close is above
            // pre_close. Example: previous close 9.8 and open = close = 10 give a rise.
            bool is_rise = (point_data.close > point_data.open);

            if (point_data.close == point_data.open && i > 0)
            {
                is_rise = (current_series_data.points[i - 1].close < point_data.open);
            }
            else if (point_data.close == point_data.open && i == 0)
            {
                is_rise = (point_data.close > current_series_data.pre_close);
            }

            Pen current_pen = is_rise ? CandleParameter.rise_pen : CandleParameter.fall_pen;

            // The main candle series places bars by their position. Any other series looks its
            // position up on the x axis by time, and a negative index drops the point, labels
            // included.
            int longitudinal_index = CandleParameter.isMainCandle ? i :
                CandleParameter.axis_x.value_to_index(point_data.date_time);
            if (longitudinal_index < 0)
                return;

            // x of the bar's left edge and of its centre. Example: index 3, width 8, interval 2
            // and margin 5 give stick_x = 35 and centre 35 + 3.5 = 38.5, before the plot's left
            // offset is added.
            double stick_width = current_series_data.stickWidth;
            double stick_x = longitudinal_index * (stick_width + current_series_data.stickInterval)
                + current_series_data.leftDefaultMargin;
            double stick_center_x = stick_x + ((stick_width - 1) / 2);

            // Price to y: the axis gives a ratio, and 1 - ratio flips it so larger ratios sit
            // higher. Example: height 400 and ratio 0.25 give y = 300. Every conversion passes the
            // first point's open as the second argument, so all parts of all bars share one scale.
            double hight_stick_y = plot_area_height * (1 -
                (CandleParameter.axis_y.ConvertValueToRatio(
                point_data.high, current_series_data.points[0].open)));
            double hight_stick_center_x = stick_center_x;
            double low_stick_y = plot_area_height * (1 -
                (CandleParameter.axis_y.ConvertValueToRatio(
                point_data.low, current_series_data.points[0].open)));

            Point hStickRenderPt = new Point(stick_center_x + plot_area_top_left.X, hight_stick_y + plot_area_top_left.Y);
            Point hEndRenderPt = new Point(hight_stick_center_x + plot_area_top_left.X, low_stick_y + plot_area_top_left.Y);
            // The helper returns the adjusted top and bottom ends, which replace the raw stick
            // ends for every later use, including the tick and label positions.
            Point[] fix_pos = ChartHelpers.FixStraightLinePoints(hStickRenderPt, hEndRenderPt, 1);
            Point stick_center_top_p = fix_pos[0];
            Point stick_center_bottom_p = fix_pos[1];

            // A one-pixel bar is only its stick, drawn now with the direction's pen; no ticks are
            // made.
            if (stick_width == 1)
            {
                dc.DrawLine(current_pen, stick_center_top_p, stick_center_bottom_p);
            }
            else
            {
                if (is_rise)
                {
                    // For wide bars without auto line width, the stick becomes a rectangle
                    // (width-1)/3 wide around the centre. Example: width 7 gives centre ± 1, so 2
                    // px.
                    if (!CandleParameter.auto_line_width && stick_width > 5)
                        list_rise_rectangle.Add(new PointGroup
                        {
                            Start = new Point(stick_center_top_p.X - (stick_width - 1) / 6, stick_center_top_p.Y),
                            End = new Point(stick_center_bottom_p.X + (stick_width - 1) / 6, stick_center_bottom_p.Y)
                        });
                    else
                        list_rise_line.Add(new PointGroup { Start = stick_center_top_p, End = stick_center_bottom_p });
                }
                else
                {
                    if (!CandleParameter.auto_line_width && stick_width > 5)
                        list_fall_rectangle.Add(new PointGroup { Start = new Point(stick_center_top_p.X - (stick_width - 1) / 6, stick_center_top_p.Y), End = new Point(stick_center_bottom_p.X + (stick_width - 1) / 6, stick_center_bottom_p.Y) });
                    else
                        list_fall_line.Add(new PointGroup { Start = stick_center_top_p, End = stick_center_bottom_p });
                }

                // pt1.Y takes the close's y when rising and the open's y when falling. pt2xy is
                // first the gap to the other price and is then added back, so pt2.Y lands on that
                // other price. Either way the open ends up at the left edge and the close at the
                // right edge.
                double pt1xy = double.NaN;
                double pt2xy = double.NaN;
                if (is_rise)
                {
                    pt1xy = plot_area_height * (1 - (CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open)));
                    pt2xy = (plot_area_height * (1 - (CandleParameter.axis_y.ConvertValueToRatio(
                                point_data.open,
                                current_series_data.points[0].open)))) - pt1xy;
                }
                else
                {
                    pt1xy = plot_area_height * (1 - (CandleParameter.axis_y.ConvertValueToRatio(
                                point_data.open,
                                current_series_data.points[0].open)));
                    pt2xy = (plot_area_height * (1 - (CandleParameter.axis_y.ConvertValueToRatio(
                        point_data.close,
                        current_series_data.points[0].open)))) - pt1xy;
                }

                // pt1 sits at the bar's left edge and pt2 at left plus stick width; only their y
                // values depend on direction.
                Point pt1 = new Point(stick_x + plot_area_top_left.X, pt1xy + plot_area_top_left.Y);
                Point pt2 = new Point(stick_x + plot_area_top_left.X + stick_width, pt1xy + pt2xy + plot_area_top_left.Y);
                pt1.X = ChartHelpers.fix_delta_value(pt1.X);
                pt1.Y = ChartHelpers.fix_delta_value(pt1.Y);
                pt2.X = ChartHelpers.fix_delta_x_value(pt2.X);
                pt2.Y = ChartHelpers.fix_delta_value(pt2.Y);

                if (is_rise)
                {
                    if (!CandleParameter.auto_line_width && stick_width > 5)
                    {
                        // The open and close ticks become small rectangles: a left one at the bottom
                        // y and a right one at the top y, each (width-1)/3 tall.
                        list_rise_rectangle.Add(new PointGroup { Start = new Point(pt1.X, pt2.Y - (stick_width - 1) / 3), End = new Point(stick_center_top_p.X - (stick_width - 1) / 6, pt2.Y) });
                        list_rise_rectangle.Add(new PointGroup { Start = new Point(stick_center_top_p.X + (stick_width - 1) / 6, pt1.Y), End = new Point(pt2.X, pt1.Y + (stick_width - 1) / 3) });
                    }
                    else
                    {
                        //if core rect height is "0.5", is alse work well, we don't use it
                        // because line is not like rectange,
                        // the first line is not work, when plot area bottom is 0.5 
                        //as Y start point on plot area, on the otherhand, some not show
                        //but we depart the rect as two lines, is work well.
                        list_rise_line.Add(new PointGroup { Start = new Point(pt2.X, pt1.Y), End = new Point(stick_center_top_p.X, pt1.Y) });
                        list_rise_line.Add(new PointGroup { Start = new Point(pt1.X, pt2.Y), End = new Point(stick_center_top_p.X, pt2.Y) });
                    }
                }
                else
                {
                    if (!CandleParameter.auto_line_width && stick_width > 5)
                    {
                        // Falling bar: the left block hangs below the open's y from the left edge,
                        // and the right block rises above the close's y to the right edge. Each is
                        // (width-1)/3 tall and stops (width-1)/6 from the centre.
                        list_fall_rectangle.Add(new PointGroup { Start = pt1, End = new Point(stick_center_top_p.X - (stick_width - 1) / 6, pt1.Y + (stick_width - 1) / 3) });
                        list_fall_rectangle.Add(new PointGroup { Start = new Point(stick_center_top_p.X + (stick_width - 1) / 6, pt2.Y - (stick_width - 1) / 3), End = pt2 });
                    }
                    else
                    {
                        //if core rect height is "0.5", is alse work well, we don't use it
                        // because line is not like rectange,
                        // the first line is not work, when plot area bottom is 0.5 
                        //as Y start point on plot area, on the otherhand, some not show
                        //but we depart the rect as two lines, is work well.
                        list_fall_line.Add(new PointGroup { Start = pt1, End = new Point(stick_center_top_p.X, pt1.Y) });
                        list_fall_line.Add(new PointGroup { Start = pt2, End = new Point(stick_center_top_p.X, pt2.Y) });
                    }
                }
            }

            //画最大值
            if (CandleParameter.IsShowMinMax &&!is_has_draw_highest && highest == point_data.high)
            {
                // The label goes right of the bar with a left arrow when about 60 px remain;
                // otherwise it goes left with a right arrow. The plot width is compared with the
                // x inside the plot area.
                if (plot_area_width >= (hight_stick_center_x + 60))
                {
                    // Right-side label: the arrow points back at the bar, x starts one pixel right
                    // of the stick centre, and y is the high's y raised by HighestArrowYOffset.
                    FormattedText ft = ChartHelpers.GetFormattedText("←" + highest.ToString(CandleParameter.MinMaxDecimal), Theme.Brushes[BrushKeys.F2], Theme.Fonts.Smallest);
                    Point p = new Point(hight_stick_center_x + plot_area_top_left.X + 1, hight_stick_y + plot_area_top_left.Y - HighestArrowYOffset);
                    dc.DrawText(ft, p);
                }
                else
                {
                    // Left-side label: the text's measured width is subtracted so it ends
                    // RightArrXOffset before the centre, with the arrow pointing right at the bar.
                    FormattedText ft = ChartHelpers.GetFormattedText(highest.ToString(CandleParameter.MinMaxDecimal) + "→", Theme.Brushes[BrushKeys.F2], Theme.Fonts.Smallest);
                    Point p = new Point(hight_stick_center_x + plot_area_top_left.X - ft.Width - RightArrXOffset, hight_stick_y + plot_area_top_left.Y - HighestArrowYOffset);
                    dc.DrawText(ft, p);
                }

                is_has_draw_highest = true;
            }

            //画最小值
            if (CandleParameter.IsShowMinMax && !is_has_draw_lowest && lowest == point_data.low)
            {
                // The same placement rule applies to the low; it tests stick_center_x, which
                // equals the high's centre x.
                if (plot_area_width >= (stick_center_x + 60))
                {
                    FormattedText ft = ChartHelpers.GetFormattedText("←" + lowest.ToString(CandleParameter.MinMaxDecimal), Theme.Brushes[BrushKeys.F2], Theme.Fonts.Smallest);
                    Point p = new Point(stick_center_x + plot_area_top_left.X + 1, low_stick_y + plot_area_top_left.Y - LowestArrowYOffset);
                    dc.DrawText(ft, p);
                }
                else
                {
                    FormattedText ft = ChartHelpers.GetFormattedText(lowest.ToString(CandleParameter.MinMaxDecimal) + "→", Theme.Brushes[BrushKeys.F2], Theme.Fonts.Smallest);
                    Point p = new Point(stick_center_x + plot_area_top_left.X - ft.Width - RightArrXOffset, low_stick_y + plot_area_top_left.Y - LowestArrowYOffset);
                    dc.DrawText(ft, p);
                }

                is_has_draw_lowest = true;
            }
        }
    }
}
