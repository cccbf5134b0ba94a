/*
 * Starts a GraphicsFibonacciLine from a mouse press, clamping the point inside the main chart's
 * plot area before seven anchor points are built from it. A press while a drawing is in progress
 * only ends it, as the shared state goes from add_drawline back to none.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk.Quotes;

namespace Weldalio.Widgets
{
    class ToolFibonacciLine : ToolObject
    {
        public ToolFibonacciLine()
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
            if (DrawingCanvas_instance.get_instance()._drawline_state != drawline_state.none)
            {
                if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline)
                {
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
                }

                return;
            }


            Point point = e.GetPosition(drawingCanvas);
            last_point = point;
            is_move_over_min_limit = move_over_min_limit_state.start_move;

            Rect drawarea = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;

            // The inset is uneven: left and top edges become Left+1 and Top+1, right and bottom
            // ones Right-2 and Bottom-2; e.g. with a plot area from 0 to 500, x 520 becomes 498.
            if (point.X < drawarea.Left)
            {
                point.X = drawarea.Left + 1;
            }
            else if (point.X > drawarea.Right)
            {
                point.X = drawarea.Right - 2;
            }

            if (point.Y < drawarea.Top)
            {
                point.Y = drawarea.Top + 1;
            }
            else if (point.Y > drawarea.Bottom)
            {
                point.Y = drawarea.Bottom - 2;
            }

            
            DateTime tt = drawline_instance.get_instance()._Widget.get_x_time_from_point(point.X,false);

            // A time whose year is 1 is treated as no bar at that x, so x moves to the chart's
            // real width.
            if (tt.Year == 1)
            {
                point.X = drawline_instance.get_instance()._Widget.get_real_width();
            }

            // The first point is the press itself and the other six share its x one pixel lower,
            // so the shape begins with a one-pixel span.
            Point first_fib = new Point(point.X, point.Y);
            Point second_fib = new Point(point.X, point.Y + 1);
            Point third_fib = new Point(point.X, point.Y + 1);
            Point fourth_fib = new Point(point.X, point.Y + 1);
            Point fifth_fib = new Point(point.X, point.Y + 1);
            Point six_fib = new Point(point.X, point.Y + 1);
            Point seven_fib = new Point(point.X, point.Y + 1);
            GraphicsFibonacciLine g = new GraphicsFibonacciLine(first_fib, second_fib, third_fib, fourth_fib, fifth_fib, six_fib, seven_fib, 
                drawingCanvas.LineWidth,
                DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true, false);

            DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
            AddNewObject(drawingCanvas, g,true);
        }


    }
}
