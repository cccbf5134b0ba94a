/*
 * A settable start and end pair of doubles, used as a value range.
 */
namespace Weldalio.UI
{
    public struct DoubleRange : IValueRange<double>
    {
        public double Start { get; set; }
        public double End { get; set; }
    }
}
