/*
 * Draws a price line split by a horizontal baseline placed at baseline_position between the
 * series' lowest and highest values. Parts above the baseline are stroked with one pen and parts
 * below with another, and the area between line and baseline is shaded with a two-colour gradient.
 * DoPlot computes the baseline row and passes each visible point to CalculatePointToList, which
 * appends it to list_all_point and to the current above or below run, splitting runs at
 * interpolated crossing points. DoPlot then closes the open runs, finishes the background outline
 * and baseline segment, draws everything and clears all lists. Pens, colours, data and axes all
 * come from the inherited CandleParameter.
 */
namespace Weldalio.Common
{
    using GalvoLin.Interface;
    using Weldalio.DataVisualization.Interface;
    using Weldalio.Interface;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    public class BaseLineKLineVisual : CandleVisual
    {
        /// <summary>
        /// These hold finished runs: each inner list is one unbroken stretch of the line on one
        /// side of the baseline, drawn as its own figure.
        /// </summary>
        private List<List<Point>> list_top_point_list;
        private List<List<Point>> list_bottom_point_list;

        /// <summary>
        /// These are the runs still being built; a crossing moves the current run into its finished
        /// list and starts a new one.
        /// </summary>
        private List<Point> list_top_point;
        private List<Point> list_bottom_point;
        /// <summary>
        /// Holds the baseline segment's start, added with the first plotted point, and its end,
        /// added by DoPlot at the last point's x.
        /// </summary>
        private List<Point> baseline_point;
        /// <summary>
        /// Outline of the shaded area: the baseline under the first point, every plotted point,
        /// then back along the baseline from the last x to the first x.
        /// </summary>
        private List<Point> list_background_point;
        private List<Point> list_all_point;

        private Pen line_top_pen;
        private Pen line_bottom_pen;
        private Pen baseline_pen;

        /// <summary>
        /// Color is a struct, so these copies can have their alpha changed for the gradient without
        /// altering CandleParameter's colours.
        /// </summary>
        private Color top_fill_color;
        private Color bottom_fill_color;

        private StreamGeometry streamGeoTopLine;
        private StreamGeometry streamGeoBottomLine;
        private StreamGeometry streamGeoBackground;
        public BaseLineKLineVisual()
        {
            this.list_top_point_list = new List<List<Point>>();
            this.list_bottom_point_list = new List<List<Point>>();
            this.list_top_point = new List<Point>();
            this.list_bottom_point = new List<Point>();
            this.baseline_point = new List<Point>();
            this.list_background_point = new List<Point>();
            this.list_all_point = new List<Point>();
            this.streamGeoTopLine = new StreamGeometry();
            this.streamGeoBottomLine = new StreamGeometry();
            this.streamGeoBackground = new StreamGeometry();
        }

        public override void DoPlot()
        {
            line_top_pen = CandleParameter.baseline_topline_pen;
            line_bottom_pen = CandleParameter.baseline_bottomline_pen;
            baseline_pen = CandleParameter.baseline_pen;

            top_fill_color = CandleParameter.baseline_topfill_color;
            bottom_fill_color = CandleParameter.baseline_bottomfill_color;

            DrawingContext g = RenderOpen();
            g.PushClip(new RectangleGeometry(CandleParameter.plot_area));

            list_top_point_list.Clear();
            list_bottom_point_list.Clear();
            list_top_point.Clear();
            list_bottom_point.Clear();
            baseline_point.Clear();
            list_background_point.Clear();
            list_all_point.Clear();


            if (CandleParameter.series_data == null || CandleParameter.series_data.is_empty)
            {
                g.Close();
                return;
            }

            CandleLineDataSet series_data = CandleParameter.series_data;
            // Bars that fit in the plot width, truncated; when none fit, nothing is drawn.
            int total_stick = (int)(CandleParameter.plot_area.Width / (series_data.stickInterval + series_data.stickWidth));
            if (total_stick == 0)
            {
                g.Close();
                return;
            }

            double high = series_data.highest;
            double low = series_data.lowest;

            // Example: lowest 10, highest 20 and baseline_position 0.3 give a baseline price of
            // 13.
            double baseline = low + (high - low) * CandleParameter.baseline_position;

            int i = 0;
            // Here the axis ratio is taken relative to the first point's open. The row is
            // truncated to a whole pixel and passed through the same fix helper as point rows, so
            // the equality tests in CalculatePointToList compare values produced the same way.
            double baseline_y = CandleParameter.plot_area.Height * (1.0 - ((ContinousAxis<double>)CandleParameter.axis_y).ConvertValueToRatio(baseline, series_data.points[0].open, IsUsePercentage));
            baseline_y = ChartHelpers.fix_delta_value((int)(baseline_y + CandleParameter.plot_area.TopLeft.Y));
            foreach (CandlePoint point_data in series_data.points)
            {
                // A point with no close price is skipped but still uses up its slot, so on main
                // charts it leaves a gap in x that the line simply spans. The check runs before
                // the slot limit, so such points never end the loop.
                if (double.IsNaN(point_data.close))
                {
                    i++;
                    continue;
                }
                if (i >= total_stick)
                {
                    break;
                }
                CalculatePointToList(g, i, point_data, series_data, CandleParameter.plot_area, baseline_y);

                ++i;
            }
            // The runs still open when the loop ends are the last ones.
            if (list_top_point.Count > 0)
            {
                list_top_point_list.Add(list_top_point);
            }
            if (list_bottom_point.Count > 0)
            {
                list_bottom_point_list.Add(list_bottom_point);
            }

            // Every point may have been skipped, by a NaN close or a negative index, leaving
            // nothing to outline.
            if (list_all_point.Count == 0)
            {
                g.Close();
                return;
            }

            //最后补点
            baseline_point.Add(new Point(list_all_point[list_all_point.Count - 1].X, baseline_y));
            // These two points close the background outline along the baseline back to the first
            // x.
            list_background_point.Add(new Point(list_all_point[list_all_point.Count - 1].X, baseline_y));
            list_background_point.Add(new Point(list_all_point[0].X, baseline_y));

            streamGeoTopLine.Clear();
            streamGeoBottomLine.Clear();
            streamGeoBackground.Clear();
            using (StreamGeometryContext ctx = streamGeoTopLine.Open())
            {
                foreach (List<Point> l in list_top_point_list)
                {
                    for (int j = 0; j < l.Count; ++j)
                    {
                        if (j == 0)
                        {
                            // Each run starts a new unfilled, open figure, so separate runs are
                            // never joined across the other side of the baseline.
                            ctx.BeginFigure(l[0], false, false);
                        }
                        else
                        {
                            ctx.LineTo(l[j], true, false);
                        }
                    }
                }
                ctx.Close();
            }
            g.DrawGeometry(Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.F1], line_top_pen, streamGeoTopLine);

            using (StreamGeometryContext ctx = streamGeoBottomLine.Open())
            {
                foreach (List<Point> l in list_bottom_point_list)
                {
                    for (int j = 0; j < l.Count; ++j)
                    {
                        if (j == 0)
                        {
                            ctx.BeginFigure(l[0], false, false);
                        }
                        else
                        {
                            ctx.LineTo(l[j], true, true);
                        }
                    }
                }
                ctx.Close();
            }
            g.DrawGeometry(Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.F1], line_bottom_pen, streamGeoBottomLine);

