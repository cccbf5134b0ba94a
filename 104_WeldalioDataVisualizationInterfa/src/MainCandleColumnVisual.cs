/*
 * Draws two stacked bars for each data point, starting from the plot's vertical middle: r1 with r2
 * stacked on it, and r3 with r4 stacked on it. Each part gets its own palette brush and no
 * outline. It only draws when columnParameter is a MainCandleColumnLineParameter. x follows the
 * stick-slot layout, with the column width taken from the point or from LineWidth.
 */
using System.Windows;
using System.Windows.Media;
using GalvoLin.Interface;
using Weldalio.Core.DataModel;
using Weldalio.Sdk.Controls;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// 只绘制一个column
    /// </summary>
    public class MainCandleColumnVisual : DrawingVisual, IColumnVisual
    {
        /// <summary>
        /// Brushes come from palette slots 0, 1, 6 and 7 and are looked up in the theme on every
        /// draw.
        /// </summary>
        private string R1BrushKey = IndexedPalette.IndexToBrushKey(0);
        private string R2BrushKey = IndexedPalette.IndexToBrushKey(1);
        private string R3BrushKey = IndexedPalette.IndexToBrushKey(6);
        private string R4BrushKey = IndexedPalette.IndexToBrushKey(7);
        public void DoPlot()
        {
            // Any other parameter type leaves the previous drawing untouched.
            if (columnParameter is MainCandleColumnLineParameter)
            {
                var data_set = (columnParameter as MainCandleColumnLineParameter).series_data;
                // A null set also keeps the old drawing, while an empty set clears it below.
                if (data_set == null) return;
                if (data_set.points.Count == 0)
                {
                    //数值会变成NaN数值另外一种清空图像的方法
                    DrawingContext temp2 = base.RenderOpen();
                    temp2.Close();
                    return;
                }
                DrawingContext dc = base.RenderOpen();
                Rect rect = columnParameter.plot_area;
                Point offset_point = rect.TopLeft;
                double height = rect.Height;
                foreach (var ppt in data_set.points)
                {
                    var index = columnParameter.axis_x.value_to_index(ppt.date_time, false);
                    if (double.IsNaN(ppt.r1_value) ||
                        double.IsNaN(ppt.r2_value) ||
                        double.IsNaN(ppt.r3_value) ||
                        double.IsNaN(ppt.r4_value) ||
                        index == -1)
                    {
                        continue;
                    }
                    if (ppt.r1_value == 0 && ppt.r2_value == 0 && ppt.r3_value == 0 && ppt.r4_value == 0)
                    {
                        continue;
                    }
                    // y2 and y4 use the running sums, so r2 and r4 sit on top of r1 and r3.
                    var y1 = height * (1 - columnParameter.axis_y.ConvertValueToRatio(ppt.r1_value)) + offset_point.Y;
                    var y2 = height * (1 - columnParameter.axis_y.ConvertValueToRatio(ppt.r1_value + ppt.r2_value)) + offset_point.Y;
                    var y3 = height * (1 - columnParameter.axis_y.ConvertValueToRatio(ppt.r3_value)) + offset_point.Y;
                    var y4 = height * (1 - columnParameter.axis_y.ConvertValueToRatio(ppt.r3_value + ppt.r4_value)) + offset_point.Y;

                    // Bars start at the plot's vertical middle, not at the y of value 0. With
                    // height 200 and top 0 the middle is 100. A ratio of 0.7 for r1 gives y1 = 60,
                    // so bar 1 spans 60 to 100. A ratio of 0.8 for r1+r2 gives y2 = 40, so bar 2
                    // spans 40 to 60.
                    var middleY = height / 2 + offset_point.Y;

                    var x11 = index * (columnParameter.stickWidth + columnParameter.stickInterval) + columnParameter.leftDefaultMargin + offset_point.X;
                    var middlePointX = x11 + columnParameter.stickWidth / 2;
                    //指定Column Width会覆盖Parameter Column Width
                    var tempColumnWidth = ppt.columnWidth < 0 ? columnParameter.LineWidth : ppt.columnWidth;
                    x11 = middlePointX - tempColumnWidth / 2;
                    var x13 = middlePointX + tempColumnWidth / 2;
                    Point rectTopLeft1 = new Point((x11), (y1));
                    Point rectBottomLeft1 = new Point(x13, (middleY));//这里y轴从0开始而不是第一条数据开始。第一条的高度会和绘制最顶部的数值线边缘发生重叠。防止出现不平滑
                    Point rectTopLeft2 = new Point((x11),(y1));
                    Point rectBottomLeft2 = new Point(x13, (y2));
                    Point rectTopLeft3 = new Point((x11), (y3));
                    Point rectBottomLeft3 = new Point(x13,(middleY));//这里y轴从0开始而不是第一条数据开始。第一条的高度会和绘制最顶部的数值线边缘发生重叠。防止出现不平滑
                    Point rectTopLeft4 = new Point((x11),(y3));
                    Point rectBottomLeft4 = new Point(x13, (y4));
                    // WPF's Rect built from two points orders the corners itself, so bars below
                    // the middle need no swap; zero-height bars are skipped.
                    if (rectTopLeft1.Y != rectBottomLeft1.Y)
                        dc.DrawRectangle(Weldalio.UI.Theme.Brushes[R1BrushKey], null, new Rect(rectTopLeft1, rectBottomLeft1));
                    if (rectTopLeft2.Y != rectBottomLeft2.Y)
                        dc.DrawRectangle(Weldalio.UI.Theme.Brushes[R2BrushKey], null, new Rect(rectTopLeft2, rectBottomLeft2));
                    if (rectTopLeft3.Y != rectBottomLeft3.Y)
                        dc.DrawRectangle(Weldalio.UI.Theme.Brushes[R3BrushKey], null, new Rect(rectTopLeft3, rectBottomLeft3));
                    if (rectTopLeft4.Y != rectBottomLeft4.Y)
                        dc.DrawRectangle(Weldalio.UI.Theme.Brushes[R4BrushKey], null, new Rect(rectTopLeft4, rectBottomLeft4));
                }

                dc.Close();
            }
        }

        public DrawingVisual AsDrawingVisual()
        {
            return this;
        }

        public CandleColumnLineParameter columnParameter { get; set; } = new CandleColumnLineParameter();
    }
}
