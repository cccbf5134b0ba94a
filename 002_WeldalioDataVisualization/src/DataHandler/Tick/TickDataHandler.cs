/*
 * Keeps a cache of trade ticks for one security and turns a sliding window of it into a price line
 * and a running volume-weighted average line for a tick chart. History arrives through
 * RequestTickData, which merges older ticks in front of the cache via CacheTickSeriesData. Pushed
 * ticks are appended at the end, and the cache is trimmed to _maxCacheCount.
 * IndexOfFirstKlineInCache marks the window's first tick: zoom and arrow-key methods move it or
 * set it to -1, and CalcPlotData, through ResetStartIndex, settles it before building the series
 * and the axis ranges. Title, crosshair and slider methods then read what the last CalcPlotData
 * call produced.
 */
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Extension;
using static Weldalio.Sdk.NewProtocol;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Core.Data;
using Weldalio.Sdk.StockNameQuery;
using Weldalio.Util;

namespace Weldalio.DataVisualization.DataHandler.Tick
{
    /// <summary>
    /// Serves the tick chart both as data source and as owner of its x and y axis handlers, so
    /// every axis range comes from CalcPlotData here.
    /// </summary>
    public class TickDataHandler : BaseDataHandler, ITickInnerDataProvider, ITickOuterDataProvider, IBaseOuterDataProvider
    {
        /// <summary>
        /// Shown in the title until RequestPreRealTimeField has received the security name.
        /// </summary>
        private string _securityName = "--";
        private readonly List<MainTitleArgs> titleArgsList = new List<MainTitleArgs>();
        /// <summary>
        /// The two realtime fields fetched once per security: the name for the title and the
        /// pre-settlement price for the y axis base line.
        /// </summary>
        private readonly QuoteField[] pre_fields = { QuoteFields.security_name, QuoteFields.pre_settlement };
        internal Security security { get; set; }
        /// <summary>
        /// Fields asked for in every history request; latest and latest_transaction_volume feed the
        /// price line and the average line.
        /// </summary>
        private List<QuoteField> _tickFields = new List<QuoteField> {QuoteFields.date_time,QuoteFields.latest, QuoteFields.volclass, QuoteFields.latest_transaction_volume, QuoteFields.position_increase };
        /// <summary>
        /// Extra ticks fetched beyond what a view needs, so that scrolling or zooming near the left
        /// edge does not trigger a request at once.
        /// </summary>
        public int additional_request_count = 130;
        /// <summary>
        /// Cleared while an arrow-key fetch is awaited, so a second key press cannot start another
        /// fetch for the same range.
        /// </summary>
        private bool FrontRequestReplied = true;
        public PolyLineDataSet tickSeriesData = new PolyLineDataSet();
        public PolyLineDataSet maSeriesData = new PolyLineDataSet();
        private List<double> priceList = new List<double>();
        /// <summary>
        /// Keys are tick times, with one millisecond added per earlier tick in the same second (see
        /// InsertTickItem). Stays null until the first reply is cached.
        /// </summary>
        private Dictionary<DateTime, Dictionary<Field, FieldValue>> tick_series_cache_dic { get; set; }
        /// <summary>
        /// Fetches are capped so the cache stays within this count; pushed ticks beyond it drop the
        /// oldest entries.
        /// </summary>
        public static int _maxCacheCount = 2500; // Max cache count 
        /// <summary>
        /// Time the user zoomed at; ResetStartIndex centres the next window on it while zoom is
        /// set.
        /// </summary>
        private DateTime zoomDate = new DateTime(1, 1, 1);
        private double _presettle;

        /// <summary>
        /// Selects how many ticks one view holds (see GetVisibleCount); the zoom methods move it
        /// one step at a time.
        /// </summary>
        private TickStatus tickStatus = TickStatus.Tick20Day;
        /// <summary>
        /// Cache position of the first visible tick; -1 asks ResetStartIndex to choose it again on
        /// the next CalcPlotData.
        /// </summary>
        public int IndexOfFirstKlineInCache { get; set; } = -1;
        /// <summary>
        /// Set once a history reply comes back empty or short, meaning no older ticks are left to
        /// fetch.
        /// </summary>
        public bool isDataToLeftEnd;

        protected TickXAxisHandler tickXAxisHandler = new TickXAxisHandler();
        protected TickYAxisHandler tickYAxisHandler = new TickYAxisHandler();
        private bool zoom;

        public override XAxisHandler BaseXAxisHandler => tickXAxisHandler;
        public override YAxisHandler BaseYAxisHandler => tickYAxisHandler;

