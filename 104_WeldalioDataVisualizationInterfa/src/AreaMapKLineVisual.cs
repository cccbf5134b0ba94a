/*
 * Draws a line through one chosen price per point and a fading shaded area beneath it, down to the
 * plot's bottom edge. DoPlot walks the points that fit the plot width, skipping those with a NaN
 * close. For each remaining point, CalculatePointToList picks the price by SourcePrice and adds a
 * whole-pixel line point. DoPlot then strokes the line and builds a closed outline from the bottom
 * at the first x, along the line, to the bottom at the last x. It fills that outline with a
 * vertical gradient of the area colour.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 面积图
    /// </summary>
    public class AreaMapKLineVisual : CandleVisual
    {
        /// <summary>
        /// Pixel points of the line in drawing order, and the closed outline of the shaded area
        /// built from them; both are emptied before and after each plot.
        /// </summary>
        private List<Point> list_point = new List<Point>();
        private List<Point> list_background_point = new List<Point>();
        Pen linePen;
        /// <summary>
        /// A Color struct, so changing its alpha below only changes this copy, never the parameter
        /// it was read from.
        /// </summary>
        Color fillBrush;

        private StreamGeometry streamGeoLine = new StreamGeometry();
        private StreamGeometry streamGeoBackground = new StreamGeometry();
        public override void DoPlot()
        {
            // Pen and colour are read again on every plot, so parameter changes show on the next
            // call.
            linePen = CandleParameter.line_pen;
            fillBrush = CandleParameter.area_fill_color;
            DrawingContext dc = base.RenderOpen();
            list_point.Clear();
            list_background_point.Clear();

            if (CandleParameter.series_data == null || CandleParameter.series_data.is_empty)
            {
                dc.Close();
                return;            
            }

            CandleLineDataSet series_data = CandleParameter.series_data;

            var eachWidith = (int)(CandleParameter.plot_area.Width / (series_data.stickInterval + series_data.stickWidth));
            int i = 0;
            foreach (CandlePoint point_data in series_data.points)
            {
                // A NaN close still advances i, so the point keeps its slot and its neighbours are
                // joined straight across the gap.
                if(double.IsNaN(point_data.close))
                {
                    i++;
                    continue;
                }

                // The break test comes after the NaN skip, so it also stops once NaN skips have
                // carried i past the capacity index.
                if (i >= eachWidith)
                    break;

                CalculatePointToList(dc, i, point_data, series_data, CandleParameter.plot_area);
                i++;
            }

            streamGeoLine.Clear();
            streamGeoBackground.Clear();
            // With no drawable point there is neither line nor area; the context is closed empty.
            if (list_point.Count == 0)
            {
                dc.Close();
                return;
            }
            // The area outline starts at the plot's bottom edge, directly below the first line
            // point.
            list_background_point.Add(new Point(list_point[0].X, CandleParameter.plot_area.Height + CandleParameter.plot_area.TopLeft.Y));
            using (StreamGeometryContext sgc = streamGeoLine.Open())
            {
                for (int j = 0; j < list_point.Count; j++)
                {
                    // Area points sit one pixel below the line, so the fill edge runs just under
                    // the stroke.
                    list_background_point.Add(new Point(list_point[j].X, list_point[j].Y +1));
                    if (j == 0)
                        sgc.BeginFigure(list_point[0], false, false);
                    else
                        sgc.LineTo(list_point[j], true, false);
                }
                sgc.Close();
            }
            list_background_point.Add(new Point(list_point[list_point.Count-1].X, CandleParameter.plot_area.Height + CandleParameter.plot_area.TopLeft.Y));
            // The line figure is unfilled, so only the pen shows.
            dc.DrawGeometry(Theme.Brushes[BrushKeys.F2], linePen, streamGeoLine);

            using (StreamGeometryContext sgc = streamGeoBackground.Open())
            {
                for (int j = 0; j < list_background_point.Count; j++)
                {
                    // One filled, closed figure. Closing it joins the last bottom point back to
                    // the first, which completes the bottom edge.
                    if (j == 0)
                        sgc.BeginFigure(list_background_point[0], true, true);

                       
                    else
                        sgc.LineTo(list_background_point[j], true, false);

                }
                sgc.Close();
            }

            // A start of (0.5, 0) and an end of (0.5, 1) make the gradient run from the top to the
            // bottom of the area's bounds.
            LinearGradientBrush fillGradient = new LinearGradientBrush();
            fillGradient.StartPoint = new Point(0.5, 0);
            fillGradient.EndPoint = new Point(0.5, 1);

            // The top stop gets alpha 70 of 255 and the bottom stop alpha 0, so the area fades out
            // downward. Each stop receives the struct's value at the moment it is assigned, so the
            // later alpha change leaves the top stop untouched.
            fillBrush.A = 70;
            GradientStop topStop = new GradientStop();
            topStop.Offset = 0;
            topStop.Color = fillBrush;
            fillGradient.GradientStops.Add(topStop);
            fillBrush.A = 0;
            GradientStop bottomStop = new GradientStop();
            bottomStop.Offset = 1;
            bottomStop.Color = fillBrush;
            fillGradient.GradientStops.Add(bottomStop);

            // No pen is given, so the area has no outline of its own.
            dc.DrawGeometry(fillGradient, null, streamGeoBackground);
            list_point.Clear();
            list_background_point.Clear();

            dc.Close();
        }



        public override DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        /// <summary>
        /// Maps one point to a whole-pixel position at its bar's centre x and adds it to
        /// list_point; nothing is drawn into dc here. A negative x index drops the point.
        /// </summary>
        private void CalculatePointToList(DrawingContext dc,
           int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area)
        {
            Point plot_area_top_left = plot_area.TopLeft;
            double plot_area_width = plot_area.Width;
            double plot_area_height = plot_area.Height;

            int longitudinal_index = CandleParameter.isMainCandle ? i :
                CandleParameter.axis_x.value_to_index(point_data.date_time);
            if (longitudinal_index < 0)
                return;

            double stick_width = current_series_data.stickWidth;
            double stick_x = longitudinal_index * (stick_width + current_series_data.stickInterval)
                + current_series_data.leftDefaultMargin;
            double stick_center_x = stick_x + ((stick_width - 1) / 2);

            double y;
            // Chooses the price that y follows: high, low, open, (high+low)/2, (high+low+close)/3,
            // the four-price average (also used for AverageClosePrice), or the close by default.
            // Each y is truncated to int before fix_delta_value. Example: open 10, high 12, low 8
            // and close 11 give a four-price average of 10.25.
            switch (SourcePrice)
            {
                case KLineSourcePrice.HighestPrice:
                    y = ChartHelpers.fix_delta_value((int)
                        (plot_area_height * (1 - (CandleParameter.axis_y.ConvertValueToRatio(
                        point_data.high, current_series_data.points[0].open)))
                        + plot_area_top_left.Y));
                    break;
                case KLineSourcePrice.LowestPrice:
                    y = ChartHelpers.fix_delta_value((int)
                        (plot_area_height * (1 - (CandleParameter.axis_y.ConvertValueToRatio(
                        point_data.low, current_series_data.points[0].open)))
                        + plot_area_top_left.Y));
                    break;
                case KLineSourcePrice.OpenPrice:
                    y = ChartHelpers.fix_delta_value((int)
                        (plot_area_height * (1 - (CandleParameter.axis_y.ConvertValueToRatio(
                        point_data.open, current_series_data.points[0].open)))
                        + plot_area_top_left.Y));
                    break;
                case KLineSourcePrice.HeghestLowsetBy2:
                    y = ChartHelpers.fix_delta_value((int)
                        (plot_area_height * (1 - (CandleParameter.axis_y.ConvertValueToRatio(
                        ((point_data.high + point_data.low) / 2), current_series_data.points[0].open)))
                        + plot_area_top_left.Y));
                    break;
                case KLineSourcePrice.HeghestLowsetCloseBy3:
                    y = ChartHelpers.fix_delta_value((int)
                        (plot_area_height * (1 - (CandleParameter.axis_y.ConvertValueToRatio(
                        (point_data.high + point_data.low + point_data.close) / 3, current_series_data.points[0].open)))
                        + plot_area_top_left.Y));
                    break;
                case KLineSourcePrice.AverageClosePrice:
                case KLineSourcePrice.HeghestLowsetCloseOpenBy4:
                    y = ChartHelpers.fix_delta_value((int)
                        (plot_area_height * (1 - (CandleParameter.axis_y.ConvertValueToRatio(
                           (point_data.high + point_data.low + point_data.open + point_data.close) / 4, current_series_data.points[0].open)))
                        + plot_area_top_left.Y));
                    break;
                case KLineSourcePrice.ClosePrice:
                default:
                    y = ChartHelpers.fix_delta_value((int)
                        (plot_area_height * (1 - (CandleParameter.axis_y.ConvertValueToRatio(
                        point_data.close, current_series_data.points[0].open)))
                        + plot_area_top_left.Y));
                    break;
            }

            // x is the bar centre plus the plot's left offset, truncated to int. Example: centre
            // 38.5 with offset 40 gives 78 before fix_delta_value.
            list_point.Add(new Point(
                ChartHelpers.fix_delta_value((int)(stick_center_x + plot_area_top_left.X)), y));

        }
    }
}
