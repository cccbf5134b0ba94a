/*
 * Draws a floating copy of the adorned element at the mouse cursor as drag feedback. Each time WPF
 * renders the adorner, it reads the screen cursor position and converts it to adorner coordinates.
 * It then paints a rectangle the size of the element at that point: a highlight fill outlined with
 * the DataRise pen, then a VisualBrush snapshot of the element on top.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.UI.Theming;

namespace Weldalio.DataVisualization.Component
{
    public class DragDropAdorner : Adorner
    {
        private readonly FrameworkElement mDraggedElement;

        public DragDropAdorner(UIElement parent) : base(parent)
        {
            // Keeps the adorner out of hit testing, so it does not catch mouse or drop events
            // meant for elements beneath it.
            this.IsHitTestVisible = false;
            this.mDraggedElement = parent as FrameworkElement;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            if (this.mDraggedElement != null)
            {
                WinApi.POINT point = new WinApi.POINT();
                if (WinApi.GetCursorPos(ref point))
                {
                    // For example, a cursor at screen (500,300) over an adorner whose origin is at
                    // screen (400,200), with no scaling, gives (100,100) as the rectangle's
                    // top-left.
                    Point cursorInAdorner = base.PointFromScreen(new Point(point.x, point.y));
                    Rect _DraggedElementBounds = new Rect(cursorInAdorner.X, cursorInAdorner.Y, this.mDraggedElement.ActualWidth, this.mDraggedElement.ActualHeight);
                    drawingContext.PushOpacity(1d);
                    Brush brush = this.mDraggedElement.TryFindResource(SystemColors.HighlightBrushKey) as Brush;
                    if (brush != null)
                    {
                        drawingContext.DrawRectangle(brush, Pens.MakePen(BrushKeys.DataRise), _DraggedElementBounds);
                    }
                    drawingContext.DrawRectangle(new VisualBrush(this.mDraggedElement), Pens.MakePen(BrushKeys.Transparent), _DraggedElementBounds);
                    drawingContext.Pop();
                }
            }
        }
    }
}
