/*
 * Draws background bands for the pinned rows in the visible window. Global row indexes are shifted
 * by the first visible row index, filtered to the screen range and sorted. Each mapped row with a
 * positive height then gets a rectangle at its RowY.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table
{
    internal class PinnedRowVisual : DrawingVisual
    {
        public static string PinnedBackgroundKey = Weldalio.UI.BrushKeys.Blue2;

        /// <summary>屏幕行索引（与 <see cref="RowInfo"/> 数组下标对齐）。</summary>
        internal static int[] MapGlobalIndexesToScreen(IReadOnlyCollection<int> pinnedGlobalIndexes, int rowBeginIndex, int screenRowCount)
        {
            if (pinnedGlobalIndexes == null || pinnedGlobalIndexes.Count == 0 || screenRowCount <= 0)
            {
                return Array.Empty<int>();
            }

            var list = new List<int>(Math.Min(pinnedGlobalIndexes.Count, screenRowCount));
            foreach (int g in pinnedGlobalIndexes)
            {
                // Example: with pinned {3, 5, 12}, rowBeginIndex 4 and screenRowCount 6, the
                // screen indexes are -1, 1 and 8; only 1 lies in 0..5, so the result is [1].
                int s = g - rowBeginIndex;
                if (s >= 0 && s < screenRowCount)
                {
                    list.Add(s);
                }
            }

            list.Sort();
            return list.ToArray();
        }

        public void DoPlot(IReadOnlyCollection<int> pinnedGlobalIndexes, int rowBeginIndex, double width, List<RowInfo> rowInfos)
        {
            using DrawingContext dc = RenderOpen();
            // Returning here still disposes the context, so the visual ends up empty and any
            // earlier pinned bands disappear.
            if (pinnedGlobalIndexes == null || pinnedGlobalIndexes.Count == 0 || rowInfos == null || rowInfos.Count <= 0)
            {
                return;
            }

            Brush pinnedBrush = UI.Theme.Brushes[PinnedBackgroundKey];
            foreach (int s in MapGlobalIndexesToScreen(pinnedGlobalIndexes, rowBeginIndex, rowInfos.Count))
            {
                if (rowInfos[s].RowHeight > 0)
                {
                    dc.DrawRectangle(pinnedBrush, null, new Rect(0, rowInfos[s].RowY, width, rowInfos[s].RowHeight));
                }
            }
        }

        /// <summary>
        /// Opening the context and disposing it at once replaces the content with nothing.
        /// </summary>
        public void Clear()
        {
            using DrawingContext _ = RenderOpen();
        }
    }
}
