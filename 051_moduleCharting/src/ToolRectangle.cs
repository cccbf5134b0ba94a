/*
 * Rectangle tool: a mouse-down starts a one-pixel GraphicsRectangle at the prepared point, which
 * ToolRectangleBase.OnMouseMove then stretches by handle 5.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    class ToolRectangle : ToolRectangleBase
    {
        public ToolRectangle()
        {
            // A cursor resource that fails to load is ignored, leaving ToolCursor unset.
            try
            {
                System.IO.MemoryStream stream = new System.IO.MemoryStream(Module.Charting.Resource.Rectangle);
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
            // The state is set before the add so that moves with the button up keep resizing. X is
            // capped at get_real_width().
            DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
            var width = drawline_instance.get_instance()._Widget.get_real_width();
            if (pt.X > width)
            {
                pt.X = width;
            }
            AddNewObject(drawingCanvas, new GraphicsRectangle(pt.X, pt.Y, pt.X + 1, pt.Y + 1, drawingCanvas.LineWidth
                                , DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true));
        }
    }
}
