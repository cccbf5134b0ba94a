/*
 * Treats two canvas_data as equal when their times match, ignoring X and sub_list, so
 * deduplication keeps one point per time.
 */
using System.Collections.Generic;

//去重工具
namespace Weldalio.Widgets
{
    public class canvas_data_comparer : EqualityComparer<canvas_data>
    {
        public override bool Equals(canvas_data x, canvas_data y)
        {
            return x.time == y.time;
        }

        public override int GetHashCode(canvas_data obj)
        {
            return obj.time.GetHashCode();
        }
    }
}
