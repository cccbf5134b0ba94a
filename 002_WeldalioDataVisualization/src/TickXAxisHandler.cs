/*
 * Lays out the x axis of a tick chart with only two grid positions, the first and last scale
 * index. A single label in the axis area's left corner shows how many distinct minutes the scales
 * cover, followed by 分钟. Mouse positions map to tick indexes proportionally.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Weldalio.DataVisualization.Interface;
using Weldalio.UI;
namespace Weldalio.DataVisualization
{
    public class TickXAxisHandler : XAxisHandler
    {
        //分时图的分割线算法，核心是：
        //声明一个时间和宽度的字典，遍历比较90个刻度，在时间前后浮动，记录距离最大的刻度得出最大的分割线列表
        //当时间在每个范围内时，向左或者向右浮动，记录到宽度的字典中，在最大刻度浮动时修改为粗线
        #region GridLines
        public override void CaculateGridLines(Rect plot_area, List<DateTime> scales)
        {
            gridLineIndexs.Clear();
            if (scales.Count == 0)
            {
                return;
            }
            // Index 0 and the last index both get value 1. For a single scale the last index would
            // also be 0, so 1 is used to keep the two keys distinct.
            gridLineIndexs.Add(0, 1);
            //调节 
            gridLineIndexs.Add((scales.Count - 1 > 0) ? scales.Count - 1 : 1, 1);
        }
        #endregion

        #region Axis
        public override FormattedTextDataSet GetAxisPlotParamer()
        {
            FormattedTextDataSet ret = new FormattedTextDataSet();
            if (gridLineIndexs.Count == 0)
            {
                return ret;
            }
            Rect x_axis_rect = PlotAreaData.GetXAxisArea();
            int tick_count = 0;
            string temp_time = "-1";
            // Counts minute changes between neighbouring scales; the "-1" start value never
            // matches a formatted time. E.g. 09:30:00, 09:30:10, 09:31:00 gives 2.
            foreach (DateTime time in axis_x.scales)
            {
                string minute_begin_time = time.ToString("yyyyMMdd HH:mm");
                if (minute_begin_time.Equals(temp_time))
                {
                    continue;
                }
                temp_time = minute_begin_time;
                tick_count++;
                
            }
            
            var formatText = ChartHelpers.GetFormattedText(tick_count.ToString() + "分钟", Theme.Brushes[BrushKeys.Gray8], ChartHelpers.LabelFontSize);
            Point drawPoint = new Point { X = x_axis_rect.Left, Y = x_axis_rect.Top };

            FormattedTextPoint formattedTextPoint = new FormattedTextPoint()
            {
                drawPoint = drawPoint,
                formattedText = formatText
            };
            ret.points.Add(formattedTextPoint);
            return ret;
        }
        #endregion

        #region DataPoint
        public override int GetIndexByMouseX(double MouseX)
        {
            var tick_count = axis_x.get_count();
            // The same truncated proportional mapping as the trend handler: the right edge becomes
            // the last index, other out-of-range positions become -1, and an empty axis gives -2.
            int index = (int)(((MouseX - PlotAreaData.LeftAxisWidth) * tick_count) / (PlotAreaData.PlotAreaWidth));
            if (0 <= index && index <= tick_count)
            {
                if (index == tick_count)
                {
                    if (tick_count == 0) index = -1;
                    index--;
                }
            }
            else
            {
                index = -1;
            }
            return index;
        }
        #endregion
    }
}
