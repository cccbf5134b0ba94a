/*
 * Holds an indicator's count with nullable and plain double series.
 */
using System.Collections.Generic;

namespace Weldalio.DataVisualization
{
    public class IndicatorDataResp
    {
        public int Count { get; set; }

        /// <summary>
        /// Nullable entries allow gaps where a value is absent.
        /// </summary>
        public List<double?> Data { get; set; }

        public List<double> RealData { get; set; }
    }
}
