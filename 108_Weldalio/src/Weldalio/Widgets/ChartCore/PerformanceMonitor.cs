using System.Diagnostics;

namespace Weldalio.Widgets.ChartCore
{
    /// <summary>
    /// Times a render pass when the chart's performance monitoring is on.
    /// </summary>
    public class PerformanceMonitor
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();

        public void Start() => _stopwatch.Restart();
    }
}
