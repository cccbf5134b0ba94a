using OxyPlot;
using OxyPlot.Axes;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The value axis of the plug-ins' charts: dotted grid lines, not zoomed or panned; BuildResultTool
    /// reads its range when a chart's series are handed to the assistant.
    /// </summary>
    public class WeldalioLinearAxis : LinearAxis
    {
        public WeldalioLinearAxis()
        {
            IsZoomEnabled = false;
            IsPanEnabled = false;
            MajorGridlineStyle = LineStyle.Dot;
        }
    }
}
