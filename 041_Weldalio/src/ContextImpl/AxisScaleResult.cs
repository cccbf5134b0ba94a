/*
 * Plain settable result of GetAxisScale; BaseValue equals MinValue as filled there, and TickValues
 * holds the splitter's values.
 */
using Weldalio.Context;

namespace Weldalio.ContextImpl
{
    internal class AxisScaleResult : IAxisScaleResult
    {
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double BaseValue { get; set; }
        public double Interval { get; set; }
        public double IntervalCount { get; set; }

        public double[] TickValues { get; set; }
    }
}
