/*
 * Begins a GraphicsGannLine from a mouse press once BaseOnMouseDown accepts it, with x capped at
 * the chart's real width.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk.Quotes;

namespace Weldalio.Widgets
{
    class ToolGannLine : ToolObject
    {
        public ToolGannLine()
        {
            // Cursor loading errors are swallowed, so construction does not fail here and
            // ToolCursor stays as before.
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


            if (!BaseOnMouseDown(ref point))
                return;


            // The shared state is set to add_drawline before the shape exists, marking a drawing
            // in progress.
            DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
            double real_width = drawline_instance.get_instance()._Widget.get_real_width();

            if (point.X > real_width)
            {
                point.X = real_width;
            }



            // End point offset one pixel on both axes so start and end differ.
            AddNewObject(drawingCanvas, new GraphicsGannLine(point, new Point(point.X + 1, point.Y + 1),
                drawingCanvas.LineWidth,
                DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true), true);
        }
    }
}
