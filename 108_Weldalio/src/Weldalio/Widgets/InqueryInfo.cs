/*
 * Holds one queried trade point, made of time, price, volume and a times count, all set together
 * by the constructor; price starts as NaN.
 */
using System;

namespace Weldalio.Widgets
{
    internal class InqueryInfo
    {
        public Double Curprice = Double.NaN;
        public long CurTime = 0;
        public int CurVolume = 0;

        public int CurTimesCount = 0;

        public InqueryInfo(long Time, double price, int Volume, int TimesCount)
        {
            CurTime = Time;
            Curprice = price;
            CurVolume = Volume;
            CurTimesCount = TimesCount;
        }
    }
}
