/*
 * Provides an eraser tool that deletes the last-listed drawing under a mouse press and then hands
 * control back to the pointer tool. Mouse moves with the left button up swap between the plain
 * eraser cursor and a hit cursor. Every cursor change is applied both to the drawing canvas and to
 * the current main chart so the two stay alike. A right-click cancels the eraser without deleting
 * anything.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Weldalio.Sdk;
using Weldalio.Sdk.Quotes;

namespace Weldalio.Widgets
{
    class ToolEraser : ToolObject
    {
        /// <summary>
        /// Cursor shown while hovering over a drawing; it stays null if loading fails, and
        /// OnMouseMove then falls back to ToolCursor.
        /// </summary>
        protected Cursor eraser_hit_Cursor = null;       
        public ToolEraser()
        {
            try
            {
                MemoryStream curTool = new MemoryStream(Module.Charting.Resource.eraser_cur);
                ToolCursor = new Cursor(curTool);
                MemoryStream curTool1 = new MemoryStream(Module.Charting.Resource.eraser_hit);
                eraser_hit_Cursor = new Cursor(curTool1);
            }
            catch (Exception)
            {
            }
        }

        public override void SetCursor(DrawingCanvas drawingCanvas)
        {
            drawingCanvas.Cursor = ToolCursor;

            drawline_instance.get_instance().get_cur_main_chart().Cursor = ToolCursor;
        }

        public override void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {           
            Point point = e.GetPosition(drawingCanvas);

            GraphicsBase hitObject = null;
            // Walks the list from the end, so among overlapping drawings the one latest in the
            // list is chosen; a MakeHitTest result of 0 counts as a hit.
            for (int i = drawingCanvas.GraphicsList.Count - 1; i >= 0; i--)
            {
                GraphicsBase g = (GraphicsBase)drawingCanvas[i];
                if (g.MakeHitTest(point) == 0)
                {
                    hitObject = g;
                    break;
                }
            }

            // The right button always exits the eraser, even over a drawing, and marks the event
            // handled; the hit found above goes unused in that case.
            if (e.ChangedButton == MouseButton.Right)
            {
                drawingCanvas.Tool = ToolType.Pointer;
                DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;
                drawingCanvas.Cursor = HelperFunctions.DefaultCursor;

                drawline_instance.get_instance().get_cur_main_chart().Cursor = HelperFunctions.DefaultCursor;
                drawline_instance.get_instance()._Widget.reset_tool_bar_state();
                drawingCanvas.ReleaseMouseCapture();

                e.Handled = true;
                return;
            }

            // A press on empty space does nothing, so the eraser stays active until a drawing is
            // hit or the right button is used.
            if (hitObject != null)
            {               
                hitObject.IsSelected = true;
                drawingCanvas.Delete(hitObject);
                drawingCanvas.Tool = ToolType.Pointer;
                DrawingCanvas_instance.get_instance()._drawline_state = drawline_state.none;

                drawingCanvas.Cursor = HelperFunctions.DefaultCursor;

                drawline_instance.get_instance().get_cur_main_chart().Cursor = HelperFunctions.DefaultCursor;
                drawline_instance.get_instance()._Widget.reset_tool_bar_state();


                drawingCanvas.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Every button release resets the toolbar state, whether or not anything was erased.
        /// </summary>
        public override void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            drawline_instance.get_instance()._Widget.reset_tool_bar_state();
        }

        public override void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
            Point currentPoint = e.GetPosition(drawingCanvas);
            if (e.LeftButton == MouseButtonState.Released)
            {
                Cursor curs = null;
                // Scans from index 0 and stops at the first hit; null entries are skipped.
                for (int i = 0; i < drawingCanvas.Count; ++i)
                {
                    if (drawingCanvas[i] == null)
                        continue;
                    if (drawingCanvas[i].MakeHitTest(currentPoint) == 0)
                    {
                        curs = eraser_hit_Cursor;
                        break;
                    }
                }
                if (curs != null)
                {
                    drawingCanvas.Cursor = curs;
                    drawline_instance.get_instance().get_cur_main_chart().Cursor = curs;
                }
                else
                {
                    drawingCanvas.Cursor = ToolCursor;
                    drawline_instance.get_instance().get_cur_main_chart().Cursor = ToolCursor;
                }
            }
        }

    }
}
