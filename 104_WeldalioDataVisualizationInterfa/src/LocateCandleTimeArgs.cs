using System;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The span of candles to locate on the main chart: the locate-time dialog and the time belt's
    /// selection send it, the belt also saying which part of its selection is being dragged; the
    /// located span is shaded on the chart.
    /// </summary>
    public class LocateCandleTimeArgs : ChartEventArgs
    {
        public DateTime StartDateTime { get; set; }

        public DateTime? EndDateTime { get; set; }

        public CandleTimeBeltDragStatus dragStatus { get; set; }
    }
}
