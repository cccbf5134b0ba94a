/*
 * Replaces ToolObject's mouse-move for rectangle tools, with no 10-pixel threshold and no dashed
 * guide. The last graphic is resized by handle 5 only while the canvas holds the capture taken in
 * AddNewObject.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    public abstract class ToolRectangleBase : ToolObject
    {
        public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
            drawingCanvas.Cursor = ToolCursor;
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // A pressed move still exactly at last_point changes nothing.
                if (e.GetPosition(drawingCanvas).Equals(last_point))
                {
                    return;
                }
                if (drawingCanvas.IsMouseCaptured && drawingCanvas.Count > 0)
                {
                    drawingCanvas[drawingCanvas.Count - 1].MoveHandleTo(e.GetPosition(drawingCanvas), 5);
                    DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none; //防止没有微调数据时这个值无法恢复none
                }
            }
            // After a click without a drag the state is still add_drawline, so handle 5 follows
            // the pointer with the button up.
            if (DrawingCanvas_instance.get_instance()._drawline_state == drawline_state.add_drawline)
            {
                if (drawingCanvas.IsMouseCaptured && drawingCanvas.Count > 0)
                {
                    drawingCanvas[drawingCanvas.Count - 1].MoveHandleTo(e.GetPosition(drawingCanvas), 5);
                }
            }
        }
    }
}
