/*
 * Orders polyline points by the ticks of their date_time, earliest first, for sorting or
 * binary-searching point lists; equal ticks compare as 0.
 */
using System.Collections.Generic;

namespace Module.Charting
{
    public class polyline_point_date_compare : IComparer<polyline_point>
    {
        public virtual int Compare(polyline_point x, polyline_point y)
        {
            long x_ticks = x.date_time.Ticks;
            long y_ticks = y.date_time.Ticks;
            if (x_ticks > y_ticks)
            {
                return 1;
            }
            else if (x_ticks < y_ticks)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }
}
