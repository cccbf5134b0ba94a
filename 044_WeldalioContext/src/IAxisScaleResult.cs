/*
 * Result of an axis split: bounds, base value, step, step count and tick positions.
 */
namespace Weldalio.Context
{
    public interface IAxisScaleResult
    {
        double MinValue { get; }

        double MaxValue { get; }

        double BaseValue { get; }

        double Interval { get; }

        double IntervalCount { get; }

        double[] TickValues { get; }
    }
}
