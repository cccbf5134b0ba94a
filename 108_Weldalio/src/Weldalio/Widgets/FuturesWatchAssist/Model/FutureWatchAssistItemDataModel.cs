/*
 * Holds one detected market event for display: when it happened, which contract it concerns by
 * name, code and Security, what kind of event it was as a watch-assist key, a colour code and
 * trade figures.
 */
using FutureWatchAssistKey = Weldalio.CompositeControl.WatchAssist.WatchAssistKey;
using System;
using Weldalio.Core;

namespace Weldalio.Widgets.FuturesWatchAssist.Model
{
    /// <summary>
    /// 异动数据类
    /// </summary>
    public class FutureWatchAssistItemDataModel
    {
        public DateTime Time { get; set; }
        public string Name { get; set; }
        public FutureWatchAssistKey UnusualName { get; set; }
        public string FullCode { get; set; }
        public int UnusualColor { get; set; }
        public double TransactionCount { get; set; }
        public double TransactionAmount { get; set; }
        public double OpenVol { get; set; }
        public Security Security { get; set; }
        public string DelayedTime { get; set; }
    }
}