        /// <summary>
        /// Returns the handler to its starting state (20-day view, no window), so it can be reused
        /// for another security.
        /// </summary>
        public void ClearData()
        {
            tick_series_cache_dic?.Clear();
            tickSeriesData.Clear();
            maSeriesData.Clear();
            tickStatus = TickStatus.Tick20Day;
            isDataToLeftEnd = false;
            IndexOfFirstKlineInCache = -1;
        }
        /// <summary>
        /// Moves the status one step toward TickDayCache, which shows fewer ticks per view. Setting
        /// the start index to -1 with zoom makes the next CalcPlotData centre the window on
        /// dateTime.
        /// </summary>
        public void ZoomOut(DateTime dateTime, double MouseX)
        {
            if (tickStatus == TickStatus.TickDayCache)
                return;
            tickStatus--;
            zoom = true;
            zoomDate = dateTime;
            IndexOfFirstKlineInCache = -1;
        }

        /// <summary>
        /// Moves the status one step toward Tick60Day, which shows more ticks per view, fetching
        /// older ticks first when the cache cannot fill the wider window around dateTime. Returns
        /// true only when the status changed; zoom, zoomDate and the reset start index are set
        /// either way. It refuses when the current view already exceeds the cache, or when the
        /// status is already Tick60Day.
        /// </summary>
        public async Task<bool> ZoomIn(DateTime dateTime, double MouseX)
        {
            var res = false;
            var orginFirstIndex_Cache = IndexOfFirstKlineInCache;
            var visibleCount = this.GetVisibleCount();
            var cacheCount = GetCacheCount();
            if (visibleCount > cacheCount || tickStatus == TickStatus.Tick60Day)
            { return res; }
            var tempStatus = tickStatus + 1;
            zoom = true;
            zoomDate = dateTime;
            IndexOfFirstKlineInCache = -1;
            var tempVisibleCount = GetVisibleCount(tempStatus);
            // Turns the axis position of dateTime into an absolute cache index by adding the old
            // window start.
            var index = tickXAxisHandler.GetIndexByDatetime(dateTime) + orginFirstIndex_Cache;
            // Fewer than half a new view of ticks lie to the right of the point. Example: cache
            // 300, index 200, new view 480 gives 100 < 240.
            if(cacheCount - index < tempVisibleCount/2)
            {
                if(cacheCount >= tempVisibleCount)
                {
                    res = true;
                }
                else if (!isDataToLeftEnd)
                {
                    int time = GetFirstTimeStamp();
                    // Fetches enough to fill the new view, plus the margin. Example: new view 480
                    // and cache 300 give 480 - 300 + 130 = 310, capped at 2500 - 300 = 2200, so
                    // 310.
                    int requestCount = tempVisibleCount - cacheCount + additional_request_count;
                    if (requestCount > _maxCacheCount - cacheCount)
                    {
                        requestCount = _maxCacheCount - cacheCount;
                    }
                    if (requestCount > 0)
                        await RequestFrontTickData(security, _tickFields, requestCount);
                    res = true;
                }
            }
            else if (index > tempVisibleCount / 2)
            {
                res = true;
            }
            else if(!isDataToLeftEnd) //往前请求
            {
                int time = GetFirstTimeStamp();
                // Fetches the ticks missing to the left of the point, plus the margin. Example:
                // new view 480 and index 100 give 240 - 100 + 130 = 270.
                int requestCount = tempVisibleCount/2 - index + additional_request_count;
                if (requestCount > _maxCacheCount - cacheCount)
                {
                    requestCount = _maxCacheCount - cacheCount;
                }
                if (requestCount > 0)
                    await RequestFrontTickData(security, _tickFields, requestCount);
                res = true;
            }
            else if (cacheCount >= tempVisibleCount)
            {
                res = true;
            }
            if (res)
                tickStatus = tempStatus;
            return res;
        }

