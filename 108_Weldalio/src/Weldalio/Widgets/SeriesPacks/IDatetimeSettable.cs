using System;

namespace Weldalio.Widgets.SeriesPacks
{
    /// <summary>
    /// A series pack that shows one day's data: the time axis pipelines place that day's sessions.
    /// </summary>
    public interface IDatetimeSettable
    {
        DateTime Datetime { get; set; }
    }
}
