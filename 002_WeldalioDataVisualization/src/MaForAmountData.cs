/*
 * Pairs a time with an amount and orders such pairs by time, earliest first.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.DataVisualization
{
    public class MaForAmountData
    {
        public DateTime Time { get; set; }
        public double Amount { get; set; }
        public MaForAmountData(DateTime _time,double amount)
        {
            this.Time = _time;
            this.Amount = amount;
        }

    }
    public class mavol_data_compare : IComparer<MaForAmountData>
    {
        public mavol_data_compare()
        {
        }

        public virtual int Compare(MaForAmountData x, MaForAmountData y)
        {
            // Compares raw tick counts and returns -1, 0 or 1; a null argument throws
            // NullReferenceException.
            long timex = x.Time.Ticks;
            long timey = y.Time.Ticks;

            if (timex > timey) return 1;
            if (timex < timey) return -1;
            return 0;
        }

    }

}