        /// <summary>
        /// The security is compared again after the await, so a reply arriving after the user
        /// switched securities is ignored.
        /// </summary>
        public async Task RequestPreRealTimeField(Security se)
        {
            if (Security.IsNullOrBad(se))
            {
                return;
            }

            var rsp_protocol = await NewProtocol.DataCenter.RequestRealtimeV2(200, se.Market, new List<Code> { se.Code }, pre_fields, "");
            var rsp = new RealtimeReplyData(rsp_protocol, se, pre_fields);
            if (se == this.security && rsp.data.ContainsKey(se))
            {
                var d = rsp.data[se];
                _securityName = d[QuoteFields.security_name].ToString();
                _presettle = d[QuoteFields.pre_settlement].ValueAsDouble();
                // The pre-settlement price becomes the y axis grid base line.
                tickYAxisHandler.grid_base_line = _presettle;
            }
        }
        /// <summary>
        /// Handles an arrow key when the crosshair sits on the first or last visible scale. It
        /// returns true only when the window moved without a fetch.
        /// </summary>
        public async Task<bool> HandleLeftRightKeyDown(int offest, DateTime date)
        {
            var dates = BaseXAxisHandler.GetScales();
            if (date == dates[0] && offest == -1) 
            {

                // Near the left edge of the cache (fewer than 65 older ticks) with more history
                // available: fetch 130 more first. RequestFrontTickData shifts the index by the
                // number of ticks added, so the step of one still starts from the same tick.
                if (IndexOfFirstKlineInCache < 65 && !isDataToLeftEnd) //往左
                {

                    if (!FrontRequestReplied)
                        return false;
                    FrontRequestReplied = false;
                    var cacheCount = GetCacheCount();
                    var requestCount = additional_request_count;
                    if (requestCount > _maxCacheCount - cacheCount)
                    {
                        requestCount = _maxCacheCount - cacheCount;
                    }
                    if (requestCount > 0)
                        await RequestFrontTickData(security, _tickFields, requestCount);
 
                    HandleLeftRightMoveIndex(offest);
                    FrontRequestReplied = true;
                    return false;
                }
                else if(IndexOfFirstKlineInCache == 0 && isDataToLeftEnd)
                {
                    return false;
                }
                else
                {

                    HandleLeftRightMoveIndex(offest);
                    return true;
                }
            }
            else if (date == dates[dates.Count - 1] && offest == 1)
            {
                HandleLeftRightMoveIndex(offest);
                return true;
            }
            return false;

        }
        /// <summary>
        /// Fetches ticks older than the first cached one. The cache must already exist, since its
        /// count is read before the request.
        /// </summary>
        public async Task RequestFrontTickData(Security security, List<QuoteField> quoteFields, int reqCount)
        {
            int dicCount = tick_series_cache_dic.Count;
            int time = GetFirstTimeStamp();
            await RequestTickData(security, quoteFields, time, reqCount, true);
            var padCount = tick_series_cache_dic.Count - dicCount < 0 ? 0 : tick_series_cache_dic.Count - dicCount;
            // Older ticks are placed ahead of the window, so its start index grows by the number
            // added to keep the same ticks in view. At -1 it is left for ResetStartIndex.
            if (IndexOfFirstKlineInCache >= 0)
                IndexOfFirstKlineInCache += padCount;
        }
        /// <summary>
        /// Shifts the window start by one tick, ignoring any other offset. Below 0 it stays at 0;
        /// past the last entry it jumps to the last full view.
        /// </summary>
        public void HandleLeftRightMoveIndex(int offest)
        {
            if (offest == -1 || offest == 1)
            {
                IndexOfFirstKlineInCache+=offest;
                if (IndexOfFirstKlineInCache < 0)
                {
                    IndexOfFirstKlineInCache = 0;
                }
                if(IndexOfFirstKlineInCache > tick_series_cache_dic.Count -1)
                {
                    var visibleCount = this.GetVisibleCount();
                    IndexOfFirstKlineInCache = tick_series_cache_dic.Count - visibleCount;
                }
            }

        }
        /// <summary>
        /// Requests up to request_count ticks ending at endtime (Unix seconds) and merges them into
        /// the cache in front of the existing ticks. Parsing runs on the thread pool. The reply is
        /// dropped if the handler's security changed during the await or the reply is for another
        /// code.
        /// </summary>
        public async Task RequestTickData(Security security, List<QuoteField> requestlist, int endtime, int request_count, bool addRequest = false)
        {
            if (Security.IsNullOrBad(security))
            {
                return;
            }
            var tempSecurity = security;
            var historyReply = await NewProtocol.DataCenter.RequestTradeHistoryV2(security, endtime, request_count, requestlist);
            var reply = await Task.Run(() =>
            {
                return new TradeHistoryReplyData(historyReply);
            });
            if (tempSecurity != this.security || !reply.Code.Equals(security))
            {
                return;
            }
            if (reply.data == null || reply.data.Count <= 0)
            {
                isDataToLeftEnd = true;
                return;
            }
            isDataToLeftEnd = false;
            // A reply more than 4 ticks short of the request counts as reaching the oldest data.
            // Example: asking for 130 and getting 120 (< 126) sets isDataToLeftEnd.
            if (reply.data.Count < request_count - 4)
            {
                isDataToLeftEnd = true;
                
            }
            CacheTickSeriesData(reply, security, false, request_count, addRequest);
        }

