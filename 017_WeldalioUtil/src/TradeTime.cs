/*
 * Checks the local clock, read through DateTime.Now on each call, against fixed time-of-day
 * windows.
 */
using Flight.Base;
using System;

namespace Weldalio.Util
{
    public class TradeTime
    {
        public static bool AfterHours()
        {
            // True from 16:00 up to, but not including, 20:00.
            if(DateTime.Now.Hour >= 16 && DateTime.Now.Hour < 20)
            {
                return true;
            }
            return false;
        }
        public static bool IsSleepingForFuture( Exchange_F exchange = Exchange_F.SHFE)
        {
            var tod = DateTime.Now.TimeOfDay;
            if (tod >= TimeSpan.Parse("11:30:00") && tod < TimeSpan.Parse("13:30:00"))
                return true;
            // The 10:15–10:30 window applies to every exchange except CFFEX, so 10:20 returns true
            // for the default SHFE.
            if (exchange != Exchange_F.CFFEX && tod >= TimeSpan.Parse("10:15:00") && tod < TimeSpan.Parse("10:30:00"))
                return true;
            return false;
        }
    }
}
