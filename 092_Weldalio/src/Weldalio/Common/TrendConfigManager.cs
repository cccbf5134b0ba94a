/*
 * Keeps a lazily created, shared map from layout window id to the number of trend charts that
 * window shows. It drops a window's entry when the console reports that layout window closed.
 */
using Weldalio.Interface;
using System;
using System.Collections.Generic;
using Weldalio.DataVisualization.Interface;

namespace Weldalio.Common
{
    public class TrendConfigManager
    {
        private Dictionary<String, Int32> _dicWindowMultiTrendCount = new Dictionary<String, Int32>();

        private static object objLock = new object();
        private static TrendConfigManager trendInstance = null;


        /// <summary>
        /// The subscription is made here, so the handler is attached once, for the single instance.
        /// </summary>
        private TrendConfigManager()
        {
            Jalsavan.Sdk.ConsoleEvents.LayoutWindowClosed += OnLayOutWindowClosed;
        }

        /// <summary>
        /// Double-checked locking: the unlocked test skips the lock once the instance exists, and
        /// the second test inside the lock stops two threads from both constructing it.
        /// </summary>
        public static TrendConfigManager GetInstance()
        {
            if (trendInstance == null)
            {
                lock (objLock)
                {
                    if (trendInstance == null)
                    {
                        trendInstance = new TrendConfigManager();
                    }
                }
            }
            return trendInstance;
        }

        /// <summary>
        /// Index layouts keep their own count. Otherwise the result is 1 unless multiple trends are
        /// supported and a count was stored for this window id.
        /// </summary>
        public int GetMultipleTrendCount(bool isSupportMultipleTrend, ChartGroupBusType chartGroupBusType,
            int localMultipleTrendCount, string windowId)
        {
            if(ChartGroupBusType.IndexLayout == chartGroupBusType)
            {
                return localMultipleTrendCount;
            }

            if (!isSupportMultipleTrend)
            {
                return 1;
            }

            if (!string.IsNullOrEmpty(windowId)
                && _dicWindowMultiTrendCount.ContainsKey(windowId))
            {
                return _dicWindowMultiTrendCount[windowId];
            }

            return 1;
        }

        public void SetMultipleTrendCount(int multipleTrendCount, ChartGroupBusType chartGroupBusType,
            string windowId)
        {
            // Only minute layouts record a count, clamped to 1 through 10: 15 is stored as 10 and
            // 0 as 1. A stored count is then also returned by GetMultipleTrendCount for other
            // non-index layout types.
            if(chartGroupBusType == ChartGroupBusType.MinuteLayout)
            {
                if(multipleTrendCount > 10)
                {
                    multipleTrendCount = 10;
                }

                if(multipleTrendCount < 1)
                {
                    multipleTrendCount = 1;
                }

                // An empty id could not be looked up later, so the clamped value is dropped.
                if(string.IsNullOrEmpty(windowId))
                {
                    return;
                }

                _dicWindowMultiTrendCount[windowId] = multipleTrendCount;
            }
        }

        void OnLayOutWindowClosed(String windowID)
        {
            if (String.IsNullOrEmpty(windowID))
                return;
            _dicWindowMultiTrendCount.Remove(windowID);
        }
    }
}
