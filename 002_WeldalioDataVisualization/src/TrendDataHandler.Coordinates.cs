/*
 * Converts between trend-chart time, scale index and mouse X, with or without auction periods on
 * the axis, and builds the filtered trend data the chart draws from. Most conversions go to
 * trendXAxisHandler. When auction time is excluded they work on its list of times without auction.
 * When the auction is shown and a time falls inside it, they look up the exact scale instead.
 * Trend data is the primary day trimmed at the closing auction, merged with cached extra days,
 * de-duplicated and sorted by time.
 */
using TradeHistoryReplyData = Weldalio.Core.TradeHistoryReplyData;
using Google.Protobuf;
using Weldalio.Context.Misc;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Core;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.Interface;
using Weldalio.Sdk;

namespace Weldalio.DataVisualization
{
    public partial class TrendDataHandler : BaseDataHandler, ITrendInnerDataProvider, ITrendOuterDataProvider, IBaseOuterDataProvider, ITrendLimitDataProvider
    {
        /// <summary>
        /// Reads the closing auction from the comma-separated session string of the market info
        /// service and returns null when it has fewer than four fields. CloseAuctionTimeSpan is
        /// written only when setCache is true, so callers can get shifted spans without changing
        /// the cached one.
        /// </summary>
        internal TradeTimeSpan GetAuctionCloseTradeTimeSpan(bool setCache, int offset = 0, int startOffset = 0)
        {
            TradeTimeSpan closeTimeSpan = null;
            var timeStr = time_zone_market_info_service.instance.GetNativeAuctiontimeSession(security);
            var times = timeStr.Split(',');
            if (times.Length > 3)
            {
                // times[2] and times[3] are Unix seconds. startOffset widens the span at both ends
                // and offset pulls the end in, as for the open auction. For example, start 1000,
                // end 1300, offset 60 and startOffset 30 give 970 to 1270.
                var start = WeldalioHelper.UnixTimeStampToDateTime((long)times[2].ValueAsDouble() - startOffset);
                var end = WeldalioHelper.UnixTimeStampToDateTime((long)times[3].ValueAsDouble() - offset + startOffset);

                closeTimeSpan = new TradeTimeSpan(start, end);
                if (setCache)
                {
                    CloseAuctionTimeSpan = closeTimeSpan;
                }
            }

            return closeTimeSpan;
        }

        public double GetLatestMouseX()
        {
            TrendReplyData trendReplyData = GetTrendDataCacheDic();
            if (trendReplyData == null)
            {
                // MaxValue is a marker for no data, not a position, and is returned both for a
                // missing cache and for an empty item list.
                return double.MaxValue;
            }
            if (trendReplyData.data.Count <= 0)
            {
                return double.MaxValue;
            }
            DateTime lastTime = GetCachedTrendRepliedData().data.Last().date_time;

            return GetMouseXByDatetime(lastTime);
        }


        public DateTime GetDatetimeByIndex(int index, bool containsAuctonTime = true)
        {
            // Only an in-range index is read from the list without auction; an out-of-range index,
            // such as -1, falls through to the handler's own indexing over the full axis.
            if (!containsAuctonTime)
            {
                var data = trendXAxisHandler.GetListTimeWithoutAuction();
                
                if (index >= 0 && index < data.Count)
                {
                    return data[index];
                }
            }
            return trendXAxisHandler.GetDatetimeByIndex(index);            
            
        }

        public int GetIndexByDatetime(DateTime dateTime, bool containsAuctonTime = true)
        {
            if (!containsAuctonTime)
            {
                // Item1 of the nearest-time result is the index into the list without auction.
                var data = TrendDiscreteDateTimeAxis.FindNearestTimeIndex(trendXAxisHandler.GetListTimeWithoutAuction(), dateTime);
                return data.Item1;
            }            
           
            // Inside the shown auction range, candidates are the scales with the same day, hour
            // and minute. The nearest one replaces dateTime, or the last scale if none is found.
            // IndexOf then needs an exact match and gives -1 otherwise, so a time with no
            // candidate minute is found only if it equals a scale.
            if (_isAuctionShow && !IsOutOfAuctionRange(dateTime, 0))
            {
                var scales = trendXAxisHandler.GetScales();
                if (scales != null && scales.Count != 0)
                {
                    var tmpList = scales.Where(f => f.Day == dateTime.Day && f.Hour == dateTime.Hour && f.Minute == dateTime.Minute).ToList();
                    if (tmpList.Count > 0)
                    {
                        var tmp = FindNeareastTime(tmpList, dateTime);
                        dateTime = tmp != DateTime.MinValue ? tmp : scales[scales.Count - 1];
                    }
                }

                return scales == null ? -1 : scales.IndexOf(dateTime);
            }

            return trendXAxisHandler.GetIndexByDatetime(dateTime);
        }

        public double GetMouseXByIndex(int index, bool containsAuctonTime = true)
        {
            // Same fallback as GetDatetimeByIndex: an out-of-range index uses the full-axis
            // conversion.
            if (!containsAuctonTime)
            {
                var data = trendXAxisHandler.GetListTimeWithoutAuction();
                
                if (index >= 0 && index < data.Count)
                {
                    return trendXAxisHandler.GetMouseXByDatetime(data[index]);
                }
            }

            return trendXAxisHandler.GetMouseXByIndex(index);
        }

