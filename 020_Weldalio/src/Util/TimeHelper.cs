/*
 * Unpacks a bit-packed long into a DateTime: bits 0-5 give minutes, 6-10 hours, 11-15 the day,
 * 16-19 the month, and 20-27 the years since 1900.
 */
using System;

namespace Weldalio.Util
{
    public partial class TimeHelper
    {
        public static DateTime FromGarvitiaTime(long lTime)
        {
            long l = lTime & 0x3F;
            long tm_min = (lTime >> 6) & 0x1F;
            long tm_hour = (lTime >> 11) & 0x1F;
            long tm_mon = (lTime >> 16) & 0xF;
            return new DateTime((int)((lTime >> 20) & 0xFF) + 1900, (int)tm_mon, (int)tm_hour, (int)tm_min, (int)l, 0);
        }
    }
}
