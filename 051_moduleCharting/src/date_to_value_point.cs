/*
 * Pairs a DateTime with a Double as one data point; the parameterless constructor gives value 0
 * stamped with the current local time.
 */
using System;

namespace Module.Charting
{
    /// <summary>
    /// 我们在分析图的横坐标放置category的时候，把category（string)关联到DateTime，然后实现i_axis即可．
    /// </summary>
    public class date_to_value_point
    {
        public DateTime date;
        public Double value;
        public date_to_value_point()
        {
            this.value = 0;
            this.date = DateTime.Now;
        }
        public date_to_value_point(DateTime date, Double value)
        {
            this.value = value;
            this.date = date;
        }
    }
}
