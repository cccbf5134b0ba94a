/*
 * Draws a GraphicsParallelLine through three presses tracked in the shared drawing state: the
 * first press creates the shape and sets add_drawline, the second moves to
 * add_drawling_third_point, and the third resets to none and releases mouse capture. The first
 * press may snap to a point from get_cur_mouse_cixi_point and is clamped into the main chart's
 * plot area. This class lives in Module.Charting rather than Weldalio.Widgets.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk.Quotes;

namespace Module.Charting
{
    class ToolParallelLine : ToolObject
    {
        public ToolParallelLine()
        {
            try
            {
                MemoryStream curTool = new MemoryStream(Resource.Line);
                ToolCursor = new Cursor(curTool);
            }
            catch (Exception)
            {
            }
        }
        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(drawingCanvas);




            if (DrawingCanvas_instance.get_instance()._drawline_state != drawline_state.none)
            {
                if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline)
                {
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawling_third_point;
                }
                else if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawling_third_point)
                {
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;

                    // When is_continue_when_draw_finish is false, the tool drops back to the
                    // pointer with the default cursor and a reset toolbar; otherwise it stays
                    // ready for another shape.
                    if (!DrawingCanvas_instance.get_instance().is_continue_when_draw_finish)
                    {
                        drawingCanvas.Tool = ToolType.Pointer;
                        drawline_instance.get_instance().reset_toolbat_state();
                        drawingCanvas.Cursor = HelperFunctions.DefaultCursor;
                    }


                    drawingCanvas.ReleaseMouseCapture();

                    // is_move_over_min_limit is cleared together with the state.
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
                    is_move_over_min_limit = move_over_min_limit_state.none;
                }

                return;
            }

            // Snapping needs _is_ci_xi_state and a visible candle canvas; a returned X below 0
            // means no snap and the raw point is kept.
            if (DrawingCanvas_instance.get_instance()._is_ci_xi_state
                && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
            {
                Point cixiPoint = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
                if (cixiPoint.X >= 0)
                {
                    point = cixiPoint;
                }
            }

            last_point = point;
            is_move_over_min_limit = move_over_min_limit_state.start_move;

            Rect drawarea = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            // Clamping: x below Left becomes Left+1, above Right becomes Right; y is held between
            // Top and Bottom, e.g. y 5 with Top 20 becomes 20.
            if (point.X < drawarea.Left)
            {
                point.X = drawarea.Left + 1;
            }
            else if (point.X > drawarea.Right)
            {
                point.X = drawarea.Right;
            }

            if (point.Y < drawarea.Top)
            {
                point.Y = drawarea.Top;
            }
            else if (point.Y > drawarea.Bottom)
            {
                point.Y = drawarea.Bottom;
            }


            DateTime tt = drawline_instance.get_instance()._Widget.get_x_time_from_point(point.X,false);

            // A year of 1 is read as no bar time at this x, moving x to the real width.
            if (tt.Year == 1)
            {
                point.X = drawline_instance.get_instance()._Widget.get_real_width();
            }

            DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
            // The second and third points both start one pixel right at the same y.
            AddNewObject(drawingCanvas, new GraphicsParallelLine(point, new Point(point.X + 1, point.Y),  new Point(point.X + 1, point.Y),
                drawingCanvas.LineWidth,
                DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true),true);
        }
    }
}
