using System;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The running state while a day's tick-by-tick details are filled in: the day's previous close
    /// and open that every item is stamped with, and the high and low so far (NaN until a traded item
    /// sets them).
    /// </summary>
    internal class TrendDetailsCalcItem
    {
        public TrendDetailsCalcItem(Security code, DateTime date)
        {
            Code = code;
            Date = date;
        }

        public Security Code { get; }
        public DateTime Date { get; }
        public double PreClose { get; set; } = double.NaN;
        public double Open { get; set; } = double.NaN;
        public double Highest { get; set; } = double.NaN;
        public double Lowest { get; set; } = double.NaN;
    }
}
