/*
 * Records, per market name, the server time at which the market was last initialised. At the
 * weekday opening check it reports markets whose initialisation is missing or stale, and
 * re-triggers their market-changed handling. One shared instance is exposed through Current;
 * RecordInitialTime fills the dictionary that CheckLossInitialMsg reads.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using System;
using System.Collections.Generic;

namespace Weldalio.Sdk.Util
{
    public class MarketInitial
    {
        public DateTime StartTime { get; set; }
        static void DoMarketChanged(string market)
        {
            Weldalio.Core.Protocols.DataPool.MarketChanged(market);
            time_zone_market_info_service.instance.MarketChanged(market);
        }
        public void RecordInitialTime(string Market)
        {
            InitialTimes[Market] = DataCenter.Current.ServerTimeV2;
        }
        public List<string> CheckLossInitialMsg(params string[] markets)
        {
            List<string> lostMarkets = new List<string>();
            var nowTime= DataCenter.Current.ServerTimeV2;
            // The check runs only when server time is exactly 09:00:00, Monday to Friday. At any
            // other second the returned list is empty.
            if (nowTime.Hour == 9 && nowTime.Minute == 0 && nowTime.Second == 0 && (int)nowTime.DayOfWeek >= 1 && (int)nowTime.DayOfWeek <= 5)
            {
                foreach (var item in markets)
                {
                    DateTime Time;
                    if (InitialTimes.TryGetValue(item, out Time))
                    {
                        // Example: a record made at 07:50 is 1h10m old at 09:00 and counts as
                        // stale, while one made at 08:30 does not. In both branches nothing is
                        // reported until StartTime is more than an hour in the past, which holds
                        // when StartTime was never set.
                        if ((nowTime - Time).TotalHours > 1)
                        {
                         if ((nowTime - StartTime).TotalHours>1)
                            {
                                TraceIDControl.Instance.AddTraceID("MarketInitial", 20000179, "市场初始化", "1105", "初始化" + item + "失败");
                                DoMarketChanged(item);
                                lostMarkets.Add(item);
                            }
                        }
                    }
                    else
                    {
                        if ((nowTime - StartTime).TotalHours > 1)
                        {
                            TraceIDControl.Instance.AddTraceID("MarketInitial", 20000179, "市场初始化", "1105", "初始化" + item + "失败");
                            DoMarketChanged(item);
                            lostMarkets.Add(item);
                        }
                    }
                }
            }
            return lostMarkets;
        }
        private Dictionary<string, DateTime> InitialTimes { get; } = new Dictionary<string, DateTime>();
        public static readonly MarketInitial Current = new MarketInitial();
    }
}
