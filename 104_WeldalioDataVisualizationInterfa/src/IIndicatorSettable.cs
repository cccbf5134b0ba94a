using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A mini chart whose trend and candle indicator keys are read and set from outside.
    /// </summary>
    public interface IIndicatorSettable
    {
        List<string> MiniTrendIndicator { get; set; }

        List<string> MiniCandleIndicator { get; set; }

        /// <summary>
        /// Another chart of the page (source) changed its indicator list for the period's family (002's multi-period page's indicator link).
        /// </summary>
        void IndicatorChange(Period period, List<string> indicators, object source);
    }
}
