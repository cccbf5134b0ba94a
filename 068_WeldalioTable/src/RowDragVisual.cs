/*
 * Draws row-drag feedback: a half-transparent ghost row centered on the pointer, showing the
 * index, code and name, plus a separator line snapped to a row boundary taken from the listed
 * rows. Clear empties the visual.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.Widgets.WeldalioTable;

namespace Weldalio.Table
{
    internal class RowDragVisual : DrawingVisual
    {
        private Pen _separatorPen; // 用于绘制分界线
        private Brush _dragBrush; // 用于绘制拖拽行

        public RowDragVisual() : base()
        {
            InitPen();
        }
        /// <summary>
        /// Theme brushes are cloned before they are frozen or their opacity is changed, so the
        /// shared theme brushes stay untouched.
        /// </summary>
        public void InitPen()
        {
            _separatorPen = new Pen(UI.Theme.Brushes[UI.BrushKeys.L4].CloneCurrentValue(), 2);
            if (_separatorPen.CanFreeze)
            {
                _separatorPen.Freeze();
            }

            _dragBrush = UI.Theme.Brushes[UI.BrushKeys.Blue6].Clone();
            _dragBrush.Opacity = 0.5;
            _dragBrush.Freeze();
        }

        public void PlotDragRow(double targetRowY, double rowHeight, string index, string code, string name,
            double containerWidth, List<RowInfo> listRowInfo,double headerHeight)
        {
            var dc = RenderOpen();

            // 绘制拖拽目标位置的行
            double adjustedTargetRowY = targetRowY - rowHeight / 2;

            // The ghost is centered on targetRowY; for example, targetRowY 100 and rowHeight 24
            // give a band from 88 to 112.
            dc.DrawRectangle(_dragBrush, null,
                new Rect(0, adjustedTargetRowY, containerWidth, rowHeight));

            FormattedText text = TableHelper.GetFormattedText(index + " " + code + " " + name, UI.Theme.Brushes[Weldalio.UI.BrushKeys.Gold8], UI.Theme.Fonts.Normal);

            dc.DrawText(text, new Point(10, adjustedTargetRowY + 3)); // 文本垂直居中


            // 计算实际的分界线位置（基于实际行高）
            double actualSeparatorY = targetRowY;
            // If the ghost's top is above the first row, the separator sits at that row's top.
            // Otherwise it sits at the bottom of the first row whose bottom lies below the ghost's
            // top, and below all rows it stays at targetRowY. Example: rows at Y 30, 54 and 78,
            // each 24 high, with a ghost top of 88 give bottoms 54, 78 and 102, so the line goes
            // at 102.
            if (listRowInfo != null && listRowInfo.Count > 0)
            {
                double firstRowY = listRowInfo[0].RowY;

                if (adjustedTargetRowY < firstRowY)
                {
                    // 拖拽到表头上方，分界线应该在第一行上方
                    actualSeparatorY = firstRowY;
                }
                else
                {
                    // 查找当前鼠标位置所在的行，计算实际的分界线位置
                    for (int i = 0; i < listRowInfo.Count ; i++)
                    {
                        double rowYPos = listRowInfo[i].RowY;
                        double rowBottom = rowYPos + listRowInfo[i].RowHeight;

                        if (adjustedTargetRowY < rowBottom)
                        {
                            // 找到了鼠标所在的行，分界线应该在当前行的底部
                            actualSeparatorY = rowBottom;
                            break;
                        }
                    }
                }
            }

            // 绘制固定分界线（不随鼠标移动），基于实际行高
            dc.DrawLine(_separatorPen,
                new Point(0, actualSeparatorY),
                new Point(containerWidth, actualSeparatorY));


            dc.Close();
        }
        public void Clear()
        {
            // Closing an empty render pass replaces the content with nothing.
            RenderOpen().Close();
        }
    }
}