        public int GetIndexByMouseX(double mouseX, bool containsAuctonTime = true)
        {
            if (!containsAuctonTime)
            {
                // The pixel is turned into a time on the full axis first, then snapped to the
                // nearest time without auction. A mouse over the auction area therefore still maps
                // to a regular index.
                var dateTime = trendXAxisHandler.GetDatetimeByMouseX(mouseX);
                return GetIndexByDatetime(dateTime, false);
            }

            return trendXAxisHandler.GetIndexByMouseX(mouseX);
        }

        public int GetXAxisCount()
        {
            return BaseXAxisHandler.GetScalesCount();
        }

        public bool GetAuctionState()
        {
            return _isAuctionShow;
        }

        public bool IsMultiStatus()
        {
            return (BaseXAxisHandler as TrendXAxisHandler).IsMultipleTrend;
        }

        private List<TrendReplyDataItem> MakeTrendIndicatorData(List<TrendReplyDataItem> dataItems)
        {
            // When the auction is shown and the security supports a closing auction, only items at
            // or before its start are kept, so closing-auction points stay out of the indicator
            // data. Both branches return a new list, so the callers' AddRange never changes
            // trendReplyData.data.
            if (GetAuctionState() && FutureHelper.IsSupportShowCloseAuction(security))
            {
                var closeAuction = time_zone_market_info_service.instance.GetAuctionTimeSpan(security, true);
                if (closeAuction != null)
                {
                    var tempStart = closeAuction.start;
                    return dataItems.Where(it => it.date_time <= tempStart).ToList();
                }
            }
            return dataItems.ToList();
        }

        public virtual TrendReplyData GetFilterTrendCacheDic(bool GetMultipleData = true)
        {
            // Returns null if the reply, its items or its extra data are missing. data_ex always
            // comes from the primary reply, even when other days are merged.
            if (trendReplyData == null || trendReplyData.data == null || trendReplyData.data_ex == null)
            {
                return null;
            }

            List<TrendReplyDataItem> rawDataTmp = MakeTrendIndicatorData(trendReplyData.data);
            var dataExTmp = trendReplyData.data_ex;
            if (GetMultipleData)
            {
                // Days 2 to _multipleTrendCount are looked up by the key from
                // GetMultipleTrendDate. Days not yet cached are skipped rather than waited for.
                for (int i = 2; i <= _multipleTrendCount; i++)
                {
                    var multipleTrendData = GetMultipleTrendDate(i);
                    if (_multipleTrendDataCacheDic.ContainsKey(multipleTrendData))
                    {
                        rawDataTmp.AddRange(_multipleTrendDataCacheDic[multipleTrendData].data);
                    }
                }
            }

            // Distinct removes repeats by the item type's equality, and the sort puts the merged
            // days into one time order.
            rawDataTmp = rawDataTmp.Distinct().OrderBy(f => f.date_time).ToList();
            return new TrendReplyData(rawDataTmp, dataExTmp);
        }


        /// <summary>
        /// Visuals are cached while several days are shown, as the tick chart caches its wide zooms.
        /// </summary>
        public bool IsUseCacheMode => _multipleTrendCount > 1;

        public TradeHistoryReplyData GetAfterTradingCache()
        {
            return null;
        }

        public Tuple<string, string> ConvertYSliderFormmat(Point point)
        {
            var slider = GetYSliderValue(point);
            return Tuple.Create(slider[0], slider[1]);
        }

        public int GetGlobalMultipleTrendCount()
        {
            return trendXAxisHandler.MultipleTrendCount;
        }

        public double AddCrossLineToCenter(double MouseX)
        {
            // Snaps the crosshair to the X of the scale under the mouse, so it sits on a data
            // point rather than between two.
            int index = BaseXAxisHandler.GetIndexByMouseX(MouseX);
            return BaseXAxisHandler.GetMouseXByIndex(index);
        }

        public string ConvertXSliderFormmat(DateTime date)
        {
            // One day shows only the time. Several days add month and day so that equal times on
            // different days can be told apart.
            if (GetGlobalMultipleTrendCount() <= 1)
            {
                return date.ToString("HH:mm");
            }
            return date.ToString("MM-dd HH:mm");
        }

        public Dictionary<QuoteField, object> GetComponentExtFieldData()
        {
            return null;
        }

        /// <summary>
        /// Finds the slot of the list without auction that contains dateTime. An exact match gives
        /// its own index, a time between scales i and i+1 gives i+1, and a time after the last
        /// scale gives the last index. For example, with scales 09:30 and 09:31, a time of 09:30:20
        /// gives 1.
        /// </summary>
        public int GetIndexOfContainedDatetime(DateTime dateTime)
        {
            var scales = trendXAxisHandler.GetListTimeWithoutAuction();
            var firstTime = scales[0];
            if (dateTime.Ticks < firstTime.Ticks)
            {
                // Before the first scale, only midnight of the first scale's date maps to 0, so a
                // date without a time of day still finds the first slot; any other earlier time
                // gives -1.
                if (dateTime.TimeOfDay == TimeSpan.Zero && dateTime.Date == firstTime.Date)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            for (int i = 0; i < scales.Count; i++)
            {
                if (dateTime.Ticks == scales[i].Ticks)
                {
                    return i;
                }
                if (dateTime.Ticks > scales[i].Ticks)
                {
                    if (i < scales.Count - 1)
                    {
                        if (dateTime.Ticks < scales[i + 1].Ticks)
                        {
                            return i + 1;
                        }
                    }
                    else
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        public double GetAuctionWidth()
        {
            // A hidden auction takes up no width, whatever the plot area holds.
            if(!_isAuctionShow)
            {
                return 0;
            }
            return trendXAxisHandler.PlotAreaData.AuctionWidth;
        }
    }
}