            using (StreamGeometryContext ctx = streamGeoBackground.Open())
            {
                for (int j = 0; j < list_background_point.Count; ++j)
                {
                    if (j == 0)
                    {
                        // The background is one filled, closed figure.
                        ctx.BeginFigure(list_background_point[0], true, true);
                    }
                    else
                    {
                        ctx.LineTo(list_background_point[j], true, true);
                    }
                }
                ctx.Close();
            }

            // The gradient is vertical. The top colour is strongest at the top edge and fades to
            // transparent just above 1 − baseline_position, while the bottom colour fades in just
            // below that point and is strongest at the bottom edge. Offsets are fractions of the
            // filled shape's height; with baseline_position 0.3 the two inner stops fall at 0.699
            // and 0.701.
            var gradient = new LinearGradientBrush
            {
                StartPoint = new Point(0.5, 0),
                EndPoint = new Point(0.5, 1),
            };
            // Alpha 0x46 keeps the shading partly transparent. The same field is then set to zero
            // for the next stop, which works because each GradientStop keeps its own copy of the
            // struct.
            top_fill_color.A = 0x46;
            GradientStop stop_top = new GradientStop
            {
                Offset = 0,
                Color = top_fill_color,
            };
            gradient.GradientStops.Add(stop_top);

            top_fill_color.A = 0x00;
            GradientStop stop_top_end = new GradientStop
            {
                Offset = 1.0 - CandleParameter.baseline_position - 0.001,
                Color = top_fill_color,
            };
            gradient.GradientStops.Add(stop_top_end);

