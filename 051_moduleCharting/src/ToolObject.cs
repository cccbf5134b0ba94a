/*
 * Shared mouse handling for the chart drawing tools. A subclass's mouse-down calls
 * BaseOnMouseDown, which may snap the point, clamps it to the plot area, records last_point and
 * starts the move threshold. The subclass then adds its graphic through AddNewObject, which
 * removes the dashed guide, clips the graphic and captures the mouse. OnMouseMove drags handle 2,
 * or handle 3 for a third point, of the last graphic once the pointer has moved 10 pixels, and
 * draws a dashed guide while idle. OnMouseUp normalizes the last graphic, releases capture and
 * resets the drawing state shared in DrawingCanvas_instance.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;

namespace Module.Charting
{
    public abstract class ToolObject : Tool
    {
        /// <summary>
        /// The state is none until BaseOnMouseDown sets start_move. It becomes has_over_min_limit
        /// when OnMouseMove sees 10 pixels or more on either axis, and OnMouseUp sets it back to
        /// none.
        /// </summary>
        public enum move_over_min_limit_state
        {
            none,
            start_move,
            has_over_min_limit
        };//当鼠标移动画斜线是否超过最小移动值限制
        //画斜线的虚线
        private static List<GraphicsLine> list_dash_line = new List<GraphicsLine>();
        Cursor toolCursor;
        /// <summary>
        /// Setting the cursor also applies it to the current main chart.
        /// </summary>
        public Cursor ToolCursor
        {
            get { return toolCursor; }
            set
            {
                toolCursor = value;
                drawline_instance.get_instance().get_cur_main_chart().Cursor = toolCursor;
            }
        }
        /// <summary>
        /// The mouse-down point after snapping but before clamping. The 10-pixel test and
        /// ToolRectangleBase's unchanged-position test compare against it.
        /// </summary>
        public Point last_point;
        public move_over_min_limit_state is_move_over_min_limit;
        /// <summary>
        /// Set when a three-point tool's first release comes without a drag past the threshold.
        /// </summary>
        private bool is_second_point_by_click = false;
        /// <summary>
        /// Parallel, channel and wave-ruler tools need a third point. Their first release switches
        /// to third-point placement only after a drag past the threshold; after a plain click, the
        /// release of the second click leaves the third-point placement running. They return
        /// before releasing capture, so the next moves keep reaching this tool.
        /// </summary>
        public override void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            if (drawingCanvas.Count > 0)
            {
                // normalize sizes for all objects
                drawingCanvas[drawingCanvas.Count - 1].Normalize();
            }
            if (is_second_point_by_click && DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawling_third_point)
            {
                is_second_point_by_click = false;
                return;
            }
            // && binds tighter than ||, so each line pairs one tool type with the add_drawline
            // state.
            if (this is ToolParallelLine && DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline
                || this is ToolChannelLine && DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline
                || this is ToolWaveRuler && DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline)
            {
                if (is_move_over_min_limit == move_over_min_limit_state.has_over_min_limit)
                {
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawling_third_point;
                }
                else
                {
                    is_second_point_by_click = true;
                }
                return;
            }
            // When drawing is not continued, the canvas returns to the pointer tool; otherwise the
            // same tool stays active.
            if (DrawingCanvas_instance.get_instance().is_continue_when_draw_finish == false)
            {
                // switch back to pointer
                drawingCanvas.Tool = ToolType.Pointer;
                drawingCanvas.Cursor = HelperFunctions.DefaultCursor;
            }
            // Releases the capture taken in AddNewObject and resets the shared state, the
            // threshold and the click flag, so the next mouse-down starts fresh.
            drawingCanvas.ReleaseMouseCapture();
            DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
            is_move_over_min_limit = move_over_min_limit_state.none;
            is_second_point_by_click = false;
        }
        public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
            Point pt = e.GetPosition(drawingCanvas);
            // The move that first crosses 10 pixels from last_point only flips the state and
            // returns, so it moves no handle. For example, a press at (100, 50) and a move to
            // (105, 61) crosses on Y.
            if (is_move_over_min_limit == move_over_min_limit_state.start_move)
            {
                if (Math.Abs(pt.X - last_point.X) >= 10 || Math.Abs(pt.Y - last_point.Y) >= 10)
                {
                    is_move_over_min_limit = move_over_min_limit_state.has_over_min_limit;
                    return;
                }
            }
            drawingCanvas.Cursor = ToolCursor;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // A pressed drag by a three-point tool moves handle 2 only during add_drawline,
                // and it returns before the guide code. In other states it falls through to the
                // checks below.
                if (this is ToolParallelLine || this is ToolChannelLine || this is ToolWaveRuler)
                {
                    if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline)
                    {
                        if (is_move_over_min_limit == move_over_min_limit_state.start_move)
                        {
                            return;
                        }
                        if (drawingCanvas.Count > 0)
                        {
                            // move the second handle of the last added object
                            drawingCanvas[drawingCanvas.Count - 1].MoveHandleTo(e.GetPosition(drawingCanvas), 2);
                        }
                        return;
                    }
                }
                else
                {
                    // Moves within the threshold are ignored, so a click does not stretch the new
                    // graphic.
                    if (is_move_over_min_limit == move_over_min_limit_state.start_move)
                    {
                        return;
                    }
                    if (drawingCanvas.Count > 0)
                    {
                        // move the second handle of the last added object
                        drawingCanvas[drawingCanvas.Count - 1].MoveHandleTo(e.GetPosition(drawingCanvas), 2);
                        DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none; //防止没有微调数据时这个值无法恢复none
                    }
                }
            }
            // These checks also run with the button up, so after a click the last graphic follows
            // the pointer: by handle 2 while placing the second point, and by handle 3 while
            // placing the third.
            if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline)
            {
                if (drawingCanvas.Count > 0)
                {
                    // also move the second handle of the last added object
                    drawingCanvas[drawingCanvas.Count - 1].MoveHandleTo(e.GetPosition(drawingCanvas), 2);
                }
            }
            else if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawling_third_point)
            {
                if (drawingCanvas.Count > 0)
                {
                    // move the third handle of the last added object
                    drawingCanvas[drawingCanvas.Count - 1].MoveHandleTo(e.GetPosition(drawingCanvas), 3);
                }
            }
            // The static list_dash_line holds at most one guide line, shared by every tool. The
            // line is created only for the listed line tools, with the button up and no drawing in
            // progress, and it is clipped to the canvas. Once it exists it follows the pointer
            // whatever the tool.
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                if (list_dash_line.Count <= 0)
                {
                    if ((drawingCanvas.Tool == ToolType.ArrowLine ||
                        drawingCanvas.Tool == ToolType.HalfLine ||
                        drawingCanvas.Tool == ToolType.Line ||
                        drawingCanvas.Tool == ToolType.SegLine ||
                        drawingCanvas.Tool == ToolType.HorizonLine ||
                        drawingCanvas.Tool == ToolType.ParallelLine ||
                        drawingCanvas.Tool == ToolType.VerticalLine ||
                        drawingCanvas.Tool == ToolType.AmplitudeRuler ||
                        drawingCanvas.Tool == ToolType.TimeRuler ||
                        drawingCanvas.Tool == ToolType.WaveRuler ||
                        drawingCanvas.Tool == ToolType.ChannelLine ||
                        drawingCanvas.Tool == ToolType.SpeedResistance) && (e.LeftButton != MouseButtonState.Pressed && DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.none))
                    {
                        HelperFunctions.UnselectAll(drawingCanvas);
                        var l = new GraphicsLine { };
                        l.Clip = new RectangleGeometry(new Rect(0, 0, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight));
                        drawingCanvas.GraphicsList.Add(l);
                        list_dash_line.Add(l);
                        l.DrawDashedLine(pt, false);
                    }
                }
                else
                {
                    list_dash_line[0].DrawDashedLine(pt, false);
                }
            }
        }
        //清除画虚线
        public void clear_all_dash_line(DrawingCanvas drawingCanvas)
        {
            // Each guide line is removed from the canvas and the list is emptied, so the next
            // qualifying move creates a new one.
            foreach (var line in list_dash_line)
            {
                line.DrawDashedLine(new Point(), true);
                drawingCanvas.GraphicsList.Remove(line);
            }
            list_dash_line.Clear();
        }
        /// <summary>
        /// The new graphic is selected only when is_refresh is true. The clip uses the canvas size
        /// at this moment. The capture keeps later move and up events on this canvas until
        /// OnMouseUp releases it.
        /// </summary>
        protected void AddNewObject(DrawingCanvas drawingCanvas, GraphicsBase o, bool is_refresh = true)
        {
            //隐藏画虚线
            clear_all_dash_line(drawingCanvas);
            HelperFunctions.UnselectAll(drawingCanvas);
            if (is_refresh)
            {
                o.IsSelected = true;
            }
            // clip the object at the canvas borders
            o.Clip = new RectangleGeometry(new Rect(0, 0, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight));
            drawingCanvas.GraphicsList.Add(o);
            drawingCanvas.CaptureMouse();
        }
        public override void SetCursor(DrawingCanvas drawingCanvas)
        {
            drawingCanvas.Cursor = toolCursor;
        }
        /// <summary>
        /// No-op defaults for tools without an automatic line or a data-driven graphic.
        /// </summary>
        public override void Add_Atuo_DrawLine(DrawingCanvas drawingCanvas)
        {
        }
        public override void Add_Griphics(DrawingCanvas drawingCanvas, basic_drawing_data data)
        {
        }
        /// <summary>
        /// Changes point in place and returns whether the caller may start a new graphic.
        /// </summary>
        public bool BaseOnMouseDown(ref Point point, bool has_cixi_State = true)
        {
            // No new graphic starts while a drawing is in progress. An add_drawline state is reset
            // to none and any other state is left as is, and false is returned in both cases.
            if (DrawingCanvas_instance.get_instance()._drawline_state != drawline_state.none)
            {
                if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline)
                {
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
                }
                return false;
            }
            ///如果是开启了磁性，那么鼠标最近的点坐标为K线的high或是low 中的一个
            if (has_cixi_State && DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                var new_point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
                // A snap result with a negative X is ignored and the raw point is kept.
                if (new_point.X >= 0)
                {
                    point = new_point;
                }
            }
            last_point = point;
            is_move_over_min_limit = move_over_min_limit_state.start_move;
            Rect plot_rc = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            // For example, with Left 50 and Right 800, an X of 30 becomes 51 and 900 becomes 800.
            // Y is held between Top and Bottom.
            if (point.X < plot_rc.Left)
            {
                point.X = plot_rc.Left + 1;
            }
            else if (point.X > plot_rc.Right)
            {
                point.X = plot_rc.Right;
            }
            if (point.Y < plot_rc.Top)
            {
                point.Y = plot_rc.Top;
            }
            else if (point.Y > plot_rc.Bottom)
            {
                point.Y = plot_rc.Bottom;
            }
            var time = drawline_instance.get_instance()._Widget.get_x_time_from_point(point.X, false);
            // A time in year 1, the DateTime default, moves X to get_real_width().
            if (time.Year == 1)
            {
                point.X = drawline_instance.get_instance()._Widget.get_real_width();
            }
            return true;
        }
    }
}
