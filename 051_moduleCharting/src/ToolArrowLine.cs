/*
 * Begins a GraphicsArrowLine at the mouse press point, setting the shared drawing state to
 * add_drawline before the shape is added to the canvas.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk.Quotes;

namespace Weldalio.Widgets
{
    class ToolArrowLine : ToolObject
    {
        public ToolArrowLine()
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
            Point point = e.GetPosition(drawingCanvas);


            // A false result from BaseOnMouseDown, which can also move point, leaves the state and
            // canvas untouched.
            if (!BaseOnMouseDown(ref point))
                return;


            DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
            double real_width = drawline_instance.get_instance()._Widget.get_real_width();

            if (point.X > real_width)
            {
                point.X = real_width;
            }



            // The end point sits one pixel right of and below the start, so the new arrow begins
            // with two distinct points.
            AddNewObject(drawingCanvas, new GraphicsArrowLine(point, new Point(point.X+1, point.Y+ 1),
                drawingCanvas.LineWidth,
                DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true),true);
        }
    }
}
