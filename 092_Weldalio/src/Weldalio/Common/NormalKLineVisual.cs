/*
 * Draws a candlestick series in which each candle has a wick from high to low and, unless the
 * candle is one pixel wide or less, a body rectangle between open and close. DoPlot walks the
 * points up to the number of slots that fit across the plot area. CalculatePointToList sorts each
 * candle's wick and body into rise or fall lists kept as fields, and DoPlot then draws each list
 * with its own pen and brush. The lists are emptied at the start of every plot, so they reflect
 * only the latest call. Rising bodies are filled with a theme brush and falling bodies with the
 * series' fall brush.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using GalvoLin.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Interface;
using Weldalio.UI;

namespace Weldalio.Common
{
    public class NormalKLineVisual : CandleVisual
    {
        private List<LinePoint> list_rise_line = new List<LinePoint>();
        private List<LinePoint> list_rise_rectangle = new List<LinePoint>();
        private List<LinePoint> list_fall_line = new List<LinePoint>();
        private List<LinePoint> list_fall_rectangle = new List<LinePoint>();

        private StreamGeometry streamGeoRedLine = new StreamGeometry();
        private StreamGeometry streamGeoGreenLine = new StreamGeometry();

        public override void DoPlot()
        {
            // RenderOpen replaces the earlier drawing, and the clip hides anything that lies
            // outside the plot area.
            DrawingContext dc = RenderOpen();
            dc.PushClip(new RectangleGeometry(CandleParameter.plot_area));

            this.list_rise_line.Clear();
            this.list_rise_rectangle.Clear();
            this.list_fall_line.Clear();
            this.list_fall_rectangle.Clear();
            // Closing the context without drawing leaves the visual blank for a missing or empty
            // series.
            if (CandleParameter.series_data == null || CandleParameter.series_data.is_empty)
            {
                dc.Close();
                return;
            }

            CandleLineDataSet current_series_data = CandleParameter.series_data;
            // For example, plot width 300, interval 1 and stick width 5 give 50 slots, so points 0
            // to 49 are drawn. A plot narrower than one slot gives 0, and the loop stops before
            // the first point.
            int maxPointNum = (int)(CandleParameter.plot_area.Width / (current_series_data.stickInterval + current_series_data.stickWidth));
            int i = 0;
            foreach (CandlePoint current_series_data_point in current_series_data.points)
            {
                if (i == maxPointNum)
                    break;
                CalculatePointToList(i, current_series_data_point, current_series_data, CandleParameter.plot_area);
                i++;
            }

            streamGeoRedLine.Clear();
            streamGeoGreenLine.Clear();
            // With IsUseDrawLine, each wick is drawn as its own line. Otherwise all wicks of one
            // colour are gathered into a single geometry and drawn in one call.
            if (this.IsUseDrawLine)
            {
                foreach (LinePoint item in this.list_rise_line)
                {
                    dc.DrawLine(CandleParameter.line_rise_pen, item.Start, item.End);
                }
                foreach (LinePoint item in this.list_fall_line)
                {
                    dc.DrawLine(CandleParameter.line_fall_pen, item.Start, item.End);
                }
            }
            else
            {
                using (StreamGeometryContext sgc = streamGeoRedLine.Open())
                {
                    foreach (LinePoint item in this.list_rise_line)
                    {
                        // Each wick starts a separate open, unfilled figure, so neighbouring wicks
                        // are not joined.
                        sgc.BeginFigure(item.Start, false, false);
                        sgc.LineTo(item.End, true, false);
                    }
                    sgc.Close();
                }

                dc.DrawGeometry(Theme.Brushes[BrushKeys.F1], CandleParameter.line_rise_pen, streamGeoRedLine);

                using (StreamGeometryContext sgc = streamGeoGreenLine.Open())
                {
                    foreach (LinePoint item in this.list_fall_line)
                    {
                        sgc.BeginFigure(item.Start, false, false);
                        sgc.LineTo(item.End, true, false);
                    }
                    sgc.Close();
                }

                dc.DrawGeometry(CandleParameter.body_fall_brush, CandleParameter.line_fall_pen, streamGeoGreenLine);
            }
            // Bodies are skipped at width 1 or less. CalculatePointToList builds no body at
            // exactly 1, and bodies built for smaller widths are left undrawn.
            if (current_series_data.stickWidth <= 1)
            {
                dc.Close();
                return;
            }
            foreach (LinePoint item in this.list_rise_rectangle)
            {
                Point tpl = item.Start;
                Point brm = item.End;
                dc.DrawRectangle(Theme.Brushes[BrushKeys.F1], CandleParameter.border_rise_pen, new Rect(tpl, brm));
            }
            foreach (LinePoint item in this.list_fall_rectangle)
            {
                Point tpl = item.Start;
                Point brm = item.End;
                dc.DrawRectangle(CandleParameter.body_fall_brush, CandleParameter.border_fall_pen, new Rect(tpl, brm));
            }
            dc.Close();
        }

        public override DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        /// <summary>
        /// Puts one candle's wick into the rise or fall line list and, unless the stick width is 1,
        /// its body into the matching rectangle list. A candle that maps to a negative slot adds
        /// nothing.
        /// </summary>
        private void CalculatePointToList(int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area)
        {
            Point position = plot_area.TopLeft;

            double height = plot_area.Height;
            bool is_rise = point_data.close > point_data.open;


            // A candle whose close equals its open takes its colour from the gap: it counts as
            // rising when the previous point closed below its open. For example, a previous close
            // of 10 with open and close of 11 is a rise. The first point compares against
            // pre_close instead.
            if (point_data.close == point_data.open && i > 0)
            {
                is_rise = current_series_data.points[i - 1].close < point_data.open;
            }

            else if (point_data.close == point_data.open && i == 0)
            {
                is_rise = point_data.close > current_series_data.pre_close;
            }

            // The main candle uses the running slot number, while other series place themselves
            // through the x axis lookup of their time.
            int index_x = CandleParameter.isMainCandle ? i : CandleParameter.axis_x.value_to_index(point_data.date_time);

            if (index_x < 0)
                return;

            double stick_width = current_series_data.stickWidth;
            // For example, index 3, stick width 5, interval 1 and margin 2 give a left edge of 3 *
            // 6 + 2 = 20 and a centre of 20 + 2 = 22.
            double left = index_x * (stick_width + current_series_data.stickInterval)
                + current_series_data.leftDefaultMargin;

            double center = left + ((stick_width - 1) / 2.0);

            // Screen y is height * (1 - ratio), so higher prices sit nearer the top. The first
            // point's open is the reference for every ratio.
            double top = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.high, current_series_data.points[0].open, this.IsUsePercentage)); ;
            double centerBottom = center;
            double bottom = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.low, current_series_data.points[0].open, this.IsUsePercentage));

            Point p1 = new Point(center + position.X, top + position.Y);
            Point p2 = new Point(centerBottom + position.X, bottom + position.Y);

            // Both wick ends share the centre x, and the helper's returned pair is what gets
            // stored and drawn.
            Point[] points = ChartHelpers.FixStraightLinePoints(p1, p2, 1);
            Point pp1 = points[0];
            Point pp2 = points[1];

            if (is_rise)
            {
                this.list_rise_line.Add(new LinePoint() { Start = pp1, End = pp2 });
            }
            else
            {
                this.list_fall_line.Add(new LinePoint() { Start = pp1, End = pp2 });
            }
            double bodytop = double.NaN;
            double bodybottom = double.NaN;
            if (stick_width != 1)
            {
                if (stick_width != 1)
                {
                    double bodyheight = double.NaN;
                    // The body always runs from the smaller y to the larger: close to open for a
                    // rising candle and open to close for a falling one, so bodyheight is not
                    // negative when higher prices map higher.
                    if (is_rise)
                    {
                        bodytop = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, this.IsUsePercentage));
                        bodybottom = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.open, current_series_data.points[0].open, this.IsUsePercentage));
                        bodyheight = bodybottom - bodytop;
                    }
                    else
                    {
                        bodytop = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.open, current_series_data.points[0].open, this.IsUsePercentage));
                        bodybottom = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open, this.IsUsePercentage));
                        bodyheight = bodybottom - bodytop;
                    }
                    Point tpl = new Point(left + position.X, bodytop + position.Y);
                    // The corners are the slot's left edge and that edge plus the stick width, so
                    // the body spans the full candle width. Each coordinate goes through a
                    // rounding helper before it is stored.
                    Point brm = new Point(left + position.X + stick_width, bodytop + bodyheight + position.Y);

                    tpl.X = ChartHelpers.fix_delta_value(tpl.X);
                    tpl.Y = ChartHelpers.fix_delta_value(tpl.Y);
                    brm.X = ChartHelpers.fix_delta_x_value(brm.X);
                    brm.Y = ChartHelpers.fix_delta_value(brm.Y);
                    if (is_rise)
                    {
                        this.list_rise_rectangle.Add(new LinePoint() { Start = tpl, End = brm });
                    }
                    else
                    {
                        this.list_fall_rectangle.Add(new LinePoint() { Start = tpl, End = brm });
                    }
                }
            }
            else if (IsOverTurn)
            {
                if (double.IsNaN(bodytop))
                    bodytop = top;
                if (double.IsNaN(bodybottom))
                    bodybottom = bottom;
            }
        }
    }
}
