/*
 * Holds an ordered list of DateTime points for a time axis whose positions are indexes rather than
 * spans of time. The Set methods rebuild scales from trading sessions, stepping a session by one
 * minute or an auction window by three seconds, and most also store the sessions in TradeTimeline.
 * Lookups such as value_to_index use binary search, so the list must stay ascending; methods that
 * merge extra points sort and deduplicate afterwards. The PointX and index conversions at the end
 * return fixed fallback values here and are overridden in TrendDiscreteDateTimeAxis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Util;

namespace Weldalio.DataVisualization.Interface
{
    public class DateTimeDiscreteAxis : DiscreteAxis<DateTime>
    {
        public void Add(DateTime date_time)
        {
            this.scales.Add(date_time);
            
        }
        public int get_count()
        {
            return scales.Count;
            
        }
        /// <summary>
        /// Returns default(DateTime), which is DateTime.MinValue, for an empty axis.
        /// </summary>
        public DateTime get_last_DateTime()
        {
            if (this.get_count() > 0)
            {
                return scales[scales.Count - 1];
            }
            return new DateTime();
        }
        public void clear()
        {
            scales.Clear();
        }
        public void SetTradeSessionCollection(TradeTimeSpanCollection tsc, TradeTimeSpan auctionTsc = null)
        {
            // A null collection leaves both scales and TradeTimeline untouched.
            if (tsc == null) return;
            this.TradeTimeline = tsc;
            this.clear();
            if (auctionTsc != null)
            {
                // TradeTimeline refers to the same collection as tsc, so inserting the auction
                // span also makes it the first span of the loop below, putting its minutes before
                // the sessions' minutes.
                this.TradeTimeline.Insert(0, auctionTsc);
            }
            foreach (TradeTimeSpan trade_time_span in tsc)
            {
                add_continous_range_by_minute(trade_time_span.start, trade_time_span.stop);        
            }
          
        }
        public void SetTradeSessionCollection(TradeTimeSpanCollection tsc,TradeTimeSpan auctionTscs,TradeTimeSpan auctionCloseTscs)
        {
            this.TradeTimeline = tsc;
            this.clear();
            int index = 0;
            foreach (TradeTimeSpan trade_time_span in tsc)
            {
                // auctionTscs only acts as a switch here: its own times are not read, and the
                // first session is stepped every 3 seconds instead of every minute.
                if (index == 0 && auctionTscs != null)
                {
                    add_continous_range_by_seconds(trade_time_span.start, trade_time_span.stop, 3);
                }
                else
                {
                    add_continous_range_by_minute(trade_time_span.start, trade_time_span.stop);
                }
               
                index++;
            }
            // The closing auction span is appended to TradeTimeline, which is the same object as
            // tsc. Its 3-second points run past its stop, so the list is sorted and deduplicated,
            // but only in this case.
            if (auctionCloseTscs != null)
            {
                this.TradeTimeline.Add(auctionCloseTscs);
                add_continous_range_by_seconds(auctionCloseTscs.start, auctionCloseTscs.stop, 3);
                // OrderBy and Distinct build a new list, so a list obtained earlier from
                // get_scales no longer follows the axis.
                if (scales !=null&&scales.Any())
                {
                    scales = scales.OrderBy((date)=>date)//升序
                        .Distinct() //获取不重复的集合
                        .ToList();
                }
            }

        }


        /// <summary>
        /// Super 竞价交易专用集合
        /// </summary>
        /// <param name="tsc"></param>
        /// <param name="auction"></param>
        /// <param name="auctions"></param>
        public void SetAuctionSession(TradeTimeSpanCollection tsc, TradeTimeSpan auction, List<DateTime> auctions)
        {
            this.TradeTimeline = tsc;
            this.clear();
            // Auction times are taken as given and placed before all session minutes, unsorted and
            // not deduplicated. They must already be ascending and earlier than the sessions for
            // the binary searches to work.
            foreach (var time in auctions)
            {
                scales.Add(time);
            }

            foreach (TradeTimeSpan trade_time_span in tsc)
            {
                // Skips the session whose start and stop both equal those of auction, since its
                // points come from auctions. auction is dereferenced for every session, so it must
                // not be null when tsc has entries.
                if (trade_time_span.start == auction.start && trade_time_span.stop == auction.stop) continue;
                add_continous_range_by_minute(trade_time_span.start, trade_time_span.stop);
            }

        }

        /// <summary>
        /// Copies the given times in order without sorting, deduplicating or touching
        /// TradeTimeline.
        /// </summary>
        public void SetTradeSessionCollectionByDateList(List<DateTime> tsc)
        {
            this.clear();
            for (int i = 0; i < tsc.Count; i++)
            {
                scales.Add(tsc[i]);
            }
        }
        /// <summary>
        /// 超级盘添加交易日集合
        /// </summary>
        /// <param name="tsc"></param>
        /// <param name="auctionTscs">竞价时间</param>
        /// <param name="auctionCloseTscs">盘中竞价交易时间</param>
        public void SetTradingSessionCollectionByDateListInSupertrade(List<DateTime> tsc,TradeTimeSpanCollection trade_time_spans, TradeTimeSpan auctionTscs, TradeTimeSpan auctionCloseTscs)
        {
            this.scales.Clear();
            this.scales.TryAddWithoutDuplicates(tsc);
            
            this.TradeTimeline = trade_time_spans;
            if (auctionTscs != null)
            {
                // The open auction's 3-second points are appended after the given times; the final
                // Distinct and Sort put them back in time order.
                add_continous_range_by_seconds(auctionTscs.start, auctionTscs.stop, 3);    
            }
            if (auctionCloseTscs != null)
            {
                this.TradeTimeline.Add(auctionCloseTscs);
                //清除盘中高频交易时间段
                this.scales.RemoveAll(it=>it>=auctionCloseTscs.start);
                // Every given time at or after the closing auction start was dropped, so these
                // 3-second points replace those times rather than duplicating them.
                add_continous_range_by_seconds(auctionCloseTscs.start, auctionCloseTscs.stop, 3);
            }
            scales = scales.Distinct() //获取不重复的集合
                .ToList();

            scales.Sort();
        }

        /// <summary>
        /// Same as the one-argument SetTradeSessionCollection without an auction span, but with no
        /// null check on trade_time_spans.
        /// </summary>
        public void SetTimeSpan(TradeTimeSpanCollection trade_time_spans)
        {
            this.clear();
            this.TradeTimeline = trade_time_spans;
            foreach (TradeTimeSpan trade_time_span in TradeTimeline)
            {
                add_continous_range_by_minute(trade_time_span.start, trade_time_span.stop);        
            }
        }


        public void SetTradeSessionCollectionNoClear(TradeTimeSpanCollection trade_time_spans)
        {
            foreach (TradeTimeSpan trade_time_span in trade_time_spans)
            {
                //问题：区间间隔<1分钟时 存在问题 修改为：记录每个时间点
                var span = (trade_time_span.stop - trade_time_span.start).TotalMinutes;
                for (int i = 0; i <= span; i++)
                {
                    scales.Add(trade_time_span.start.AddMinutes(i));
                }
            }

            // Sorts and deduplicates the merged points, then clears and re-adds them. This keeps
            // the same list object, unlike the methods that assign a new list.
            List<DateTime> dates = scales.OrderBy(f => f)
                .Distinct() //获取不重复的集合
                .ToList();

            clear();
            foreach (var date in dates)
            {
                scales.Add(date);
            }
        }

        /// <summary>
        /// Adds begin plus 0, 1, 2… whole minutes while the offset stays within the span, so the
        /// end is included when the span is whole minutes: 09:30 to 11:30 gives 121 points. An end
        /// before the begin adds nothing, and points shared with earlier sessions are kept.
        /// </summary>
        private void add_continous_range_by_minute(DateTime begin_date, DateTime end_date)
        {
            var span = (end_date - begin_date).TotalMinutes;
            for (int i = 0; i <= span; i++)
            {
                scales.Add(begin_date.AddMinutes(i));
            }
        }
        
        /// <summary>
        /// Adds one point every delta seconds for span/delta plus 60/delta steps, so it runs a
        /// minute past end_date: 09:15:00 to 09:25:00 with delta 3 gives 200 + 20 = 220 points, the
        /// last at 09:25:57. A point equal to the current last element is skipped, avoiding a
        /// duplicate where the previous range ended at begin_date.
        /// </summary>
        private void add_continous_range_by_seconds(DateTime begin_date, DateTime end_date, double delta)
        {
            var span = (end_date - begin_date).TotalSeconds / delta + 60 / delta;
            for (int i = 0; i < span; i++)
            {
                var date_time_new = begin_date.AddSeconds(i * delta);
                if (scales.Any() && scales.Last() == date_time_new)
                {
                    continue;
                }
                scales.Add(date_time_new);
            }
        }

        /// <summary>
        /// Stores the caller's list itself, not a copy, so later changes on either side are shared;
        /// null empties the current list instead.
        /// </summary>
        public void set_scales(List<DateTime> sc)
        {
            if (sc == null)
            {
                clear();
                return;
            }
            scales = sc;
        }

        public List<DateTime> get_scales()
        {
            return scales;
        }

        /// <summary>
        /// Binary search with date_compare requires scales sorted in that order. With findNearBy, a
        /// miss maps to the last point before the value, or to 0 when the value precedes every
        /// point: for 09:30, 09:31, 09:32 and 09:31:30 the search returns ~2 and the method returns
        /// 1. Without findNearBy, or on an empty axis, a miss returns -1.
        /// </summary>
        public override int value_to_index(DateTime value, bool findNearBy = false)
        {
            int index = scales.BinarySearch(value, new date_compare());
            if (index >= 0)
            {
                return index;
            }
            if (findNearBy)
            {
                int notFoundIndex = ~index;
                if (notFoundIndex == 0)
                {
                    // smaller than all other elements
                    if (scales.Count > 0)
                    {
                        return 0;
                    }
                }
                else
                {
                    return notFoundIndex - 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Moves one step from the nearest point at or before date_time, clamped to the axis ends,
        /// or jumps to either end for the CandleConfig end keys. Offset 0 returns date_time
        /// unchanged even when it is not a point. An empty axis or any other offset gives
        /// DateTime(1,1,1), equal to DateTime.MinValue.
        /// </summary>
        public DateTime GetPerNextDate(DateTime date_time, int offest)
        {
            if (scales.Count == 0)
            {
                return new DateTime(1, 1, 1);
            }
            if (offest == 0)
            {
                return date_time;
            }
            if (offest == 1)
            {
                int index = value_to_index(date_time, true);
                // With five points, index 2 gives 3, and index 3 or 4 gives 4, the last point.
                index = (index + 1 < scales.Count - 1) ? index + 1 : scales.Count - 1;
                return scales[index];
            }
            if (offest == -1)
            {
                int index = value_to_index(date_time, true);
                // Index 1 or 0 both give 0, so the first point is the floor.
                index = (index - 1 > 0) ? index - 1 : 0;
                return scales[index];
            }
            if (offest == CandleConfig.KeyLeftEnd)
            {
                return scales[0];
            }
            if (offest == CandleConfig.KeyRightEnd)
            {
                return scales[scales.Count - 1];
            }
            return new DateTime(1, 1, 1);
        }

        public TradeTimeSpanCollection TradeTimeline { get; set; }

        /// <summary>
        /// Scans linearly for the first point at or after dateTime when isCanEqual is set,
        /// otherwise strictly after it; a time before the first point gives -1. A time past every
        /// point still gives the last index when it has the same month and day as that point, the
        /// year not compared; otherwise -1.
        /// </summary>
        public int GetFirstBigerTimeIndex(DateTime dateTime, bool isCanEqual)
        {
            if (scales.Count < 1) return -1;

            if (dateTime.CompareTo(scales[0]) < 0) return -1;

            int index = 0;
            foreach (DateTime item in scales)
            {
                if (isCanEqual)
                {
                    if (dateTime.CompareTo(item) <= 0)
                    {
                        return index;
                    }
                }
                else
                {
                    if (dateTime.CompareTo(item) < 0)
                    {
                        return index;
                    }
                }
                index++;
            }

            //当相等大判定时，因为科创板PrenewStop为结束时间更改为17s，导致较小的时间17s-20s未匹配
            if (scales[scales.Count - 1].Month == dateTime.Month) 
            {
                if (scales[scales.Count - 1].Day == dateTime.Day)
                {
                    if (dateTime > scales[scales.Count - 1])
                    {
                        return scales.Count - 1;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns the index of the last point strictly before dateTime, clamped to 0. It gives -1
        /// when dateTime is at or before the first point or after the last. For points a, b, c, a
        /// time between b and c, or equal to c, gives 1.
        /// </summary>
        public int GetPreTradeDateIndex(DateTime dateTime)
        {
            if (scales.Count < 1)
            {
                return -1;
            }
            
            if (dateTime.CompareTo(scales[0]) <= 0)
            {
                return -1;
            }
            
            if (dateTime.CompareTo(scales[scales.Count - 1]) > 0) return -1;

            int index = 0;
            foreach (DateTime item in scales)
            {
                if (dateTime.CompareTo(item) <= 0)
                {
                    return  (index-1 >0 ) ? index-1 : 0;
                }
                index ++;
            }

            return scales.Count-1;
        }

        /// <summary>
        /// Scans the whole list and keeps overwriting end, so it returns the last index on the same
        /// calendar date, or -1 if there is none; order is not assumed.
        /// </summary>
        public int GetSameDateEnd(DateTime date_time)
        {
            if (scales.Count < 1)
            {
                return -1;
            }
            int index = 0;
            int end = -1;
            foreach (DateTime item in scales)
            {
                if (date_time.Year == item.Year && date_time.Month == item.Month && date_time.Day == item.Day)
                {
                    end = index;
                }
                index++;
            }
            return end;
        }

        #region -- 超级盘中将时间轴---转为边界处为N/A期货数据的逻辑---
        /// <summary>
        /// 将横轴坐标转化为数据轴的时间数据
        /// </summary>
        /// <param name="pointX"></param>
        /// <returns></returns>
        public virtual DateTime PointXToDate(double pointX)
        {
            // These base versions only return fallbacks; TrendDiscreteDateTimeAxis overrides them
            // using TrendDiscreteXAxisData.
            return new DateTime();
        }

        /// <summary>
        /// 将时间转化为横轴坐标
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public virtual double DateTimeToPointX(DateTime time)
        {
            return -1;
        }

        public virtual DateTime IndexToDateTime(int index)
        {
            return new DateTime(); ;
        }

        public virtual int DateTimeToIndex(DateTime time)
        {
            return -1;
        }

        public virtual double IndexToPointX(int index)
        {
            return -1;
        }

        public virtual int PointXToIndex(double pointX)
        {
            return -1;
        }
        #endregion
    }
}
