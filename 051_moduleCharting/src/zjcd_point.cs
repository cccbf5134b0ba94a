/*
 * Holds one marker for the zjcd series: a buy flag, a bar index that sets its x position, a
 * timestamp and a value.
 */
using System;

namespace Module.Charting
{
    public class zjcd_point:i_series_point
    {
        public zjcd_point()
        {
            value = 0;
            index = 0;
            date_time = DateTime.Now;
        }

        public zjcd_point(bool isBuy,DateTime date_time,int index)
        {
            
            this.isBuy = isBuy;
            
            this.date_time = date_time;

            this.index = index;
        }

        public object user_data
        {
            get;set;
        }

        public bool isBuy;

        public  double value;

        public DateTime date_time;

        /// <summary>
        /// Bar slot number; the series multiplies it by stick width plus interval.
        /// </summary>
        public int index;

    }
}
