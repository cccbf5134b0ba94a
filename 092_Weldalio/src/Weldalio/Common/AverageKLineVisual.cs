/*
 * Draws a candle-style bar chart in which each bar's body runs between the bar's rounded
 * four-price mean and the open/close midpoint of the bar before it, coloured rise or fall by
 * comparing the two. DoPlot clears the four point lists and feeds each visible CandlePoint to
 * CalculatePointToList. That method appends a wick line and, when the stick is wider than one, a
 * body rectangle to the rise or fall lists, which DoPlot then draws. All data, axes, pens and
 * brushes come from the inherited CandleParameter, so it must be filled before DoPlot is called.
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

    public class AverageKLineVisual : CandleVisual
    {
        //红柱
        private List<LinePoint> list_rise_line;
        /// <summary>
        /// Each body entry holds the rectangle's top-left corner in Start and its bottom-right
        /// corner in End, both already offset by the plot area's top-left.
        /// </summary>
        private List<LinePoint> list_rise_rectangle;
        //绿柱
        private List<LinePoint> list_fall_line;
        private List<LinePoint> list_fall_rectangle;
        //Geometry
        private StreamGeometry streamGeoRedLine;
        /// <summary>
        /// Reused across plots; DoPlot clears both before refilling them, and they are only filled
        /// when IsUseDrawLine is false.
        /// </summary>
        private StreamGeometry streamGeoGreenLine;

        public AverageKLineVisual()
        {
            this.list_rise_line = new List<LinePoint>();
            this.list_rise_rectangle = new List<LinePoint>();
            this.list_fall_line = new List<LinePoint>();
            this.list_fall_rectangle = new List<LinePoint>();
            this.streamGeoRedLine = new StreamGeometry();
            this.streamGeoGreenLine = new StreamGeometry();
        }
        /// <summary>
        /// Returns the instance itself, since the class already is a DrawingVisual.
        /// </summary>
        public override DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public override void DoPlot()
        {
            // RenderOpen replaces whatever was drawn before, so every exit path below must Close
            // the context for the new content to show; the clip hides wicks and bodies that fall
            // outside the plot area.
            DrawingContext g = RenderOpen();
            g.PushClip(new RectangleGeometry(CandleParameter.plot_area));

            list_rise_line.Clear();
            list_rise_rectangle.Clear();

            list_fall_line.Clear();
            list_fall_rectangle.Clear();

            // With no data the visual is left empty rather than keeping the previous drawing.
            if (CandleParameter.series_data == null || CandleParameter.series_data.is_empty)
            {
                g.Close();
                return;
            }

            CandleLineDataSet series_data = CandleParameter.series_data;
            // Number of bar slots that fit in the plot width, truncated: a 600-wide area with
            // stickWidth 4 and stickInterval 2 fits 100 bars. Only that many points, starting from
            // the first, are processed, and a result of zero draws nothing.
            int total_stick = (int)(CandleParameter.plot_area.Width / (series_data.stickInterval + series_data.stickWidth));

            int i = 0;
            foreach (CandlePoint point_data in series_data.points)
            {
                if (i == total_stick)
                {
                    break;
                }
                CalculatePointToList(i, point_data, series_data, CandleParameter.plot_area);

                ++i;
            }

            streamGeoRedLine.Clear();
            streamGeoGreenLine.Clear();

            // Both modes stroke the same wick segments with the same pens; one issues a DrawLine
            // per wick, the other batches all wicks of one colour into a single geometry and draw
            // call.
            if (IsUseDrawLine)
            {
                foreach (LinePoint lp in list_rise_line)
                {
                    g.DrawLine(CandleParameter.line_rise_pen, lp.Start, lp.End);
                }
                foreach (LinePoint lp in list_fall_line)
                {
                    g.DrawLine(CandleParameter.line_fall_pen, lp.Start, lp.End);
                }
            }
            else
            {
                //Red pen PathGeometry
                using (StreamGeometryContext ctx = streamGeoRedLine.Open())
                {
                    foreach (LinePoint lp in list_rise_line)
                    {
                        // Each wick is its own unfilled, open figure, so no line joins one wick to
                        // the next.
                        ctx.BeginFigure(lp.Start, false, false);
                        ctx.LineTo(lp.End, true, false);
                    }
                    ctx.Close();
                }
                g.DrawGeometry(Weldalio.UI.Theme.Brushes[Weldalio.UI.BrushKeys.F1], CandleParameter.line_rise_pen, streamGeoRedLine);

                //Green brush PathGeometry
                using (StreamGeometryContext ctx = streamGeoGreenLine.Open())
                {
                    foreach (LinePoint lp in list_fall_line)
                    {
                        ctx.BeginFigure(lp.Start, false, false);
                        ctx.LineTo(lp.End, true, false);
                    }
                    ctx.Close();
                }
                g.DrawGeometry(CandleParameter.body_fall_brush, CandleParameter.line_fall_pen, streamGeoGreenLine);
            }

            //If stick width is one, we don't need to draw rectangle
            if (series_data.stickWidth == 1.0)
            {
                g.Close();
                return;
            }

            // Rect accepts the two corners in either order and normalizes them.
            foreach (LinePoint lp in list_rise_rectangle)
            {
                Point topLeft = lp.Start;
                Point bottomRight = lp.End;

                g.DrawRectangle(CandleParameter.body_rise_brush, CandleParameter.border_rise_pen, new Rect(topLeft, bottomRight));
            }

            foreach (LinePoint lp in list_fall_rectangle)
            {
                Point topLeft = lp.Start;
                Point bottomRight = lp.End;
                g.DrawRectangle(CandleParameter.body_fall_brush, CandleParameter.border_fall_pen, new Rect(topLeft, bottomRight));
            }

            g.Close();
        }

        /// <summary>
        /// Classifies one bar as rise or fall, converts its prices to pixel rows, and appends a
        /// wick and, for sticks wider than one, a body to the matching lists. i is the bar's
        /// position in series_data.points, which is also read at i - 1 and at 0.
        /// </summary>
        private void CalculatePointToList(int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area)
        {
            Point topleft = plot_area.TopLeft;
            double height = plot_area.Height;
            double delta_open_y;
            // The bar's value is the plain mean of open, close, high and low, rounded to
            // MinMaxDecimal digits so the equality tests below compare rounded prices.
            double avgP = (point_data.open + point_data.close + point_data.high + point_data.low) / 4;
            avgP = Math.Round(avgP, (int)CandleParameter.MinMaxDecimal);                //开始精确

            // The reference price is the open/close midpoint of the previous bar, or of this bar
            // when it is the first. Example: previous open 10 and close 12 give 11, so a current
            // mean of 11.5 makes the bar rise.
            if (i == 0)
            {
                var pre = (point_data.open + point_data.close) / 2.0;
                delta_open_y = pre;

            }
            else
            {
                var pre = (current_series_data.points[i - 1].open + current_series_data.points[i - 1].close) / 2.0;
                delta_open_y = pre;

            }
            delta_open_y = Math.Round(delta_open_y, (int)CandleParameter.MinMaxDecimal);  //上个点精确完毕
            //比较价格看是红柱绿柱
            // true:红柱 false:绿柱
            bool body_is_red = avgP > delta_open_y;
            //如果该分钟结束均价与上分钟一致
            if (avgP == delta_open_y && i > 0)
            {
                // A tie is broken by the previous bar's own four-price mean, and the bar counts as
                // rise when that mean is below the reference. For example, previous open 10, close
                // 12, high 12 and low 8 give 10.5, which is below 11, so the bar is red.
                var fantasticP = (current_series_data.points[i - 1].open + current_series_data.points[i - 1].close + current_series_data.points[i - 1].high + current_series_data.points[i - 1].low) / 4.0;
                fantasticP = Math.Round(fantasticP, (int)CandleParameter.MinMaxDecimal);
                body_is_red = fantasticP < delta_open_y;
            }
            else if (point_data.close == point_data.open && i == 0)
            {
                // For a first bar whose open equals its close, the colour comes only from
                // comparing close with pre_close, replacing the mean comparison.
                body_is_red = point_data.close > current_series_data.pre_close;
            }

            // Main charts place bars by their list position, while other charts look up the bar's
            // time on the discrete x axis. A negative index drops the bar without adding a wick or
            // a body.
            var realindex = CandleParameter.isMainCandle ? i : ((DiscreteAxis<DateTime>)CandleParameter.axis_x).value_to_index(point_data.date_time);

            if (realindex < 0)
            {
                return;
            }

            double high;//最高
            double low;//最低
            // The wick is stretched so it always reaches both body ends: a rise bar's wick covers
            // at least the reference up to the mean, and a fall bar's covers the mean up to the
            // reference.
            if (body_is_red)
            {
                if (point_data.high < avgP)
                    high = avgP;
                else
                    high = point_data.high;

                if (point_data.low > delta_open_y)
                    low = delta_open_y;
                else
                    low = point_data.low;
            }
            else
            {
                if (point_data.high < delta_open_y)
                    high = delta_open_y;
                else
                    high = point_data.high;

                if (point_data.low > avgP)
                    low = avgP;
                else
                    low = point_data.low;
            }

            double stickWidth = current_series_data.stickWidth;
            //X坐标
            double x = realindex * (stickWidth + current_series_data.stickInterval) + current_series_data.leftDefaultMargin;    //xcoord of current point
            // This is the stick's centre column. With stickWidth 5, stickInterval 2, margin 0 and
            // index 3, x is 21 and the wick sits at 23.
            double newx = x + (stickWidth - 1) / 2.0;
            // Prices become pixel rows by flipping the axis ratio, because screen y grows
            // downward. The ratio is taken relative to the first bar's open/close midpoint, which
            // is the base used when IsUsePercentage is set.
            double newy = height * (1.0 - ((ContinousAxis<double>)CandleParameter.axis_y).ConvertValueToRatio(high, (current_series_data.points[0].open + current_series_data.points[0].close) / 2.0, IsUsePercentage));
            double new2x = newx;
            double new2y = height * (1.0 - ((ContinousAxis<double>)CandleParameter.axis_y).ConvertValueToRatio(low, (current_series_data.points[0].open + current_series_data.points[0].close) / 2.0, IsUsePercentage));
            //上影线应该从this_starty到y
            Point sp = new Point(newx + topleft.X, newy + topleft.Y);
            Point ep = new Point(new2x + topleft.X, new2y + topleft.Y);
            //补充修正上下影线，如果没有上下影线，则使用本身值即可。
            Point[] points = ChartHelpers.FixStraightLinePoints(sp, ep, 1);
            Point sp1 = points[0];
            Point sp2 = points[1];
            if (body_is_red)
                list_rise_line.Add(new LinePoint { Start = sp1, End = sp2 });
            else
                list_fall_line.Add(new LinePoint { Start = sp1, End = sp2 });

            double BodyEndPointY = double.NaN;
            double BodyEndPointYNor = double.NaN;

            if (stickWidth != 1)//if stick width =1 then we don't need to compute the rectangle
            {
                double BodyHeight = double.NaN;
                if (body_is_red)
                {
                    // For a rise bar the mean is the higher price, so its row is the top edge and
                    // BodyHeight is the positive distance down to the reference row. The fall
                    // branch swaps the two prices.
                    BodyEndPointY = height * (1.0 - ((ContinousAxis<double>)CandleParameter.axis_y).ConvertValueToRatio(avgP, (current_series_data.points[0].open + current_series_data.points[0].close) / 2.0, IsUsePercentage));
                    BodyEndPointYNor = height * (1.0 - ((ContinousAxis<double>)CandleParameter.axis_y).ConvertValueToRatio(delta_open_y, (current_series_data.points[0].open + current_series_data.points[0].close) / 2.0, IsUsePercentage));
                    BodyHeight = BodyEndPointYNor - BodyEndPointY;
                }
                else
                {
                    BodyEndPointY = height * (1.0 - ((ContinousAxis<double>)CandleParameter.axis_y).ConvertValueToRatio(delta_open_y, (current_series_data.points[0].open + current_series_data.points[0].close) / 2.0, IsUsePercentage));
                    BodyEndPointYNor = height * (1.0 - ((ContinousAxis<double>)CandleParameter.axis_y).ConvertValueToRatio(avgP, (current_series_data.points[0].open + current_series_data.points[0].close) / 2.0, IsUsePercentage));
                    BodyHeight = BodyEndPointYNor - BodyEndPointY;
                }
                Point fix_sp = new Point(x + topleft.X, BodyEndPointY + topleft.Y);
                Point fix_ep = new Point(x + topleft.X + stickWidth, BodyEndPointY + BodyHeight + topleft.Y);

                fix_sp.X = ChartHelpers.fix_delta_value(fix_sp.X);
                fix_sp.Y = ChartHelpers.fix_delta_value(fix_sp.Y);
                fix_ep.X = ChartHelpers.fix_delta_x_value(fix_ep.X);
                fix_ep.Y = ChartHelpers.fix_delta_value(fix_ep.Y);
                if (body_is_red)
                    list_rise_rectangle.Add(new LinePoint { Start = fix_sp, End = fix_ep });
                else
                    list_fall_rectangle.Add(new LinePoint { Start = fix_sp, End = fix_ep });
            }
            else
            {
                if (IsOverTurn)
                {
                    if (double.IsNaN(BodyEndPointY))
                    {
                        BodyEndPointY = newy;
                    }
                    if (double.IsNaN(BodyEndPointYNor))
                    {
                        BodyEndPointYNor = new2y;
                    }
                }

            }
        }
    }
}
