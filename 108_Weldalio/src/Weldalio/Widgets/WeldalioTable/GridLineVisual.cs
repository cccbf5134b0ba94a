using System.Collections.Generic;
using System.Windows.Media;
using Weldalio.UI;

namespace Weldalio.Widgets.WeldalioTable
{
    public class GridLineVisual : DrawingVisual
    {
        public GridLineVisual()
        {
        }
        /// <summary>
        /// A theme change is detected in LinePen by comparing colours; replacing the pen instead of
        /// mutating it keeps lines drawn earlier from mixing two colours.
        /// </summary>
        private Pen _linePen; // 标题线的颜色，如果需要动态修改_linePen的颜色，不要直接修改_linePen变量内部的颜色，重新赋值给_linePen，否则可能导致两条横线，一条横线用白色背景，一条用灰色背景的问题。

        public Pen LinePen
        {
            get
            {
                if (_linePen is null || _linePen.Brush.EqualsRGB(Theme.Brushes[BrushKeys.L1]) == false)
                {
                    _linePen = Theme.Pens.MakePen(BrushKeys.L1);
                }
                return _linePen;
            }
        }

        public void DoPlot(double rowHeaderHeight, double ActualWidth, double ActualHeight, TableColumnInfo columnInfo, List<RowInfo> listRowInfo)
        {
            DrawingContext dc = RenderOpen();
            // The +0.5 puts 1-pixel lines on pixel centres so they render sharp rather than
            // blurred over two pixels.
            dc.DrawLine(LinePen, new System.Windows.Point(0, (int)rowHeaderHeight + 0.5), new System.Windows.Point(ActualWidth, (int)rowHeaderHeight + 0.5));

            double lastY = 0d;
            // Row 0 starts under the header line, so horizontal lines begin at row 1; lastY ends
            // at the top of the last row and bounds the vertical lines.
            for (int i = 1; i < listRowInfo.Count; ++i)
            {
                lastY = listRowInfo[i].RowY + 0.5;
                dc.DrawLine(LinePen, new System.Windows.Point(0, lastY), new System.Windows.Point(ActualWidth, lastY));
            }

            foreach (var columnInfo1 in columnInfo.ListColumnWidthInfo)
            {
                // 画竖线
                if (columnInfo1.StartX + columnInfo1.Width < 0) continue;
                if (columnInfo1.StartX + columnInfo1.Width > ActualWidth) break;
                dc.DrawLine(LinePen, new System.Windows.Point(columnInfo1.StartX + columnInfo1.Width + 0.5, 0), new System.Windows.Point(columnInfo1.StartX + columnInfo1.Width + 0.5, lastY));
            }

            dc.Close();
        }
    }
}
