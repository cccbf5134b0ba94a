/*
 * Places a GraphicsVerticalLine through one press point, with x capped at the chart's real width.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk.Quotes;

namespace Weldalio.Widgets
{
    class ToolVerticalLine : ToolObject
    {
        public ToolVerticalLine()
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


            // BaseOnMouseDown may move point; a false result drops the press.
            if (!BaseOnMouseDown(ref point))
                return;



            // Unlike the two-point tools, the shared drawing state is not set to add_drawline
            // here.
            double real_width = drawline_instance.get_instance()._Widget.get_real_width();

            if (point.X > real_width)
            {
                point.X = real_width;
            }










            // Example: with real width 640, a press at x 700 places the line at x 640.
            AddNewObject(drawingCanvas, new GraphicsVerticalLine(point,
                drawingCanvas.LineWidth,
                DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true), true);
        }


    }
}
