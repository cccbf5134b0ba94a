/*
 * Tool for placing a Graphics3LangLine. The constructor loads the line cursor from resource bytes
 * and ignores failures. A press that BaseOnMouseDown accepts sets the shared state to
 * add_drawline, clamps X to the chart's real width and adds the shape with its second point one
 * pixel right and below the press.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Weldalio.Widgets
{
  internal class Tool3LangLine : ToolObject
  {
    public Tool3LangLine()
    {
      // A failure to build the cursor is swallowed, and ToolCursor is then left unset here.
      try
      {
        System.IO.MemoryStream stream = new System.IO.MemoryStream(Module.Charting.Resource.Line);
        ToolCursor = new Cursor(stream);
      }
      catch (Exception) { }
    }

    public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
    {
      Point point = e.GetPosition(drawingCanvas);

      if (!BaseOnMouseDown(ref point, true)) return;

      DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
      double real_width = drawline_instance.get_instance()._Widget.get_real_width();
      if (point.X > real_width)
      {
        point.X = real_width;
      }
      AddNewObject(drawingCanvas, new Graphics3LangLine(point, new Point(point.X + 1, point.Y + 1), drawingCanvas.LineWidth, DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true), true);
    }
  }
}
