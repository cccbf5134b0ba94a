/*
 * Provides a three-click wave-ruler tool driven by the shared drawline state. The first press
 * creates a GraphicsWaveRuler at a clamped point. The second press advances the state to
 * third-point placement. The third press finishes the shape and, unless continuous drawing is
 * enabled, returns the canvas to the pointer tool.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.IO;
using Weldalio.Sdk;

namespace Module.Charting
{
    class ToolWaveRuler : ToolObject
    {
        public ToolWaveRuler()
        {
            try
            {
                System.IO.MemoryStream stream = new System.IO.MemoryStream(Resource.Line);
                this.ToolCursor = new System.Windows.Input.Cursor(stream);
            }
            catch (Exception)
            {

            }
        }

        public override void OnMouseDown(DrawingCanvas drawingCanvas, System.Windows.Input.MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(drawingCanvas);

            switch (DrawingCanvas_instance.get_instance()._drawline_state)
            {
                case drawline_state.none:
                    // Snapping applies only when the snap mode is on and the current candle canvas
                    // is visible. A negative X from the snap lookup means no snap point, and the
                    // raw point is kept.
                    if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
                    {
                        Point cixi_point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
                        if (cixi_point.X >= 0)
                        {
                            point = cixi_point;
                        }
                    }
                    last_point = point;
                    is_move_over_min_limit = ToolObject.move_over_min_limit_state.start_move;

                    // Unlike the text tool, the point is clamped to the full plot area with no
                    // margin; only the left edge is nudged inward by one pixel.
                    Rect rect = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

                    if (point.X < rect.Left)
                    {
                        point.X = rect.Left + 1;
                    }
                    else if (point.X > rect.Right)
                    {
                        point.X = rect.Right;
                    }

                    if (point.Y < rect.Top)
                    {
                        point.Y = rect.Top;
                    }
                    else if (point.Y > rect.Bottom)
                    {
                        point.Y = rect.Bottom;
                    }

                    {
                        DateTime time = drawline_instance.get_instance()._Widget.get_x_time_from_point(point.X, false);
                        // Year 1 (DateTime.MinValue) means the X has no time. X then moves to the
                        // real width, which is also the upper bound applied just below.
                        if (1 == time.Year)
                        {
                            point.X = drawline_instance.get_instance()._Widget.get_real_width();
                        }
                    }

                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
                    {
                        double real_width = drawline_instance.get_instance()._Widget.get_real_width();
                        if (point.X > real_width)
                        {
                            point.X = real_width;
                        }
                    }
                    // The second point sits one pixel to the right at the same height, and the
                    // third is passed as (-1, -1) at this stage.
                    AddNewObject(drawingCanvas, new GraphicsWaveRuler(point, new Point(point.X + 1, point.Y), new Point(-1, -1), drawingCanvas.LineWidth, DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true), true);
                    break;
                // The second press places no object; it only moves the state on to third-point
                // placement.
                case drawline_state.add_drawline:
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawling_third_point;
                    break;
                case drawline_state.add_drawling_third_point:
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
                    //是否重用画图工具
                    if (false == DrawingCanvas_instance.get_instance().is_continue_when_draw_finish)
                    {
                        //加载博子指针
                        drawingCanvas.Tool = ToolType.Pointer;
                        //把系统按钮和博子按钮都设置为false
                        drawline_instance.get_instance().reset_toolbat_state();
                        drawingCanvas.Cursor = HelperFunctions.DefaultCursor;
                    }

                    // Capture is released and the state is reset in both cases, so the next press
                    // starts a new ruler.
                    drawingCanvas.ReleaseMouseCapture();
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
                    is_move_over_min_limit = ToolObject.move_over_min_limit_state.none;
                    break;
            }
        }
    }
}
