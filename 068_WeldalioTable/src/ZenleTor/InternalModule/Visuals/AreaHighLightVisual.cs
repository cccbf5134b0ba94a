/*
 * Draws a highlight band across the full width for each selected row, using row positions and
 * heights supplied by the caller and a themed brush.
 */
using Weldalio.UI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table.ZenleTor.InternalModule.Visuals
{
    /// <summary>
    /// 显示区域高亮
    /// </summary>
    internal class AreaHighLightVisual : DrawingVisual
    {
        public static string HighlightBackgroundKey = BrushKeys.L1;

        public void DoPlot(DrawingContext dc, HashSet<int> selectRowIndexs, double actualWidth, double actualHeight, List<RowInfo> listRowY, bool isFocus, double offsetX = 0.0)
        {
            // Clipping to the visible area keeps the bands inside it; the matching Pop below must
            // stay paired with this push.
            dc.PushClip(CreateFrozenRectangleGeometry(new Rect(offsetX, 0, actualWidth, actualHeight)));
            foreach (var rowIndex in selectRowIndexs)
            {
                // Indices outside the row list and rows of zero height are skipped, so
                // out-of-range selections draw nothing.
                if (rowIndex >= 0 && rowIndex < listRowY.Count && listRowY[rowIndex].RowHeight > 0)
                {
                    dc.DrawRectangle(Theme.Brushes[HighlightBackgroundKey], null, new Rect(offsetX, listRowY[rowIndex].RowY, actualWidth, listRowY[rowIndex].RowHeight));
                }
            }
            dc.Pop();
        }

        /// <summary>
        /// Freezing makes the geometry read-only, so WPF need not track changes to it.
        /// </summary>
        private static RectangleGeometry CreateFrozenRectangleGeometry(Rect rect)
        {
            RectangleGeometry GeometryBackgroundClearupClip = new RectangleGeometry(rect);
            if (GeometryBackgroundClearupClip.CanFreeze)
            {
                GeometryBackgroundClearupClip.Freeze();
            }
            return GeometryBackgroundClearupClip;
        }
    }
}