        /// <summary>
        /// Merges a history reply (isPush false) or a pushed reply (isPush true) into the cache.
        /// Returns -1 when both codes are valid and differ; otherwise it returns how many entries
        /// the cache gained, never below 0. Exceptions are logged, and the cache may then hold only
        /// part of the reply.
        /// </summary>
        public int CacheTickSeriesData(TradeHistoryReplyData trade_replied, Security CurPacksSecurity, bool isPush, int requestCount = 0, bool addRequest = false)
        {
            if (!(Security.IsNullOrBad(trade_replied.Code) || Security.IsNullOrBad(CurPacksSecurity)))
            {
                if (trade_replied.Code != CurPacksSecurity)
                {
                    return -1;
                }
            }
            if (tick_series_cache_dic == null)
            {

                tick_series_cache_dic = new Dictionary<DateTime, Dictionary<Field, FieldValue>>();
            }
            int origin_count = tick_series_cache_dic.Count;
            try
            {
                var end_time = DateTime.MinValue;
                // When adding older history, the first cache entry is taken as the oldest tick,
                // because the merge below puts fetched ticks ahead of cached ones. Reply items at
                // or after its time already overlap the cache and are skipped.
                if (addRequest && tick_series_cache_dic.Count > 0)
                {
                    var firstItem = tick_series_cache_dic.First();
                     end_time = firstItem.Key;
                }
                    var withOutMillisec = DateTime.MinValue;
                var request_dic = new Dictionary<DateTime, Dictionary<Field, FieldValue>>();
                for (int i = 0; i < trade_replied.data.Count; i++)
                {
                    var item = trade_replied.data[i];
                    var item_date_time = item.date_time;

                    if (end_time != DateTime.MinValue && item_date_time >= end_time)
                        continue;
                    if(!isPush)
                    {
                        // For a history reply with at least as many items as requested, the first
                        // item is skipped, along with every later item that has exactly the same
                        // time.
                        if(i==0 && requestCount <= trade_replied.data.Count)
                        {
                            withOutMillisec = item_date_time;
                            continue;
                        }
                        if(withOutMillisec == item_date_time)
                        {
                            continue;
                        }
                    }
                    if (item.values.ContainsKey(QuoteFields.latest))
                    {
                        var tempValue = item.values[QuoteFields.latest];
                        tempValue.ValueAsDouble();
                    }



                    {

                        // Only the last item of a push is taken; earlier items in the same push
                        // are not cached.
                        if (isPush)
                        {
                            if (i == trade_replied.data.Count - 1)
                            {
                                FieldValue val = FieldValue.bad_value;
                                item.values.TryGetValue(QuoteFields.position_increase, out val);
                                // A push without a usable position_increase takes the value of the
                                // newest cached tick.
                                if (val.ValueAsDouble() == double.MinValue)
                                {
                                    if (tick_series_cache_dic.Count > 0)
                                    {
                                        var pair = tick_series_cache_dic.Last();
                                        var v = pair.Value[QuoteFields.position_increase];
                                        double dRes = v.ValueAsDouble();
                                        item.values[QuoteFields.position_increase] = new FieldValue(dRes);

                                    }
                                }
                                InsertTickItem(item, tick_series_cache_dic);
                                // Each pushed tick shifts the window start by one, so a window
                                // showing the newest ticks keeps its size as it moves.
                                IndexOfFirstKlineInCache++;
                                // Over the cap, the oldest entries are dropped and the start index
                                // moves back by the same amount. Example: 2501 entries drop 1.
                                if (tick_series_cache_dic.Count > _maxCacheCount)
                                {
                                    Dictionary<DateTime, Dictionary<Field, FieldValue>> ret = new Dictionary<DateTime, Dictionary<Field, FieldValue>>();

                                    var popCount = tick_series_cache_dic.Count - _maxCacheCount;
                                    int index = 0;
                                    foreach (var lineItem in tick_series_cache_dic)
                                    {
                                        if (index >= popCount)
                                        {
                                            ret.Add(lineItem.Key, lineItem.Value);
                                        }
                                        index++;
                                    }
                                    tick_series_cache_dic = ret;
                                    IndexOfFirstKlineInCache -= popCount;
                                }
                            }
                        }
                        else
                        {
                            InsertTickItem(item, request_dic);
                        }

                    }
                }
                // The new ticks go first and the old cache is appended after them; on a duplicate
                // key TryAdd keeps the newly fetched value.
                if (!isPush)
                {
                    foreach (var pair in tick_series_cache_dic)
                    {
                        request_dic.TryAdd(pair.Key, pair.Value);
                    }
                    tick_series_cache_dic = request_dic;
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, true);
            }
            if (tick_series_cache_dic.Count - origin_count < 0)
                return 0;
            return tick_series_cache_dic.Count - origin_count;
        }

