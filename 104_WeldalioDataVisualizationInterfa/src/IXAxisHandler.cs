using System;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The x axis of a chart as its data providers expose it: bar times and their screen x.
    /// </summary>
    public interface IXAxisHandler
    {
        DateTime GetDatetimeByMouseX(double mouseX);

        DateTime GetDatetimeByIndex(int index);

        int GetIndexByDatetime(DateTime dateTime);

        int GetScalesCount();
    }
}
