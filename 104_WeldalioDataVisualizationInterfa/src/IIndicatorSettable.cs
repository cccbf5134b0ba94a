using System.Collections.Generic;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// A mini chart whose trend and candle indicator keys are read and set from outside.
    /// </summary>
    public interface IIndicatorSettable
    {
        List<string> MiniTrendIndicator { get; set; }

        List<string> MiniCandleIndicator { get; set; }
    }
}
