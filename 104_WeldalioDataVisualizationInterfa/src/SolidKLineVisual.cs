/*
 * Draws candlesticks: for each data point up to the number of stick slots that fit the plot width,
 * CalculatePointToList decides rise or fall, works out the wick from high to low and the body from
 * open to close, and files them into rise or fall lists, while also writing the highest and lowest
 * price labels. DoPlot then turns each list into one StreamGeometry and draws four batches in
 * order: rise wicks, rise bodies, fall wicks, fall bodies. The lists and label flags are fields
 * reset at the start of each pass, so list contents belong to one DoPlot call. When stickWidth is
 * exactly 1, wicks are drawn at once as single lines and no bodies are kept.
 */
using Weldalio.DataVisualization.Interface;
using Weldalio.Api.Quotes;
using Weldalio.UI;
using Weldalio.Util;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// K线图
    /// </summary>
    public class SolidKLineVisual : CandleVisual
    {
        /// <summary>
        /// Start/End pairs collected per pass: wicks as their two ends, bodies as opposite
        /// rectangle corners.
        /// </summary>
        private List<PointGroup> list_rise_line = new List<PointGroup>();
        private List<PointGroup> list_rise_rectangle = new List<PointGroup>();
        private List<PointGroup> list_fall_line = new List<PointGroup>();
        private List<PointGroup> list_fall_rectangle = new List<PointGroup>();

        /// <summary>
        /// Reused geometry fields, cleared and refilled on each pass.
        /// </summary>
        private StreamGeometry streamGeoRedLine = new StreamGeometry();
        private StreamGeometry streamGeoRedRectangle = new StreamGeometry();
        private StreamGeometry streamGeoGreenLine = new StreamGeometry();
        private StreamGeometry streamGeoGreenRectangle = new StreamGeometry();

        /// <summary>
        /// Let only the first point matching each extreme get a label within one pass.
        /// </summary>
        private bool is_has_draw_highest;
        private bool is_has_draw_lowest;

        public override void DoPlot()
        {
            var dc = RenderOpen();
            list_rise_line.Clear();
            list_rise_rectangle.Clear();
            list_fall_line.Clear();
            list_fall_rectangle.Clear();

            //清图不做处理
            if (CandleParameter.series_data == null || CandleParameter.series_data.is_empty)
            {
                // Opening and closing with nothing drawn clears what the visual showed before.
                dc.Close();
                return;
            }
            is_has_draw_highest = false;
            is_has_draw_lowest = false;

            var series_data = CandleParameter.series_data;
            // Stick slots across the width: 600 wide with stickWidth 7 and stickInterval 2 gives
            // (int)(600 / 9) = 66, so at most 66 points are processed.
            var current_points_count = (int)(CandleParameter.plot_area.Width / (series_data.stickInterval + series_data.stickWidth));
            var highest = series_data.highest;
            var lowest = series_data.lowest;
            var count = 0;

            foreach (var p in series_data.points)
            {
                if (count == current_points_count)
                    break;
                // count is the point's position in the series, which CalculatePointToList also
                // uses to find the previous point.
                CalculatePointToList(dc, count, p, series_data, CandleParameter.plot_area, highest, lowest);
                ++count;
            }
            streamGeoRedLine.Clear();
            streamGeoRedRectangle.Clear();
            streamGeoGreenLine.Clear();
            streamGeoGreenRectangle.Clear();
            // At stickWidth 1 or less the collected batches are not drawn; what remains is what
            // CalculatePointToList drew directly: wicks when the width is exactly 1, and the
            // extreme labels.
            if (series_data.stickWidth <= 1)
            {
                dc.Close();
                return;
            }

            using (StreamGeometryContext stream = streamGeoRedLine.Open())
            {
                foreach (var group in list_rise_line)
                {
                    // Each wick is its own unfilled figure, so the brush passed with it paints
                    // nothing.
                    stream.BeginFigure(group.Start, false, false);
                    stream.LineTo(group.End, true, false);
                }
                stream.Close();
            }
            dc.DrawGeometry(Theme.Brushes[BrushKeys.F2], CandleParameter.line_rise_pen, streamGeoRedLine);

            using (StreamGeometryContext stream = streamGeoRedRectangle.Open())
            {
                foreach (var group in list_rise_rectangle)
                {
                    var p1 = group.Start;
                    var p3 = group.End;
                    // Four sides from corner Start to opposite corner End, closed and filled.
                    stream.BeginFigure(new Point(p1.X, p1.Y), true, true);
                    stream.LineTo(new Point(p3.X, p1.Y), true, false);
                    stream.LineTo(new Point(p3.X, p3.Y), true, false);
                    stream.LineTo(new Point(p1.X, p3.Y), true, false);
                    stream.LineTo(new Point(p1.X, p1.Y), true, false);
                }
                stream.Close();
            }
            dc.DrawGeometry(CandleParameter.body_rise_brush, CandleParameter.border_rise_pen, streamGeoRedRectangle);

            using (StreamGeometryContext stream = streamGeoGreenLine.Open())
            {
                foreach (var group in list_fall_line)
                {
                    stream.BeginFigure(group.Start, false, false);
                    stream.LineTo(group.End, true, false);
                }
                stream.Close();
            }
            dc.DrawGeometry(CandleParameter.body_fall_brush, CandleParameter.line_fall_pen, streamGeoGreenLine);
            using (StreamGeometryContext stream = streamGeoGreenRectangle.Open())
            {
                foreach (var group in list_fall_rectangle)
                {
                    var p1 = group.Start;
                    var p3 = group.End;
                    stream.BeginFigure(new Point(p1.X, p1.Y), true, true);
                    stream.LineTo(new Point(p3.X, p1.Y), true, false);
                    stream.LineTo(new Point(p3.X, p3.Y), true, false);
                    stream.LineTo(new Point(p1.X, p3.Y), true, false);
                    stream.LineTo(new Point(p1.X, p1.Y), true, false);
                }
                stream.Close();
            }
            // Fall bodies are drawn last, on top of all earlier batches.
            dc.DrawGeometry(CandleParameter.body_fall_brush, CandleParameter.border_fall_pen, streamGeoGreenRectangle);


            dc.Close();
        }
        public override DrawingVisual AsDrawingVisual()
        {
            return this;
        }
        private void CalculatePointToList(DrawingContext dc, int i, CandlePoint point_data, CandleLineDataSet current_series_data, Rect plot_area,
            double highest, double lowest)
        {
            var topleft = plot_area.TopLeft;
            var width = plot_area.Width;
            var height = plot_area.Height;

            // Equal open and close falls back to a comparison: with the previous point's close for
            // later points, or with pre_close for the first; open = close = 10 after a close of
            // 9.5 counts as rise.
            bool isRise = (point_data.close > point_data.open);
            if (point_data.close == point_data.open && i > 0)
                isRise = current_series_data.points[i - 1].close < point_data.open;
            else if (point_data.close == point_data.open && i == 0)
                isRise = point_data.close > current_series_data.pre_close;

            Pen pen = isRise ? CandleParameter.rise_pen : CandleParameter.fall_pen;
            //x：柱子的左侧起始点
            int x_index = CandleParameter.isMainCandle ? i : CandleParameter.axis_x.value_to_index(point_data.date_time);
            if (x_index < 0)
                return;
            var percent = current_series_data.stickWidth;
            //初始化时候的预备数据
            //正确x轴坐标
            var x_left = x_index * (percent + current_series_data.stickInterval) + current_series_data.leftDefaultMargin;
            // Slot left edge and wick center: index 4, stickWidth 7, stickInterval 2,
            // leftDefaultMargin 3 give x_left = 4 · 9 + 3 = 39 and x_center = 39 + 3 = 42.
            var x_center = x_left + (percent - 1) / 2;
            //预处理y轴坐标点
            var y_high = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.high, current_series_data.points[0].open));
            var x_low = x_center;
            var y_low = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.low, current_series_data.points[0].open));
            //最高最低开收对应的画布坐标点
            var np1_1 = new Point(x_center + topleft.X, y_high + topleft.Y);
            var np1_2 = new Point(x_low + topleft.X, y_low + topleft.Y);
            // The wick's two ends go through ChartHelpers.FixStraightLinePoints before they are
            // used.
            var _return = ChartHelpers.FixStraightLinePoints(np1_1, np1_2);
            var point_1 = _return[0];
            var point_2 = _return[1];

            // At exactly 1 unit wide the wick is drawn at once with the rise or fall pen, and no
            // body is recorded.
            if (percent == 1)
            {
                dc.DrawLine(pen, point_1, point_2);
            }
            else
            {
                if (isRise)
                    list_rise_line.Add(new PointGroup { Start = point_1, End = point_2 });
                else
                    list_fall_line.Add(new PointGroup { Start = point_1, End = point_2 });


                //开收y轴坐标
                double y_body_top = double.NaN;
                double body_height = double.NaN;
                // The body's top edge is at the higher price (close for rise, open for fall), and
                // its height reaches down to the other price's Y.
                if (isRise)
                {
                    y_body_top = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open));
                    body_height = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.open, current_series_data.points[0].open)) - y_body_top;
                }
                else
                {
                    y_body_top = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.open, current_series_data.points[0].open));
                    body_height = height * (1 - CandleParameter.axis_y.ConvertValueToRatio(point_data.close, current_series_data.points[0].open)) - y_body_top;
                }


                var np2_1 = new Point(x_left + topleft.X, y_body_top + topleft.Y);
                // Opposite corners of the body: the left edge at the top, and the left edge plus
                // stickWidth at the bottom.
                var np2_2 = new Point(x_left + topleft.X + percent, y_body_top + body_height + topleft.Y);


                // Corners pass through ChartHelpers adjustments, the right edge's X through the
                // X-specific one.
                np2_1.X = ChartHelpers.fix_delta_value(np2_1.X);
                np2_1.Y = ChartHelpers.fix_delta_value(np2_1.Y);
                np2_2.X = ChartHelpers.fix_delta_x_value(np2_2.X);
                np2_2.Y = ChartHelpers.fix_delta_value(np2_2.Y);
                //填充的区块就是开收以及四舍五入以后的柱形图
                if (isRise)
                    list_rise_rectangle.Add(new PointGroup { Start = np2_1, End = np2_2 });
                else
                    list_fall_rectangle.Add(new PointGroup { Start = np2_1, End = np2_2 });
            }

            // Exact equality with the series highest; the flag limits the label to the first
            // matching point.
            if (CandleParameter.IsShowMinMax && !is_has_draw_highest && highest == point_data.high)
            {
                // With at least 60 units to the right of the center, '←value' is drawn just right
                // of the wick; otherwise 'value→' is drawn to its left, shifted by the text width
                // plus RightArrXOffset.
                if (width >= x_center + 60)
                {
                    FormattedText highText = ChartHelpers.GetFormattedText("←" + highest.ToString("F2"), Theme.Brushes[BrushKeys.F2], Theme.Fonts.Smallest);
                    Point point = new Point(x_center + topleft.X + 1, y_high + topleft.Y - HighestArrowYOffset);
                    dc.DrawText(highText, point);

                }
                else
                {
                    FormattedText lowText = ChartHelpers.GetFormattedText(highest.ToString("F2") + "→", Theme.Brushes[BrushKeys.F2], Theme.Fonts.Smallest);
                    Point point = new Point(x_center + topleft.X - lowText.Width - RightArrXOffset, y_high + topleft.Y - HighestArrowYOffset);
                    dc.DrawText(lowText, point);
                }
                is_has_draw_highest = true;
            }
            // Same rule for the lowest, using x_low, which equals x_center, and
            // LowestArrowYOffset.
            if (CandleParameter.IsShowMinMax && !is_has_draw_lowest && lowest == point_data.low)
            {
                if (width >= x_low + 60)
                {
                    FormattedText highText = ChartHelpers.GetFormattedText("←" + lowest.ToString("F2"), Theme.Brushes[BrushKeys.F2], Theme.Fonts.Smallest);
                    Point point = new Point(x_low + topleft.X + 1, y_low + topleft.Y - LowestArrowYOffset);
                    dc.DrawText(highText, point);
                }
                else
                {
                    FormattedText lowText = ChartHelpers.GetFormattedText(lowest.ToString("F2") + "→", Theme.Brushes[BrushKeys.F2], Theme.Fonts.Smallest);
                    Point point = new Point(x_low + topleft.X - lowText.Width - RightArrXOffset, y_low + topleft.Y - LowestArrowYOffset);
                    dc.DrawText(lowText, point);
                }
                is_has_draw_lowest = true;
            }
        }
    }
}
