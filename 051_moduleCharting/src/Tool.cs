/*
 * Declares the abstract surface a drawing tool implements: handlers for mouse down, move and up on
 * a DrawingCanvas, cursor setting, and two hooks that add graphics to a canvas, one of them taking
 * basic_drawing_data.
 */
using System.Windows;
using System.Windows.Input;

namespace Module.Charting
{
  /// <summary>
  /// 工具基类
  /// </summary>
  public abstract class Tool
  {
    public abstract void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e);
    public abstract void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e);
    public abstract void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e);
    public abstract void SetCursor(DrawingCanvas drawingCanvas);

    public abstract void Add_Atuo_DrawLine(DrawingCanvas drawingCanvas);

    public abstract void Add_Griphics(DrawingCanvas drawingCanvas, basic_drawing_data data);
  }
}
