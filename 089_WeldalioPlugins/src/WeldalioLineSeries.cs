using OxyPlot.Series;

namespace Weldalio.Plugins
{
    /// <summary>
    /// A line of the plug-ins' charts (over a WeldalioCategoryAxis, values on a WeldalioLinearAxis),
    /// one pixel wide; BuildResultTool hands its points to the assistant.
    /// </summary>
    public class WeldalioLineSeries : LineSeries
    {
        public WeldalioLineSeries()
        {
            StrokeThickness = 1;
        }
    }
}
