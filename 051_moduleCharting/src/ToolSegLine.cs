/*
 * Segment-line tool: a mouse-down adds a GraphicsSegLine from the prepared point to one pixel
 * right of it, and ToolObject.OnMouseMove drags its second handle.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    class ToolSegLine : ToolObject
    {
        public ToolSegLine()
        {
            // A cursor that fails to load is ignored, leaving ToolCursor unset.
            try
            {
                System.IO.MemoryStream stream = new System.IO.MemoryStream(Module.Charting.Resource.Line);
                this.ToolCursor = new Cursor(stream);
            }
            catch (Exception) { }
        }

        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            Point pt = e.GetPosition(drawingCanvas);
            if (BaseOnMouseDown(ref pt) == false)
            {
                return;
            }
            // add_drawline is set before the add so that a click and then a move keeps moving
            // handle 2. X is capped at get_real_width().
            DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
            var width = drawline_instance.get_instance()._Widget.get_real_width();
            if (pt.X > width)
            {
                pt.X = width;
            }
            AddNewObject(drawingCanvas, new GraphicsSegLine(pt, new Point(pt.X + 1, pt.Y), drawingCanvas.LineWidth
                                 , DrawingCanvas_instance.get_instance().ObjectColor, 0, 1,true));
        }
    }
}
