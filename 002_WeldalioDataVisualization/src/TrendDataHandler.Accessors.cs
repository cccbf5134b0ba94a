/*
 * Serves the read side of an intraday trend chart. It builds overlay title strings, merges the
 * cached current-day and multi-day trend replies, and exposes the auction series and axes. It also
 * converts between mouse positions, dates, prices and pixels. GetMoveNextPoint moves a cursor step
 * by step across the opening auction, main trend, closing auction and multi-day series, and snaps
 * auction times through FindNeareastTime. The auction-time helpers read a market session string of
 * two Unix timestamps and widen it into a visibility window. IsOutOfAuctionRange,
 * IsInAuctionDuration and the cursor logic all depend on that window.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using static Weldalio.Sdk.NewProtocol;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.DataVisualization
{
    public partial class TrendDataHandler : BaseDataHandler, ITrendInnerDataProvider, ITrendOuterDataProvider, IBaseOuterDataProvider, ITrendLimitDataProvider
    {
        /// <summary>
        /// Returns, for each overlaid security, its display name and a "price change%" string. The
        /// keys are the union of the single-day and multi-day overlap dictionaries, so each key
        /// appears once.
        /// </summary>
        public virtual Dictionary<Weldalio.Core.Security, List<string>> GetOverlapTitleInfoDataSet(DateTime date)
        {
            Dictionary<Weldalio.Core.Security, List<string>> dictionary = new Dictionary<Weldalio.Core.Security, List<string>>();
            foreach (Weldalio.Core.Security index in OverlapTrendPolylineDataDic.Select(f => f.Key).Union<Weldalio.Core.Security>(OverlapMultipleTrendPolylineDataDic.Select(f => f.Key)).ToList<Weldalio.Core.Security>())
            {
                // With one day shown, the requested date is snapped to an existing point. It uses
                // the exact match if there is one, otherwise the last point on the same calendar
                // day, then the last point overall, then DateTime.MinValue. The reassigned date is
                // also used for every later security in the loop.
                if (_multipleTrendCount == 1)
                {
                    PolyLineDataSet polyLineDataSet;
                    OverlapTrendPolylineDataDic.TryGetValue(index, out polyLineDataSet);
                    if (polyLineDataSet.Points.FirstOrDefault<PolyLinePoint>(f => f.DateTime == date) == null)
                    {
                        if (polyLineDataSet.Points.LastOrDefault<PolyLinePoint>(f => f.DateTime.Date == date.Date) is PolyLinePoint polyLinePoint)
                            date = polyLinePoint.DateTime;
                        else
                            date = polyLineDataSet.Points.LastOrDefault<PolyLinePoint>() != null ? polyLineDataSet.Points.LastOrDefault<PolyLinePoint>().DateTime : DateTime.MinValue;
                    }
                }
                FloatWindowDataSet trendDetails = this.GeFloatWindowData(index, date);
                // Starts from the handler's own pre_close and overrides it when a per-security
                // value is stored.
                double pre_close = this.pre_close;
                if (SecurityToPreCloseDic.ContainsKey(index))
                    pre_close = SecurityToPreCloseDic[index];
                // The format string follows the security's decimal count, e.g. 3 decimals gives
                // "F3".
                string format = "F" + Core.collection_profile.GetCodeDecimal(index).ToString();
                // NaN, double.MinValue, double.MaxValue and 0 are treated as no price and shown as
                // "--".
                string priceText = double.IsNaN(trendDetails.lastest_price) || trendDetails.lastest_price == double.MinValue || (trendDetails.lastest_price == double.MaxValue || trendDetails.lastest_price == 0.0) ? "--" : trendDetails.lastest_price.ToString(format);
                string changeText;
                // The change is measured against pre_close. For example, latest 10.5 with
                // pre_close 10 gives 0.5/10*100 = 5, shown as "+5.00%". A zero difference also
                // takes the plus branch and shows "+0.00%".
                if (double.IsNaN(trendDetails.lastest_price) || trendDetails.lastest_price == 0.0)
                    changeText = " --";
                else if (trendDetails.lastest_price - pre_close >= 0.0)
                    changeText = string.Format("+{0:F2}%", (trendDetails.lastest_price - pre_close) / pre_close * 100.0);
                else if (Math.Abs((trendDetails.lastest_price - pre_close) / pre_close) <= ChartHelpers.CompareOffset && trendDetails.lastest_price < pre_close)
                    changeText = "0.00%";
                else
                {
                    // Negative changes get a leading space instead of a sign prefix, e.g. 9.5
                    // against 10 gives " -5.00%". The check below logs the inputs when rounding
                    // still produces " -0.00%".
                    changeText = string.Format(" {0:F2}%", (trendDetails.lastest_price - pre_close) / pre_close * 100.0);
                    if (changeText.Contains(" -0.00%"))
                        Weldalio.Core.Protocols.Logger.Info(string.Format("lastest_price:{0}    preclose:{1}", trendDetails.lastest_price, pre_close), true);
                }
                // The name falls back to an empty string. The first list entry is the title and
                // the second is the price and change text.
                dictionary.Add(index, new List<string>()
        {
          this.GetRealtimeFieldValue(index, Weldalio.Core.QuoteFields.security_name) ?? "",
          priceText + " " + changeText
        });
            }
            return dictionary;
        }

        /// <summary>
        /// Returns the cached opening call-auction reply, or null when none has arrived.
        /// </summary>
        public virtual ICallAuctionReplyData GetAuctionCacheData() => bidReplyData != null ? (ICallAuctionReplyData)bidReplyData : (ICallAuctionReplyData)null;

        /// <summary>
        /// Same as the opening accessor, but for the closing auction reply.
        /// </summary>
        public virtual ICallAuctionReplyData GetCloseAuctionCacheData() => auctionCloseReplyData != null ? (ICallAuctionReplyData)auctionCloseReplyData : (ICallAuctionReplyData)null;

        public PolyLineDataSet GetAuctionPolylineSeriesData() => AuctionSeriesData;

        public PolyLineDataSet GetAuctionClosePolylineSeriesData() => AuctionCloseSeriesData;

        /// <summary>
        /// Merges the current-day reply with the cached replies of extra days into a single reply
        /// sorted by time. It returns null if the current reply, its data or its data_ex is
        /// missing.
        /// </summary>
        public TrendReplyData GetTrendDataCacheDic()
        {
            if (trendReplyData == null || trendReplyData.data == null || trendReplyData.data_ex == null)
                return null;
            List<TrendReplyDataItem> data = new List<TrendReplyDataItem>();
            // The current-day items are copied under _lock, so later merging works on a snapshot
            // rather than the shared list.
            lock (_lock)
                data = trendReplyData.data.ToList<TrendReplyDataItem>();
            Dictionary<Field, FieldValue> extraData = trendReplyData.data_ex;
            // Day 1 is the current reply itself, so extra days start at 2 and run up to
            // _multipleTrendCount. Days without a cached reply are skipped.
            for (int multipleTrendCount = 2; multipleTrendCount <= _multipleTrendCount; ++multipleTrendCount)
            {
                string multipleTrendDate = GetMultipleTrendDate(multipleTrendCount);
                if (_multipleTrendDataCacheDic.ContainsKey(multipleTrendDate))
                    data.AddRange((IEnumerable<TrendReplyDataItem>)_multipleTrendDataCacheDic[multipleTrendDate].data);
            }
            // Removes items that are equal under TrendReplyDataItem's equality, then orders all
            // days by date_time. The extra fields come from the current day only.
            data = data.Distinct<TrendReplyDataItem>().OrderBy<TrendReplyDataItem, DateTime>(f => f.date_time).ToList<TrendReplyDataItem>();
            return new TrendReplyData(data, extraData);
        }

        public DateTimeDiscreteAxis GetXAxis() => BaseXAxisHandler.GetXAxis();

        public NumericAxis GetYAxis() => BaseYAxisHandler.GetYAxis();

        /// <summary>
        /// Besides setting the axis range, it records the bounds in _trendMaxValue and
        /// _trendMinValue for later use by this handler.
        /// </summary>
        public void SetYSingleRange(double low, double high)
        {
            BaseYAxisHandler.SetYSingleRange(low, high);
            _trendMaxValue = high;
            _trendMinValue = low;
        }

        public void SetYaSingleRange(double low, double high) => BaseYAxisHandler.SetYaSingleRange(low, high);

        /// <summary>
        /// The base state is reset first, then the overlap caches and the trend calculation state
        /// are cleared.
        /// </summary>
        public override void ReSet()
        {
            base.ReSet();
            this.ClearAllOverlapCachedData();
            this.ClearTrendCalculateDataState();
        }

        public double GetGridBaseLineValue() => GridBaseLineValue;

        /// <summary>
        /// Snaps a pointer position to the nearest auction point's time and keeps the pointer's Y.
        /// It returns null when the series is empty or the found index is out of range.
        /// </summary>
        public Tuple<System.Windows.Point, DateTime> GetAuctionPoint(
          PolyLineDataSet AuctionSeriesData,
          System.Windows.Point point,
          bool isOpenAuction)
        {
            if (AuctionSeriesData.Points.Any<PolyLinePoint>())
            {
                _ = this.plotAreaData.GetPlotArea().TopLeft;
                DateTime materialValue = BaseXAxisHandler.GetXAxis().PointXToDate(point.X);
                List<DateTime> list = AuctionSeriesData.Points.Select<PolyLinePoint, DateTime>(p => p.DateTime).ToList<DateTime>();
                // A negative nearest index is clamped to the first auction point.
                Tuple<int, bool> tuple = TrendDiscreteDateTimeAxis.FindNearestTimeIndex(list, materialValue);
                int index = tuple.Item1 < 0 ? 0 : tuple.Item1;
                if (index < list.Count)
                {
                    DateTime time = list[index];
                    return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(BaseXAxisHandler.GetXAxis().DateTimeToPointX(time), point.Y), list[index]);
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the cursor by offset steps from date and returns the target's pixel position and
        /// time. An offset of 100 or -100 jumps to the last or first trend point. The first
        /// candidate is the main trend point at the axis date offset steps away.
        /// </summary>
        public override Tuple<System.Windows.Point, DateTime> GetMoveNextPoint(int offset, DateTime date)
        {
            DateTime offsetDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offset);
            PolyLinePoint nextPoint = this.trend_series_data.Points.Find(p => p.DateTime == offsetDate);
            DateTime curDateTime = date;
            System.Windows.Point pixelsPoint;
            double pixelY;
            // Inside the auction window, date is snapped to a float-window key with the same day,
            // hour and minute, because auction keys can carry seconds. Outside it, stepping back
            // one from the first trend point lands on the last opening-auction point.
            if (!this.IsOutOfAuctionRange(date) && this._isAuctionShow)
            {
                Dictionary<DateTime, FloatWindowDataSet> floatWindowDic = this.GetFloatWindowDic();
                if (!floatWindowDic.ContainsKey(curDateTime))
                {
                    List<DateTime> list = floatWindowDic.Keys.ToList<DateTime>();
                    if (list != null && list.Count != 0)
                    {
                        List<DateTime> TimeList = list.Where<DateTime>(f => f.Day == curDateTime.Day && f.Hour == curDateTime.Hour && f.Minute == curDateTime.Minute).ToList<DateTime>();
                        if (TimeList.Count > 0)
                        {
                            DateTime neareastTime = this.FindNeareastTime(TimeList, curDateTime);
                            curDateTime = neareastTime != DateTime.MinValue ? neareastTime : list[list.Count - 1];
                        }
                    }
                }
                bool isInCloseAuction = this.IsInCloseAuctionTradeTimeDuration(curDateTime);
                // Moving forward looks for the last matching index and moving back for the first,
                // so runs of equal times are left in the direction of travel. The closing series
                // is searched when the opening one has no match.
                int index = offset > 0 ? this.AuctionSeriesData.Points.FindLastIndex(p => p.DateTime == curDateTime) : this.AuctionSeriesData.Points.FindIndex(p => p.DateTime == curDateTime);
                if (index < 0)
                    index = offset > 0 ? this.AuctionCloseSeriesData.Points.FindLastIndex(p => p.DateTime == curDateTime) : this.AuctionCloseSeriesData.Points.FindIndex(p => p.DateTime == curDateTime);
                int nextIndex = index + offset;
                // Stepping back from the first closing-auction point goes to the last trend point.
                // If that point is the current date, it goes to the one before it. Other moves are
                // clamped into the closing series.
                if (isInCloseAuction)
                {
                    if (nextIndex < 0 && this.trend_series_data.Points != null && this.trend_series_data.Points.Any<PolyLinePoint>())
                    {
                        nextPoint = this.trend_series_data.Points.Last<PolyLinePoint>();
                        if (nextPoint.DateTime == date && this.trend_series_data.Points.Count >= 2)
                            nextPoint = this.trend_series_data.Points[this.trend_series_data.Points.Count - 2];
                    }
                    else
                    {
                        int closeIndex = Math.Max(0, Math.Min(nextIndex, this.AuctionCloseSeriesData.Points.Count - 1));
                        if (this.AuctionCloseSeriesData.Points.Count > 0)
                            nextPoint = this.AuctionCloseSeriesData.Points[closeIndex];
                    }
                }
                else if (nextIndex > this.AuctionSeriesData.Points.Count - 1)
                {
                    // Past the last opening-auction point, the cursor stays on that point while
                    // the auction is still running or there is no trend data. Otherwise it moves
                    // to the first trend point.
                    nextPoint = this.IsInAuctionDuration(0) || this.trend_series_data.Points == null || !this.trend_series_data.Points.Any<PolyLinePoint>() ? this.AuctionSeriesData.Points.LastOrDefault<PolyLinePoint>() : this.trend_series_data.Points.First<PolyLinePoint>();
                }
                else
                {
                    // Moves inside the opening series are clamped to valid indexes, so large
                    // offsets stop at either end.
                    int openIndex = Math.Max(0, Math.Min(nextIndex, this.AuctionSeriesData.Points.Count - 1));
                    if (this.AuctionSeriesData.Points.Count > 0)
                        nextPoint = this.AuctionSeriesData.Points[openIndex];
                }
            }
            else if (this._isAuctionShow && this.trend_series_data.Points != null && (this.trend_series_data.Points.Any<PolyLinePoint>() && nextPoint == null && date == this.trend_series_data.Points.First<PolyLinePoint>().DateTime && (this.AuctionSeriesData.Points != null && this.AuctionSeriesData.Points.Any<PolyLinePoint>())) && offset == -1)
                nextPoint = this.AuctionSeriesData.Points.Last<PolyLinePoint>();
            // If no point is found yet, the multi-day series are searched in order and the first
            // exact match for the offset date wins.
            if (nextPoint == null)
            {
                foreach (PolyLineDataSet multipleTrendSeriesDatum in MultipleTrendSeriesData)
                {
                    if (nextPoint == null)
                        nextPoint = multipleTrendSeriesDatum.Points.Find(p => p.DateTime == offsetDate);
                }
            }
            // The ±100 jump overrides any point found above.
            if (offset == 100 || offset == -100)
                nextPoint = offset == 100 ? this.trend_series_data.Points.LastOrDefault<PolyLinePoint>() : this.trend_series_data.Points.FirstOrDefault<PolyLinePoint>();
            // When nothing matched, moving back wraps to the last auction point if auction is
            // shown, else to the last trend point.
            if (nextPoint == null)
            {
                if (offset < 0)
                {
                    if (this._isAuctionShow && this.AuctionSeriesData.Points != null && this.AuctionSeriesData.Points.Any<PolyLinePoint>())
                        nextPoint = this.AuctionSeriesData.Points.LastOrDefault<PolyLinePoint>();
                    else
                        nextPoint = this.trend_series_data.Points.LastOrDefault<PolyLinePoint>();
                }
                else
                {
                    // With no trend points, the cursor stays at date with a zero pixel position.
                    if (this.trend_series_data.Points.Count == 0)
                        return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(0.0, 0.0), date);
                    PolyLinePoint lastTrendPoint = this.trend_series_data.Points.LastOrDefault<PolyLinePoint>();
                    // Moving forward from the last trend minute stays put. Otherwise it wraps to
                    // the first point of the last multi-day series, else the first auction point,
                    // else the first trend point.
                    nextPoint = !(date.Date == lastTrendPoint.DateTime.Date && date.Hour == lastTrendPoint.DateTime.Hour && date.Minute == lastTrendPoint.DateTime.Minute) ? (this.MultipleTrendSeriesData.Count <= 0 ? (!this._isAuctionShow || this.AuctionSeriesData.Points == null || !this.AuctionSeriesData.Points.Any<PolyLinePoint>() ? this.trend_series_data.Points.FirstOrDefault<PolyLinePoint>() : this.AuctionSeriesData.Points.FirstOrDefault<PolyLinePoint>()) : (this.MultipleTrendSeriesData.LastOrDefault<PolyLineDataSet>() is PolyLineDataSet lastSeries ? lastSeries.Points.FirstOrDefault<PolyLinePoint>() : this.trend_series_data.Points.FirstOrDefault<PolyLinePoint>())) : lastTrendPoint;
                }
                if (nextPoint == null)
                    return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(0.0, 0.0), date);
            }
            System.Windows.Point topLeft = this.plotAreaData.GetPlotArea().TopLeft;
            double x = BaseXAxisHandler.GetXAxis().DateTimeToPointX(nextPoint.DateTime);
            // The Y ratio counts from the bottom of the plot area. For example, height 200, ratio
            // 0.25 and top 10 give 200*0.75+10 = 160.
            double pointY = this.plotAreaData.PlotAreaHeight * (1.0 - (double)BaseYAxisHandler.GetYAxis().ConvertValueToRatio(nextPoint.Value, double.NaN, false)) + topLeft.Y;
            pixelsPoint = new System.Windows.Point(x, pointY);
            pixelY = pixelsPoint.Y;
            return new Tuple<System.Windows.Point, DateTime>(new System.Windows.Point(pixelsPoint.X, pixelY), nextPoint.DateTime);
        }

        /// <summary>
        /// Returns the first element that sorts after TargetTime, or the original last element when
        /// TargetTime sorts last. It adds TargetTime to the caller's list and sorts it in place.
        /// Example: [9:25:03, 9:25:10] with 9:25:05 returns 9:25:10.
        /// </summary>
        private DateTime FindNeareastTime(List<DateTime> TimeList, DateTime TargetTime)
        {
            List<DateTime> originalTimes = TimeList.Select<DateTime, DateTime>(it => it).ToList<DateTime>();
            TimeList.Add(TargetTime);
            TimeList.Sort();
            return TimeList.IndexOf(TargetTime) >= TimeList.Count - 1 ? originalTimes.Last<DateTime>() : TimeList[TimeList.IndexOf(TargetTime) + 1];
        }

        /// <summary>
        /// Returns the neighbour closer to TargetValue, and the lower one on ties. At sorted index
        /// 0 or 1 it takes the upper neighbour. Example: [1, 2, 4] with 3.2 sorts to index 2, and 4
        /// wins because 0.8 &lt; 1.2. The caller's list is left sorted once the target is removed.
        /// </summary>
        private double FindNeareast(List<double> ptsList, double TargetValue)
        {
            List<double> originalPoints = ptsList.Select<double, double>(it => it).ToList<double>();
            ptsList.Add(TargetValue);
            ptsList.Sort();
            double nearest;
            if (ptsList.IndexOf(TargetValue) >= ptsList.Count - 1)
                nearest = originalPoints.Last<double>();
            else if (ptsList.IndexOf(TargetValue) > 1)
                nearest = ptsList[ptsList.IndexOf(TargetValue)] - ptsList[ptsList.IndexOf(TargetValue) - 1] <= ptsList[ptsList.IndexOf(TargetValue) + 1] - ptsList[ptsList.IndexOf(TargetValue)] ? ptsList[ptsList.IndexOf(TargetValue) - 1] : ptsList[ptsList.IndexOf(TargetValue) + 1];
            else
                nearest = ptsList[ptsList.IndexOf(TargetValue) + 1];
            ptsList.Remove(TargetValue);
            return nearest;
        }

        public TrendReplyData GetCachedTrendRepliedData() => GetTrendDataCacheDic();

        public List<DateTime> GetAllTrendCacheData() => BaseXAxisHandler.GetScales();

        /// <summary>
        /// Rebuilds the merged cache on each call and returns the latest price of the first item
        /// with exactly this time. It returns NaN if there is no cache or no match.
        /// </summary>
        public double GetPriceByIndex(DateTime dateTime)
        {
            if (this.GetCachedTrendRepliedData() == null)
                return double.NaN;
            IEnumerable<TrendReplyDataItem> dataItems = this.GetCachedTrendRepliedData().data.Where<TrendReplyDataItem>(item => item.date_time == dateTime);
            return dataItems.Any<TrendReplyDataItem>() ? dataItems.First<TrendReplyDataItem>().field_values[Weldalio.Core.QuoteFields.latest].ValueAsDouble() : double.NaN;
        }

        /// <summary>
        /// Reverses the pixel mapping. For example, top 10, height 200 and mouseY 160 give a ratio
        /// of 1 - 150/200 = 0.25.
        /// </summary>
        public double GetYValueByMouseY(double mouseY) => BaseYAxisHandler.GetYAxis().ConvertRatioToValue((1.0 - (mouseY - this.plotAreaData.GetPlotArea().TopLeft.Y) / this.plotAreaData.PlotAreaHeight));

        /// <summary>
        /// When the current security has no entry, a new empty dictionary is returned and is not
        /// stored.
        /// </summary>
        public virtual Dictionary<DateTime, FloatWindowDataSet> GetFloatWindowDic()
        {
            FloatWindowDic.TryGetValue(this.security, out Dictionary<DateTime, FloatWindowDataSet> floatWindows);
            if (floatWindows != null)
                return floatWindows;
            return new Dictionary<DateTime, FloatWindowDataSet>();
        }

        /// <summary>
        /// Options, and markets that compute change from the previous settlement, use
        /// pre_settlement; others use pre_close.
        /// </summary>
        public double GetPreClose()
        {
            return !this.security.Market.IsOption() && !this.security.Market.IsCalRisePercentByPreSettle() ? this.pre_close : this.pre_settlement;
        }

        public string GetDigit() => this.trendYAxisHandler.GetDigit();

        /// <summary>
        /// Inside the auction window, the time under the mouse is snapped to an axis scale in the
        /// same minute, as in GetMoveNextPoint.
        /// </summary>
        public DateTime GetDatetimeByMouseX(double mouseX)
        {
            DateTime datetimeByMouseX = this.trendXAxisHandler.GetDatetimeByMouseX(mouseX);
            if (this._isAuctionShow && !this.IsOutOfAuctionRange(datetimeByMouseX))
            {
                List<DateTime> scales = this.trendXAxisHandler.GetScales();
                if (scales != null && scales.Count != 0)
                {
                    List<DateTime> list = scales.Where<DateTime>(f => f.Day == datetimeByMouseX.Day && f.Hour == datetimeByMouseX.Hour && f.Minute == datetimeByMouseX.Minute).ToList<DateTime>();
                    if (list.Count > 0)
                    {
                        DateTime neareastTime = this.FindNeareastTime(list, datetimeByMouseX);
                        datetimeByMouseX = neareastTime != DateTime.MinValue ? neareastTime : scales[scales.Count - 1];
                    }
                }
            }
            return datetimeByMouseX;
        }

        public double GetMouseXByDatetime(DateTime dateTime) => this.trendXAxisHandler.GetMouseXByDatetime(dateTime);

        /// <summary>
        /// Checks the server's current time. The default startOffset of 3 widens the window by
        /// three seconds at each end.
        /// </summary>
        public bool IsInAuctionDuration(int startOffset = 3)
        {
            DateTime forceDateTime = NewProtocol.DataCenter.ServerTimeV2;
            return !this.IsOutOfAuctionRange(forceDateTime, startOffset);
        }

        /// <summary>
        /// Falls back to 9:15 to 9:25 on today's local date when no session is configured. Start is
        /// inclusive and stop exclusive.
        /// </summary>
        public bool IsInAuctionStandardTradeTimeDuration(DateTime currentTime)
        {
            TradeTimeSpan auctionTradeTimeSpan = this.GetAuctionTradeTimeSpan(false, 0, 0);
            if (auctionTradeTimeSpan == null)
                auctionTradeTimeSpan = new TradeTimeSpan(new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 15, 0), new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 25, 0));
            return currentTime >= auctionTradeTimeSpan.start && currentTime < auctionTradeTimeSpan.stop;
        }

        /// <summary>
        /// Both ends are inclusive, and the result is false when the market has no closing auction
        /// span.
        /// </summary>
        public bool IsInCloseAuctionTradeTimeDuration(
          DateTime currentTime,
          int offset = 0,
          int startOffset = 0)
        {
            TradeTimeSpan auctionCloseTradeTimeSpan = this.GetAuctionCloseTradeTimeSpan(false, offset, startOffset);
            return auctionCloseTradeTimeSpan != null && currentTime >= auctionCloseTradeTimeSpan.start && currentTime <= auctionCloseTradeTimeSpan.stop;
        }

        /// <summary>
        /// Returns false when curTime is inside the widened opening visibility window. It also
        /// returns false when the market supports a closing auction and the time falls within it;
        /// otherwise it returns true. A details handler substitutes its own auction span.
        /// </summary>
        public bool IsOutOfAuctionRange(DateTime curTime, int startOffset = 0)
        {
            bool flag = false;
            TradeTimeSpan auctionTradeTimeSpan = this.GetAuctionTradeTimeSpan(false, 0, 0);
            if (auctionTradeTimeSpan != null)
            {
                if (this is TrendDetailsDataHandler details)
                    auctionTradeTimeSpan = details.AuctionTradeTimeSpan;
                Tuple<DateTime, DateTime> auctionVisibilityStartAndEndDate = this.GetAuctionVisibilityStartAndEndDate(auctionTradeTimeSpan, false);
                flag = curTime >= auctionVisibilityStartAndEndDate.Item1.AddSeconds((double)-startOffset) && curTime < auctionVisibilityStartAndEndDate.Item2.AddSeconds((double)startOffset);
                if (flag)
                    return false;
            }
            return FutureHelper.IsSupportShowCloseAuction(this.security) && this.IsInCloseAuctionTradeTimeDuration(curTime, 0, startOffset) ? false : !flag;
        }

        /// <summary>
        /// The window ends at the start of the first trading session whose start and stop both
        /// differ from the auction's, on the auction stop's date. For example, auction 9:15–9:25
        /// and session 9:30–11:30 end the window at 9:30. With isNeedTwist, three minutes are
        /// added.
        /// </summary>
        private Tuple<DateTime, DateTime> GetAuctionVisibilityStartAndEndDate(
          TradeTimeSpan auctionTradeTimeSpan,
          bool isNeedTwist)
        {
            DateTime start = auctionTradeTimeSpan.start;
            DateTime dateTime = auctionTradeTimeSpan.stop;
            TradeTimeSpanCollection tradeTime = this.security.Market.Info.TradeTime;
            if (tradeTime != null)
            {
                foreach (TradeTimeSpan tradeTimeSpan in (List<TradeTimeSpan>)tradeTime)
                {
                    if (!(tradeTimeSpan.start == start) && !(tradeTimeSpan.stop == dateTime))
                    {
                        dateTime = dateTime.Date + tradeTimeSpan.start.TimeOfDay;
                        break;
                    }
                }
            }
            if (isNeedTwist)
                dateTime = dateTime.AddMinutes(3.0);
            return new Tuple<DateTime, DateTime>(start, dateTime);
        }

        /// <summary>
        /// Reads "start,end" Unix seconds from the market service. The start moves earlier by
        /// startOffset, and the end moves earlier by offset and later by startOffset. For example,
        /// 1000,1600 with offset 60 gives 1000 to 1540.
        /// </summary>
        internal TradeTimeSpan GetAuctionTradeTimeSpan(bool setCache, int offset = 60, int startOffset = 0)
        {
            TradeTimeSpan openTimeSpan = null;
            string[] times = time_zone_market_info_service.instance.GetNativeAuctiontimeSession(this.security).Split(',');
            // Returns null when the session string has fewer than two parts. With setCache, the
            // span is also stored in OpenAuctionTimeSpan.
            if (times.Length > 1)
            {
                DateTime start = WeldalioHelper.UnixTimeStampToDateTime((long)times[0].ValueAsDouble() - (long)startOffset);
                DateTime end = WeldalioHelper.UnixTimeStampToDateTime((long)times[1].ValueAsDouble() - (long)offset + (long)startOffset);
                TradeTimeSpan timeSpan = new TradeTimeSpan(start, end);
                if (setCache)
                    this.OpenAuctionTimeSpan = timeSpan;
                openTimeSpan = timeSpan;
            }
            return openTimeSpan;
        }
    }
}
