/*
 * Provides a time-ruler drawing tool that places a new GraphicsTimeRuler where the mouse is
 * pressed on a DrawingCanvas.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.IO;

namespace Module.Charting
{
    class ToolTimeRuler : ToolObject
    {
        public ToolTimeRuler()
        {
            try
            {
                // A failure to build the cursor from the Line resource is ignored, leaving
                // ToolCursor unchanged.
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
            // BaseOnMouseDown can adjust the point by reference; a false result cancels the press
            // before any state changes.
            if (!BaseOnMouseDown(ref point, true))
            {
                return;
            }
            DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
            {
                double real_width = drawline_instance.get_instance()._Widget.get_real_width();
                if (point.X > real_width)
                {
                    point.X = real_width;
                }
            }
            // The second point starts one pixel right and down of the first, so the ruler is
            // created with a non-zero extent.
            AddNewObject(drawingCanvas, new GraphicsTimeRuler(point, new Point(point.X + 1, point.Y + 1), drawingCanvas.LineWidth, DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true), true);
        }
    }
}
