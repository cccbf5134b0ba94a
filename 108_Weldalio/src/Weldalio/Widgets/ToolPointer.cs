using System.Windows;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The pointer tool (ToolType.Pointer, the canvas's tool when no drawing tool is picked), written
    /// from DrawingCanvas's calls (is_drag, get_pointer_rect, the selection rectangle it drops when
    /// the mouse capture is lost): a press on a selected drawing's handle resizes it by that handle,
    /// a press on a drawing selects it and drags it, a press elsewhere starts a selection rectangle
    /// that selects the drawings it meets and stays as the last graphic (get_pointer_rect) until the
    /// next press. A resize is saved on release; a drag is saved by the drawing's own Move.
    /// </summary>
    public class ToolPointer : ToolObject
    {
        private enum SelectionMode { None, Move, Size, GroupSelection }

        private SelectionMode selectMode = SelectionMode.None;
        private GraphicsBase resizedObject;
        private int resizedHandle;
        private Point lastPoint;

        /// <summary>Whether a drawing is being moved or resized.</summary>
        public bool is_drag()
        {
            return selectMode == SelectionMode.Move || selectMode == SelectionMode.Size;
        }

        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            Point point = e.GetPosition(drawingCanvas);
            if (drawingCanvas.Count > 0 && drawingCanvas[drawingCanvas.Count - 1] is GraphicsSelectionRectangle)
                drawingCanvas.GraphicsList.RemoveAt(drawingCanvas.Count - 1);
            selectMode = SelectionMode.None;
            for (int i = drawingCanvas.Count - 1; i >= 0 && selectMode == SelectionMode.None; i--)
            {
                GraphicsBase g = drawingCanvas[i];
                int handle = g.IsSelected ? g.MakeHitTest(point) : -1;
                if (handle > 0)
                {
                    selectMode = SelectionMode.Size;
                    resizedObject = g;
                    resizedHandle = handle;
                }
            }
            for (int i = drawingCanvas.Count - 1; i >= 0 && selectMode == SelectionMode.None; i--)
            {
                GraphicsBase g = drawingCanvas[i];
                if (g.MakeHitTest(point) == 0)
                {
                    if (!g.IsSelected)
                    {
                        HelperFunctions.UnselectAll(drawingCanvas);
                        g.IsSelected = true;
                    }
                    selectMode = SelectionMode.Move;
                }
            }
            if (selectMode == SelectionMode.None)
            {
                HelperFunctions.UnselectAll(drawingCanvas);
                drawingCanvas.GraphicsList.Add(new GraphicsSelectionRectangle(point.X, point.Y, point.X + 1, point.Y + 1, 1, 0, 1));
                selectMode = SelectionMode.GroupSelection;
            }
            lastPoint = point;
            drawingCanvas.CaptureMouse();
        }

        public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
            Point point = e.GetPosition(drawingCanvas);
            if (e.LeftButton != MouseButtonState.Pressed || !drawingCanvas.IsMouseCaptured)
            {
                drawingCanvas.Cursor = HoverCursor(drawingCanvas, point);
                return;
            }
            switch (selectMode)
            {
                case SelectionMode.Move:
                    for (int i = 0; i < drawingCanvas.Count; i++)
                        if (drawingCanvas[i].IsSelected)
                            drawingCanvas[i].Move(point.X - lastPoint.X, point.Y - lastPoint.Y);
                    break;
                case SelectionMode.Size:
                    resizedObject.MoveHandleTo(point, resizedHandle);
                    resizedObject.is_user_changed_drawline = true;
                    break;
                case SelectionMode.GroupSelection:
                    drawingCanvas[drawingCanvas.Count - 1].MoveHandleTo(point, 5);
                    break;
            }
            lastPoint = point;
        }

        public override void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            if (selectMode == SelectionMode.GroupSelection && drawingCanvas.Count > 0
                && drawingCanvas[drawingCanvas.Count - 1] is GraphicsSelectionRectangle selection)
            {
                for (int i = 0; i < drawingCanvas.Count - 1; i++)
                    if (drawingCanvas[i].IntersectsWith(selection.Rectangle))
                        drawingCanvas[i].IsSelected = true;
            }
            else if (selectMode == SelectionMode.Size)
            {
                resizedObject.Normalize();
                drawline_instance.get_instance()._is_add_drawline = true;
                drawline_instance.get_instance()._Widget.save_draw_line_to_xml(drawline_instance.get_instance().get_cur_security(), drawline_instance.get_instance().get_cur_period());
            }
            drawingCanvas.ReleaseMouseCapture();
            selectMode = SelectionMode.None;
            resizedObject = null;
        }

        /// <summary>A handle's own cursor, the move cursor over a drawing, the default one elsewhere.</summary>
        private static Cursor HoverCursor(DrawingCanvas drawingCanvas, Point point)
        {
            for (int i = drawingCanvas.Count - 1; i >= 0; i--)
            {
                int handle = drawingCanvas[i].MakeHitTest(point);
                if (handle > 0)
                    return drawingCanvas[i].GetHandleCursor(handle);
                if (handle == 0)
                    return Cursors.SizeAll;
            }
            return HelperFunctions.DefaultCursor;
        }
    }
}
