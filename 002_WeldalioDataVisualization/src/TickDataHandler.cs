/*
 * Keeps a time-keyed cache of tick trades for one security and turns it into the price line and
 * the running volume-weighted average line of a tick chart. RequestTickData and
 * RequestFrontTickData fetch history that ends at the earliest cached tick, and
 * CacheTickSeriesData merges it ahead of the cached entries; pushed ticks are appended one at a
 * time, and the cache is then trimmed to _maxCacheCount. IndexOfFirstKlineInCache marks the first
 * visible tick. Zooming, arrow keys and fetches shift it, and CalcPlotData, through
 * ResetStartIndex, recomputes it when needed before it fills the series and the axis handlers.
 * Title text, cursor positions and slices of the cache are then read from the plotted points and
 * the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.UI;
using Weldalio.Interface;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Util;
using Jalsavan.Sdk;
using Jalsavan.Sdk.DiyArbitrage;
using Code = Weldalio.Core.Code;
using DateTime = System.DateTime;

namespace Weldalio.DataVisualization
{
    using System.Windows;
    public class TickDataHandler : BaseDataHandler, ITickInnerDataProvider
    {
        private string _securityName = "--";
        /// <summary>
        /// Security the handler currently serves; replies from RequestTickData and
        /// RequestPreRealTimeField are dropped when they arrive after this has changed.
        /// </summary>
        internal Security security { get; set; }
        /// <summary>
        /// Reused by every GetTitleInfoDataSet call: each call clears and refills the same list
        /// instance it returns.
        /// </summary>
        private readonly List<MainTitleChartEventArgs> titleArgsList = new List<MainTitleChartEventArgs>();
        /// <summary>
        /// Fields requested for tick history, also handed out as-is by GetQuoteFields.
        /// </summary>
        private List<QuoteField> _tickFields = new List<QuoteField>()
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.volclass
            ,QuoteFields.latest_transaction_volume
            ,QuoteFields.position_increase
        };

        /// <summary>
        /// Latest values of the fields the chart functions ask for, filled from the pre-request in
        /// RequestPreRealTimeField and from the last item of each push in CachePushComponetData.
        /// </summary>
        public Dictionary<QuoteField, object> ComponentExtFieldValueDic = new();

        /// <summary>
        /// Extra ticks added to every front fetch, so one scroll or zoom step does not trigger a
        /// new request at once.
        /// </summary>
        public int additional_request_count = 130;
        /// <summary>
        /// Set to false while HandleLeftRightKeyDown waits on a front fetch, so repeated key
        /// presses during the wait return at once instead of starting more requests.
        /// </summary>
        private bool FrontRequestReplied = true;
        /// <summary>
        /// Set by ZoomIn and ZoomOut together with zoomDate, consumed and cleared by
        /// ResetStartIndex so the new window is centred on zoomDate.
        /// </summary>
        private bool zoom;
        /// <summary>
        /// Upper bound on cached ticks: fetches are capped so they do not exceed it, and pushes
        /// trim the oldest entries once it is exceeded.
        /// </summary>
        public static int _maxCacheCount = 2500;
        /// <summary>
        /// Tick cache keyed by trade time. The code takes its enumeration order as time order: the
        /// first key is used as the earliest tick, Keys.ToList() is binary-searched, and the last
        /// entry is the newest.
        /// </summary>
        private Dictionary<DateTime, Dictionary<Field, FieldValue>> tick_series_cache_dic
        {
            get;
            set;
        }
        /// <summary>
        /// 数据缓存
        /// </summary>
        public PolyLineDataSet tickSeriesData = new();

        /// <summary>
        /// 均价
        /// </summary>
        public PolyLineDataSet maSeriesData = new();

        /// <summary>
        /// 显示时间周期
        /// <para>隐藏此属性</para>
        /// </summary>
        public TickZoomStatus ZoomStatus { get; set; } = TickZoomStatus.TICK_1DAY;

        /// <summary>
        /// Distinct latest prices of the visible window, kept by CalcPlotData for
        /// GetTickMainHorizontalParameter.
        /// </summary>
        private List<double> priceList = new();

        /// <summary>
        /// 第一个显示Tick的索引值(X放大或缩小时，使用此值进行处理
        /// </summary>
        public int IndexOfFirstKlineInCache
        {
            get => _IndexOfFirstKlineInCache;
            set { _IndexOfFirstKlineInCache = value; }
        }
        /// <summary>
        /// -1 means "not positioned"; ResetStartIndex then places the window, either centred on
        /// zoomDate or aligned to the newest tick.
        /// </summary>
        private int _IndexOfFirstKlineInCache = -1;
        private DateTime zoomDate = new DateTime(1, 1, 1);

        /// <summary>
        /// 负责X轴相关的数据
        /// </summary>
        protected TickXAxisHandler tickXAxisHandler = new TickXAxisHandler();
        /// <summary>
        /// Exposes the tick X-axis handler through the base type, so base-class code and the
        /// interface members below share this one instance.
        /// </summary>
        public override XAxisHandler BaseXAxisHandler
        {
            get
            {
                return tickXAxisHandler;
            }
        }

        /// <summary>
        /// 负责Y轴相关的数据
        /// </summary>
        protected TickYAxisHandler tickYAxisHandler = new TickYAxisHandler();
        /// <summary>
        /// Same for the Y axis; RequestPreRealTimeField and CalcPlotData write into this instance.
        /// </summary>
        public override YAxisHandler BaseYAxisHandler
        {
            get
            {
                return tickYAxisHandler;
            }
        }
        /// <summary>
        /// Returns the handler to an empty one-day view; the start index of -1 makes the next
        /// CalcPlotData place the window again.
        /// </summary>
        public void ClearData()
        {
            if (tick_series_cache_dic != null)
            {
                tick_series_cache_dic.Clear();
            }
            tickSeriesData.Clear();
            maSeriesData.Clear();
            ZoomStatus = TickZoomStatus.TICK_1DAY;
            isDataToLeftEnd = false;
            IndexOfFirstKlineInCache = -1;
            ComponentExtFieldValueDic.Clear();
        }

        /// <summary>
        /// Stops at Tick10Min, the status that GetVisibleCount maps to 30 points; otherwise it
        /// steps the status down by one. The start index is reset so ResetStartIndex centres the
        /// new window on dateTime.
        /// </summary>
        public void ZoomOut(DateTime dateTime, double MouseX)
        {
            if (ZoomStatus == TickZoomStatus.Tick10Min)
            {
                return;
            }
            ZoomStatus -= 1;
            zoom = true;
            zoomDate = dateTime;
            IndexOfFirstKlineInCache = -1;
        }

        /// <summary>
        /// Steps the status up by one, unless the current status is TICK_5MIN (1800 points) or the
        /// cache holds fewer ticks than are shown now. Returns true only when the status was
        /// changed. Before deciding, it may fetch older ticks so the wider window can be centred on
        /// dateTime.
        /// </summary>
        public async Task<bool> ZoomIn(DateTime dateTime, double MouseX)
        {
            bool inResult = false;
            int oldIndex = IndexOfFirstKlineInCache;
            int oldCount = GetVisibleCount();
            int nCount = GetCacheCount();
            // oldCount > nCount means the window is already wider than the cache, so no wider
            // window can be filled.
            if (oldCount > nCount || ZoomStatus == TickZoomStatus.TICK_5MIN)
            {
                //缓存中的 tick 数据小于当前显示的 tick 数据，没法放大
                return inResult;
            }

            TickZoomStatus _tempStatus = ZoomStatus + 1;

            // These are set before the checks below, so the next CalcPlotData repositions around
            // zoomDate whether or not the status ends up changing.
            zoom = true;
            zoomDate = dateTime;

            IndexOfFirstKlineInCache = -1;

            int PreCount = GetVisibleCount(_tempStatus);
            // GetIndexByDatetime gives the position within the visible scales; adding the old
            // first index turns it into a position within the whole cache.
            int ZoomInIndex = tickXAxisHandler.GetIndexByDatetime(dateTime) + oldIndex;
            // Fewer than half a window lies to the right of the zoom point, so the window cannot
            // be centred there. In that case the cache as a whole must reach PreCount, fetching
            // older ticks if needed. Example: nCount 300, PreCount 480, ZoomInIndex 200 gives 100
            // < 240; 300 < 480, so 480 - 300 + 130 = 310 ticks are requested (the cap 2500 - 300 =
            // 2200 does not apply).
            if (nCount - ZoomInIndex < PreCount / 2)
            {
                if (nCount >= PreCount)
                {
                    inResult = true;
                }
                else
                {
                    if (isDataToLeftEnd == false)
                    {
                        GetFirstTimeStamp();
                        int remainCount = PreCount - nCount + additional_request_count;
                        //累加需求之后不能超过最大上限
                        if (remainCount > _maxCacheCount - nCount)
                            remainCount = _maxCacheCount - nCount;

                        if (remainCount > 0)
                            await RequestFrontTickData(security, _tickFields, remainCount);
                        // The status changes after the fetch even if the reply added fewer ticks
                        // than requested.
                        inResult = true;
                    }
                }
            }
            else
            {
                // Enough ticks lie to the right, so only the left half matters: more than PreCount
                // / 2 ticks before the zoom point are already enough.
                if (ZoomInIndex > PreCount / 2)
                {
                    inResult = true;
                }
                else
                {
                    if (isDataToLeftEnd == false)
                    {
                        GetFirstTimeStamp();
                        // Asks for the missing left half plus the usual margin. Example: PreCount
                        // 480, ZoomInIndex 100 gives 240 - 100 + 130 = 270, again capped by the
                        // room left under _maxCacheCount.
                        int remainCount = PreCount / 2 - ZoomInIndex + additional_request_count;
                        //累加需求之后不能超过最大上限
                        if (remainCount > _maxCacheCount - nCount)
                            remainCount = _maxCacheCount - nCount;

                        if (remainCount > 0)
                            await RequestFrontTickData(security, _tickFields, remainCount);
                        inResult = true;
                    }
                    else
                    {
                        // With no older data on the server, the zoom is allowed only if the cache
                        // already fills the wider window.
                        if (nCount >= PreCount)
                        {
                            inResult = true;
                        }
                    }
                }
            }

            if (inResult == true)
            {
                ZoomStatus = _tempStatus;
            }
            return inResult;
        }
        /// <summary>
        /// 在请求Tick数据之前，请求静态字段，如妙算对应名称 昨结;
        /// </summary>
        /// <param name="se"></param>
        /// <returns></returns>
        public async Task RequestPreRealTimeField(Security se)
        {
            // Requests the name and the previous settlement together with the non-push fields of
            // every chart function; the set is kept free of duplicates.
            if (Security.IsNullOrBad(se)) return;
            List<QuoteField> preFields = new List<QuoteField>()
            {
                QuoteFields.security_name,
                QuoteFields.pre_settlement,
            };
            foreach (var mQuoteField in GetComponentQuotes(false))
            {
                if (!preFields.Contains(mQuoteField))
                {
                    preFields.Add(mQuoteField);
                }
            }

            // Captured before the await. The reply is applied only while that security is still
            // the handler's, so a reply that returns after the security changed is discarded.
            var capturedSecurity = security;
            var reply = new RealtimeReplyData(await DataCenterWrap.RequestRealtimeV2(200, se.Market,
                new List<Code>() { se.Code }, preFields), se, preFields);
            if (Security.IsNullOrBad(capturedSecurity) || this.security != capturedSecurity || !reply.data.TryGetValue(capturedSecurity, out var values)) return;
            // A null name leaves the "--" default or an earlier name in place.
            if (values.TryGetValue(QuoteFields.security_name, out var name) && name != null)
            {
                _securityName = name.ToString();
            }
            if (values.TryGetValue(QuoteFields.pre_settlement, out var settlement))
            {
                var pre_settlement = settlement.ValueAsDouble();
                // The previous settlement becomes the Y axis grid base line only when it is a
                // number; a NaN keeps the earlier value.
                if (!double.IsNaN(pre_settlement))
                {
                    _presettle = pre_settlement;
                    tickYAxisHandler.grid_base_line = _presettle;
                }
            }

            // Every field of the reply is stored, not only the chart-function fields, keyed as
            // QuoteField.
            CachePreComponentData(reply, capturedSecurity);
        }
        double _presettle;

        /// <summary>
        /// Handles one step of the arrow-key cursor. Moving left past the first scale shifts the
        /// window one tick earlier, and fetches older ticks when fewer than 65 remain in front of
        /// it. Moving right past the last scale shifts it one tick later. Returns true only when
        /// the window moved without a fetch; every other path returns false.
        /// </summary>
        public async Task<bool> HandleLeftRightKeyDown(int offest, DateTime date)
        {
            List<DateTime> scales = BaseXAxisHandler.GetScales();
            if (date == scales[0] && offest == -1)
            {
                //不够时请求缓存
                if (IndexOfFirstKlineInCache < 65 && isDataToLeftEnd == false)
                {
                    //请求新数据未返回
                    if (!FrontRequestReplied)
                        return false;
                    // Cleared before the await and restored after it, so presses during the fetch
                    // are turned away by the check above.
                    FrontRequestReplied = false;
                    int nCount = GetCacheCount();
                    int remainCount = additional_request_count;

                    //累加需求之后不能超过最大上限
                    if (remainCount > _maxCacheCount - nCount)
                        remainCount = _maxCacheCount - nCount;

                    if (remainCount > 0)
                        await RequestFrontTickData(security, _tickFields, remainCount);
                    // RequestFrontTickData has already shifted the index by the number of ticks it
                    // added, so this step is applied on top of that.
                    HandleLeftRightMoveIndex(offest);
                    FrontRequestReplied = true;
                    return false;
                }

                //网络请求的数据已经到最前面了，不用算了。
                if (IndexOfFirstKlineInCache == 0 && isDataToLeftEnd)
                {
                    return false;
                }

                HandleLeftRightMoveIndex(offest);
                return true;
            }
            else if (date == scales[scales.Count - 1] && offest == 1)
            {
                HandleLeftRightMoveIndex(offest);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fetches reqCount ticks that end at the earliest cached tick, then adds the number of new
        /// entries to a valid start index so the visible ticks stay the same. Example: index 10,
        /// 120 new entries gives index 130; an index of -1 is left for ResetStartIndex.
        /// </summary>
        public async Task RequestFrontTickData(Security security, List<QuoteField> quoteFields, int reqCount)
        {
            int count = tick_series_cache_dic.Count;
            int startTime = GetFirstTimeStamp();
            await RequestTickData(security, quoteFields, startTime, reqCount, true);
            int nResultCount = tick_series_cache_dic.Count - count;
            if (nResultCount < 0) nResultCount = 0;
            if (IndexOfFirstKlineInCache >= 0)
                IndexOfFirstKlineInCache += nResultCount;
        }

        /// <summary>
        /// Moves the start index by exactly one tick and clamps it to 0 at the left. Past the right
        /// end it snaps back to Count - visibleCount, which is negative when the cache is shorter
        /// than one window; CalcPlotData then repositions it through ResetStartIndex.
        /// </summary>
        public void HandleLeftRightMoveIndex(int offest)
        {
            if ((offest == -1 || offest == 1))
            {
                IndexOfFirstKlineInCache += offest;
                if (IndexOfFirstKlineInCache < 0)
                {
                    IndexOfFirstKlineInCache = 0;
                }
                if (IndexOfFirstKlineInCache > tick_series_cache_dic.Count - 1)
                {
                    //已经超出最大展示数了
                    int visibleCount = GetVisibleCount();
                    IndexOfFirstKlineInCache = tick_series_cache_dic.Count - visibleCount;
                }
            }
        }

        #region 请求二三级行情历史数据
        /// <summary>
        /// 请求缓存数据一体化
        /// </summary>
        /// <param name="security"></param>
        /// <param name="requestlist"></param>
        /// <param name="endtime"></param>
        /// <param name="request_count"></param>
        /// <param name="addRequest"></param>
        /// <returns></returns>
        public async Task RequestTickData(Security security, List<QuoteField> requestlist, int endtime, int request_count, bool addRequest = false)
        {
            // Fetches up to request_count ticks of trade history ending at endtime and merges them
            // into the cache as a non-push reply. An empty reply, or one with fewer than
            // request_count - 4 items, marks the server data as exhausted through isDataToLeftEnd.
            if (Security.IsNullOrBad(security))
            {
                return;
            }
            TradeHistoryReplyData tickHisData;
            DataResponseV2 rsp_v2 = await DataCenterWrap.RequestTradeHistoryV2(security, endtime, request_count, requestlist);
            // Checked right after the await: if the security changed meanwhile, the reply belongs
            // to the old one and is discarded.
            if (this.security != security) return;
            // Builds the reply object on a thread-pool thread, then checks again that it is for
            // the current security.
            tickHisData = await Task.Run(() =>
            {
                return new TradeHistoryReplyData(rsp_v2);
            });
            if (!tickHisData.Code.Equals(this.security)) return;
            if (tickHisData.data == null || tickHisData.data.Count <= 0)
            {
                isDataToLeftEnd = true;
                return;
            }
            isDataToLeftEnd = false;
            if (tickHisData.data.Count < request_count - 4)
            {
                isDataToLeftEnd = true;
            }
            CacheTickSeriesData(tickHisData, security, false, request_count, addRequest, false);
        }
        #endregion

        /// <summary>
        /// Collects the union of the quote fields of every chart function returned by GetAllFuncs;
        /// functions that return null add nothing.
        /// </summary>
        public HashSet<QuoteField> GetComponentQuotes(bool isSubQuote)
        {
            HashSet<QuoteField> componentQuotes = new HashSet<QuoteField>();
            var funcs = GetAllFuncs?.Invoke();
            foreach (var func in funcs)
            {
                var quotes = func.GetQuotes(isSubQuote);
                if (quotes != null)
                {
                    foreach (var entry in quotes)
                    {
                        if (!componentQuotes.Contains(entry))
                        {
                            componentQuotes.Add(entry);
                        }
                    }
                }
            }
            return componentQuotes;
        }

        public Func<List<IChartFunction>> GetAllFuncs;
        /// <summary>
        /// 是否前面的数据源已经请求到最前面的数据啦
        /// </summary>
        public bool isDataToLeftEnd = false;

        /// <summary>
        /// Copies each field of targetSecurity's reply into ComponentExtFieldValueDic, overwriting
        /// older values of the same field.
        /// </summary>
        private void CachePreComponentData(RealtimeReplyData reply, Security targetSecurity)
        {
            if (reply == null || Security.IsNullOrBad(targetSecurity) || !reply.data.TryGetValue(targetSecurity, out var ref_data)) return;
            foreach (var kv in ref_data)
            {
                var fieldKey = kv.Key as QuoteField;
                ComponentExtFieldValueDic[fieldKey] = kv.Value;
            }
        }

        /// <summary>
        /// Only the last item of a push is used: for each chart-function push field it carries, its
        /// value is stored as a double. A reply for another security is ignored.
        /// </summary>
        public void CachePushComponetData(TradeHistoryReplyData trade_replied)
        {
            if (Security.IsNullOrBad(trade_replied.Code) || Security.IsNullOrBad(security) || trade_replied.Code != security)
                return;
            for (int i = 0; i < trade_replied.data.Count; i++)
            {
                if (i == trade_replied.data.Count - 1)
                {
                    TradeHistroyDataItem item = trade_replied.data[i];
                    var myComponentQuotes = GetComponentQuotes(true);
                    foreach (var entang in myComponentQuotes)
                    {
                        if (item.values.ContainsKey(entang))
                        {
                            ComponentExtFieldValueDic[entang] = item.values[entang].ValueAsDouble();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 计算并将数据存储在"tickSeriesData"和"maSeriesData"中
        /// </summary>
        /// <param name="trade_replied"></param>
        /// <param name="CurPacksSecurity"></param>
        /// <param name="isPush"></param>
        /// <param name="requestCount"></param>
        /// <param name="addRequest"></param>
        public int CacheTickSeriesData(TradeHistoryReplyData trade_replied, Security CurPacksSecurity, bool isPush, int requestCount, bool addRequest, bool isReplay)
        {
            // Merges trade_replied into the cache and returns how many entries were added, 0 if
            // the cache shrank, or -1 when the reply is not for CurPacksSecurity. A push reply
            // inserts only its last item at the end. A history reply builds a new dictionary with
            // its items first and then appends the cached entries, so older data ends up in front.
            if (Security.IsNullOrBad(trade_replied.Code) || Security.IsNullOrBad(CurPacksSecurity) || trade_replied.Code != CurPacksSecurity)
                return -1;
            if (tick_series_cache_dic == null)
            {
                tick_series_cache_dic = new Dictionary<DateTime, Dictionary<Field, FieldValue>>();
            }

            var dicCount = tick_series_cache_dic.Count;

            //此处处理重复数据问题：
            //如果第一个数据时间点是最新数据段里，则此处的处理跳过这个时间点的数据；如果是旧数据段，则处理
            try
            {
                DateTime dtFirstTime = new DateTime();
                // For a front fetch the first cached time is the boundary: reply items at or after
                // it are skipped unless replaying, so they are not cached twice.
                if (addRequest == true && tick_series_cache_dic.Count > 0)
                {
                    foreach (var keyValuePair in tick_series_cache_dic)
                    {
                        dtFirstTime = keyValuePair.Key;
                        break;
                    }
                }

                DateTime dtLastReq = new DateTime();
                Dictionary<DateTime, Dictionary<Field, FieldValue>> cache_dic_temp = new Dictionary<DateTime, Dictionary<Field, FieldValue>>();
                for (int i = 0; i < trade_replied.data.Count; i++)
                {
                    TradeHistroyDataItem item = trade_replied.data[i];
                    var dt = item.date_time;
                    if ((dtFirstTime != new DateTime() && dt >= dtFirstTime && !isReplay))
                    {
                        continue;
                    }
                    if (!isPush)
                    {
                        // In history replies that are as long as requested, the first item is not
                        // inserted; its time is kept and later items with the same time are
                        // skipped as well.
                        if (i == 0 && requestCount <= trade_replied.data.Count)
                        {
                            dtLastReq = dt;
                            continue;
                        }

                        if (dtLastReq == dt)
                        {
                            continue;
                        }
                    }

                    if (isPush)
                    {
                        if (i == trade_replied.data.Count - 1)
                        {
                            FieldValue fieldValue = FieldValue.bad_value;
                            item.values.TryGetValue(QuoteFields.position_increase, out fieldValue);
                            // A pushed tick whose position_increase reads as double.MinValue takes
                            // the value of the last cached tick, so that field stays filled.
                            if (fieldValue.ValueAsDouble() == double.MinValue && tick_series_cache_dic.Count > 0)
                            {
                                var lastItem = tick_series_cache_dic.Last();
                                FieldValue lastFieldValue = lastItem.Value[QuoteFields.position_increase];
                                double dvalue = lastFieldValue.ValueAsDouble();
                                item.values[QuoteFields.position_increase] = new FieldValue(dvalue);
                            }

                            //分时图缓存数据为24小时制，需要特殊添加
                            if (isReplay)
                                InsertReplayTickItem(item, tick_series_cache_dic);
                            else
                                InsertTickItem(item, tick_series_cache_dic);

                            //行情数据刷新问题： 第一页加载数据后在推送的数据不为空的时候错误的调用了右移算法,导致IndexOfFirstKlineInCache增大   
                            IndexOfFirstKlineInCache += 1;

                            // Keeps only the newest _maxCacheCount entries and shifts the start
                            // index by the number dropped. Example: 2501 entries drops the first
                            // one and lowers the index by 1.
                            if (tick_series_cache_dic.Count > _maxCacheCount)
                            {
                                var cache_dic = new Dictionary<DateTime, Dictionary<Field, FieldValue>>();
                                int index = tick_series_cache_dic.Count - _maxCacheCount;
                                int cnt = 0;
                                foreach (var entry in tick_series_cache_dic)
                                {
                                    if (cnt >= index)
                                    {
                                        cache_dic.Add(entry.Key, entry.Value);
                                    }
                                    cnt++;
                                }
                                tick_series_cache_dic = cache_dic;
                                IndexOfFirstKlineInCache -= index;
                            }
                        }
                    }
                    else
                    {
                        if (isReplay)
                            //分时图缓存数据为24小时制，需要特殊添加
                            InsertReplayTickItem(item, cache_dic_temp);
                        else
                            InsertTickItem(item, cache_dic_temp);

                    }



                }

                if (!isPush)
                {
                    // Cached entries are appended after the new older ticks; any key already in
                    // the reply keeps the reply's values.
                    foreach (var entry in tick_series_cache_dic)
                    {
                        if (!cache_dic_temp.ContainsKey(entry.Key))
                        {
                            cache_dic_temp.Add(entry.Key, entry.Value);
                        }

                    }

                    tick_series_cache_dic = cache_dic_temp;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown; the count of entries added so far is still
                // returned.
                APMLogger.AddQuoteExceptionAndLocal(ex, "CacheTickSeriesData", "");
            }
            if (tick_series_cache_dic.Count - dicCount < 0) return 0;
            return tick_series_cache_dic.Count - dicCount;
        }

        /// <summary>
        /// 复盘分时图特殊插入数据
        /// </summary>
        /// <param name="item"></param>
        /// <param name="dic"></param>
        private void InsertReplayTickItem(TradeHistroyDataItem item, Dictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // Replay keys must be unique: the time is moved forward 1 ms until it is free.
            // Example: 09:30:00 and 09:30:00.001 taken gives 09:30:00.002.
            DateTime target = item.date_time;
            while (dic.ContainsKey(target))
            {
                target = target.AddMilliseconds(1);
            }

            dic[target] = item.values;
        }


        /// <summary>
        /// 分页时
        /// </summary>
        /// <param name="item"></param>
        /// <param name="dic"></param>
        private void InsertTickItem(TradeHistroyDataItem item, Dictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // Ticks in the same second are told apart by adding as many milliseconds as there are
            // keys already in that second. Example: two keys at 10:15:03 gives 10:15:03.002. The
            // count scans the whole dictionary on every insert.
            DateTime date_time = item.date_time;
            int countInRequest = dic.Count(x => x.Key.ToString("yyyyMMdd HHmmss").Equals(item.date_time.ToString("yyyyMMdd HHmmss")));
            if (countInRequest > 0)
            {
                date_time = date_time.AddMilliseconds(countInRequest);
            }
            dic[date_time] = item.values;
        }


        /// <summary>
        /// Unix timestamp of the first cached key, used as the end time of front fetches; 0 when
        /// the cache is empty.
        /// </summary>
        public int GetFirstTimeStamp()
        {
            int startTime = 0;
            foreach (var entry in tick_series_cache_dic)
            {
                startTime = (int)WeldalioHelper.DateTimeToUnixTimeStamp(entry.Key);
                break;
            }
            return startTime;
        }
        /// <summary>
        /// Rebuilds the visible price and average points from the cache, starting at
        /// IndexOfFirstKlineInCache and covering the visible count. It sets the Y range so both
        /// lines fit and gives the X axis the plotted times.
        /// </summary>
        public void CalcPlotData()
        {
            tickSeriesData.points.Clear();

            if (tick_series_cache_dic == null || tick_series_cache_dic.Count == 0)
            {
                return;
            }
            List<DateTime> sorted_time = tick_series_cache_dic.Keys.ToList();
            tickSeriesData.points.Clear();
            maSeriesData.points.Clear();
            int scaleCount = GetVisibleCount();
            // Must run before start and end are read, because it may rewrite
            // IndexOfFirstKlineInCache.
            ResetStartIndex(sorted_time);
            int start = IndexOfFirstKlineInCache > tick_series_cache_dic.Count - 1 ? tick_series_cache_dic.Count - 1 : IndexOfFirstKlineInCache;

            int end = IndexOfFirstKlineInCache + scaleCount > tick_series_cache_dic.Count - 1 ? tick_series_cache_dic.Count - 1 : IndexOfFirstKlineInCache + scaleCount;
            double PriceVol = 0, TotVol = 0;
            double minValue = double.MaxValue;
            double maxValue = double.MinValue;
            double maxValue2 = double.MinValue;
            double minValue2 = double.MaxValue;
            List<double> PriceValueList = new List<double>();
            List<DateTime> dateList = new();
            for (int i = start; i <= end; i++)
            {
                DateTime dtm = sorted_time[i];
                if (tick_series_cache_dic.ContainsKey(dtm))
                {
                    dateList.Add(dtm);
                    Dictionary<Field, FieldValue> curCachedData = tick_series_cache_dic[dtm];
                    double priceValue = GetValue(curCachedData, QuoteFields.latest);
                    tickSeriesData.points.Add(new PolyLinePoint(priceValue, dtm));
                    if (!PriceValueList.Contains(priceValue))
                    {
                        PriceValueList.Add(priceValue);
                    }

                    if (priceValue > maxValue)
                    {
                        maxValue = priceValue;
                    }
                    if (priceValue < minValue)
                    {
                        minValue = priceValue;
                    }

                    double latest = curCachedData.ContainsKey(QuoteFields.latest) ? curCachedData[QuoteFields.latest].ValueAsDouble() : double.NaN;
                    double tick_volume = curCachedData.ContainsKey(QuoteFields.latest_transaction_volume) ? curCachedData[QuoteFields.latest_transaction_volume].ValueAsDouble() : double.NaN;
                    // The average is volume-weighted and runs from the first visible tick, not
                    // from the first cached tick. Example: (10, 100 lots) then (11, 300 lots)
                    // gives (1000 + 3300) / 400 = 10.75 at the second tick.
                    PriceVol += (latest * tick_volume);
                    TotVol += tick_volume;
                    double average_pric = (PriceVol / TotVol);
                    // Only finite averages widen the range; a NaN or infinite value is still
                    // plotted and stored.
                    if (!double.IsNaN(average_pric) && double.MinValue != average_pric && !double.IsInfinity(average_pric))
                    {
                        if (average_pric > maxValue2)
                        {
                            maxValue2 = average_pric;
                        }
                        if (average_pric < minValue2)
                        {
                            minValue2 = average_pric;
                        }
                    }
                    maSeriesData.points.Add(new PolyLinePoint(average_pric, dtm));
                    // Written back into the cache so GetTitleInfoDataSet can show the average at
                    // any plotted time.
                    tick_series_cache_dic[dtm][QuoteFields.average_price] = new FieldValue(average_pric);
                }
            }
            priceList = PriceValueList;

            // The Y range covers both price and average, so neither line is clipped.
            if (maxValue2 > maxValue)
            {
                maxValue = maxValue2;
            }
            if (minValue2 < minValue)
            {
                minValue = minValue2;
            }


            tickYAxisHandler.SetYSingleRange(minValue, maxValue);
            tickYAxisHandler.YLeftAxisType = YAxisValueType.Common;
            tickYAxisHandler.YRightAxisType = YAxisValueType.Common;
            tickYAxisHandler.SetYaSingleRange(minValue, maxValue);
            tickXAxisHandler.SetTradeSessionCollection(dateList);
        }

        /// <summary>
        /// Returns a push subscription for the fields, or null for a missing or bad security.
        /// </summary>
        internal async Task<DataPushJob> GetPushJob(Security reqSecurity, List<QuoteField> fields)
        {
            if (Security.IsNullOrBad(reqSecurity))
            {
                return null;
            }
            return await DataCenterWrap.SubscribeTradeHistoryV2(reqSecurity, fields);
        }

        /// <summary>
        /// Recomputes the start index only when it is -1 or fewer than one window of ticks lies
        /// from it to the end. It centres on zoomDate after a zoom when that time is found and at
        /// least half a window follows it; otherwise it aligns the window to the newest tick.
        /// Example: 1000 ticks, window 240, zoomDate at 500 gives 380; with no zoom it gives 760.
        /// </summary>
        public void ResetStartIndex(List<DateTime> sorted_time)
        {
            int scale_visible_count = GetVisibleCount();
            if (IndexOfFirstKlineInCache < 0 || sorted_time.Count - IndexOfFirstKlineInCache < scale_visible_count)
            {
                int scaleCount = GetVisibleCount();
                // 如果有缩放，处理一下
                if (zoom)
                {
                    // BinarySearch relies on the key order being ascending; a time that is not
                    // present returns a negative index and falls through to right alignment.
                    int index = sorted_time.BinarySearch(zoomDate);
                    if (index > 0 && Math.Abs(index - sorted_time.Count) >= scaleCount / 2)
                    {
                        // 找到要缩小或放大的时间点，使其“居中”
                        if (index >= scaleCount / 2)
                        {
                            IndexOfFirstKlineInCache = index - (int)(scaleCount * 0.5);
                        }
                        else
                        {
                            IndexOfFirstKlineInCache = 0;
                        }
                        // The zoom flag is cleared on every path, so a zoom affects only the next
                        // positioning.
                        zoom = false;
                        return;
                    }
                }

                int start = 0;
                start = sorted_time.Count - scaleCount;
                if (start < 0)
                {
                    start = 0;
                }
                IndexOfFirstKlineInCache = start;
            }
            zoom = false;
        }

        /// <summary>
        /// 获取当前状态所对应的显示区域内点的个数
        /// </summary>
        /// <returns></returns>
        public int GetVisibleCount()
        {
            return GetVisibleCount(ZoomStatus);
        }

        /// <summary>
        /// 获取指定状态所对应的显示区域内点的个数
        /// </summary>
        /// <returns></returns>
        public int GetVisibleCount(TickZoomStatus tickStatus)
        {
            // Points shown per status; unknown statuses fall back to 240.
            int visible_count = 240;//一天
            switch (tickStatus)
            {
                case TickZoomStatus.Tick10Min:
                    visible_count = 10 * 3;
                    break;
                case TickZoomStatus.Tick30Min:
                    visible_count = 30 * 2;
                    break;
                case TickZoomStatus.Tick60Min:
                    visible_count = 120;
                    break;
                case TickZoomStatus.TICK_1DAY:
                    visible_count = 240;
                    break;
                case TickZoomStatus.Tick1Day:
                    visible_count = 480;
                    break;
                case TickZoomStatus.Tick3Day:
                    visible_count = 960;
                    break;
                case TickZoomStatus.TICK_5MIN:
                    visible_count = 1800;
                    break;
                default:
                    break;
            }
            return visible_count;
        }


        public int GetCacheCount()
        {
            if (tick_series_cache_dic == null)
            {
                return 0;
            }
            return tick_series_cache_dic.Count;
        }
        /// <summary>
        /// Builds the main horizontal lines from the distinct prices kept by the last CalcPlotData.
        /// </summary>
        public List<LineParameter> GetTickMainHorizontalParameter()
        {
            return tickYAxisHandler.GetTickMainHorizontalParameter(priceList);
        }

        /// <summary>
        /// Returns the plotted time that is offest scale steps from date. ±100 jumps to the last or
        /// first plotted point. A result whose XDateTime is DateTime.MinValue counts as not found
        /// and falls back to the last point (positive offset) or the first (otherwise).
        /// </summary>
        public DateTime GetOffsetTime(int offest, DateTime date)
        {
            DateTime offestDate = date;
            if (offest != 0)
            {
                offestDate = BaseXAxisHandler.GetXAxis().GetPerNextDate(date, offest);
            }

            PolyLinePoint polyLinePointOut = tickSeriesData.points.Find(p => p.XDateTime == offestDate);
            if (offest == 100 || offest == -100)
            {
                polyLinePointOut = offest == 100 ? tickSeriesData.points.LastOrDefault() : tickSeriesData.points.FirstOrDefault();
            }
            if (polyLinePointOut.XDateTime == DateTime.MinValue)
            {
                polyLinePointOut = offest > 0 ? tickSeriesData.points.LastOrDefault() : tickSeriesData.points.FirstOrDefault();
            }
            return polyLinePointOut.XDateTime;
        }

        /// <summary>
        /// Converts the plotted point at date into screen coordinates: X by its scale index over
        /// the scale count minus one, Y by its value ratio flipped because screen Y grows downward,
        /// both offset by the plot area's top-left corner.
        /// </summary>
        public override Point GetMoveNextPoint(DateTime date)
        {
            PolyLinePoint polyLinePointOut = tickSeriesData.points.Find(p => p.XDateTime == date);
            Point tl = plotAreaData.GetPlotArea().TopLeft;
            double x = plotAreaData.PlotAreaWidth *
                (BaseXAxisHandler.GetXAxis().value_to_index(polyLinePointOut.XDateTime)) /
                 (BaseXAxisHandler.GetScalesCount() - 1) + tl.X;
            double y = plotAreaData.PlotAreaHeight *
                (1 - BaseYAxisHandler.GetYAxis().ConvertValueToRatio(polyLinePointOut.YValue)) + tl.Y;
            return new Point(x, y);
        }


        /// <summary>
        /// TICK主标题栏内容
        /// </summary>
        /// <param name="dateTime">时间索引</param>
        /// <param name="isReplay">isReplay为true返回list，为false返回切换系列的list</param>
        /// <returns></returns>
        public override List<MainTitleChartEventArgs> GetTitleInfoDataSet(DateTime dateTime, bool isReplay)
        {
            if (tick_series_cache_dic == null)
            {
                return new List<MainTitleChartEventArgs>();
            }
            string name = _securityName;
            if (security.Market.IsOption() || security.IsOtcFund())
            {
                name = CodeDBHelper.GetOptionDisplayCode(security);
            }
            tick_series_cache_dic.TryGetValue(dateTime, out Dictionary<Field, FieldValue> data);
            if (data == null)
            {
                data = new Dictionary<Field, FieldValue>();
            }
            data.TryGetValue(QuoteFields.latest, out FieldValue v1);
            data.TryGetValue(QuoteFields.average_price, out FieldValue v2);
            double last_price = v1.ValueAsDouble();
            double avg_price = v2.ValueAsDouble();
            string sLastPrice = double.IsNaN(last_price) ? "--" : last_price.ToString(BaseYAxisHandler.GetDigit(YAxisValueType.Common));
            string sAvgPrice = double.IsNaN(avg_price) ? "--" : avg_price.ToString(BaseYAxisHandler.GetDigit(YAxisValueType.Common));

            titleArgsList.Clear();
            string name1 = string.Empty;
            if (security.Market.IsDiyArbitrageMarket())
            {
                name1 = DiyArbitrageContractManager.TryGetDiyArbitrageContract(security).Name ?? "";
            }
            else
            {
                name1 = name ?? "";
            }
            MainTitleChartEventArgs mainTitle1 = new MainTitleChartEventArgs(name1, security.GetSecurityNameBrushColorKey(), null, TitleMsgType.Default);
            titleArgsList.Add(mainTitle1);
            MainTitleChartEventArgs mainTitle2 = new MainTitleChartEventArgs("最新" + sLastPrice + "  ", AppService.ConfigAccessor.Get<ChartShowConfig>().TrendLine.BrushKey, null, TitleMsgType.Latest);
            titleArgsList.Add(mainTitle2);

            MainTitleChartEventArgs mainTitle3 = new MainTitleChartEventArgs("均价" + sAvgPrice + " ", BrushKeys.DataAveLine, null, TitleMsgType.Average);
            titleArgsList.Add(mainTitle3);
            return titleArgsList;
        }

        /// <summary>
        /// True for every status ordered after TICK_1DAY.
        /// </summary>
        public bool IsUseCacheMode
        {
            get { return ZoomStatus > TickZoomStatus.TICK_1DAY; }
        }
        #region 数据总入口

        /// <summary>
        /// 获取整个tick缓存cache_dic
        /// </summary>
        /// <returns></returns>
        public Dictionary<DateTime, Dictionary<Field, FieldValue>> GetAllTickDataCacheDic()
        {
            return tick_series_cache_dic;
        }

        /// <summary>
        /// 获取带MoreCount[]的部分东八区数据
        /// </summary>
        /// <param name="MoreCount"></param>
        /// <returns></returns>
        public Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount = 0)
        {
            return GetPartialCacheData(MoreCount, out int _, out int _);
        }

        /// <summary>
        /// 获取部分带MoreCount的东八区数据之内的数据
        /// </summary>
        /// <param name="MoreCount"></param>
        /// <returns></returns>
        public Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPartialCacheData(int MoreCount, out int firstIndex, out int lastindex)
        {
            firstIndex = 0;
            lastindex = 0;
            Dictionary<DateTime, Dictionary<Field, FieldValue>> retDics = new Dictionary<DateTime, Dictionary<Field, FieldValue>>();

            if (tick_series_cache_dic == null || tick_series_cache_dic.Count == 0)
            {
                return retDics;
            }

            List<DateTime> times = tick_series_cache_dic.Keys.ToList();
            int lIndex = times.IndexOf(tickSeriesData.points[0].XDateTime);
            int curIndex = lIndex - MoreCount < 0 ? 0 : lIndex - MoreCount;
            firstIndex = lIndex - curIndex;
            int rIndex = times.IndexOf(tickSeriesData.points[tickSeriesData.points.Count - 1].XDateTime);
            lastindex = firstIndex + tickSeriesData.points.Count - 1;
            for (int i = curIndex; i <= rIndex; i++)
            {
                DateTime dtm = times[i];
                Dictionary<Field, FieldValue> curData = tick_series_cache_dic[dtm];
                retDics.Add(dtm, curData);
            }
            return retDics;
        }
        #endregion

        public IXAxisHandler XAxisDataHandler => BaseXAxisHandler;

        public DateTimeDiscreteAxis GetXAxis()
        {
            return BaseXAxisHandler.GetXAxis();
        }

        public NumericAxis GetYAxis()
        {
            return BaseYAxisHandler.GetYAxis();
        }

        public Dictionary<QuoteField, object> GetComponentExtFieldData()
        {
            return ComponentExtFieldValueDic;
        }

        /// <summary>
        /// Returns only the newest cached entry as a one-entry dictionary, or null when the cache
        /// is empty.
        /// </summary>
        public Dictionary<DateTime, Dictionary<Field, FieldValue>> GetPushData()
        {
            if (tick_series_cache_dic == null || tick_series_cache_dic.Count == 0)
            {
                return null;
            }
            var xList = tick_series_cache_dic.Keys.ToList();
            DateTime date = xList.Last();
            Dictionary<Field, FieldValue> curData = tick_series_cache_dic[date];
            return new Dictionary<DateTime, Dictionary<Field, FieldValue>>() { { date, curData } };
        }

        /// <summary>
        /// Snaps a mouse X to the screen X of its scale index, measured from the right edge of the
        /// left axis.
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


        /// <summary>
        /// Drops every cached tick later than jumpTime after a replay jump. The keys are collected
        /// first because the dictionary cannot be changed while it is enumerated.
        /// </summary>
        public void QuoteReplayRemoveJumpData(DateTime jumpTime)
        {
            if (tick_series_cache_dic == null || tick_series_cache_dic.Count == 0)
            {
                return;
            }

            List<DateTime> remveList = new List<DateTime>();
            foreach (var val in tick_series_cache_dic)
            {
                var peroid = val.Key;
                if (peroid > jumpTime)
                {
                    remveList.Add(peroid);
                }
            }

            foreach (var removeTime in remveList)
            {
                tick_series_cache_dic.Remove(removeTime);
            }
        }

        /// <summary>
        /// 直接读取静态数据即可
        /// </summary>
        public List<QuoteField> GetQuoteFields()
        {
            return _tickFields;
        }
    }
}
