using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace GalvoLin
{
    /// <summary>
    /// The chart engine's shared arithmetic: lengths, ratios and the point nearest a place.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// The offset of a value that is not on its axis.
        /// </summary>
        public static Vector BadVector => new Vector(double.NaN, double.NaN);

        public static bool IsBad(this Vector vector) => double.IsNaN(vector.X) || double.IsNaN(vector.Y);

        /// <summary>
        /// The point at the ratio along a line of the given length from start.
        /// </summary>
        public static Point GetPointByRatio(Vector length, Point start, double ratio) => start + Vector.Multiply(length, ratio);

        /// <summary>
        /// A length given in pixels as itself, a star length as that share of the whole, auto as 0.
        /// </summary>
        public static double GetActualLength(GridLength length, double whole)
        {
            if (length.IsAbsolute)
                return length.Value;
            if (length.IsStar)
                return length.Value * whole;
            return 0;
        }

        /// <summary>
        /// count + 1 ratios from 0 to 1 in equal steps (0 and 1 for a count below 1).
        /// </summary>
        public static List<double> GetAverageRatiosWithZero(int count)
        {
            if (count < 1)
                count = 1;
            return Enumerable.Range(0, count + 1).Select(i => (double)i / count).ToList();
        }

        /// <summary>
        /// The context data as the type a visual needs, or false.
        /// </summary>
        public static bool TryTransformVisualData<T>(ContextData data, out T result) where T : ContextData
        {
            result = data as T;
            return result != null;
        }

        /// <summary>
        /// The last good point of a series' data; leaves x and y as they are when it has none.
        /// </summary>
        public static bool TryGetAxisLastFormattableValue(TwoDimensionalContextData data, ref IVariable x, ref Value<double> y)
        {
            if (data == null)
                return false;
            for (int i = data.ChartCroods.Count - 1; i >= 0; i--)
            {
                var p = data.ChartCroods[i];
                if (!p.IsBad)
                {
                    x = p.X;
                    y = p.Y;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The mapped point whose x lies nearest the given x (the one a crosshair at x hits);
        /// false when there is none.
        /// </summary>
        public static bool TryGetNearest(IList<ChartCrood> croods, double x, out ChartCrood nearest)
        {
            nearest = default;
            double best = double.PositiveInfinity;
            foreach (var c in croods)
            {
                double d = Math.Abs(c.Point.X - x);
                if (d < best)
                {
                    best = d;
                    nearest = c;
                }
            }
            return !double.IsPositiveInfinity(best);
        }
    }
}
