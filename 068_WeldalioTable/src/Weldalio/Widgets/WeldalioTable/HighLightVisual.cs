/*
 * Paints a band across each selected row, using the focus brush or the unfocused one, clipped to a
 * rectangle starting at offsetX; each call replaces the previous drawing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Table;
using Weldalio.UI;

namespace Weldalio.Widgets.WeldalioTable
{
    public class HighLightVisual : DrawingVisual
    {
        /// <summary>
        /// Static and writable, so reassigning a key recolors every instance on its next DoPlot.
        /// </summary>
        public static string FocusKey = BrushKeys.T2;
        public static string UnFocusKey = BrushKeys.T1;

        public HighLightVisual()
        {

        }

        public void DoPlot(HashSet<int> selectRowIndexs, double actualWidth, double actualHeight, List<RowInfo> listRowY, bool isFocus, double offsetX = 0)
        {
            DrawingContext dc = RenderOpen();
            dc.PushClip(new RectangleGeometry(new Rect(offsetX, 0, actualWidth, actualHeight)));

            foreach (var index in selectRowIndexs)
            {
                // Out-of-range indices and zero-height rows are skipped.
                if (index >= 0 && index < listRowY.Count &&
                    listRowY[index].RowHeight > 0)
                {
                    dc.DrawRectangle(isFocus ? Theme.Brushes[FocusKey] : Theme.Brushes[UnFocusKey], null,
                        new Rect(offsetX, listRowY[index].RowY, actualWidth, listRowY[index].RowHeight));
                }
            }
            dc.Pop();
            dc.Close();
        }
    }
}
