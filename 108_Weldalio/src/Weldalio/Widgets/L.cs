// L: a float-share (circulating A-share) change on a candle's date (CandlePack fills
// DictionaryTimeToL from the candle reply's DQLTG fields; candle_event.Draw_L marks each change on the chart).
using System;

namespace Weldalio.Widgets
{
    public class L
    {
        /// <summary>The date the float-share figure was updated.</summary>
        public DateTime last_time;

        /// <summary>The float-share figure after the change.</summary>
        public double l_changed;
    }
}