            bottom_fill_color.A = 0x00;
            GradientStop stop_bottom_start = new GradientStop
            {
                Offset = 1.0 - CandleParameter.baseline_position + 0.001,
                Color = bottom_fill_color,
            };
            gradient.GradientStops.Add(stop_bottom_start);

            bottom_fill_color.A = 0x46;
            GradientStop stop_bottom = new GradientStop
            {
                Offset = 1.0,
                Color = bottom_fill_color,
            };
            gradient.GradientStops.Add(stop_bottom);

            // With no pen, the background is filled but not outlined.
            g.DrawGeometry(gradient, null, streamGeoBackground);


            // Two points only when the first visible bar ran through the first-point branch and added
            // the starting point.
            if (baseline_point.Count == 2)
            {
                g.DrawLine(baseline_pen, baseline_point[0], baseline_point[1]);
            }
            // Lists are emptied after drawing as well as at the start of the next plot.
            list_top_point_list.Clear();
            list_bottom_point_list.Clear();
            list_top_point.Clear();
            list_bottom_point.Clear();
            baseline_point.Clear();
            list_background_point.Clear();
            list_all_point.Clear();

            g.Close();
        }

        public override DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        /// <summary>
        /// Converts one point to a pixel position, appends it to list_all_point and routes it into
        /// the above or below run. Because y grows downward, y &lt;= baseline_y means on or above
        /// the baseline.
        /// </summary>
        private void CalculatePointToList(DrawingContext dc, int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area, double baseline_y)
        {
            Point topleft = plot_area.TopLeft;
            double height = plot_area.Height;

            int realindex = CandleParameter.isMainCandle ? i : ((DiscreteAxis<DateTime>)CandleParameter.axis_x).value_to_index(point_data.date_time);
            if (realindex < 0)
            {
                return;
            }
            //X坐标
            double x = ChartHelpers.fix_delta_value((int)((realindex * (current_series_data.stickWidth + current_series_data.stickInterval) + current_series_data.leftDefaultMargin) + (current_series_data.stickWidth - 1) / 2.0 + topleft.X));
            double y;
            // SourcePrice picks the plotted price: high, low, open, the high/low midpoint, the
            // mean of high, low and close, or the four-price mean, with close used for any other
            // value.
            switch (SourcePrice)
            {
                case KLineSourcePrice.LEVEL_3_AVERAGE:
                    y = ChartHelpers.fix_delta_value((int)(height * (1.0 - ((ContinousAxis<double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.high, current_series_data.points[0].open, IsUsePercentage)) + topleft.Y));
                    break;
                case KLineSourcePrice.LEVEL_4_AVERAGE:
                    y = ChartHelpers.fix_delta_value((int)(height * (1.0 - ((ContinousAxis<double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.low, current_series_data.points[0].open, IsUsePercentage)) + topleft.Y));
                    break;
                case KLineSourcePrice.OPEN:
                    y = ChartHelpers.fix_delta_value((int)(height * (1.0 - ((ContinousAxis<double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.open, current_series_data.points[0].open, IsUsePercentage)) + topleft.Y));
                    break;
                case KLineSourcePrice.DOUBLE_PRE:
                    y = ChartHelpers.fix_delta_value((int)(height * (1.0 - ((ContinousAxis<double>)CandleParameter.axis_y).ConvertValueToRatio((point_data.high + point_data.low) / 2, current_series_data.points[0].open, IsUsePercentage)) + topleft.Y));
                    break;
                case KLineSourcePrice.TRIPLE_QUALITY:
                    // These cases average several prices.
                    y = ChartHelpers.fix_delta_value((int)(height * (1.0 - ((ContinousAxis<double>)CandleParameter.axis_y).ConvertValueToRatio((point_data.high + point_data.low + point_data.close) / 3, current_series_data.points[0].open, IsUsePercentage)) + topleft.Y));
                    break;
                case KLineSourcePrice.PRE_QUALITY:
                case KLineSourcePrice.LEVEL_4_SUMMARY:
                    y = ChartHelpers.fix_delta_value((int)(height * (1.0 - ((ContinousAxis<double>)CandleParameter.axis_y).ConvertValueToRatio((point_data.high + point_data.low + point_data.open + point_data.close) / 4, current_series_data.points[0].open, IsUsePercentage)) + topleft.Y));
                    break;
                default:
                    y = ChartHelpers.fix_delta_value((int)(height * (1.0 - ((ContinousAxis<double>)CandleParameter.axis_y).ConvertValueToRatio(point_data.close, current_series_data.points[0].open, IsUsePercentage)) + topleft.Y));
                    break;
            }

            list_all_point.Add(new Point(x, y));

            // The first point opens both the baseline segment and the background outline at the
            // baseline, and starts the run for its side; a point exactly on the baseline counts as
            // above.
            if (list_all_point.Count == 1)
            {
                baseline_point.Add(new Point(x, baseline_y));
                if (y <= baseline_y)
                {
                    list_top_point.Add(new Point(x, y));
                }
                else
                {
                    list_bottom_point.Add(new Point(x, y));
                }
                list_background_point.Add(new Point(x, baseline_y));
                if (y != baseline_y)
                {
                    list_background_point.Add(new Point(x, y));
                }
            }
            else
            {
                Point prev_point = list_all_point[list_all_point.Count - 2];
                if (y <= baseline_y)
                {
                    // The previous point is the one added to list_all_point just before this one.
                    if (prev_point.Y <= baseline_y)
                    {
                        list_top_point.Add(new Point(x, y));
                    }
                    else
                    {
                        // The previous point was below and this one is on or above, so the two
                        // rows differ and the interpolation cannot divide by zero. The below run
                        // ends at the crossing, and the new above run starts there and takes the
                        // current point too, unless that point lies on the baseline.
                        double corssPointX = GetCorssPointX(prev_point.X, prev_point.Y, x, y, baseline_y);

                        list_bottom_point.Add(new Point(corssPointX, baseline_y));
                        list_bottom_point_list.Add(list_bottom_point);
                        list_bottom_point = new List<Point>();

                        list_top_point = new List<Point>();
                        list_top_point.Add(new Point(corssPointX, baseline_y));
                        if (baseline_y != y)
                        {
                            list_top_point.Add(new Point(x, y));
                        }
                    }
                }
                else
                {
                    // Previous point strictly above and this one below: both runs switch at the
                    // crossing, mirroring the branch above.
                    if (prev_point.Y < baseline_y)
                    {
                        //上个点在上面，这个点在下面，那么交叉点一定不相等，就不需要判断是否不相等了
                        double corssPointX = GetCorssPointX(prev_point.X, prev_point.Y, x, y, baseline_y);

                        list_top_point.Add(new Point(corssPointX, baseline_y));
                        list_top_point_list.Add(list_top_point);
                        list_top_point = new List<Point>();
                        list_bottom_point = new List<Point>();
                        list_bottom_point.Add(new Point(corssPointX, baseline_y));
                        if (baseline_y != y)
                        {
                            list_bottom_point.Add(new Point(x, y));
                        }
                    }
                    else if (prev_point.Y == baseline_y)
                    {
                        // The previous point sat exactly on the baseline and went into the above
                        // run. That run is closed, and the below run continues from the previous
                        // point instead of from an interpolated crossing.
                        list_top_point_list.Add(list_top_point);
                        list_top_point = new List<Point>();
                        list_bottom_point.Add(prev_point);
                        list_bottom_point.Add(new Point(x, y));
                    }
                    else
                    {
                        list_bottom_point.Add(new Point(x, y));
                    }
                }
                // Every point after the first joins the background outline, but crossings do not,
                // since the outline's straight edges already pass through them.
                list_background_point.Add(new Point(x, y));
            }
        }

        /// <summary>
        /// Linear interpolation of the x where the segment from (x1, y1) to (x2, y2) meets
        /// baseline_y. Example: (10, 40) to (20, 60) with baseline 50 gives 20 − 10 × (−10) / (−20)
        /// = 15.
        /// </summary>
        private double GetCorssPointX(double x1, double y1, double x2, double y2, double baseline_y)
        {
            return x2 - (x2 - x1) * (baseline_y - y2) / (y1 - y2);
        }
    }
}
