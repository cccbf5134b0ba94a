using System;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A chart group told of an event by the page that holds it.
    /// </summary>
    public interface IChartNotify
    {
        void EventNotify(EventType type, object sender, EventArgs e);
    }
}
