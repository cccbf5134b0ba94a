/*
 * Greater-or-equal and less-or-equal tests for doubles that, unlike >= and <=, count NaN as equal
 * to NaN.
 */
using System;

namespace Weldalio.Widgets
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
