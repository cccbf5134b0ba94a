using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Plugins.Controls
{
    /// <summary>
    /// The squarified tree-map layout: items by falling weight, laid in rows along the shorter side
    /// of what is left, a row growing while that keeps its tiles closer to squares. Items of no
    /// weight get no tile.
    /// </summary>
    public static class TreeMapLayout
    {
        public static List<(T Item, Rect Rect)> Squarify<T>(IEnumerable<T> items, Func<T, double> weight, Rect area)
        {
            var result = new List<(T, Rect)>();
            var weighted = items.Select(i => (Item: i, Weight: weight(i))).Where(i => i.Weight > 0 && !double.IsInfinity(i.Weight))
                .OrderByDescending(i => i.Weight).ToList();
            var total = weighted.Sum(i => i.Weight);
            if (total <= 0 || area.Width <= 0 || area.Height <= 0)
            {
                return result;
            }

            var scale = area.Width * area.Height / total;
            var queue = weighted.Select(i => (i.Item, Area: i.Weight * scale)).ToList();
            var rest = area;
            var index = 0;
            while (index < queue.Count)
            {
                var side = Math.Min(rest.Width, rest.Height);
                var row = new List<(T Item, double Area)> { queue[index++] };
                while (index < queue.Count && Worst(row.Append(queue[index]), side) <= Worst(row, side))
                {
                    row.Add(queue[index++]);
                }
                rest = PlaceRow(row, rest, result);
            }
            return result;
        }

        private static double Worst<T>(IEnumerable<(T Item, double Area)> row, double side) => WorstOf(row.Select(r => r.Area), side);

        private static double WorstOf(IEnumerable<double> areas, double side)
        {
            var list = areas.ToList();
            var sum = list.Sum();
            if (sum <= 0 || side <= 0)
            {
                return double.MaxValue;
            }
            var side2 = side * side;
            var sum2 = sum * sum;
            return list.Max(a => Math.Max(side2 * a / sum2, sum2 / (side2 * a)));
        }

        private static Rect PlaceRow<T>(List<(T Item, double Area)> row, Rect rest, List<(T, Rect)> result)
        {
            var rowArea = row.Sum(r => r.Area);
            if (rest.Width >= rest.Height)
            {
                // A column at the left, its tiles from top to bottom.
                var columnWidth = Math.Min(rest.Width, rowArea / rest.Height);
                var y = rest.Y;
                foreach (var (item, itemArea) in row)
                {
                    var h = itemArea / columnWidth;
                    result.Add((item, new Rect(rest.X, y, columnWidth, h)));
                    y += h;
                }
                return new Rect(rest.X + columnWidth, rest.Y, Math.Max(0, rest.Width - columnWidth), rest.Height);
            }

            // A row at the top, its tiles from left to right.
            var rowHeight = Math.Min(rest.Height, rowArea / rest.Width);
            var x = rest.X;
            foreach (var (item, itemArea) in row)
            {
                var w = itemArea / rowHeight;
                result.Add((item, new Rect(x, rest.Y, w, rowHeight)));
                x += w;
            }
            return new Rect(rest.X, rest.Y + rowHeight, rest.Width, Math.Max(0, rest.Height - rowHeight));
        }
    }
}
