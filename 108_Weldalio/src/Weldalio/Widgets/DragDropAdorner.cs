/*
 * Draws a drag preview over the adorned element: a rectangle the size of that element, placed with
 * its top-left corner at the mouse cursor. It is filled with the system highlight brush when that
 * resource resolves, with a VisualBrush copy of the element drawn on top.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Weldalio.UI.Theming;

namespace Weldalio.Widgets
{
    public class DragDropAdorner : Adorner
    {
        private FrameworkElement mDraggedElement;
        public DragDropAdorner(UIElement parent) : base(parent)
        {
            // Hit testing is off, so the preview never captures the mouse and drops go to the
            // elements beneath it.
            IsHitTestVisible = false;
            // Stays null when the adorned element is not a FrameworkElement, and then OnRender
            // draws nothing.
            mDraggedElement = parent as FrameworkElement;
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (mDraggedElement != null)
            {

                WinApi.POINT mouse_pos = new WinApi.POINT();
                // If GetCursorPos fails, nothing is drawn for this render pass.
                if (WinApi.GetCursorPos(ref mouse_pos))
                {
                    // Screen coordinates are converted into this adorner's space, so the
                    // rectangle's top-left corner follows the cursor.
                    var point = PointFromScreen(new Point(mouse_pos.x, mouse_pos.y));
                    var rect = new Rect(point.X, point.Y, mDraggedElement.ActualWidth, mDraggedElement.ActualHeight);
                    drawingContext.PushOpacity(1);
                 
                    if (this.mDraggedElement.TryFindResource(SystemColors.HighlightBrushKey) is Brush brush)
                    {

                        drawingContext.DrawRectangle(brush, UI.Factory.CreateFrozenPen(Brushes.Red), rect);// Dragged region
                    }
                 

                    // A live VisualBrush of the element is painted over the highlight fill, so the
                    // preview shows the element itself.
                    drawingContext.DrawRectangle(new VisualBrush(mDraggedElement), UI.Factory.CreateFrozenPen(Brushes.Transparent), rect);

                    // Pops the opacity pushed above, keeping the DrawingContext push and pop calls
                    // balanced.
                    drawingContext.Pop();
                }
            }
        }
    }
}
