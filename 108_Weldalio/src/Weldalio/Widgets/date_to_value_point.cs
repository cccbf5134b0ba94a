using System;

namespace Weldalio.Widgets
{
    /// <summary>
    /// One point of a series as the cross-line search sees it: its time and its value (written for
    /// the chart engine of this part, from the series that build these lists).
    /// </summary>
    public class date_to_value_point
    {
        public DateTime date;
        public double value;

        public date_to_value_point(DateTime date, double value)
        {
            this.date = date;
            this.value = value;
        }
    }
}
