/*
 * Starts a GraphicsFibPeriodLine from a mouse press, after clamping the point into the main
 * chart's plot area and mapping an x with no bar time to the chart's real width. A press while a
 * drawing is already in progress only ends it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk.Quotes;

namespace Weldalio.Widgets
{
    class ToolFibPeriodLine : ToolObject
    {
        public ToolFibPeriodLine()
        {
            try
            {
                MemoryStream curTool = new MemoryStream(Module.Charting.Resource.Line);
                ToolCursor = new Cursor(curTool);
            }
            catch (Exception)
            {
            }
        }

        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            // In the add_drawline state the press closes the current drawing by resetting the
            // state to none; any other non-none state is left as is; either way no new shape is
            // made.
            if (DrawingCanvas_instance.get_instance()._drawline_state != drawline_state.none)
            {
                if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline)
                {
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
                }

                return;
            }


            Point point = e.GetPosition(drawingCanvas);


            // last_point keeps the raw press position, taken before clamping.
            last_point = point;
            is_move_over_min_limit = move_over_min_limit_state.start_move;

            Rect drawarea = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            // Example: with a plot area from 50 to 800, x 30 becomes 51 and x 900 becomes 800; y
            // is clamped to Top and Bottom exactly.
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

            // A year of 1, as default(DateTime) has, is taken as no bar time at this x, and x is
            // moved to the real width.
            if (tt.Year == 1)
            {
                point.X = drawline_instance.get_instance()._Widget.get_real_width();
            }

            DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
            AddNewObject(drawingCanvas, new GraphicsFibPeriodLine(point, new Point(point.X + 1, point.Y + 1),
                drawingCanvas.LineWidth,
                DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true), true);
        }
    }
}
