/*
 * Adds a mouse-over test for a chart widget that also accepts a pointer lying geometrically inside
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Module.Charting
{
    public static class extention
    {
        public static bool isChartMouseOver(this ChartWidget chart)
        {
            if (chart.IsMouseOver)
                return true;

            // Point is taken relative to the chart, so the bounds test is strict: a zero or
            // full-size coordinate counts as outside.
            var pt = Mouse.GetPosition(chart);
            if (pt.X > 0 && pt.Y > 0 && pt.X < chart.ActualWidth && pt.Y < chart.ActualHeight)
                return true;

            return false;
        }
    }
}
