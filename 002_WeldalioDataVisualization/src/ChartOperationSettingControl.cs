using Weldalio.DataVisualization.Interface;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// The chart-operation settings that the first wheel turn over a chart group offers (the wheel,
    /// crosshair and line options of ChartConfig's ChartOperation). The control
    /// shows the program's chart settings window, where those options are set and saved.
    /// </summary>
    public static class ChartOperationSettingControl
    {
        public static void ShowUserChartWindow()
        {
            TrendConfig.OpenChartConfigWindow();
        }
    }
}
