/*
 * Holds shared TimeSpan constants of one minute and one day; instances keep no state.
 */
using System;

namespace Module.Charting
{
    public sealed class periods
    {
        public periods()
        {
        }
        public static readonly TimeSpan one_minute = new TimeSpan(0, 1, 0);
        public static readonly TimeSpan one_day = new TimeSpan(1, 0, 0, 0);
    }
}
