using System;
using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The tick data handler as the tick indicators read it: its x axis and its cache window.
    /// </summary>
    public interface ITickInnerDataProvider
    {
        DateTimeDiscreteAxis GetXAxis();

        /// <summary>
        /// The cached ticks of the visible window, MoreCount more before its head; the out
        /// parameters give the window's first and last index in the cache.
        /// </summary>
        Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount, out int firstIndex, out int lastindex);
    }
}
