using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// One buy/sell point of the user's trades that the trade client reports and the charts mark.
    /// Only the time that the trend requests check is held here; the point's other fields come with
    /// the files that read them (the chart marks, the history repair), which are still out.
    /// </summary>
    public class TradePoint
    {
        public DateTime time;
    }
}
