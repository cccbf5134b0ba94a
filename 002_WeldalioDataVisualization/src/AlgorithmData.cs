/*
 * Wraps the close prices handed to CapitalWarehouseAlgorithm; the constructor keeps the caller's
 * list itself, not a copy.
 */
using System.Collections.Generic;

namespace Weldalio.DataVisualization
{
    public class AlgorithmData
    {
        public List<double> CloseValues { get; set; }

        public AlgorithmData(List<double> CloseValues)
        {
            this.CloseValues = CloseValues;
        }
    }
}
