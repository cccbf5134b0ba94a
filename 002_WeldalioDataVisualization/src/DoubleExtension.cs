/*
 * Comparisons that test equality with Equals, so NaN counts as equal to NaN, which the == operator
 * never does.
 */
namespace Weldalio.DataVisualization
{
    public static class DoubleExtension
    {
        public static bool IsBiggerOrEqual(this double N, double A)
        {
            return N > A || N.Equals(A);
        }

        public static bool IsSmallerOrEqual(this double N, double A)
        {
            return N < A || N.Equals(A);
        }
    }
}
