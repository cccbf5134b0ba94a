/*
 * Ellipse tool built on ToolRectangleBase. The constructor loads the ellipse cursor and ignores
 * failures. A press that BaseOnMouseDown accepts sets add_drawline, clamps X to the real width and
 * adds an ellipse spanning from the press point to one pixel right and below.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace Weldalio.Widgets
{
  //椭圆
  internal class ToolEllipse : ToolRectangleBase
  {
    public ToolEllipse()
    {
      try
      {
        System.IO.MemoryStream stream = new System.IO.MemoryStream(Module.Charting.Resource.Ellipse);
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
      AddNewObject(drawingCanvas, new GraphicsEllipse(point.X, point.Y, point.X + 1, point.Y + 1, drawingCanvas.LineWidth, DrawingCanvas_instance.get_instance().ObjectColor, 0, 1,true), true);
    }

    /// <summary>
    /// Empty override, so adding graphics from basic_drawing_data does nothing for ellipses.
    /// </summary>
    public override void Add_Griphics(DrawingCanvas drawingCanvas, basic_drawing_data data)
    {
    }
  }
}