        /// <summary>
        /// Ticks in the same second get distinct keys. Example: with two keys already in 09:30:05,
        /// a third tick becomes 09:30:05.002. Add still throws if that exact key already exists.
        /// </summary>
        private void InsertTickItem(TradeHistroyDataItem item, Dictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            var time = item.date_time;
            int sameSecondCount = dic.Count(x => x.Key.ToString("yyyyMMdd HHmmss").Equals(item.date_time.ToString("yyyyMMdd HHmmss")));
            time = time.AddMilliseconds(sameSecondCount);// 如果以相同时间开头，进行附加
            dic.Add(time, item.values);
        }

        /// <summary>
        /// Unix time in seconds of the first cache entry, or 0 when the cache is empty. It throws
        /// when the cache is null.
        /// </summary>
        public int GetFirstTimeStamp()
        {
            int timeStamp = 0;
            foreach (var item in tick_series_cache_dic)
            {
                timeStamp = (int)WeldalioHelper.DateTimeToUnixTimeStamp(item.Key);
                break;
            }
            return timeStamp;
        }
        /// <summary>
        /// Builds the visible price and average series and sets both axes from them. The window
        /// runs from the start index through start + visible count, clamped to the last entry.
        /// Example: start 100, view 240, 2000 entries gives items 100 to 340.
        /// </summary>
        public void CalcPlotData()
        {
            tickSeriesData.Points.Clear();
            if (this.tick_series_cache_dic == null || this.tick_series_cache_dic.Count == 0)
            {
                return;
            }
            // Positions in this key list are the cache indexes used throughout the handler.
            List<DateTime> sorted_time = this.tick_series_cache_dic.Keys.ToList();

            tickSeriesData.Points.Clear();
            maSeriesData.Points.Clear();
            int visibleCount = this.GetVisibleCount();
            ResetStartIndex(sorted_time);
            int startIndex =  this.IndexOfFirstKlineInCache >tick_series_cache_dic.Count -1 ? tick_series_cache_dic.Count -1 : this.IndexOfFirstKlineInCache;
            int endItem = this.IndexOfFirstKlineInCache + visibleCount > tick_series_cache_dic.Count -1  ? tick_series_cache_dic.Count  -1: this.IndexOfFirstKlineInCache + visibleCount;

            double total_value = 0;
            double total_volume = 0;
            double minPrice = double.MaxValue;
            double maxPrice = double.MinValue;
            double minMA = double.MaxValue;
            double maxMA = double.MinValue;
            List<double> list = new List<double>();
            List<DateTime> xyzs = new List<DateTime>();
            for (int i = startIndex; i <= endItem; i++)
            {
                var time = sorted_time[i];
                if (this.tick_series_cache_dic.ContainsKey(time))
                {

                    xyzs.Add(time);
                    Dictionary<Field, FieldValue> dict = this.tick_series_cache_dic[time];
                    double latest_price = GetValue(dict, QuoteFields.latest);
                    this.tickSeriesData.Points.Add(new PolyLinePoint(latest_price, time));
                    // Distinct prices in the window, later given to the y axis handler for
                    // horizontal lines.
                    if (!list.Contains(latest_price))
                        list.Add(latest_price);
                    if (latest_price > maxPrice)
                    {
                        maxPrice = latest_price;
                    }
                    if (latest_price < minPrice)
                    { 
                        minPrice = latest_price; 
                    }
                    double latest = dict.ContainsKey(QuoteFields.latest) ? dict[QuoteFields.latest].ValueAsDouble() : double.NaN;// 最新价
                    double volume = dict.ContainsKey(QuoteFields.latest_transaction_volume) ? dict[QuoteFields.latest_transaction_volume].ValueAsDouble() : double.NaN;// 最新成交量
                    // Running volume-weighted average from the window start. Example: (10, 100)
                    // then (11, 300) gives 10, then 4300 / 400 = 10.75.
                    total_value += latest * volume;
                    total_volume += volume;
                    double curMA = total_value / total_volume;

                    if (!double.IsNaN(curMA) && double.MinValue != curMA && !double.IsInfinity(curMA))
                    {
                        if (curMA > maxMA)
                        {
                            maxMA = curMA;
                        }
                        if (curMA < minMA)
                        {
                            minMA = curMA;
                        }
                    }
                    this.maSeriesData.Points.Add(new PolyLinePoint(curMA, time));
                    // Written back into the cache so GetTitleInfoDataSet can show the average for
                    // a hovered tick.
                    this.tick_series_cache_dic[time][QuoteFields.average_price] = new FieldValue(curMA);
                }
            }

            this.priceList = list;
            // The y range is widened to cover the average line as well as the prices.
            if (maxMA > maxPrice)
            {
                maxPrice = maxMA;
            }
            if (minMA < minPrice)
            {
                minPrice = minMA;
            }
            tickYAxisHandler.SetYSingleRange(minPrice, maxPrice);
            tickYAxisHandler.YLeftAxisType = YAxisValueType.NormalPrice;
            tickYAxisHandler.YRightAxisType = YAxisValueType.NormalPrice;
            tickYAxisHandler.SetYaSingleRange(minPrice, maxPrice);
            // The x axis scales become exactly the tick times in the window.
            tickXAxisHandler.SetTradeSessionCollection(xyzs);


        }
        /// <summary>
        /// Returns null for an invalid security; otherwise it returns the subscription for pushed
        /// trade history.
        /// </summary>
        internal DataPushJob GetPushJob(Security reqSecurity, List<QuoteField> fields)
        {
            if (Security.IsNullOrBad(reqSecurity))
            {
                return null;
            }

            return NewProtocol.DataCenter.SubscribeTradeHistoryV2(reqSecurity, fields);
        }

