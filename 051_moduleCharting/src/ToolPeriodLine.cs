/*
 * Starts a GraphicsPeriodLine from a press accepted by BaseOnMouseDown, with the shared state set
 * to add_drawline and x capped at the chart's real width.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk.Quotes;

namespace Module.Charting
{
    class ToolPeriodLine : ToolObject
    {
        public ToolPeriodLine()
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
            // BaseOnMouseDown is called with false as its second argument here; a false result
            // drops the press.
            if (!BaseOnMouseDown(ref point,false))
                return;


            DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
            double real_width = drawline_instance.get_instance()._Widget.get_real_width();

            // Example: real width 500 and x 520 gives x 500.
            if (point.X > real_width)
            {
                point.X = real_width;
            }

            // Start and end differ by one pixel on each axis.
            AddNewObject(drawingCanvas, new GraphicsPeriodLine(point, new Point(point.X + 1, point.Y + 1),
                drawingCanvas.LineWidth,
                DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true), true);
        }
    }
}
