using System.Windows.Input;

namespace Weldalio.Widgets
{
    /// <summary>
    /// A drawing tool of this part's draw-line engine: DrawingCanvas picks one by ToolType and hands it
    /// the mouse press, move, release and right press, its cursor, the automatic lines (pressure and
    /// golden-section analysis) and graphics made from data (the interval statistic's rectangle).
    /// </summary>
    public abstract class Tool
    {
        public abstract void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e);
        public abstract void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e);
        public abstract void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e);
        public abstract void OnMouseRightDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e);
        public abstract void SetCursor(DrawingCanvas drawingCanvas);
        public abstract void Add_Atuo_DrawLine(DrawingCanvas drawingCanvas);
        public abstract void Add_Griphics(DrawingCanvas drawingCanvas, basic_drawing_data data);
    }
}
