/*
 * Paints the selection highlight for the selected rows into this visual, replacing the previous
 * drawing on each call. Every highlighted row spans actualWidth, and drawing is clipped to the
 * given size. One brush is used when the table has focus and another when it doesn't.
 */
using Weldalio.UI;
using Weldalio.Widgets.DataVisualization.Interface;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Weldalio.Widgets.WeldalioTable
{
    public class HighLightVisual : DrawingVisual
    {
        public HighLightVisual()
        {
        }

        /// <summary>
        /// 绘制高亮
        /// </summary>
        public void DoPlot(HashSet<int> selectRowIndexs, double actualWidth, double actualHeight, List<RowInfo> listRowY, bool isFocus)
        {
            DrawingContext highlighDC = RenderOpen();
            highlighDC.PushClip(new RectangleGeometry(new Rect(0, 0, actualWidth, actualHeight)));
            // Indexes outside listRowY, and rows with zero height, are skipped rather than drawn.
            foreach (int index in selectRowIndexs)
            {
                if (index >= 0 && index < listRowY.Count && listRowY[index].RowHeight > 0)
                {
                    highlighDC.DrawRectangle(isFocus ? Theme.Brushes[BrushKeys.T2] : Theme.Brushes[BrushKeys.T1], null, new Rect(0, listRowY[index].RowY, actualWidth, listRowY[index].RowHeight));
                }
            }
            // Pop balances the clip pushed above before the context closes.
            highlighDC.Pop();
            highlighDC.Close();
        }
    }
}