        /// <summary>
        /// Picks a new window start when none is set or the window would run past the last tick.
        /// After a zoom, it centres on zoomDate when that exact time is found (not at position 0)
        /// and at least half a view lies after it. Otherwise it shows the newest ticks. The zoom
        /// flag is cleared either way.
        /// </summary>
        public void ResetStartIndex(List<DateTime> sorted_time)
        {
            int visibleCount = this.GetVisibleCount();
            //当第一个点不为0或者不展示最后一个点的时候
            if (this.IndexOfFirstKlineInCache < 0 || sorted_time.Count - (this.IndexOfFirstKlineInCache) < visibleCount)
            {
                var visibleCountNew = this.GetVisibleCount();
                if (this.zoom) // 放大事件
                {
                    int indexOfZoomDate = sorted_time.BinarySearch(zoomDate);
                    //需要放大的时间点或者最接近的时间点是否存在，且放大数量到最后一个数据
                    if (indexOfZoomDate > 0 &&  Math.Abs(indexOfZoomDate - sorted_time.Count) >= visibleCountNew / 2)
                    {
                        if (indexOfZoomDate >= visibleCountNew / 2)
                        {
                            // Example: view 480 and the zoom tick at 1000 give a start of 760.
                            this.IndexOfFirstKlineInCache = indexOfZoomDate - (visibleCountNew / 2);//起始下标为放大时间点距离为定义可见数量的一般
                        }
                        else
                        {
                            this.IndexOfFirstKlineInCache = 0;
                        }
                        zoom = false;
                        return;
                    }
                }
                int newIndex = 0;
                // Example: 2000 entries and a view of 240 give a start of 1760; a cache smaller
                // than one view starts at 0.
                newIndex = sorted_time.Count - visibleCountNew;//设置为最后一个点
                {
                    if (newIndex < 0)
                    {
                        newIndex = 0;
                    }
                    this.IndexOfFirstKlineInCache = newIndex;
                }
            }
            zoom = false;
        }

