/*
 * Tells whether the mouse is over a chart widget, using WPF's hover flag first and then the
 * pointer position against the widget's rendered size.
 */
using System.Windows;
using System.Windows.Input;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 图表鼠标位置扩展方法
    /// </summary>
    public static class extention
    {
        public static bool isChartMouseOver(this ChartWidget chart)
        {
            //直接判断鼠标是否在控件上
            if (chart.IsMouseOver)
            {
                return true;
            }

            Point c_p = Mouse.GetPosition(chart);
            // The bounds are exclusive, so a pointer exactly on the left or top edge (0) counts as
            // outside.
            if (c_p.X > 0 && c_p.Y > 0 && c_p.X < chart.ActualWidth && c_p.Y < chart.ActualHeight)
            {
                return true;
            }
            return false;
        }
    }
}
