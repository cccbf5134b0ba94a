/*
 * Orders DateTime values by their Ticks count alone, returning 1, -1 or 0, so Kind plays no part
 * in the comparison.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.DataVisualization.Interface
{
    public class date_compare : IComparer<DateTime>
    {
        public date_compare()
        {
        }

        public virtual int Compare(DateTime x, DateTime y)
        {
            long a = x.Ticks;
            long b = y.Ticks;
            if (a > b)
            {
                return 1;
            }
            if (a < b)
            {
                return -1;
            }

            return 0;
        }
    }
}