        public int GetVisibleCount()
        {
            return GetVisibleCount(this.tickStatus);
        }
        /// <summary>
        /// Ticks shown per view for each status, doubling from 30 up to 960 and then 1800; unknown
        /// values get 240.
        /// </summary>
        public int GetVisibleCount(TickStatus tickStatus)
        {
            int visibleCount = 0;
            switch (tickStatus)
            {
                case TickStatus.TickDayCache:
                    visibleCount =  30;
                    break;
                case TickStatus.Tick1Day:
                    visibleCount =  60;
                    break;
                case TickStatus.Tick5Day:
                    visibleCount =  120;
                    break;
                case TickStatus.Tick20Day:
                    visibleCount =  240;
                    break;
                case TickStatus.Tick30Day:
                    visibleCount =  480;
                    break;
                case TickStatus.Tick40Day:
                    visibleCount =  960;
                    break;
                case TickStatus.Tick60Day:
                    visibleCount =  1800;
                    break;
                default:
                    visibleCount=  240;
                    break;
            }
            return visibleCount;
        }
        public int GetCacheCount()
        {
            if(tick_series_cache_dic != null)
            {
                return tick_series_cache_dic.Count;
            }
            return 0;
        }
        /// <summary>
        /// Horizontal lines come from the distinct prices of the last CalcPlotData window.
        /// </summary>
        public List<LineParameter> GetTickMainHorizontalParameter()
        {
            return tickYAxisHandler.GetTickMainHorizontalParameter(priceList);
        }

        /// <summary>
        /// Finds the tick offset scales away from date and its pixel position. The KeyLeftEnd and
        /// KeyRightEnd offsets jump to the first or last point. When nothing matches it falls back
        /// to the last point for a positive offset and the first otherwise; with no points at all
        /// it returns (0, 0) and the given date.
        /// </summary>
        public override System.Tuple<Point, DateTime> GetMoveNextPoint(int offest, DateTime date)
        {
            DateTime offestDate = date;
            if (offest != 0)
            {
                offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            }
            var p = tickSeriesData.Points.Find(p => p.DateTime == offestDate);
            if (offest == CandleConfig.KeyLeftEnd || offest == CandleConfig.KeyRightEnd)
            {
                p = offest == CandleConfig.KeyRightEnd ? tickSeriesData.Points.LastOrDefault() : tickSeriesData.Points.FirstOrDefault();//鼠标没有hover在tick类型中
            }
            if (p == null)
            {
                p = offest > 0 ? tickSeriesData.Points.LastOrDefault() : tickSeriesData.Points.FirstOrDefault();//鼠标没有hover在tick类型中
                if (p == null)
                {
                    return new System.Tuple<System.Windows.Point, DateTime>(new Point(0, 0), date);
                } 
            }
            Point pp = this.plotAreaData.GetPlotArea().TopLeft;
            // Maps the scale index linearly across the plot width. Example: width 600 with 301
            // scales puts index 150 at 300 plus the left edge.
            double x = this.plotAreaData.PlotAreaWidth * this.BaseXAxisHandler.GetXAxis().value_to_index(p.DateTime) / (this.BaseXAxisHandler.GetScalesCount() - 1) + pp.X;
            double y = this.plotAreaData.PlotAreaHeight * (1 - this.BaseYAxisHandler.GetYAxis().ConvertValueToRatio(p.Value)) + pp.Y;
            return new System.Tuple<System.Windows.Point, DateTime>(new Point(x, y), p.DateTime);

        }

        /// <summary>
        /// The returned list is a field that is cleared and refilled on each call, so a caller's
        /// earlier result changes too. Values are found by exact key, so date must be a cache key,
        /// and a missing value is shown as "--".
        /// </summary>
        public override List<MainTitleArgs> GetTitleInfoDataSet(DateTime date)
        {
            if(tick_series_cache_dic == null)
            {
                return new List<MainTitleArgs>();
            }
            var name = _securityName;
            var code = security.Code.ToString();
            // Options and OTC funds show a code looked up in the name cache instead of the raw
            // code.
            if (security.Market.IsOption() || security.IsOtcFund())
            {
                code = StockNameCache.instance.GetOptionCodeByKey(security);
            }
            this.tick_series_cache_dic.TryGetValue(date, out var dict);
            if (dict == null)
            {
                dict = new Dictionary<Field, FieldValue>();
            }
            dict.TryGetValue(QuoteFields.latest, out var latest);
       
            dict.TryGetValue(QuoteFields.average_price, out var ma);
            var lastValue = latest.ValueAsDouble();
       
            var maValue = ma.ValueAsDouble();
            string latestText;
            string maText ;
            latestText = double.IsNaN(lastValue) ? "--" : lastValue.ToString(BaseYAxisHandler.GetDigit());
            maText = double.IsNaN(maValue)  ? "--" : maValue.ToString(BaseYAxisHandler.GetDigit());
            Helpers.GetSelfStockBrushColorKey(this.security);

            this.titleArgsList.Clear();
            MainTitleArgs nameTitle = new MainTitleArgs(name + "  " + code, BrushKeys.SecurityName);
            this.titleArgsList.Add(nameTitle);
            MainTitleArgs latestTitle = new MainTitleArgs("最新" + latestText, BrushKeys.SecurityName);
            this.titleArgsList.Add(latestTitle);
            MainTitleArgs averageTitle = new MainTitleArgs("均价" + maText, BrushKeys.SecurityName);
            this.titleArgsList.Add(averageTitle);
            return this.titleArgsList;
        }

