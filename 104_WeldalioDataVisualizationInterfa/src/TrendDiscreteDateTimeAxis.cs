/*
 * Converts between times, horizontal pixel positions and combined indexes for a trend axis laid
 * out in three segments, all held in TrendDiscreteXAxisData: opening auction points, in-session
 * points and closing auction points. CalPointsX must run after the time lists are filled so each
 * PointX list lines up entry for entry with its time list. Each conversion picks a segment by
 * comparing the input with the first and last session entries, then snaps to the nearest entry by
 * binary search, so every list must be ascending. Combined indexes count auction, then session,
 * then closing auction entries, the order of ListTotalDateTimePointX.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Util;

namespace Weldalio.DataVisualization.Interface
{
    public class TrendDiscreteDateTimeAxis : DateTimeDiscreteAxis
    {
        /// <summary>
        /// Layout data shared by all the overrides; each returns its fallback value while this is
        /// null.
        /// </summary>
        public TrendDiscreteXAxisData TrendDiscreteXAxisData;

        #region -- 超级盘轴逻辑:继承类覆盖方式 ---

        /// <summary>
        /// 将横轴坐标转化为数据轴的时间数据
        /// 考虑时间有缺失
        /// </summary>
        /// <param name="pointX"></param>
        /// <returns></returns>
        public override DateTime PointXToDate(double pointX)
        {
            if (TrendDiscreteXAxisData != null)
            {
                List<double> pointsXDateTimes = TrendDiscreteXAxisData.ListDateTimePointX;
                if (pointsXDateTimes.Count > 0)
                { 
                    var lastIndex = pointsXDateTimes.Count - 1;
                    // Left of the first session point maps to the nearest auction entry; at or
                    // right of the last session point maps to the nearest closing auction entry.
                    // When the matching auction list is empty, the position falls to the session
                    // branch and snaps to the first or last session entry.
                    if (pointX < pointsXDateTimes[0] && TrendDiscreteXAxisData.ListAuctionDateTime.Count > 0)
                    {
                        int auctionNearestIndex = FindNearestPointXIndex(TrendDiscreteXAxisData.ListAuctionDateTimePointX, pointX);
                        if (auctionNearestIndex >= 0 && TrendDiscreteXAxisData.ListAuctionDateTime.Count > auctionNearestIndex)
                        {
                            return TrendDiscreteXAxisData.ListAuctionDateTime[auctionNearestIndex];
                        }
                    }
                    else if (pointX >= pointsXDateTimes[lastIndex] && TrendDiscreteXAxisData.ListCloseAuctionDateTime.Count > 0)
                    {
                        int auctionNearestIndex = FindNearestPointXIndex(TrendDiscreteXAxisData.ListCloseAuctionDateTimePointX, pointX);
                        if (auctionNearestIndex >= 0 && TrendDiscreteXAxisData.ListCloseAuctionDateTimePointX.Count > auctionNearestIndex)
                        {
                            return TrendDiscreteXAxisData.ListCloseAuctionDateTime[auctionNearestIndex];
                        }
                    }
                    else
                    {
                        int index = FindNearestPointXIndex(TrendDiscreteXAxisData.ListDateTimePointX, pointX);
                        if (index >= 0 && TrendDiscreteXAxisData.ListDateTime.Count > index)
                        {
                            return TrendDiscreteXAxisData.ListDateTime[index];
                        }
                    }
                }
            }
            // Default DateTime when there is no layout data or no session entry.
            return new DateTime();
        }

        /// <summary>
        /// 将时间转化为横轴坐标
        /// 考虑时间有缺失
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public override double DateTimeToPointX(DateTime time)
        {
            if (TrendDiscreteXAxisData != null)
            {
                List<DateTime> dts = TrendDiscreteXAxisData.ListDateTime;
                if (dts.Count > 0)
                {
                    // A time equal to the last session time counts as closing auction when closing
                    // entries exist. A time outside the session with no entries in its segment
                    // snaps to the first or last session point.
                    var dtLast = dts.Last();
                    //竞价走势布局时，当 前一天3.14时间（沪指竞价），转化为 坐标时 落在了最后一天，导致Y轴范围 判定有差错
                    if (time < dts[0] && this.TrendDiscreteXAxisData.ListAuctionDateTime.Count > 0)
                    {
                        //说明是盘前竞价
                        int auctionNearestIndex = FindNearestTimeIndex(this.TrendDiscreteXAxisData.ListAuctionDateTime, time).Item1;
                        if (auctionNearestIndex >= 0 && TrendDiscreteXAxisData.ListAuctionDateTimePointX.Count > auctionNearestIndex)
                        {
                            return TrendDiscreteXAxisData.ListAuctionDateTimePointX[auctionNearestIndex];
                        }
                    }
                    else if (time >= dtLast && this.TrendDiscreteXAxisData.ListCloseAuctionDateTime.Count > 0)
                    {
                        //说明是盘后竞价
                        int auctionNearestIndex = FindNearestTimeIndex(this.TrendDiscreteXAxisData.ListCloseAuctionDateTime, time).Item1;
                        if (auctionNearestIndex >= 0 && TrendDiscreteXAxisData.ListCloseAuctionDateTimePointX.Count > auctionNearestIndex)
                        {
                            return TrendDiscreteXAxisData.ListCloseAuctionDateTimePointX[auctionNearestIndex];
                        }
                    }
                    else
                    {
                        //盘中执行的函数
                        int index = FindNearestTimeIndex(TrendDiscreteXAxisData.ListDateTime, time).Item1;
                        if (index >= 0 && TrendDiscreteXAxisData.ListDateTimePointX.Count > index)
                        {
                            return TrendDiscreteXAxisData.ListDateTimePointX[index];
                        }
                    }
                }
               
            }
            return -1;
        }

        /// <summary>
        /// 轴坐标转 PointX
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public override double IndexToPointX(int index)
        {
            if (TrendDiscreteXAxisData != null)
            {
                List<double> pointXs = TrendDiscreteXAxisData.ListTotalDateTimePointX;
               
                // Reads the list CalPointsX concatenates, so a combined index from PointXToIndex
                // or DateTimeToIndex maps back to its position; indexes out of range give -1.
                if (pointXs.Count > 0 && index >= 0 && index < pointXs.Count)
                {
                    return pointXs[index];
                }
            }
            return -1;
        }

        /// <summary>
        /// 将横轴坐标转化为轴坐标
        /// </summary>
        /// <param name="pointX"></param>
        /// <returns></returns>
        public override int PointXToIndex(double pointX)
        {
            if (TrendDiscreteXAxisData != null)
            {
                
                List<double> dateTimePointXs = TrendDiscreteXAxisData.ListDateTimePointX;
                if (dateTimePointXs.Count > 0)
                {
                    //区分左盘中右端点
                    var singleLeft = dateTimePointXs[0];
                    var singleRight = dateTimePointXs.Last();

                    // Unlike PointXToDate, a position left of the session with no auction entries,
                    // or right of it with no closing entries, gives -1, because
                    // FindNearestPointXIndex returns -1 for an empty list. With 2 auction entries,
                    // the second session point gives 2 + 1 = 3.
                    if (pointX < singleLeft)
                    {
                        int nearestIndex = FindNearestPointXIndex(TrendDiscreteXAxisData.ListAuctionDateTimePointX, pointX);
                        if (nearestIndex >= 0 && TrendDiscreteXAxisData.ListAuctionDateTime.Count > nearestIndex)
                        {
                            return nearestIndex;
                        }
                    }
                    else if (pointX >= singleLeft && pointX <= singleRight)
                    {
                        int nearestIndex = FindNearestPointXIndex(TrendDiscreteXAxisData.ListDateTimePointX, pointX);
                        if (nearestIndex >= 0 && TrendDiscreteXAxisData.ListDateTime.Count > nearestIndex)
                        {
                            return TrendDiscreteXAxisData.ListAuctionDateTime.Count + nearestIndex;
                        }
                    }
                    else
                    {
                        int nearestIndex = FindNearestPointXIndex(TrendDiscreteXAxisData.ListCloseAuctionDateTimePointX, pointX);
                        if (nearestIndex >= 0 && TrendDiscreteXAxisData.ListCloseAuctionDateTimePointX.Count > nearestIndex)
                        {
                            return TrendDiscreteXAxisData.ListAuctionDateTime.Count + TrendDiscreteXAxisData.ListDateTime.Count + nearestIndex;
                        }                        
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// TrendDiscreteXAxisData.ListTotalDateTime
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public override DateTime IndexToDateTime(int index)
        {
            if (TrendDiscreteXAxisData != null)
            {
                // CalPointsX does not fill ListTotalDateTime, so these indexes match
                // ListTotalDateTimePointX only if its entries follow the same auction, session,
                // closing auction order.
                List<DateTime> totalDateTimes = TrendDiscreteXAxisData.ListTotalDateTime;
               
                if (totalDateTimes.Count > 0 && index >= 0 && index < totalDateTimes.Count)
                {
                    return totalDateTimes[index];
                }
            }
            return new DateTime();
        }

        /// <summary>
        /// 将时间转化为轴坐标
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public override int DateTimeToIndex(DateTime time)
        {
            if (TrendDiscreteXAxisData != null)
            {
                List<DateTime> dateTimes = TrendDiscreteXAxisData.ListDateTime;
                if (dateTimes.Count > 0)
                {
                    var single_left = dateTimes[0];
                    var single_right = dateTimes.Last();
                    // Chooses segments as DateTimeToPointX does and offsets the result by the
                    // lengths of the segments before it: with 3 auction entries and 240 session
                    // entries, the first closing auction entry is 243.
                    var auctionCount = TrendDiscreteXAxisData.ListAuctionDateTime.Count;

                    if (time < single_left && auctionCount > 0)
                    {
                        int auctionNearestIndex = FindNearestTimeIndex(TrendDiscreteXAxisData.ListAuctionDateTime, time).Item1;
                        if (auctionNearestIndex >= 0 && auctionCount > auctionNearestIndex)
                        {
                            return auctionNearestIndex;
                        }
                    }
                    else if (time >= single_right && TrendDiscreteXAxisData.ListCloseAuctionDateTime.Count > 0)
                    {
                        int auctionNearestIndex = FindNearestTimeIndex(TrendDiscreteXAxisData.ListCloseAuctionDateTime, time).Item1;
                        if (auctionNearestIndex >= 0 && TrendDiscreteXAxisData.ListCloseAuctionDateTime.Count > auctionNearestIndex)
                        {
                            return TrendDiscreteXAxisData.ListAuctionDateTime.Count + TrendDiscreteXAxisData.ListDateTime.Count + auctionNearestIndex;
                        }
                    }
                    else
                    {
                        int dateCount = TrendDiscreteXAxisData.ListDateTime.Count;
                        int index = FindNearestTimeIndex(TrendDiscreteXAxisData.ListDateTime, time).Item1;
                        if (index >= 0 && dateCount > index)
                        {
                            return TrendDiscreteXAxisData.ListAuctionDateTime.Count + index;
                        }
                    }

                }
            }
            return -1;
        }
        /// <summary>
        /// 寻找盘中时间列表中与目标时间最近的索引。如果目标时间不在盘中，则返回前一分钟时间。
        /// </summary>
        /// <param name="times"></param>
        /// <param name="targetTime"></param>
        /// <returns></returns>
        public static Tuple<int,bool> FindNearestTimeIndex(List<DateTime> times, DateTime targetTime)
        {
            // On a miss, ~index − 1 is the entry just before targetTime and Item2 is false; a time
            // before every entry clamps to 0. The nearer of that entry and the next wins, and ties
            // go to the earlier one: for 09:30 and 09:31, 09:30:40 gives index 1. The list must be
            // non-empty and ascending.
            bool existence = true;
            int index = times.BinarySearch(targetTime, new date_compare());
            if (index < 0)
            {
                existence = false;
                index = ~index - 1;
            }

            if (index < 0)
            {
                index = 0;
            }
            else if (index >= times.Count)
            {
                index = times.Count - 1;
            }

            DateTime start = times[index];
            DateTime end = index + 1 < times.Count ? times[index + 1] : start;
            var diffStart = targetTime - start;
            var diffEnd = end - targetTime;
            return new Tuple<int,bool>(diffStart <= diffEnd? index : Math.Min(times.Count-1, index+1), existence);
        }

        /// <summary>
        /// Returns the nearest position's index: −1 for a null or empty list, 0 below the first and
        /// the last index above the last, with ties going to the lower index. For 100, 110, 120 and
        /// 113, the search gives ~2, then distances 3 and 7 pick index 1.
        /// </summary>
        public static int FindNearestPointXIndex(List<double> pointXs, double pointX)
        {
            if (pointXs == null || pointXs.Count == 0)
            {
                return -1;
            }
            int index = pointXs.BinarySearch(pointX);
            if (index >= 0)
            {
                return index;
            }
            index = ~index - 1;
            if (index == pointXs.Count - 1)
            {
                return  pointXs.Count - 1;
            }
            if (index == -1)
            {
                return 0;
            }
            var distance1 = Math.Abs(pointX - pointXs[index]);
            var distance2 = Math.Abs(pointX - pointXs[index + 1]);

            if (distance1 <= distance2)
            {
                return index;
            }
            else
            {
                return index + 1;
            }
        }

        #endregion

    }


    /// <summary>
    /// Parallel time and PointX lists for the three axis segments. CalPointsX rebuilds each PointX
    /// list from the count of its time list, so entry i of one matches entry i of the other.
    /// </summary>
    public class TrendDiscreteXAxisData
    {
        /// <summary>
        /// 交易时间段集合
        /// </summary>
        public TradeTimeSpanCollection HistoryTradeTimeSpan
        {
            get;
            set;
        }
        /// <summary>
        /// 竞价
        /// </summary>
        public List<DateTime> ListAuctionDateTime = new List<DateTime>();

        /// <summary>
        /// 竞价对应的横轴坐标集合
        /// </summary>
        public List<double> ListAuctionDateTimePointX = new List<double>();

        /// <summary>
        /// 时间段内
        /// </summary>
        public List<DateTime> ListDateTime = new List<DateTime>();

        /// <summary>
        /// 时间段内对应的横轴坐标集合
        /// </summary>
        public List<double> ListDateTimePointX = new List<double>();

        /// <summary>
        /// 盘后竞价
        /// </summary>
        public List<DateTime> ListCloseAuctionDateTime = new List<DateTime>();

        /// <summary>
        /// 盘后竞价对应的横轴坐标集合
        /// </summary>
        public List<double> ListCloseAuctionDateTimePointX = new List<double>();
        /// <summary>
        /// 竞价+交易时间段+盘后竞价CN
        /// 除去休市
        /// </summary>
        public List<DateTime> ListTotalDateTime = new List<DateTime>();
        /// <summary>
        /// 竞价+交易时间段+盘后竞价CN对应的横轴坐标集合
        /// 除去休市
        /// </summary>
        public List<double> ListTotalDateTimePointX = new List<double>();
        public List<DateTime> ListTimeWithoutAuction = new List<DateTime>();

        /// <summary>
        /// Clears and refills the four PointX lists and leaves the time lists unchanged. Auction
        /// entries step by leftWidth / count from startX. Session entries span midWidth with both
        /// ends included. Closing entries start where the session ends and step by
        /// auctionCloseWidth / (count − 1), or 0 for one entry. With startX 0, leftWidth 30 and 3
        /// auctions, the auctions sit at 0, 10, 20. Five session entries over 400 run from 30 to
        /// 430 by 100, and 2 closing entries over 20 sit at 430 and 450.
        /// </summary>
        public void CalPointsX(double midWidth, double leftWidth, double auctionCloseWidth, double startX)
        {
            ListAuctionDateTimePointX.Clear();
            ListDateTimePointX.Clear();
            ListCloseAuctionDateTimePointX.Clear();
            ListTotalDateTimePointX.Clear();
            if (ListAuctionDateTime.Count > 0)
            {
                double spanX = leftWidth / ListAuctionDateTime.Count;

                for (int i = 0; i < ListAuctionDateTime.Count; i++)
                {
                    ListAuctionDateTimePointX.Add(startX + i * spanX);
                }
            }
            if (ListDateTime.Count > 0)
            {
                double hStart = startX + leftWidth;
                double spanX = midWidth / (ListDateTime.Count - 1);

                for (int i = 0; i < ListDateTime.Count; i++)
                {
                    ListDateTimePointX.Add(hStart + i * spanX);
                }
            }
            if (ListCloseAuctionDateTime != null && ListCloseAuctionDateTime.Count > 0)
            {
                double hStart = startX + leftWidth + midWidth;
                double spanX = ListCloseAuctionDateTime.Count > 1 ? auctionCloseWidth / (ListCloseAuctionDateTime.Count - 1) : 0;

                for (int i = 0; i < ListCloseAuctionDateTime.Count; i++)
                {
                    ListCloseAuctionDateTimePointX.Add(hStart + i * spanX);
                }
            }
            // Builds a new list, so a reference to the old ListTotalDateTimePointX keeps the
            // earlier values.
            ListTotalDateTimePointX = ListAuctionDateTimePointX.Concat(ListDateTimePointX).Concat(ListCloseAuctionDateTimePointX).ToList();
        }

    }

}
