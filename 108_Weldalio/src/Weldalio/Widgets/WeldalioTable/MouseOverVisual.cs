/*
 * Draws the hover highlight for one row. Repeat calls for the same row within 0.3 seconds of the
 * last redraw are ignored; any other call redraws at once. An index of -1 or one outside listRowY
 * clears the highlight.
 */
using Weldalio.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets.WeldalioTable
{
    public class MouseOverVisual : DrawingVisual
    {
        public MouseOverVisual()
        {
        }
        private int _lastPlotIndex = -1;
        private System.DateTime _lastPlotTime;
        public void DoPlot(int mouseOverIndex, double actualWidth, double actualHeight, List<RowInfo> listRowY, double offsetX = 0)
        {
            // While _lastPlotIndex is negative (initially, or after hovering nothing) every call
            // redraws. Example: row 5 drawn at t = 0, asked again at 0.2 s is skipped, and at 0.4
            // s is redrawn.
            if (_lastPlotIndex >= 0)
            {
                if (_lastPlotIndex == mouseOverIndex)
                {
                    if ((System.DateTime.Now - _lastPlotTime).TotalSeconds < 0.3)
                    {
                        return;
                    }
                }
            }
            _lastPlotIndex = mouseOverIndex;
            // The time is stored only on an actual redraw, so a row hovered continuously repaints
            // about every 0.3 seconds at most.
            _lastPlotTime = System.DateTime.Now;

            DrawingContext mouseOverDC = RenderOpen();
            // offsetX shifts both the clip and the row rectangle, letting the highlight start past
            // a left-side region.
            mouseOverDC.PushClip(new RectangleGeometry(new Rect(offsetX, 0, actualWidth, actualHeight)));
            // An out-of-range index draws nothing inside the new render, which erases the previous
            // highlight.
            if (mouseOverIndex >= 0 && mouseOverIndex < listRowY.Count)
            {
                mouseOverDC.DrawRectangle(Theme.Brushes[BrushKeys.T1], null, new Rect(offsetX, listRowY[mouseOverIndex].RowY, actualWidth, listRowY[mouseOverIndex].RowHeight));
            }
            mouseOverDC.Pop();
            mouseOverDC.Close();
        }
    }
}
