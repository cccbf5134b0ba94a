/*
 * Mouse tool that draws a wave ruler over three presses, driven by the drawline state held on the
 * canvas singleton. With no drawing in progress, a press may snap to the _is_ci_xi_state point, is
 * clamped into the main chart's plot area and the real width, sets the state to add_drawline and
 * adds a GraphicsWaveRuler. The second press only advances the state; the third ends the drawing
 * and, unless continuing is enabled, returns to the pointer tool.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.Widgets {
    internal class ToolWaveRuler : ToolObject {
        #region 构造函数

        public ToolWaveRuler() {
            try {
                 System.IO.MemoryStream ms = new System.IO.MemoryStream(Module.Charting.Resource.Line);
                ToolCursor = new Cursor(ms);
            }
            catch (System.Exception ex) {
            }
        }

        #endregion

        #region 事件操作

        public override void OnMouseDown(DrawingCanvas drawingCanvas,MouseButtonEventArgs e) {
            Point point = e.GetPosition(drawingCanvas);
            // Any state other than none means a ruler is already being placed, so this press
            // advances that ruler instead of starting another.
            if (DrawingCanvas_instance.get_instance()._drawline_state != drawline_state.none) {
                if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline) {
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawling_third_point;
                    return;
                }
                else if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawling_third_point) {
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
                    // When continuing is enabled, the tool stays selected and the next press
                    // starts a new ruler.
                    if (!DrawingCanvas_instance.get_instance().is_continue_when_draw_finish) {
                        drawingCanvas.Tool = ToolType.Pointer;
                        drawline_instance.get_instance().reset_toolbat_state();
                        drawingCanvas.Cursor = HelperFunctions.DefaultCursor;
                    }
                    drawingCanvas.ReleaseMouseCapture();
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
                    is_move_over_min_limit = move_over_min_limit_state.none;
                }
                return;
            }
            else if (DrawingCanvas_instance.get_instance()._is_ci_xi_state && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible) {
                var xi_point = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
                // A negative X from the lookup means there is no snap point, so the raw press
                // position is kept.
                if (xi_point.X >= 0) {
                    point = xi_point;
                }
            }
            last_point = point;
            is_move_over_min_limit = move_over_min_limit_state.start_move;
            var plotArea = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
            // A press left of the plot area lands one pixel inside it, while the other three edges
            // clamp exactly onto the boundary.
            if (point.X < plotArea.Left) {
                point.X = plotArea.Left + 1;
            }
            else if (point.X > plotArea.Right) {
                point.X = plotArea.Right;
            }

            if (point.Y < plotArea.Top) {
                point.Y = plotArea.Top;
            }
            else if (point.Y > plotArea.Bottom) {
                point.Y = plotArea.Bottom;
            }
            var dt = drawline_instance.get_instance()._Widget.get_x_time_from_point(point.X, false);
            // A time whose year is 1, as in default(DateTime), means no time lies under X, so the
            // point moves to the real width.
            if (dt.Year == 1) {
                point.X = drawline_instance.get_instance()._Widget.get_real_width();
            }
            DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
            var real_width = drawline_instance.get_instance()._Widget.get_real_width();
            if (point.X > real_width) {
                point.X = real_width;
            }
            // The second point starts one pixel right of the first, and the third is (-1, -1)
            // until placed.
            AddNewObject(drawingCanvas,new GraphicsWaveRuler(point, new Point(point.X + 1, point.Y), new Point(-1, -1), drawingCanvas.LineWidth, DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true), true);
        }

        #endregion
    }
}