        /// <summary>
        /// Returns the live cache itself, null before the first reply, so callers see and affect
        /// later changes.
        /// </summary>
        public Dictionary<DateTime, Dictionary<Field, FieldValue>> GetAllTickDataCacheDic()
        {
            return tick_series_cache_dic;
        }
        public Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount = 0)
        {
            int width;
            int height;
            return GetPartialCacheData(MoreCount,out width, out height);
        }
        /// <summary>
        /// Returns the plotted ticks plus up to MoreCount earlier ones. firstIndex and lastindex
        /// give where the first and last plotted ticks sit in the result. Example: first plotted at
        /// 50 with MoreCount 20 starts at 30, so firstIndex is 20, and with 241 points lastindex is
        /// 260. It needs CalcPlotData to have produced points.
        /// </summary>
        public Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount, out int firstIndex, out int lastindex)
        {
            firstIndex = 0;
            lastindex = 0;
            Dictionary<DateTime, Dictionary<Field, FieldValue>> ret = new Dictionary<DateTime, Dictionary<Field, FieldValue>>();
            if (this.tick_series_cache_dic == null || this.tick_series_cache_dic.Count == 0)
            {
                return ret;
            }
            List<DateTime> sorted_time = this.tick_series_cache_dic.Keys.ToList();

            int firstIndex_in_data = sorted_time.IndexOf(this.tickSeriesData.Points[0].DateTime);
            int firstIndex_temp = firstIndex_in_data - MoreCount < 0 ? 0 : firstIndex_in_data - MoreCount;
            firstIndex = firstIndex_in_data - firstIndex_temp;
            int lastIndex_in_data = sorted_time.IndexOf(this.tickSeriesData.Points[this.tickSeriesData.Points.Count-1].DateTime);
            lastindex = firstIndex + this.tickSeriesData.Points.Count - 1;
            for (int i = firstIndex_temp; i <= lastIndex_in_data; i++)
            {
                var time = sorted_time[i];
                var dic = this.tick_series_cache_dic[time];
                ret.Add(time, dic);

            }
            return ret;
        }
        public DateTimeDiscreteAxis GetXAxis()
        {
            return this.BaseXAxisHandler.GetXAxis();
        }
        public NumericAxis GetYAxis()
        {
            return this.BaseYAxisHandler.GetYAxis();
        }

        /// <summary>
        /// Only the newest tick, as a one-entry dictionary; null when the cache is empty or
        /// missing.
        /// </summary>
        public Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPushData()
        {
            if(tick_series_cache_dic == null || tick_series_cache_dic.Count ==0)
            {
                return null;
            }
            var key = tick_series_cache_dic.Keys.ToList().Last();
            return new Dictionary<DateTime, Dictionary<Field, FieldValue>>() { { key, tick_series_cache_dic[key] } };
        }

        public Tuple<string, string> ConvertYSliderFormmat(Point point)
        {
            return null;
        }

        // The outer provider's members, as the later tick handler (002's TickDataHandler.cs) has
        // them: the x axis, the crosshair snapped to a tick, the slider's time of day, the visual
        // cache for the wide zooms. This handler keeps no component field data.
        public IXAxisHandler XAxisDataHandler => BaseXAxisHandler;

        /// <summary>
        /// True for every status wider than Tick1Day, that is, views of 120 ticks or more.
        /// </summary>
        public bool IsUseCacheMode => tickStatus > TickStatus.Tick1Day;

        /// <summary>
        /// Snaps the mouse x to the nearest scale and returns that scale's pixel x, measured from
        /// the left axis width.
        /// </summary>
        public double AddCrossLineToCenter(double MouseX)
        {
            int index = BaseXAxisHandler.GetIndexByMouseX(MouseX);
            return plotAreaData.PlotAreaWidth * index / (BaseXAxisHandler.GetScalesCount() - 1) + plotAreaData.LeftAxisWidth;
        }

        public string ConvertXSliderFormmat(DateTime date)
        {
            return date.ToString("HH:mm:ss");
        }

        public Dictionary<QuoteField, object> GetComponentExtFieldData()
        {
            return null;
        }
    }
}
