/*
 * Paints the selected-row highlight layer: each DoPlot call replaces the visual's content with one
 * filled band per valid selected row, clipped to the given area, using the focus or unfocus theme
 * brush.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table
{
    internal class HighLightVisual : DrawingVisual
    {
        public static string FocusKey = Weldalio.UI.BrushKeys.T2;
        public static string UnFocusKey = Weldalio.UI.BrushKeys.T1;
        public HighLightVisual() : base()
        {

        }
        /// <summary>
        /// Indices outside listRowY, and rows with zero or negative height, are skipped; with 10
        /// row entries, index 12 draws nothing.
        /// </summary>
        public void DoPlot(HashSet<int> selectRowIndexs, double actualWidth, double actualHeight, List<RowInfo> listRowY, bool isFocus,  double offsetX = 0)
        {
            var dc = RenderOpen();

            // The clip keeps bands within offsetX to offsetX + actualWidth; the Pop at the end
            // balances this push.
            dc.PushClip(CreateFrozenRectangleGeometry(new Rect(offsetX, 0, actualWidth, actualHeight)));


            foreach (var selectRow in selectRowIndexs)
            {
                if (selectRow >= 0 && selectRow < listRowY.Count && listRowY[selectRow].RowHeight > 0)
                {
                    dc.DrawRectangle(isFocus ? UI.Theme.Brushes[FocusKey] : UI.Theme.Brushes[UnFocusKey], null, new Rect(offsetX, listRowY[selectRow].RowY, actualWidth, listRowY[selectRow].RowHeight));

                }
            }
            dc.Pop();
            dc.Close();
        }

        private static RectangleGeometry CreateFrozenRectangleGeometry(Rect rect)
        {
            var geometry = new RectangleGeometry(rect);
            if (geometry.CanFreeze)
            {
                geometry.Freeze();
            }

            return geometry;
        }
    }
}
