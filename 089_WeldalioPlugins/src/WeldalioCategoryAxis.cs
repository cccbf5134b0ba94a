using OxyPlot.Axes;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The category axis of the plug-ins' charts (time or name labels). The charts are not zoomed or
    /// panned; BuildResultTool reads its labels when a chart's series are handed to the assistant.
    /// </summary>
    public class WeldalioCategoryAxis : CategoryAxis
    {
        public WeldalioCategoryAxis()
        {
            IsZoomEnabled = false;
            IsPanEnabled = false;
        }
    }
}
