/*
 * Draws chart series into one DrawingContext held in the dc field: candlesticks, American-style
 * OHLC bars, columns, curves, nine-count labels, and script-driven lines, boxes, bands, sticks,
 * text and a text banner. OpenRender must run first to get that context from RenderOpen, and
 * CloseRender must run after the plot calls to close it; the plotting methods draw into dc between
 * the two. Every method maps a point to pixels the same way. The x axis turns a date into a slot
 * index, which is multiplied by stick_width plus stick_interval and then shifted by the canvas
 * margin and the plot area's top-left corner. The y position is the plot height times one minus
 * the y axis ratio of the value. plot_Kline does not draw bars one at a time: CalculatePointToList
 * collects wicks and bodies into four rise and fall lists, and plot_Kline then turns each list
 * into one geometry and draws it with a single call.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Text.RegularExpressions;

namespace Weldalio.Widgets
{
    /// <summary>
    /// This is general, parameterized drawing object.
    /// </summary>
    public class BasicSeries : BaseSeries
    {
        #region Constructors

        public BasicSeries()
            : base()
        {
        }
        #endregion
        #region Methods

        /// <summary>
        /// Starts a render pass and keeps its context in dc for the plot methods. Exceptions are
        /// swallowed here, so a failed RenderOpen leaves dc holding whatever it held before.
        /// </summary>
        public void OpenRender()
        {
            try
            {
                DrawingContext dc = RenderOpen();
                this.dc = dc;
            }
            catch (Exception)
            {

            }

        }
        /// <summary>
        /// Closes the open render pass and resets dc to null. Because of the null check, calling
        /// this twice, or without a matching OpenRender, does nothing.
        /// </summary>
        public void CloseRender()
        {
            try
            {
                if (dc != null)
                {
                    dc.Close();
                    dc = null;
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens a render pass and closes it at once with nothing drawn in between, so the pass
        /// that RenderOpen starts receives no drawing.
        /// </summary>
        public void ClearReDraw()
        {
            OpenRender();
            CloseRender();
        }


        public void HandleThemeColorChange()
        {
        }
        /// <summary>
        /// Draws American-style OHLC bars for a candle series. Each bar is a vertical high-to-low
        /// line plus two short ticks: one at the close reaching to the right and one at the open
        /// reaching to the left. dc must already be open through OpenRender. No base value is
        /// passed to the y axis here, unlike plot_Kline.
        /// </summary>
        public void plot_american_Kline(ISeriesData series_data)
        {
            if (!parent_canvas.IsVisible)
            {
                return;
            }
            if (series_data == null || series_data.is_empty)
            {
                return;
            }



            Point offset_point = parent_canvas.plot_area.TopLeft;
            double dx = parent_canvas.plot_area.Width;
            double dy = parent_canvas.plot_area.Height;
            // series_data is expected to be a candle_series_data, because the points below are
            // read from the result of this cast.
            candle_series_data current_series_data = series_data as candle_series_data;
            int offset = 0;
            int pointscount = current_series_data.points.Count;
            // adjusted_count is how many stick slots fit across the plot width. For example, a
            // width of 700 with stick_width 5 and stick_interval 2 gives 700 / 7 = 100 slots.
            int adjusted_count = (int)(dx / (stick_width + stick_interval));
            if (pointscount > 0)
            {
                // offset thins the bars so that only every offset-th point is drawn. With
                // sub-pixel sticks and spare room (width 0.5, interval 0.5), offset = (int)(2 /
                // 1.0) = 2. In the other case, offset is 4 divided by the pixels per point.
                // ActualWidth 800 with 401 points gives 2 px per point and offset 2, while 100
                // points give about 8.08 px and offset 0, so nothing is skipped. A single point
                // makes the divisor zero, which gives infinite pixels per point and offset 0.
                if ((stick_width < 1) && (adjusted_count > pointscount + 100))  //show too many sticks, digit
                {
                    offset = (int)(1 / (stick_width + stick_interval) * 2);
                }
                else
                {
                    double pix_per_unit = parent_canvas.ActualWidth / (pointscount - 1);
                    offset = (int)(1 / pix_per_unit * 4);
                }
            }


            int i = 0;
            double half_stick_width = stick_width / 2;
            foreach (candle_point pt in current_series_data.points)
            {
                // i counts every point, including skipped ones, so only the first adjusted_count
                // points in list order are considered.
                if (i == adjusted_count)
                {
                    return;
                }
                // When thinning applies, a point is drawn only if its list position is a multiple
                // of offset. The points in between are dropped, not merged as they are in
                // plot_Kline.
                if (offset > 0 && i % offset != 0) //must say stick_width smaller than 1
                {
                    i++;
                    continue;
                }
                // A bar rises when its close is above its open. When open equals close, it rises
                // only if the previous list point closed below this open. A flat first point
                // counts as falling.
                bool is_rise = pt.close > pt.open;
                if (pt.close == pt.open)
                {
                    if (i > 0)
                    {
                        is_rise = current_series_data.points[i - 1].close < pt.open;
                    }

                }
                Pen pen = is_rise ? Theme.Pens[RisePenkey] : Theme.Pens[FallPenkey];
                Brush brush = is_rise ? Theme.Brushes[RiseBrushkey] : Theme.Brushes[FallBrushkey];

                // x is the left edge of the bar's slot, relative to the plot area. For example,
                // slot 10 with stick_width 5, interval 2 and margin 3 gives 10 × 7 + 3 = 73.
                double x = parent_canvas.axis_x.value_to_index(pt.date_time) * (stick_width + stick_interval) + parent_canvas.default_margin_x; //坐标是这个点数据在图上的位置
                double y = double.NaN;
                double h = double.NaN;
                if (is_rise)
                {
                    y = dy * (1 - parent_canvas.axis_y.value_to_ratio(pt.close));
                    h = Math.Abs(dy * (1 - parent_canvas.axis_y.value_to_ratio(pt.open)) - y);
                }
                else
                {
                    y = dy * (1 - parent_canvas.axis_y.value_to_ratio(pt.open));
                    h = Math.Abs(dy * (1 - parent_canvas.axis_y.value_to_ratio(pt.close)) - y);
                }

                //画一根 左右一样的竖线
                double point_x = x + half_stick_width;//柱子中心点

                // In screen terms y grows downward, so a ratio of 1 maps to the top (0) and a
                // ratio of 0 maps to the bottom (dy). y_h is the high's position and y_l is the
                // low's.
                double y_h = dy * (1 - parent_canvas.axis_y.value_to_ratio(pt.high));
                double point_x_high = point_x;
                double y_l = dy * (1 - parent_canvas.axis_y.value_to_ratio(pt.low));



                // The high-low line sits half a pixel left of the slot centre. offset_point moves
                // the coordinates from plot-area space into canvas space.
                dc.DrawLine(pen,
                    new Point(point_x - 0.5 + offset_point.X, Misc.fix_delta_value(y_h) + offset_point.Y),
                    new Point(point_x_high - 0.5 + offset_point.X, Misc.fix_delta_value(y_l) + offset_point.Y));


                // y and h are reused here as the close and open positions. h is a y coordinate
                // from this point on, not a height.
                y = dy * (1 - parent_canvas.axis_y.value_to_ratio(pt.close));
                h = dy * (1 - parent_canvas.axis_y.value_to_ratio(pt.open));


                Brush middle_brush = Theme.Brushes[Weldalio.UI.BrushKeys.F1];

                //画左边小横线  
                Point btm_l_pt = new Point(point_x - 0.5 + (stick_width - 1) / 2 + offset_point.X, Misc.fix_delta_value(y) + offset_point.Y);
                Point top_l_pt = new Point(point_x - 0.5 + offset_point.X, Misc.fix_delta_value(y) + offset_point.Y);
                dc.DrawRectangle(middle_brush, pen, new Rect(btm_l_pt, top_l_pt));
                //画右边小横线
                btm_l_pt = new Point(point_x - 0.5 - (stick_width - 1) / 2 + offset_point.X, Misc.fix_delta_value(h) + offset_point.Y);
                top_l_pt = new Point(point_x - 0.5 + offset_point.X, Misc.fix_delta_value(h) + offset_point.Y);
                dc.DrawRectangle(middle_brush, pen, new Rect(btm_l_pt, top_l_pt));
                i++;
            }
        }

        /// <summary>
        /// Places nine-count numbers above or below bars. If the main chart group contains a
        /// visible candle chart with a NineControl, the counts are handed to that control instead
        /// of being drawn as text. NineInfos is rebuilt on every call, so afterwards it holds the
        /// labels from this pass only.
        /// </summary>
        public void plot_9zhuan(number_series_data series_data)
        {
            if (!parent_canvas.IsVisible)
            {
                return;
            }
            if (!is_show || series_data == null || series_data.is_empty || series_data == null)
            {
                return;
            }


            NineControl nineControl = null;

            // The search stops at the first child of the main chart group's grid that is visible
            // and whose series_pack is a CandlePack; that chart's core_chart supplies the
            // NineControl.
            var cur_main_chart_widget = drawline_instance.get_instance().get_cur_main_chart_widget();
            if (cur_main_chart_widget != null)
            {
                var gp = cur_main_chart_widget as ChartGroupWidget;
                foreach (var item in gp.chart_grid.Children)
                {

                    var auxiliaryline = item as ChartWidget;
                    if (auxiliaryline.IsVisible && auxiliaryline.series_pack is CandlePack)
                    {
                        nineControl = auxiliaryline.core_chart.FindNineControl() as NineControl;
                        break;
                    }

                }
            }

            Point offset_point = parent_canvas.plot_area.TopLeft;
            double dx = parent_canvas.plot_area.Width;
            double dy = parent_canvas.plot_area.Height;
            double left_x = parent_canvas.plot_area.TopLeft.X;
            number_series_data _series_data = series_data;


            double w = _series_data.stick_width;
            double hw = w / 2;
            int i = 0;
            // Clearing the list here keeps labels from earlier calls out of what the NineControl
            // or later readers see.
            _series_data.NineInfos.Clear();

            foreach (number_point pt in _series_data.points)
            {
                // A count of 0 marks a bar with no label.
                if (pt.index == 0)
                {
                    i++;
                    continue;
                }

                // This overload returns the stick centre. The y is shifted 12 px down for negative
                // counts and 32 px up for others, so sell-side and buy-side counts sit on opposite
                // sides of the bar.
                Point pos = polyline_point_to_drawing_point(pt, offset_point,
                    dx, dy);


                Point copypos = new Point(pos.X, pos.Y);
                // Counts of ±9 move 8 px left and other counts 4.5 px. pos.X is also updated for
                // ±9, so the N6 branches below subtract 8 more from the already shifted x. For
                // example, pos.X 100 becomes 92, and then 84 for N6.
                if (pt.index == -9 || pt.index == 9)
                {
                    copypos.X = copypos.X - 8;
                    pos.X = copypos.X;
                }
                else
                {
                    copypos.X = copypos.X - 4.5;
                }

                // Ordinary counts use palette index 17 and a font one point smaller than Smaller.
                // Only ±9 get a larger font and their own brush.
                var _brush = Theme.Brushes[IndexedPalette.IndexToBrushKey(17)];
                double _fontsize = Theme.Fonts.Smaller - 1;

                if (pt.index == -9)
                {
                    _brush = Theme.Brushes[Weldalio.UI.BrushKeys.DataRise];
                    _fontsize = Theme.Fonts.Smaller + 1;
                    // For the N6 chart family, -9 is also moved 4 px further down.
                    if (family == Weldalio.Sdk.chart_family.N6)
                    {
                        copypos = new Point(pos.X - 8, pos.Y + 4);
                    }
                }
                else if (pt.index == 9)
                {
                    _brush = Theme.Brushes[IndexedPalette.IndexToBrushKey(3)];
                    var pen = Factory.CreateFrozenPen(_brush, 1);
                    _fontsize = Theme.Fonts.Smaller + 1;
                    if (family == Weldalio.Sdk.chart_family.N6)
                    {
                        copypos = new Point(pos.X - 8, pos.Y);
                    }
                }
                // Each label is recorded with a zero-size Rect at its text origin; a NineControl,
                // when present, receives this list.
                _series_data.NineInfos.Add(new NineInfo(pt.index, new Rect(copypos, copypos)));
                // The absolute value is printed, so the sign only chooses the position and colour.
                // For example, -9 shows "9" below the bar in the DataRise colour.
                FormattedText text = Theme.Fonts.MakeFormattedText($"{Math.Abs(pt.index)}", _brush,
                    _fontsize);
                i++;
                // Text goes straight into dc only when no NineControl was found; otherwise the
                // control draws the whole list after the loop.
                if (nineControl == null)
                    dc.DrawText(text, copypos);
            }


            if (nineControl != null)
            {
                nineControl.DrawControls(_series_data.NineInfos);
            }
        }
        /// <summary>
        /// Maps a nine-count point to the centre of its stick. For example, slot 3 with stick_width
        /// 5, interval 2, margin 0 and a plot-area left of 10 gives x = 2.5 + 21 + 10 = 33.5. The
        /// width parameter is not read. y uses base_value_for_y_percent and the fixed label offsets
        /// described at the call site.
        /// </summary>
        public Point polyline_point_to_drawing_point(number_point ppt, Point offset_point,
            double width, double height)
        {
            int x_index = parent_canvas.axis_x.value_to_index(ppt.date_time);
            double x_offset = stick_width / 2 + x_index * (stick_width + stick_interval) + parent_canvas.default_margin_x;
            double x = x_offset + offset_point.X;
            double y = 0;
            if (ppt.index < 0)
            {
                y = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.value, base_value_for_y_percent)) + offset_point.Y + 12;
            }
            else
            {
                y = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.value, base_value_for_y_percent)) + offset_point.Y - 32;
            }


            return new Point(x, y);

        }


        /// <summary>
        /// Main candlestick routine. It resets the four segment lists and prepares custom colours.
        /// It fills an empty x axis from the series and works out the thinning step. It then sends
        /// each kept or merged bar through CalculatePointToList, redraws extreme bars that thinning
        /// hid, and finally draws the collected wicks and bodies as four batched geometries. dc
        /// must be open.
        /// </summary>
        public void plot_Kline(ISeriesData series_data, bool is_diy_color,Color color)
        {
            if (!parent_canvas.IsVisible)
            {
                return;
            }
            // The lists are cleared before the empty check, so an empty series cannot leave
            // segments behind from an earlier call.
            list_rise_line .Clear();
            list_rise_rectangle .Clear();
            list_fall_line .Clear();
            list_fall_rectangle .Clear();
            if (series_data == null || series_data.is_empty)
            {
                return;
            }

            StreamGeometry rise_line_geometry = new StreamGeometry();
            StreamGeometry fall_line_geometry = new StreamGeometry();
            StreamGeometry rise_rectangle_geometry = new StreamGeometry();
            StreamGeometry fall_rectangle_geometry = new StreamGeometry();
            if (is_diy_color)
            {
                // The custom brush and pen are kept in fields because CalculatePointToList reads
                // them. They stay set after this call returns.
                diy_brush = Factory.CreateFrozenSolidColorBrush(color);
                diy_pen = Factory.CreateFrozenPen(diy_brush, 1);
            }


            Point offset_point = parent_canvas.plot_area.TopLeft;
            double dx = parent_canvas.plot_area.Width;
            double dy = parent_canvas.plot_area.Height;
            candle_series_data current_series_data = series_data as candle_series_data;
            int offset = 0;

            //放入坐标值
            if (parent_canvas.axis_x.is_empty())
            {
                foreach (candle_point temppoint in current_series_data.points)
                {
                    parent_canvas.axis_x.add(temppoint.date_time);
                }
            }

            int pointscount = current_series_data.points.Count;
            int adjusted_count = (int)(dx / (stick_width + stick_interval));
            if (pointscount > 0)
            {
                // Same thinning rule as in plot_american_Kline. Here, though, skipped bars are
                // merged into a neighbour instead of being dropped.
                if ((stick_width < 1) && (adjusted_count > pointscount + 100))  //show too many sticks, digit
                {
                    offset = (int)(1 / (stick_width + stick_interval) * 2);
                }
                else
                {
                    double pix_per_unit = parent_canvas.ActualWidth / (pointscount - 1);
                    offset = (int)(1 / pix_per_unit * 4);
                }
            }

            // The series extremes are later matched by exact equality against each bar's high and
            // low, to find the bars that hold them.
            double high = current_series_data.highest;
            double low = current_series_data.lowest;


            bool _is_max_time_has_draw = false;
            bool _is_min_time_has_draw = false;

            //mainpack不画，在canvas控制
            if (!IsMainPack)
            {
                parent_canvas.plot_gridlines();
                parent_canvas.plot_axes();
            }



            int index = 0; //转变为坐标值
            candle_point highestPoint = null;
            candle_point lowestPoint = null;
            int highIndex = 0;
            int lowIndex = 0;
            candle_point lastPoint = null;
            double lastPointHigh = 0;
            double lastPointLow = 0;
            foreach (candle_point pt in current_series_data.points)
            {
                // A bar with a NaN close is skipped, but index still advances, so later bars keep
                // their list positions.
                if (double.IsNaN(pt.close))
                {
                    index++;
                    continue;
                }
               
                // Drawing stops once the list position reaches the slot capacity. NaN bars count
                // toward that position.
                if (index >= adjusted_count)
                {
                    break;
                }
                // Skipped bars are merged into lastPoint, which widens its high and low. Because
                // lastPoint is the data object itself, its own high and low are saved first and
                // put back once it has been drawn.
                if (offset > 0 && index % offset != 0) //must say stick_width smaller than 1
                {
                    index++;
                    if (lastPoint == null)
                    {
                        lastPoint = pt;
                        lastPointHigh = pt.high;
                        lastPointLow = pt.low;
                    }
                    else
                    {
                        if (pt.high > lastPoint.high) { lastPoint.high = pt.high; }
                        if (pt.low < lastPoint.low) { lastPoint.low = pt.low; }
                    }

                    // If the series high falls on a skipped bar, that bar and its own position are
                    // remembered. index was already incremented above, hence index - 1. Only the
                    // first such bar is kept. It is drawn again after the loop so the extreme
                    // stays visible despite thinning.
                    if (highestPoint == null && high == pt.high)
                    {
                        highestPoint = pt;
                        highIndex = index - 1;
                        _is_max_time_has_draw = true;
                    }

                    if (lowestPoint == null && low == pt.low)
                    {
                        lowestPoint = pt;
                        lowIndex = index - 1;
                        _is_min_time_has_draw = true;
                    }

                    continue;
                }
                else
                {

                    // Before a kept bar is drawn, the pending merged bar is drawn at its own date,
                    // using its widened high and low. For example, with offset 3, bars 1 and 2
                    // merge into bar 1, which is drawn when bar 3 arrives, just before bar 3
                    // itself.
                    if (lastPoint != null)
                    {
                        CalculatePointToList(dc, index, lastPoint, current_series_data, offset_point, dx, dy,
                            ref _is_max_time_has_draw, high, ref _is_min_time_has_draw, low, is_diy_color);
                        lastPoint.high = lastPointHigh;
                        lastPoint.low = lastPointLow;
                        lastPoint = null;
                    }

                    // index is passed for the flat-bar comparison with the previous list point.
                    // The x position comes from the bar's date.
                    CalculatePointToList(dc, index, pt, current_series_data, offset_point, dx, dy,
                        ref _is_max_time_has_draw, high, ref _is_min_time_has_draw, low, is_diy_color);
                    index++;
                }
            }

            // A merged group still pending when the loop ends is not drawn; only its saved high
            // and low are put back.
            if (lastPoint != null)
            {
                lastPoint.high = lastPointHigh;
                lastPoint.low = lastPointLow;
            }

            if (highestPoint != null)
            {

                // The remembered highest bar is drawn at its own position with its own values,
                // because lastPoint values have already been restored by this point.
                CalculatePointToList(dc, highIndex, highestPoint, current_series_data, offset_point, dx, dy,
                    ref _is_max_time_has_draw, high, ref _is_min_time_has_draw, low, is_diy_color, true);
            }

            if (lowestPoint != null)
            {

                CalculatePointToList(dc, lowIndex, lowestPoint, current_series_data, offset_point, dx, dy,
                     ref _is_max_time_has_draw, high, ref _is_min_time_has_draw, low, is_diy_color, false,true);
            }




            rise_line_geometry.Clear();
            // Each wick becomes an open, unfilled two-point figure. All rising wicks then share
            // one geometry and one DrawGeometry call.
            using (var ctx = rise_line_geometry.Open())
            {
              
                foreach(var s in list_rise_line)
                {
                    ctx.BeginFigure(s.Start, true, false);
                    ctx.LineTo(s.End, true, false);
                }
                ctx.Close();
              
            }

            if (is_diy_color)
            {
                dc.DrawGeometry(diy_brush, diy_pen, rise_line_geometry);
            }
            else
            {
                dc.DrawGeometry(Theme.Brushes[RiseBrushkey], Theme.Pens[RisePenkey], rise_line_geometry);
            }



            rise_rectangle_geometry.Clear();
            // Each body is stored as its top-left and bottom-right corners and becomes a closed,
            // filled four-corner figure.
            using (var ctx = rise_rectangle_geometry.Open())
            {

                foreach (var s in list_rise_rectangle)
                {
                    var lt = s.Start;
                    var rt = s.End;
                    
                    ctx.BeginFigure(lt, true, true);
                    ctx.LineTo(new Point(rt.X,lt.Y), true, false);
                    ctx.LineTo(new Point(rt.X, rt.Y), true, false);
                    ctx.LineTo(new Point(lt.X, rt.Y), true, false);
                    ctx.LineTo(lt, true, false);
                }
                ctx.Close();

            }


            // RiseBrushkey is the same F1 key used for overlap series, so rising bodies keep the
            // theme fill in every branch. With custom colours, only their outline switches to
            // diy_pen, while falling bodies below take both the custom brush and the custom pen.
            if (is_diy_color)
            {
                if (is_over_lap_series)
                {
                    dc.DrawGeometry(Theme.Brushes[BrushKeys.F1], Theme.Pens[RisePenkey], rise_rectangle_geometry);

                }
                else
                {
                    dc.DrawGeometry(Theme.Brushes[RiseBrushkey], diy_pen, rise_rectangle_geometry);
                }


            }
            else
            {
                if (is_over_lap_series)
                {
                    dc.DrawGeometry(Theme.Brushes[BrushKeys.F1], Theme.Pens[RisePenkey], rise_rectangle_geometry);
                }
                else
                {
                    dc.DrawGeometry(Theme.Brushes[RiseBrushkey], Theme.Pens[RisePenkey], rise_rectangle_geometry);
                }

            }

            fall_line_geometry.Clear();
            using (var ctx = fall_line_geometry.Open())
            {

                foreach (var s in list_fall_line)
                {
                    ctx.BeginFigure(s.Start, true, false);
                    ctx.LineTo(s.End, true, false);
                }
                ctx.Close();

            }
            if (is_diy_color)
            {
                dc.DrawGeometry(diy_brush, diy_pen, fall_line_geometry);
            }
            else
            {
                dc.DrawGeometry(Theme.Brushes[FallBrushkey], Theme.Pens[FallPenkey], fall_line_geometry);
            }




            fall_rectangle_geometry.Clear();
            using (var ctx = fall_rectangle_geometry.Open())
            {

                foreach (var s in list_fall_rectangle)
                {
                    var lt = s.Start;
                    var rt = s.End;
                    ctx.BeginFigure(lt, true, true);
                    ctx.LineTo(new Point(rt.X, lt.Y), true, false);
                    ctx.LineTo(new Point(rt.X, rt.Y), true, false);
                    ctx.LineTo(new Point(lt.X, rt.Y), true, false);
                    ctx.LineTo(lt, true, false);
                }
                ctx.Close();

            }
            if (is_diy_color)
            {
                dc.DrawGeometry(diy_brush, diy_pen, fall_rectangle_geometry);
            }
            else
            {
                dc.DrawGeometry(Theme.Brushes[FallBrushkey], Theme.Pens[FallPenkey], fall_rectangle_geometry);
            }




            // The lists are emptied again after drawing, so they hold nothing between calls.
            list_rise_line.Clear();
            list_rise_rectangle.Clear();
            list_fall_line.Clear();
            list_fall_rectangle.Clear();

        }

        #endregion
        #region Properties



        #endregion

        #region IPlotable Members


        /// <summary>
        /// Rising candle bodies are filled with the F1 brush, the same key the OHLC bars use for
        /// their ticks. Falling bodies use the dedicated candle-fall keys.
        /// </summary>
        private static string RiseBrushkey = BrushKeys.F1;
        private static string FallBrushkey = BrushKeys.CandleFall;
        private static string RisePenkey = PenKeys.CandleRise;

        private static string FallPenkey = PenKeys.CandleFall;

        public override ChartCanvas parent_canvas
        {
            get
            {
                return _parent_canvas;
            }
            set
            {
                _parent_canvas = value;
            }
        }





        /// <summary>
        /// Works out one bar's wick and body. A wick is queued when the high and low land on
        /// different pixel positions. A body taller than about one pixel is queued as a rectangle.
        /// A flatter body is drawn at once as a horizontal line, so it lands in dc before the
        /// batched geometries that plot_Kline draws later. The rise or fall list is chosen by the
        /// bar's direction.
        /// </summary>
        public void CalculatePointToList(DrawingContext dc, int i, candle_point point_data,
            candle_series_data current_series_data, Point offset_point, double dx,
            double dy, ref bool is_has_draw_highest, double highest, ref bool is_has_draw_lowest,
            double lowest, bool is_diy_color, bool is_need_replot_higest = false, bool is_need_replot_lowest = false)
        {

            // base_value_for_y_percent is used as given unless it is NaN, in which case the first
            // point's open becomes the base. The field starts at -1, so the fallback applies only
            // once the field has been set to NaN. If the base resolved this way is NaN, the bar is
            // not drawn.
            double base_value = double.IsNaN(this.base_value_for_y_percent) ? current_series_data.points[0].open : this.base_value_for_y_percent;
            if (double.IsNaN(base_value))
                return;


            bool is_rise = point_data.close > point_data.open;
            // For a flat bar, i > 0 compares this open with the previous list point's close, and i
            // == 0 compares the close with the series' pre_close.
            if (point_data.close == point_data.open)
            {
                if (i > 0)
                {
                    is_rise = current_series_data.points[i - 1].close < point_data.open;
                }
                else if (i == 0)
                {
                    is_rise = point_data.close > current_series_data.pre_close;
                }

            }

            Pen pen = is_rise ? Theme.Pens[RisePenkey] : Theme.Pens[FallPenkey];
            Brush brush = is_rise ? Theme.Brushes[RiseBrushkey] : Theme.Brushes[FallBrushkey];
            // Custom colours replace the theme pen and brush for both directions.
            if (is_diy_color)
            {
                pen = diy_pen;
                brush = diy_brush;
            }

            // A date that maps to a negative slot index is not drawn at all.
            int xtembsec = parent_canvas.axis_x.value_to_index(point_data.date_time);
            if (xtembsec < 0)
            {
                return;
            }

            double x = xtembsec * (stick_width + stick_interval) + parent_canvas.default_margin_x; //坐标是这个点数据在图上的位置
            double y = double.NaN;
            double w = stick_width;
            double h = double.NaN;
            // y is the body's top edge and h its height down to the other price. For example, with
            // dy 200, a close ratio of 0.6 and an open ratio of 0.5, a rising bar gives y = 80 and
            // h = 20.
            if (is_rise)
            {
                y = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.close, base_value));
                h = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.open, base_value)) - y;
            }
            else
            {
                y = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.open, base_value));
                h = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.close, base_value)) - y;
            }


            //画一根 左右一样的竖线
            double point_x = x + (w - 1) / 2; //柱子中心点

            double y_h = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.high, base_value));
            double point_x_high = point_x;
            double y_l = dy * (1 - parent_canvas.axis_y.value_to_ratio(point_data.low, base_value));

            // Comparing the snapped positions means that when the high and low fall on the same
            // pixel row, no wick is queued.
            if (Misc.fix_position_value(y_h) != Misc.fix_position_value(y_l))
            {

                Point cur_mtop = new Point(point_x - 0.5 + offset_point.X, Misc.fix_position_value(y_h) + offset_point.Y);
                Point cur_mbottom = new Point(point_x_high - 0.5 + offset_point.X, Misc.fix_position_value(y_l) + offset_point.Y);
                if (is_rise)
                {
                    list_rise_line.Add(new CandlePlotStruct() { Start = cur_mtop, End = cur_mbottom });
                }
                else
                {
                    list_fall_line.Add(new CandlePlotStruct() { Start = cur_mtop, End = cur_mbottom });
                }
            }

            // A body taller than 1.001 px is queued as a rectangle. For example, h = 20 gives
            // corners at the snapped y and y + 20, starting half a pixel left of x.
            if (h > 1.001)
            {
                Point lt = new Point(x + offset_point.X - 0.5, Misc.fix_delta_yvalue(y) + offset_point.Y);
                Point rb = new Point((x + offset_point.X - 0.5 + Misc.fix_delta_value(w)), Misc.fix_delta_yvalue(y + h) + offset_point.Y);
                if (is_rise)
                {
                    list_rise_rectangle.Add(new CandlePlotStruct() { Start = lt, End = rb });
                }
                else
                {
                    list_fall_rectangle.Add(new CandlePlotStruct() { Start = lt, End = rb });
                }

            }
            else
            {
                // A near-flat body becomes a horizontal line at the body's y, from the snapped x
                // across the snapped stick width, drawn directly instead of being queued.
                Point lt = new Point(Misc.fix_delta_value(x) + offset_point.X, y + offset_point.Y);
                Point rb = new Point(Misc.fix_delta_value(x) + offset_point.X + Misc.fix_position_value(w), y + offset_point.Y);
                double line_width = 0.5;
                // The guideline pair half a pixel above and below the line lets WPF snap it to
                // device pixels, so a 1 px line is not blurred across two rows. Pop must follow
                // the push so the guidelines do not apply to later drawing.
                dc.PushGuidelineSet(new GuidelineSet(null, new double[] { rb.Y - line_width, rb.Y + line_width }));
                if (is_diy_color)
                {
                    dc.DrawLine(diy_pen, lt, rb);
                }
                else
                {
                    dc.DrawLine(pen, lt, rb);
                }

                dc.Pop();
            }
        }
        public override void plot(ISeriesData series_data)
        {



        }


        /// <summary>
        /// Passing NaN for high and low makes the curve use the y axis scale instead of an explicit
        /// range.
        /// </summary>
        public void plot_curve(ISeriesData series_data, Color color, int width)
        {
            plot_curve(series_data, color, width, Double.NaN, Double.NaN);
        }
        /// 单指标曲线
        public void plot_curve(ISeriesData series_data, Color color, int width, double high, double low)
        {
            try
            {
                if (parent_canvas == null || !parent_canvas.IsVisible)
                {
                    return;
                }
                if (!is_show || series_data == null || series_data.is_empty || !(series_data is polyline_series_data))
                {
                    return;
                }
                Pen pen = Factory.
                    CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(color), width);

                //直线  不出现拐点画法
                PointCollection polyLinePointCollection = new PointCollection();//画折线点坐标
                PolyLineSegment polyLine = new PolyLineSegment();//画线类型
                PathFigure pathFigure = new PathFigure();

                // indexList records the list position of every point added to the path.
                List<int> indexList = new List<int>();



                pathFigure.IsClosed = false;
                pathFigure.IsFilled = false;




                Point offset_point = parent_canvas.plot_area.TopLeft;
                double dx = parent_canvas.plot_area.Width;
                double dy = parent_canvas.plot_area.Height;

                polyline_series_data current_series_data = series_data as polyline_series_data;



                int pointscount = current_series_data.points.Count;
                int adjusted_count = (int)(dx / (stick_width + stick_interval));
                if (pointscount > 0)
                {
                    if ((stick_width < 1) && (adjusted_count > pointscount + 100))  //show too many sticks, digit
                    {
                        int offset = (int)(1 / (stick_width + stick_interval) * 2);
                    }
                    else
                    {
                        double pix_per_unit = parent_canvas.ActualWidth / (pointscount - 1);
                        int offset = (int)(1 / pix_per_unit * 4);
                    }
                }



                int i = 0;


                double left_x = parent_canvas.plot_area.TopLeft.X;

                double w = stick_width;
                double hw = left_x + w / 2;

                polyline_point prev_point = null;//记录之前点

                foreach (polyline_point pt in current_series_data.points)
                {
                    if (prev_point == null)
                    {
                        prev_point = pt;
                        i++;
                        continue;
                    }

                    if (i == adjusted_count)
                    {
                        break;
                    }
                    if (double.IsNaN(pt.value))
                    {
                        prev_point = pt;
                        i++;
                        continue;
                    }


                    if (double.IsNaN(prev_point.value))
                    {
                        prev_point = pt;
                        i++;
                        continue;
                    }


                    int index = parent_canvas.axis_x.value_to_index(pt.date_time); //转变为坐标值
                    if (index == -1)
                    {
                        continue;
                    }
                    // hw already includes the plot area's left edge, so x is the stick centre in
                    // canvas coordinates. The helper below supplies only the y values.
                    double x = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + hw;

                    Point prev = polyline_point_to_drawing_point(prev_point, offset_point,
                        dx, dy, parent_canvas.plot_area.Top, parent_canvas.plot_area.Bottom, high, low);
                    // The earlier point is placed one slot pitch to the left of the current point,
                    // whatever its own date is.
                    prev.X = x - (stick_width + stick_interval);

                    Point cur = polyline_point_to_drawing_point(pt, offset_point,
                        dx, dy, parent_canvas.plot_area.Top, parent_canvas.plot_area.Bottom, high, low);
                    cur.X = x;

                    polyLinePointCollection.Add(prev);
                    polyLinePointCollection.Add(cur);
                    // Only current points are added to the polyline segment. Earlier points matter
                    // only through the first pair, which becomes the figure's start point.
                    polyLine.Points.Add(cur);

                    prev_point = pt;

                    indexList.Add(i);
                    i++;
                }
                if (polyLinePointCollection.Count == 0)
                {
                    // Nothing is drawn when there is no pair of points to join.
                    return;
                }
                pathFigure.StartPoint = polyLinePointCollection[0];
                PathSegmentCollection myPathSegmentCollection = new PathSegmentCollection();
                myPathSegmentCollection.Add(polyLine);
                pathFigure.Segments = myPathSegmentCollection;
                PathFigureCollection pathFigureCollection = new PathFigureCollection();
                pathFigureCollection.Add(pathFigure);
                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures = pathFigureCollection;

                // The figure has IsFilled set to false, so passing the pen's brush as fill adds
                // nothing; only the stroke is visible.
                dc.DrawGeometry(pen.Brush, pen, pathGeometry);

            }


            catch (Exception ex)
            {


            }
        }

        /// <summary>
        /// When high and low are both given, y is scaled linearly between them instead of through
        /// the axis. If both have the same sign, the bound nearer zero is set to 0 so the scale reaches zero; for
        /// example high 10 and low 2 give the range 0 to 10. The result is then clamped to the plot
        /// area.
        /// </summary>
        public Point polyline_point_to_drawing_point(polyline_point ppt, Point offset_point,
            double width, double height, double PlotAreaTop, double PlotAreaBottom, double high, double low)
        {
            int x_index = parent_canvas.axis_x.value_to_index(ppt.date_time);
            double x_offset = x_index * (stick_width + stick_interval) + parent_canvas.default_margin_x;
            double x = x_offset + offset_point.X;
            if (x_index == -1)
            {
                x = -1;
            }
            // By default y comes from the axis ratio with base_value_for_y_percent; an explicit
            // high and low below replace it.
            double y = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.value, base_value_for_y_percent)) + offset_point.Y;

            // 如果最高和最低都有值，就重新计算
            if (!double.IsNaN(high) && !double.IsNaN(low))
            {
                // high times low is positive only when both have the same sign. A range that
                // touches or crosses zero is used as given. For example, high 5 and low -3 span 8,
                // so a value of 1 maps to (1 - 4/8) × height, the middle of the area.
                if (high * low > 0)
                {
                    if (high > 0)
                    {
                        low = 0;
                    }
                    else
                    {
                        high = 0;
                    }
                }

                y = (1 - (ppt.value - low) / (high - low)) * height + offset_point.Y;
            }
            // The final y is clamped to the plot area's top and bottom edges, so values outside
            // the range lie on the edge.
            if (y < PlotAreaTop)
            {
                y = PlotAreaTop;
            }
            else if (y > PlotAreaBottom)
            {
                y = PlotAreaBottom;
            }
            return new Point(x, y);

        }

        /// <summary>
        /// 点线，给复合指标用
        /// </summary>
        public void plot_straight_dot_curve(double value,Color color, double high, double low)
        {
            try
            {
                if (!parent_canvas.IsVisible)
                {
                    return;
                }
                Point offset_point = parent_canvas.plot_area.TopLeft;
                double dx = parent_canvas.plot_area.Width;
                double dy = parent_canvas.plot_area.Height;
                
                var s = new DoubleCollection { 3, 5 };
                Pen pen = Factory.CreateFrozenPen(Factory.
                    CreateFrozenSolidColorBrush(color), 1, new DashStyle(s, 0));




                double y = dy * (1 - parent_canvas.axis_y.value_to_ratio(value)) + offset_point.Y;

                if (!double.IsNaN(high) && !double.IsNaN(low))
                {
                    y = (1 - (value - low) / (high - low)) * dy + offset_point.Y ;
                }

                Point prev = new Point(offset_point.X, y);
                Point cur = new Point(offset_point.X + dx, y);

                dc.DrawLine(pen, prev, cur);




            }


            catch (Exception ex)
            {


            }
        }
        
        



        #endregion

        /// <summary>
        /// Together with stick_interval, this sets the slot pitch that every x mapping in this
        /// class uses; the defaults of 5 and 2 give 7 px per slot.
        /// </summary>
        public double stick_width
        {
            get { return _stick_width; }
            set { _stick_width = value; }
        }
        private double _stick_width = 5;



        public double stick_interval { get { return _stick_interval; } set { _stick_interval = value; } }

        private double _stick_interval = 2;

        #region        overlayout

        /// <summary>
        /// Draws straight segments from items taken in pairs (0 and 1, 2 and 3, and so on), so an
        /// odd last item is ignored. Each end uses its first ListData value and its date. A start
        /// date with no slot is pinned to the plot's left edge and an end date with no slot to its
        /// right edge, so a segment can run across the whole area. The pair's colour comes from the
        /// start item.
        /// </summary>
        public void plot_straight_curve(List<SeriesPointItem> list, double high, double low)
        {
            try
            {
                if (!parent_canvas.IsVisible)
                {
                    return;
                }
                Point offset_point = parent_canvas.plot_area.TopLeft;
                double dx = parent_canvas.plot_area.Width;
                double dy = parent_canvas.plot_area.Height;

                for (int i = 0; i + 1 < list.Count; i += 2)
                {
                    SeriesPointItem start = list[i];
                    SeriesPointItem end = list[i + 1];

                    double d = start.ListData[0];


                    int index = parent_canvas.axis_x.value_to_index(start.time); //转变为坐标值
                    double x_start = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + offset_point.X + stick_width / 2;
                    if (index == -1)
                    {
                        x_start = parent_canvas.plot_area.Left;
                    }
                    double y_start = dy * (1 - parent_canvas.axis_y.value_to_ratio(d)) + offset_point.Y;


                    d = end.ListData[0];

                    index = parent_canvas.axis_x.value_to_index(end.time); //转变为坐标值
                    double x_end = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + offset_point.X + stick_width / 2;
                    if (index == -1)
                    {
                        x_end = parent_canvas.plot_area.Right;
                    }
                    double y_end = dy * (1 - parent_canvas.axis_y.value_to_ratio(d)) + offset_point.Y;

                    // Color is parsed as an HTML colour string with System.Drawing and then copied
                    // channel by channel into a WPF colour.
                    System.Drawing.Color _stringcolor = System.Drawing.ColorTranslator.FromHtml(start.Color);
                    Pen pen = Factory.CreateFrozenPen(Factory.
                        CreateFrozenSolidColorBrush(System.Windows.Media.Color.FromArgb(_stringcolor.A, _stringcolor.R, _stringcolor.G, _stringcolor.B)), 1);

                    dc.DrawLine(pen, new Point(x_start, y_start), new Point(x_end, y_end));


                }


            }


            catch (Exception ex)
            {


            }
        }

        /// <summary>
        /// java-script X_POLYGON
        /// </summary>
        public void plot_polygon(List<SeriesPointItem> list, Color color)
        {
            try
            {
                if (!parent_canvas.IsVisible)
                {
                    return;
                }
                Point offset_point = parent_canvas.plot_area.TopLeft;
                double dx = parent_canvas.plot_area.Width;
                double dy = parent_canvas.plot_area.Height;

                Pen pen = Factory.CreateFrozenPen(Factory.
                    CreateFrozenSolidColorBrush(color), 1);
                for (int i = 0; i + 1 < list.Count; i++)
                {
                    List<double> start_data = list[i].ListData;
                    List<double> end_data = list[i + 1].ListData;
                    if (start_data.Count >= 2 && end_data.Count >= 2)
                    {
                        double d1 = start_data[0];
                        double d2 = start_data[1];
                        double d3 = end_data[0];
                        double d4 = end_data[1];
                        int start_index = parent_canvas.axis_x.value_to_index(list[i].time); //转变为坐标值
                        int end_index = parent_canvas.axis_x.value_to_index(list[i + 1].time); //转变为坐标值
                        if (start_index >= 0 && end_index >= 0 && (end_index - start_index) == 1)
                        {

                            double x1_start = start_index * (stick_width + stick_interval) + parent_canvas.default_margin_x + offset_point.X + stick_width / 2;

                            double y1_start = dy * (1 - parent_canvas.axis_y.value_to_ratio(d1)) + offset_point.Y;
                            double y2_start = dy * (1 - parent_canvas.axis_y.value_to_ratio(d2)) + offset_point.Y;


                            double x1_end = end_index * (stick_width + stick_interval) + parent_canvas.default_margin_x + offset_point.X + stick_width / 2;

                            double y1_end = dy * (1 - parent_canvas.axis_y.value_to_ratio(d3)) + offset_point.Y;
                            double y2_end = dy * (1 - parent_canvas.axis_y.value_to_ratio(d4)) + offset_point.Y;

                            // When neighbouring slots are less than a pixel apart, the band is
                            // widened to 1 px so it stays visible. For example, a pitch of 0.5
                            // gives an end x of start + 1.
                            if (Math.Abs(x1_end - x1_start) < 1)
                            {
                                if (x1_end > x1_start)
                                {
                                    x1_end = x1_start + 1;
                                }
                                else
                                {
                                    if (x1_end < x1_start)
                                    {
                                        x1_end = x1_start - 1;
                                    }
                                }
                            }



                            PointCollection polyLinePointCollection = new PointCollection();//画折线点坐标
                            PathFigure pathFigure = new PathFigure();
                            PolyLineSegment polyLine = new PolyLineSegment();//画线类型
                            pathFigure.IsClosed = true;
                            pathFigure.IsFilled = true;

                            polyLinePointCollection.Add(new Point(x1_start, y1_start));
                            polyLine.Points.Add(new Point(x1_start, y2_start));
                            polyLine.Points.Add(new Point(x1_end, y2_end));
                            polyLine.Points.Add(new Point(x1_end, y1_end));

                            pathFigure.StartPoint = polyLinePointCollection[0];
                            PathSegmentCollection myPathSegmentCollection = new PathSegmentCollection();
                            myPathSegmentCollection.Add(polyLine);
                            pathFigure.Segments = myPathSegmentCollection;
                            PathFigureCollection pathFigureCollection = new PathFigureCollection();
                            pathFigureCollection.Add(pathFigure);
                            PathGeometry pathGeometry = new PathGeometry();
                            pathGeometry.Figures = pathFigureCollection;

                            dc.DrawGeometry(pen.Brush, null, pathGeometry);
                        }


                    }
                }



            }


            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// java-script 点框
        /// </summary>
        public void plot_dot_rectangle(List<SeriesPointItem> list, double high, double low)
        {
            try
            {
                if (!parent_canvas.IsVisible)
                {
                    return;
                }
                Point offset_point = parent_canvas.plot_area.TopLeft;
                double dx = parent_canvas.plot_area.Width;
                double dy = parent_canvas.plot_area.Height;

                double left_x = parent_canvas.plot_area.TopLeft.X;

                double w = stick_width;
                double hw = w / 2;
                for (int i = 0; i + 1 < list.Count; i += 2)
                {
                    SeriesPointItem start = list[i];
                    SeriesPointItem end = list[i + 1];

                    double d1 = start.ListData[0];


                    int index = parent_canvas.axis_x.value_to_index(start.time); //转变为坐标值
                    double x_start = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + offset_point.X;
                    if (index == -1)
                    {
                        continue;
                    }
                    double y_start = dy * (1 - parent_canvas.axis_y.value_to_ratio(d1)) + offset_point.Y;


                    d1 = end.ListData[0];
                    double x_end = x_start + stick_width;

                    double y_end = dy * (1 - parent_canvas.axis_y.value_to_ratio(d1)) + offset_point.Y;

                    System.Drawing.Color _stringcolor = System.Drawing.ColorTranslator.FromHtml(start.Color);
                    Pen pen = Factory.CreateFrozenPen(Factory.
                        CreateFrozenSolidColorBrush(System.Windows.Media.Color.FromArgb(_stringcolor.A, _stringcolor.R, _stringcolor.G, _stringcolor.B)), 
                        1,
                        new DashStyle(new DoubleCollection { 3, 5 }, 0));
                    dc.DrawRectangle(null, pen, new Rect(new Point(x_start, y_start), new Point(x_end, y_end)));


                }


            }


            catch (Exception ex)
            {


            }
        }

        /// <summary>
        /// java-script 文本
        /// </summary>
        public void plot_text(List<SeriesPointItem> list, double high, double low)
        {
            try
            {
                if (!parent_canvas.IsVisible)
                {
                    return;
                }
                Point offset_point = parent_canvas.plot_area.TopLeft;
                double dx = parent_canvas.plot_area.Width;
                double dy = parent_canvas.plot_area.Height;

                for (int i = 0; i < list.Count; i++)
                {
                    SeriesPointItem start = list[i];

                    double d = start.ListData[0];


                    int index = parent_canvas.axis_x.value_to_index(start.time); //转变为坐标值
                    double x_start = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + offset_point.X - 2.5;
                    if (index == -1)
                    {
                        continue;
                    }
                    double y_start = dy * (1 - parent_canvas.axis_y.value_to_ratio(d)) + offset_point.Y;
                    Regex r = new Regex("^\\d+");
                    if (r.IsMatch(start.Color))
                    {
                        var brush = IndexedPalette.IndexToBrush(Convert.ToInt32(start.Color));
                        var text = Theme.Fonts.MakeFormattedText(start.Text, brush, Constants.LabelFontSize);
                        dc.DrawText(text, new Point(x_start, y_start));
                    }
                    else
                    {
                        System.Drawing.Color _stringcolor = System.Drawing.ColorTranslator.FromHtml(start.Color);
                        var text = Theme.Fonts.MakeFormattedText(start.Text, Factory.CreateFrozenSolidColorBrush(System.Windows.Media.Color.FromArgb(_stringcolor.A, _stringcolor.R, _stringcolor.G, _stringcolor.B)), Constants.LabelFontSize);
                        dc.DrawText(text, new Point(x_start, y_start));
                    }


                }


            }


            catch (Exception ex)
            {


            }
        }

        /// <summary>
        /// java-script COLORSTICK
        /// </summary>
        public void plot_StickLine(List<SeriesPointItem> list, double high, double low)
        {
            try
            {
                if (!parent_canvas.IsVisible)
                {
                    return;
                }
                Point offset_point = parent_canvas.plot_area.TopLeft;
                double dx = parent_canvas.plot_area.Width;
                double dy = parent_canvas.plot_area.Height;

                for (int i = 0; i < list.Count; i++)
                {
                    SeriesPointItem start = list[i];

                    double d1 = start.ListData[0];
                    double d2 = start.ListData[1];
                    if (double.IsNaN(d1) || double.IsNaN(d2))
                    {
                        continue;
                    }

                    int index = parent_canvas.axis_x.value_to_index(start.time); //转变为坐标值
                    double x_start = index * (stick_width + stick_interval) + parent_canvas.default_margin_x + offset_point.X;

                    double x1_start = index * (stick_width + stick_interval) + parent_canvas.default_margin_x;

                    double w = stick_width;
                    // The centre uses the same rule as candle wicks: for width 5, x1 + 2 - 0.5 =
                    // x1 + 1.5.
                    x_start = x1_start + (w - 1) / 2 - 0.5 + offset_point.X;

                    if (index == -1)
                    {
                        continue;
                    }
                    double y1_start = dy * (1 - parent_canvas.axis_y.value_to_ratio(d1)) + offset_point.Y;
                    double y2_start = dy * (1 - parent_canvas.axis_y.value_to_ratio(d2)) + offset_point.Y;

                    Brush _fill = null;



                    Pen outline_pen = null;
                    try
                    {
                        // "PaletteN" picks palette entry N, and any N outside 0 to 19 falls back
                        // to 1, so "Palette25" uses entry 1 and "Palette7" uses entry 7. Anything
                        // else is parsed as an HTML colour, and a parse failure also falls back to
                        // entry 1.
                        if (start.Color.IndexOf("Palette") >= 0)
                        {
                            int _val = Convert.ToInt32(start.Color.Replace("Palette", ""));
                            if (_val > 19 || _val < 0)
                            {
                                _val = 1;
                            }

                            _fill = Theme.Brushes[IndexedPalette.IndexToBrushKey(_val)];
                            outline_pen = Factory.CreateFrozenPen(_fill, 1);
                        }
                        else
                        {
                            System.Drawing.Color _stringcolor = System.Drawing.ColorTranslator.FromHtml(start.Color);
                            _fill = Factory.CreateFrozenSolidColorBrush(System.Windows.Media.Color.FromArgb(_stringcolor.A, _stringcolor.R, _stringcolor.G, _stringcolor.B));
                            outline_pen = Factory.CreateFrozenPen(_fill, 1);

                        }
                    }
                    catch (Exception ex)
                    {
                        _fill = Theme.Brushes[IndexedPalette.IndexToBrushKey(1)];
                        outline_pen = Factory.CreateFrozenPen(_fill, 1);
                    }

                    // Text "2" keeps only the outline and drops the fill.
                    if (start.Text == "2")
                    {
                        _fill = null;
                    }

                    dc.DrawRectangle(_fill, outline_pen, new Rect(new Point(x_start - start.width / 2, y1_start), new Point(x_start + start.width / 2, y2_start)));



                }


            }


            catch (Exception ex)
            {


            }
        }

        /// <summary>
        /// java-script 横向输出
        /// </summary>
        public void plot_logger(List<SeriesPointItem> list, double high, double low)
        {
            try
            {
                if (!parent_canvas.IsVisible)
                {
                    return;
                }
                if (list.Count == 0)
                {
                    return;
                }
                Point offset_point = parent_canvas.plot_area.TopLeft;
                double dx = parent_canvas.plot_area.Width;
                double dy = parent_canvas.plot_area.Height;

                string str = "";
                for (int i = 0; i < list.Count; i++)
                {
                    str += list[i].Text;
                }

                System.Drawing.Color _stringcolor = System.Drawing.ColorTranslator.FromHtml(list[0].Color);
                var text = Theme.Fonts.MakeFormattedText(str, Theme.Brushes[BrushKeys.Blue6], Constants.LabelFontSize);


                dc.DrawText(text, new Point(0, 0));



            }


            catch (Exception ex)
            {


            }
        }
        #endregion

        #region 

        /// <summary>
        /// Returns two points sharing one x, at the y of the begin value and the end value. The y
        /// values are snapped before the plot offset is added. A date with no slot gives x = -1.
        /// </summary>
        public Tuple<Point, Point> column_point_to_drawing_point(column_point ppt, Point offset_point,
            double width, double height)
        {
            int index = parent_canvas.axis_x.value_to_index(ppt.date_time); //转变为坐标值
            double x_offset = index * (stick_width + stick_interval) + parent_canvas.default_margin_x;
            double x = x_offset + offset_point.X;
            if (index == -1)
            {
                x = -1;
            }
            double start_y = Misc.fix_delta_yvalue(height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.begin_value))) + offset_point.Y;
            double end_y = Misc.fix_delta_yvalue(height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.end_value))) + offset_point.Y;


            Point start_point = new Point(x, start_y);
            Point end_point = new Point(x, end_y);

            return new Tuple<Point, Point>(start_point, end_point);
        }


        /// <summary>
        /// Draws a column or a thin stick for each point from its begin value to its end value. The
        /// colours depend on the scheme, and every column is placed at its slot centre. Unlike the
        /// other series, points with a NaN end value or no slot are skipped here, and thinning is
        /// applied except to the bar that holds the series high.
        /// </summary>
        public void plot_column(ISeriesData series_data, Color_Schemes schemes, Color color, bool is_little_column)
        {
            if (series_data == null || series_data.is_empty || !(series_data is column_series_data))
            {
                return;
            }


            Point offset_point = parent_canvas.plot_area.TopLeft;
            double dx = parent_canvas.plot_area.Width;
            double dy = parent_canvas.plot_area.Height;
            column_series_data current_series_data = series_data as column_series_data;
            int offset = 0;
            int pointscount = current_series_data.points.Count;
            int adjusted_count = (int)(dx / (stick_width + stick_interval));
            if (pointscount > 0)
            {
                if ((stick_width < 1) && (adjusted_count > pointscount + 100))  //show too many sticks, digit
                {
                    // Here the cast to int happens before the multiplication, so the steps are
                    // coarser than in the candle routines. Width 0.5 and interval 0.3 give
                    // (int)1.25 × 2 = 2. In the other branch, 2 px per point gives (int)0.5 × 4 =
                    // 0, so no thinning; 0.5 px per point, as with ActualWidth 400 and 801 points,
                    // gives 2 × 4 = 8.
                    offset = (int)(1 / (stick_width + stick_interval)) * 2;
                }
                else
                {
                    double pix_per_unit = parent_canvas.ActualWidth / (pointscount - 1);
                    offset = (int)(1 / pix_per_unit) * 4;
                }
            }


            int i = 0;
            double prev_value = 0;

            double left_x = parent_canvas.plot_area.TopLeft.X;
            double highest = current_series_data.highest;


            double w = stick_width;
            double hw = left_x + w / 2;
            foreach (column_point pt in current_series_data.points)
            {
                if (i == adjusted_count)
                {
                    return;
                }
                if (double.IsNaN(pt.end_value))
                {
                    i++;
                    continue;
                }

                // The bar whose end value equals the series highest is kept even when thinning
                // would skip it.
                if (offset > 0 && i % offset != 0 && pt.end_value != highest) //must say stick_width smaller than 1
                {
                    i++;
                    continue;

                }

                var xtemp = parent_canvas.axis_x.value_to_index(pt.date_time); //转变为坐标值
                if (xtemp < 0)
                {
                    i++;
                    continue;
                }


                // hw includes the plot area's left edge, so x is the slot centre in canvas
                // coordinates and replaces the x from the tuple.
                double x = xtemp * (stick_width + stick_interval) + parent_canvas.default_margin_x + hw; //坐标是这个点数据在图上的位置



                Tuple<Point, Point> temppoints = column_point_to_drawing_point(pt, offset_point,
                    dx, dy);
                Point start_point = temppoints.Item1;
                Point end_point = temppoints.Item2;
                start_point.X = x;
                end_point.X = x;
                Pen pen = null;
                Brush brush = Theme.Brushes[BrushKeys.F1];

                // For COLORSTICK, the pen is the fall pen when the begin value sits above the end
                // value on screen (smaller y) and the rise pen otherwise. The fill stays F1.
                // COLORSTICK_Wide also switches the fill the same way.
                if (schemes == Color_Schemes.COLORSTICK)
                {
                    pen = Theme.Pens[RisePenkey];
                    if (temppoints.Item1.Y < temppoints.Item2.Y)
                    {
                        pen = Theme.Pens[FallPenkey];
                    }
                }
                else if (schemes == Color_Schemes.COLORSTICK_Wide)
                {
                    pen = Theme.Pens[RisePenkey];
                    brush = Theme.Brushes[RiseBrushkey];
                    if (temppoints.Item1.Y < temppoints.Item2.Y)
                    {
                        pen = Theme.Pens[FallPenkey];
                        brush = Theme.Brushes[FallBrushkey];
                    }
                }
                else if (schemes == Color_Schemes.DEFAULT || schemes == Color_Schemes.VOLSTICK)
                {

                    pen = Theme.Pens[RisePenkey];
                    if (temppoints.Item1.Y < temppoints.Item2.Y)
                    {
                        pen = Theme.Pens[PenKeys.DataFall];
                    }

                    // For DEFAULT and VOLSTICK, the fill follows the bar's price move. Open and
                    // close within 0.00001 count as equal, and then the close is compared with the
                    // last close seen. prev_value starts at 0, so a first flat bar with a positive
                    // close counts as rising. Missing prices give the rise fill, and a fall fill
                    // also forces the fall pen.
                    if (!double.IsNaN(pt.close_price) && !double.IsNaN(pt.open_price))
                    {
                        if (pt.close_price - pt.open_price < 0.00001 && pt.close_price - pt.open_price > -0.00001)
                        {
                            if (pt.close_price > prev_value)
                            {
                                brush = Theme.Brushes[RiseBrushkey];
                            }
                            else
                            {
                                brush = Theme.Brushes[FallBrushkey];
                            }

                        }
                        else if (pt.close_price > pt.open_price)
                        {
                            brush = Theme.Brushes[RiseBrushkey];
                        }
                        else
                        {
                            brush = Theme.Brushes[FallBrushkey];
                        }


                        prev_value = pt.close_price;
                    }
                    else
                    {
                        brush = Theme.Brushes[RiseBrushkey];
                    }
                    if (brush == Theme.Brushes[FallBrushkey])
                    {
                        pen = Theme.Pens[FallPenkey];
                    }

                }
                else
                {
                    // Any other scheme uses the given colour for the outline. The two
                    // Without_Brush schemes leave the column unfilled.
                    if (schemes == Color_Schemes.Custom_Without_Brush || schemes == Color_Schemes.Palette_Without_Brush)
                    {
                        brush = null;
                    }
                    else
                    {
                        brush = Factory.CreateFrozenSolidColorBrush(color);
                    }

                    pen = Factory.CreateFrozenPen(Factory.CreateFrozenSolidColorBrush(color), 1);
                }



                // A little column is a single line one pixel left of centre. A full column is a
                // rectangle from x - w/2 - 0.5 to x + w/2 - 1.5, which is w - 1 wide; width 5
                // spans x - 3 to x + 1. Rect orders its corners, so a begin value above or below
                // the end value works either way.
                if (is_little_column)
                {
                    start_point.X -= 1; end_point.X -= 1;
                    dc.DrawLine(pen, start_point, Misc.fix_new_point(end_point));
                    i++;
                }
                else
                {
                    end_point.X -= w / 2 + 0.5; start_point.X += w / 2 - 1.5;
                    dc.DrawRectangle(brush, pen, new Rect(end_point, start_point));
                    i++;
                }


            }
        }

        /// <summary>
        /// Maps a point to its slot's left edge and its axis y, with no base value and no clamping.
        /// A date with no slot gives x = -1.
        /// </summary>
        public Point polyline_point_to_drawing_point(macd_ding_beili_point ppt, Point offset_point,
          double width, double height)
        {
            int x_index = parent_canvas.axis_x.value_to_index(ppt.date_time);
            double x_offset = x_index * (stick_width + stick_interval) + parent_canvas.default_margin_x;
            double x = x_offset + offset_point.X;
            if (x_index == -1)
            {
                x = -1;
            }
            double y = height * (1 - parent_canvas.axis_y.value_to_ratio(ppt.value)) + offset_point.Y;


            return new Point(x, y);

        }
         
        #endregion



        public override Point get_move_next_point(int offest, System.DateTime date_time,ref double value)
        {
            return new Point();
        }




        /// <summary>
        /// A segment queued by CalculatePointToList. For wicks it holds the line's top and bottom;
        /// for bodies, the top-left and bottom-right corners.
        /// </summary>
        public class CandlePlotStruct
        {
            public Point Start;
            public Point End;
        }

        /// <summary>
        /// When set, rising candle bodies are filled with F1 and outlined with the rise pen, even
        /// when custom colours are on.
        /// </summary>
        public bool is_over_lap_series;

        public bool show_cap = true;
        /// <summary>
        /// These lists are instance state that CalculatePointToList fills and plot_Kline drains, so
        /// only one plot_Kline call may use them at a time.
        /// </summary>
        private List<CandlePlotStruct> list_rise_line = new List<CandlePlotStruct>();
        private List<CandlePlotStruct> list_rise_rectangle = new List<CandlePlotStruct>();
        private List<CandlePlotStruct> list_fall_line = new List<CandlePlotStruct>();
        private List<CandlePlotStruct> list_fall_rectangle = new List<CandlePlotStruct>();


        /// <summary>
        /// Holds the context between OpenRender and CloseRender and is null outside a render pass;
        /// every drawing call in this class goes through it.
        /// </summary>
        private DrawingContext dc = null;

        /// <summary>
        /// Set by plot_Kline when custom colours are requested and read by CalculatePointToList;
        /// the values stay set between calls.
        /// </summary>
        private Pen diy_pen;
        private Brush diy_brush;

        /// <summary>
        /// When true, plot_Kline leaves the gridlines and axes to the canvas.
        /// </summary>
        public bool IsMainPack;
        
        /// <summary>
        /// Passed as the base value to the y axis in the candle, curve and nine-count mappings. NaN
        /// makes candle drawing use the first point's open instead.
        /// </summary>
        public double base_value_for_y_percent = -1;
    }
}
