/*
 * Channel-line tool driven by three presses through the shared drawing state in
 * DrawingCanvas_instance. A press with the state at none creates a GraphicsChannelLine with every
 * point at or beside the press and sets add_drawline. The next press moves the state to
 * add_drawling_third_point. A third press ends the drawing, releases mouse capture and, unless
 * drawing is set to continue, returns the canvas to the pointer tool.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace Weldalio.Widgets
{
  //通道线
  internal class ToolChannelLine:ToolObject
  {
    public ToolChannelLine()
    {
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
      // Any state other than none means a channel is in progress, so the press advances it instead
      // of starting a new one; states other than the two handled here are ignored.
      if (DrawingCanvas_instance.get_instance()._drawline_state != drawline_state.none)
      {
        if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline)
        {
          DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawling_third_point;
          return;
        }
        else if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawling_third_point)
        {
          DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
          if (DrawingCanvas_instance.get_instance().is_continue_when_draw_finish == false)
          {
            drawingCanvas.Tool = ToolType.Pointer;
            drawline_instance.get_instance().reset_toolbat_state();
            drawingCanvas.Cursor = HelperFunctions.DefaultCursor;
          }
          drawingCanvas.ReleaseMouseCapture();
          DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;

          is_move_over_min_limit = move_over_min_limit_state.none;
          return;
        }
        return;
      }
      // Snapping through get_cur_mouse_cixi_point applies only while the candle canvas is shown,
      // and a negative X in its result keeps the raw point.
      if (DrawingCanvas_instance.get_instance()._is_ci_xi_state == true && drawline_instance.get_instance().get_cur_page_candle_DrawingCanvas().IsVisible)
      {
        Point ret_pt = drawline_instance.get_instance().get_cur_mouse_cixi_point(point, true);
        if (ret_pt.X >= 0)
        {
          point = ret_pt;
        }
      }
      last_point = point;
      is_move_over_min_limit = move_over_min_limit_state.start_move;

      // Clamps the press into the plot area; a point left of it goes to Left + 1 rather than Left.
      Rect real = drawline_instance.get_instance().get_cur_main_chart().canvas.plot_area;
      if (point.X < real.Left)
      {
        point.X = real.Left + 1;
      }
      else if (point.X > real.Right)
      {
        point.X = real.Right;
      }
    if (point.Y < real.Top)
      {
        point.Y = real.Top;
      }
      else if (point.Y > real.Bottom)
      {
        point.Y = real.Bottom;
      }

      // A time in year 1, the default(DateTime) value, moves X to the real width.
      DateTime time = drawline_instance.get_instance()._Widget.get_x_time_from_point(point.X, false);
      if (time.Year == 1)
      {
        point.X = drawline_instance.get_instance()._Widget.get_real_width();
      }
      DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.add_drawline;
      double real_width = drawline_instance.get_instance()._Widget.get_real_width();
      if (point.X > real_width) point.X = real_width;
      // The second and third points both start one pixel right of the first, at the same Y.
      AddNewObject(drawingCanvas, new GraphicsChannelLine(point, new Point(point.X + 1, point.Y), new Point(point.X + 1, point.Y), drawingCanvas.LineWidth, DrawingCanvas_instance.get_instance().ObjectColor, 0, 1, true), true);
    }
  }
}
