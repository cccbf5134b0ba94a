/*
 * Draws an intraday tick chart: the price line, a running average-price line and a marker for the
 * latest price, plus a title bar and a readout box. StartDataFeed first fetches the security name
 * and previous settlement, then pages of trade history, then subscribes to live trades. Every
 * reply goes through CacheTickSeriesData into the shared tick_series_cache_dic, keyed by trade
 * time. update_series_data then cuts the visible window out of that cache, from the group's
 * TickInfo.StartIndex. Only the pack that is the group's main series with a group id above zero
 * fills the cache. It then pushes updates to the group's other TickBasePack instances, which read
 * from it.
 */
using Weldalio.Api.Quotes.Cache;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using static Weldalio.Table.PushJobsExtension;

using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Tick
    /// </summary>
    public class TickPack : TickBasePack
    {
        /// <summary>
        /// Field list for history requests and subscriptions, rebuilt from get_request_fields
        /// before each one.
        /// </summary>
        private List<QuoteField> _tickFields;
        public override string display_name { get { return "K线"; } set { } }
        public override string pack_name { get { return "Tick"; } set { } }

        /// <summary>
        /// 是否显示均线
        /// </summary>
        public bool is_need_ma_line = true;
        private polyline_series ma_series = new polyline_series();
        /// <summary>
        /// Backing field for p_chart_Widget, filled on first use.
        /// </summary>
        private ChartGroupWidget _p_chart_Widget;
        /// <summary>
        /// The enclosing ChartGroupWidget, looked up from parent_chart_navi on the first get while
        /// still null. The title bar and float-window updates go through it.
        /// </summary>
        public ChartGroupWidget p_chart_Widget
        {
            get
            {
                if (_p_chart_Widget == null)
                {
                    _p_chart_Widget = parent_chart_navi.get_nearest_parent_with_type<ChartGroupWidget>();
                }
                return _p_chart_Widget;
            }
            set { _p_chart_Widget = value; }
        }

        /// <summary>
        /// Adds maSeries to the canvas or removes it, only when the requested state differs from
        /// is_need_ma_line, so repeated calls never add the series twice.
        /// </summary>
        public void set_is_show_ma_line(bool is_show)
        {
            if (is_need_ma_line == is_show)
                return;

            if (is_show)
            {
                parent_canvas.add_series(maSeries, false);
            }
            else
            {
                parent_canvas.remove_series(maSeries);
            }
            is_need_ma_line = is_show;
        }

        /// <summary>
        /// Snapshot fields fetched before the history. The name goes to the title bar and the
        /// previous settlement to tickSeries.preSettlement.
        /// </summary>
        readonly QuoteField[] pre_fields = {
            QuoteFields.security_name,
            QuoteFields.pre_settlement,
        };

        /// <summary>
        /// 名称
        /// </summary>
        private string _security_name = "--";

        /// <summary>
        /// Sets the group id and whether this pack is the group's main series, which decides
        /// whether it caches and redraws data. It then styles the three series and puts them on the
        /// canvas, tickSeries as the primary one, and gives the grid and x axis the tick layout.
        /// </summary>
        public TickPack(ChartWidget ChartNavi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(ChartNavi)
        {
            parent_chart_navi = ChartNavi;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            latestPriceSeries.drawUpDown = false;
            tickSeries.series_pen = Theme.Pens[PenKeys.DataTrendLine];
            maSeries.series_pen = Theme.Pens[PenKeys.DataAveLine];
            // tickSeries is added with true and the other two with false, so the price line is the
            // canvas's main series.
            parent_canvas.add_series(tickSeries, true);
            parent_canvas.add_series(maSeries, false);
            parent_canvas.add_series(latestPriceSeries, false);
            parent_canvas.grid_lines.family = chart_family.tick;
            parent_canvas.axis_x.family = chart_family.tick;
            // Every resize re-plots all series, since point positions depend on the canvas size.
            parent_canvas.SizeChanged += (IChannelSender, e) =>
            {
                parent_canvas.re_plot_all_serieses();
            };
            // When the self-selected stock list changes, only the brush colour of the name and
            // code cells is resent. The text is null, so the title bar keeps its current values
            // but recolours them.
            NewProtocol.SelfStock.SelfStockChanged += (sender, e) =>
            {
                if (p_chart_Widget != null)
                {
                    TitleBarDataNotifyEventArgs args = new TitleBarDataNotifyEventArgs();
                    var symbol_color = Helpers.GetSelfStockBrushColorKey(Security);
                    args.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(new summary_value(null, symbol_color, SeriesMark.NONE, string.Empty) ));
                    args.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(new summary_value(null, symbol_color, SeriesMark.NONE, string.Empty)));
                    p_chart_Widget.FillTitleBarContent(null, GetType(),args);
                }
            };
        }

        /// <summary>
        /// The five history and push fields: trade time, latest price, volclass (read as the
        /// buy/sell side), volume of the trade and change in open interest.
        /// </summary>
        public List<QuoteField> get_request_fields()
        {
            return new List<QuoteField>
            {
                QuoteFields.date_time,
                QuoteFields.latest,
                QuoteFields.volclass,
                QuoteFields.latest_transaction_volume,
                QuoteFields.position_increase
            };
        }

        /// <summary>
        /// 根据取的值范围 确认行数
        /// </summary>
        private uint GetYRowCount(List<double> valueList)
        {
            // Maps the count of distinct prices in the window to y-axis rows: 1 or 2 prices give 1
            // row, 3 give 2, and 4 or more give 3.
            if (valueList.Count <= 2)
            {
                return 1;
            }
            else if (valueList.Count == 3)
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }

        /// <summary>
        /// Price line, with series data assigned from tickSeriesData after each rebuild.
        /// </summary>
        private tick_series tickSeries = new tick_series();
        //MA线
        private tick_series maSeries = new tick_series();
        //当前价圆点的series
        private latestPrice_series latestPriceSeries = new latestPrice_series();

        /// <summary>
        /// Point lists refilled by GetSeriesData and then assigned to the matching series.
        /// </summary>
        private polyline_series_data tickSeriesData = new polyline_series_data();
        private polyline_series_data maSeriesData = new polyline_series_data();
        //当前价圆点series 的数据
        private latestPrice_series_data latestPriceSeriesData = new latestPrice_series_data();
        /// <summary>
        /// Size of the first history page: 240 plus the extra count that left-scroll requests also
        /// use.
        /// </summary>
        private int _firstCount = 240 + _additional_request_count;

        //实时推送任务
        private List<DataPushJob> _tickPushJob = new List<DataPushJob>();

        /// <summary>
        /// Set true on each StartDataFeed and false after the first update_series_data.
        /// </summary>
        private bool is_first_load_cur_pack = true;

        /// <summary>
        /// Y-axis row count from the last GetSeriesData call.
        /// </summary>
        private uint row_max = 1;

        /// <summary>
        /// Does nothing for a null or bad security. The history request is started without being
        /// awaited, so the subscription is set up at once. Pushes may therefore arrive before the
        /// first page is cached.
        /// </summary>
        public override void StartDataFeed()
        {
            if (Security.IsNullOrBad(_security))
                return;

            is_first_load_cur_pack = true;
            DoTickRequest();
            DoSubcribe();
        }

        public override void StopDataFeed()
        {
            // Stops every push job in the list and empties it, so DoSubcribe starts from no jobs.
            _tickPushJob?.Stop();
            _tickPushJob.Clear();
            ClearDataCache();
            if (tick_series_cache_dic != null)
                tick_series_cache_dic.Clear();
        }

        /// <summary>
        /// Empties the cache, the x axis and all three point lists, then reassigns the emptied data
        /// to the series so the chart draws blank, and resets zoom.
        /// </summary>
        public override void ClearDataCache()
        {
            if (tick_series_cache_dic != null)
                tick_series_cache_dic.Clear();

            parent_canvas.axis_x.clear();

            tickSeriesData.points.Clear();
            maSeriesData.points.Clear();
            latestPriceSeriesData.points.Clear();
            tickSeries.series_data = tickSeriesData;
            maSeries.series_data = maSeriesData;
            latestPriceSeries.series_data = latestPriceSeriesData;

            base.zoom_reset();
            // The main series also clears every other TickBasePack in its group, because they draw
            // from this pack's cache.
            if (_is_main_serise_in_group) 
            {
                GroupGather group;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group))
                {
                    foreach (var pack in group.all_other_serise)
                    {
                        if (pack is TickBasePack)
                        {
                            ((pack as TickBasePack)).ClearDataCache();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 先请求名称与昨结,再请求分时数据
        /// </summary>
        /// <returns></returns>
        private async Task DoTickRequest()
        {
            // Drops the old cache so the next CacheTickSeriesData builds a new dictionary, not
            // merging into another security's data.
            tick_series_cache_dic = null;

            //数据中心v2
            var response = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { _security }, pre_fields);

            // The name and previous settlement are applied only when the reply has an entry for
            // this security. Otherwise the name stays at "--".
            var realtime_reply = new RealtimeReplyDataWithCache(response, new List<Security> { _security }, pre_fields);
            if (realtime_reply.Data.ContainsKey(_security))
            {
                var dic = realtime_reply.Data[_security];
                _security_name = dic[QuoteFields.security_name].ToString();
                tickSeries.preSettlement = dic[QuoteFields.pre_settlement].ValueAsDouble();
                // Axis data is cleared after the settlement changes so the next draw uses the new
                // reference price.
                tickSeries.ClearTimeAndAxisY();
            }

            // Shows the name and code with "--" for price and average before any history arrives.
            UpdateTopBarCodeName();
            // An end time of 0 asks for the latest page of _firstCount trades.
            await DoTickRequest(0, _firstCount);
        }

        /// <summary>
        /// 请求左移数据
        /// </summary>
        public override async void RequestLeftData(int offset)
        {
            // Runs only when something is cached, since the end time comes from the oldest cached
            // trade.
            if (tick_series_cache_dic != null && tick_series_cache_dic.Any())
            {
                // Requests one extra page ending at the oldest cached timestamp. The offset is
                // passed so StartIndex can follow the rows added on the left.
                await DoTickRequest(GetFirstTimeStamp(), _additional_request_count, true, offset);
                // Clears the group's left-request flag after the request finishes, whatever it
                // returned.
                tick_instance.get_instance().get_tick_info(m_group_manager_id).IsRequestLeft = false;
            }
        }

        /// <summary>
        /// 请求分时历史数据
        /// </summary>
        public async Task DoTickRequest(int endtime, int count, bool IsMoveLeftRequest = false, int offset = 0,bool zoomOut=false)
        {
            // One call serves both the first load and left-scroll pages. endtime 0 means latest,
            // and a move-left request also moves StartIndex.
            _tickFields = get_request_fields();
            DataResponseV2 response = await NewProtocol.DataCenter.RequestTradeHistoryV2(_security, endtime, count, _tickFields);
            var rsp_v2 = response;
            // The reply is parsed on a worker thread; the awaits return to the caller's context
            // for the cache update.
            var trade_replied = await Task.Run(() => new TradeHistoryReplyData(rsp_v2));
            // Drops the reply if the pack switched to another security while the request was
            // pending.
            if (!trade_replied.Code.Equals(_security))
                return;

            if (trade_replied.data == null || trade_replied.data.Count <= 0)
                return;

            // Left-scroll and zoom-out pages are merged as older data: entries at or after the
            // oldest cached time are skipped. A return of -1 means the reply is for another
            // security.
            int count2 = CacheTickSeriesData(trade_replied, _security, false, count, IsMoveLeftRequest|| zoomOut);
            if (count2 == -1)
                return;

            if (IsMoveLeftRequest)
            {
                TickInfo tickInfo = tick_instance.get_instance().get_tick_info(m_group_manager_id);
                // Shifts the window right by the rows added on the left plus the offset, so the
                // same trades stay in view. For example, 120 new rows and offset -5 raise
                // StartIndex by 115, but never below 0.
                tickInfo.StartIndex += count2 + offset;
                if (tickInfo.StartIndex < 0)
                {
                    tickInfo.StartIndex = 0;
                }
            }

            on_replied(_security, false);
        }

        /// <summary>
        /// 订阅实时数据
        /// </summary>
        private void DoSubcribe()
        {
            // Cancels any earlier subscription before creating a new one, so one pack keeps at
            // most one live trade feed.
            _tickPushJob?.Stop();
            _tickPushJob.Clear();
            _tickFields = get_request_fields();
            // The handler is attached only when the subscription returned a job.
            DataPushJob pushJob = NewProtocol.DataCenter.SubscribeTradeHistoryV2(_security, _tickFields);
            if (pushJob != null)
            {
                _tickPushJob.Add(pushJob);
                pushJob.Pushed += TickJob_Pushed;
            }
        }

        /// <summary>
        /// Runs on the push thread: it parses the response there and then hands it to the UI
        /// thread.
        /// </summary>
        private void TickJob_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            TradeHistoryReplyData trade_replied = new TradeHistoryReplyData(data_response as DataResponseV2);
            // Invoke blocks the push thread until the UI thread has cached and drawn the tick, so
            // pushes are handled one at a time, in order.
            Application.Current.Dispatcher.Invoke(new Action<TradeHistoryReplyData>(on_pushed_done_ui), trade_replied);
        }

        /// <summary>
        /// 推送数据在界面线程中处理
        /// </summary>
        public void on_pushed_done_ui(TradeHistoryReplyData reply)
        {
            // Ignores pushes for a security the pack no longer shows.
            if (!reply.Code.Equals(_security))
                return;

            // Only the first item's volume is checked. If it has no volume the push is skipped,
            // except for precious-metal markets, whose pushes are kept anyway.
            TradeHistroyDataItem firstItem = reply.data[0];
            FieldValue volume = FieldValue.bad_value;
            firstItem.values.TryGetValue(QuoteFields.latest_transaction_volume, out volume);
            //没有成交量的推送略过(贵金属除外)
            if (double.IsNaN(volume.ValueAsDouble()) && Security.Market.IsNotOneOf(new Market[] { Markets.PreciousMetal }))
                return;

            // After a push is cached, StartIndex moves up by one so the window follows the newest
            // trade.
            if (CacheTickSeriesData(reply, _security, true) == -1)
                return;

            tick_instance.get_instance().get_tick_info(m_group_manager_id).StartIndex++;
            on_replied(_security, true);
        }

        /// <summary>
        /// 缓存数据
        /// </summary>
        /// <param name="trade_replied">推送返回数据</param>
        /// <param name="CurPacksSecurity">当前激活Pack证券</param>
        /// <returns> 这次收到的数据的数量</returns>
        public int CacheTickSeriesData(TradeHistoryReplyData trade_replied, Security CurPacksSecurity, bool isPush, int requestCount = 0, bool addRequest = false)
        {

            // When both codes are valid and differ, it returns -1 and the cache is left as is.
            // Otherwise the return is the growth in entry count, or 0.
            if (!Security.IsNullOrBad(trade_replied.Code) && !Security.IsNullOrBad(CurPacksSecurity))
            {
                if (trade_replied.Code != CurPacksSecurity)
                    return -1;
            }

            // Packs that are not the main series, or that have a group id of 0 or less, cache
            // nothing and return 0.
            if (m_group_manager_id > 0 && _is_main_serise_in_group)//只能是主序列的tickPack 进行缓存数据
            {
                if (tick_series_cache_dic == null)
                {
                    tick_series_cache_dic = new Dictionary<DateTime, Dictionary<Field, FieldValue>>();
                }
                // Entry count before the merge. The difference afterwards is the number of new
                // rows reported to the caller.
                int count = tick_series_cache_dic.Count;
                try
                {
                    // For merged older pages, the first enumerated cache key is taken as the
                    // oldest time. The code treats dictionary enumeration order as insertion
                    // order, oldest first.
                    DateTime oldestDateTime = default;
                    if (addRequest && tick_series_cache_dic.Count > 0)
                    {
                        foreach (var item in tick_series_cache_dic)
                        {
                            oldestDateTime = item.Key;
                            break;
                        }
                    }

                    // 成交时间列表
                    DateTime lastDateTime = default;

                    // History items are gathered here and later placed in front of the existing
                    // cache, so older trades enumerate first.
                    Dictionary<DateTime, Dictionary<Field, FieldValue>> temp = new Dictionary<DateTime, Dictionary<Field, FieldValue>>();
                    for (int i = 0; i < trade_replied.data.Count; i++)
                    {
                        TradeHistroyDataItem tradeHistroyData = trade_replied.data[i];
                        // Any item at or after the cached oldest time is already held and is
                        // skipped.
                        DateTime dateKey = tradeHistroyData.date_time;

                        //已缓存的时间及之后的数据略过
                        if (oldestDateTime != default && dateKey >= oldestDateTime)
                        {
                            continue;
                        }
                        //首次加载
                        if (!isPush)
                        {
                            //时间相同的数据略过
                            if (i == 0 && requestCount <= trade_replied.data.Count)
                            {
                                // When the page is full, or larger than requested, its first item
                                // is dropped. Its time is kept so that later items with that same
                                // time are dropped too.
                                lastDateTime = dateKey;
                                continue;
                            }
                            // 带相同周期的数保留最新的价格
                            else if (lastDateTime == dateKey)
                            {
                                continue;
                            }
                        }

                        // For pushes, only the last item in the reply is cached. Earlier items in
                        // the same push are passed over.
                        if (isPush)
                        {
                            //最后一次赋值要推算一次当前值
                            if (i == (trade_replied.data.Count - 1))
                            {
                                var position_increase = FieldValue.bad_value;
                                tradeHistroyData.values.TryGetValue(QuoteFields.position_increase, out position_increase);
                                // A position increase equal to double.MinValue is treated as
                                // missing. It is replaced with the last cached entry's value so
                                // the readout does not show a blank.
                                if (position_increase.ValueAsDouble() == double.MinValue)
                                {
                                    if (tick_series_cache_dic.Count > 0)
                                    {
                                        var last = tick_series_cache_dic.Last();
                                        var lastVal = last.Value[QuoteFields.position_increase];
                                        var lastValue = lastVal.ValueAsDouble();
                                        tradeHistroyData.values[QuoteFields.position_increase] = new FieldValue(lastValue);
                                    }
                                }

                                // Live ticks are appended at the end, which keeps the newest entry
                                // last.
                                InsertTickItem(tradeHistroyData, tick_series_cache_dic);
                                //超过最大缓存数量时要对tick_series_cache_dic进行瘦身 只保留最近可见数量的数据
                                if (tick_series_cache_dic.Count >= _maxCacheCount)
                                {
                                    Dictionary<DateTime, Dictionary<Field, FieldValue>> newdictionary = new Dictionary<DateTime, Dictionary<Field, FieldValue>>();
                                    // Trimming keeps only the newest _maxVisibleCount entries. For
                                    // instance, 1000 entries with a limit of 600 give n = 400, so
                                    // the first 400 keys are skipped and the rest are copied in
                                    // the same order.
                                    int n = tick_series_cache_dic.Count - _maxVisibleCount;
                                    int y = 0;
                                    foreach (var keyValuePair in tick_series_cache_dic)
                                    {
                                        //取指定时间的数据
                                        if (y >= n)
                                            newdictionary.Add(keyValuePair.Key, keyValuePair.Value);
                                        y++;
                                    }
                                    tick_series_cache_dic = newdictionary;
                                }
                            }
                        }
                        else
                        {
                            // History items go to temp, not the live cache, until the whole page
                            // is read.
                            InsertTickItem(tradeHistroyData, temp);
                        }
                    }
                    //非推送
                    if (!isPush)
                    {
                        //将已缓存的数据补充到新数据集中
                        foreach (var keyValuePair in tick_series_cache_dic)
                        {
                            // Cached entries are appended after the new older ones, with any key
                            // already in temp left as the new copy. The result is ordered oldest
                            // first again.
                            if (!temp.ContainsKey(keyValuePair.Key))
                            {
                                temp.Add(keyValuePair.Key, keyValuePair.Value);
                            }
                        }
                        tick_series_cache_dic = temp;
                    }

                }
                catch (Exception e)
                {
                    // A failure during the merge is logged and not rethrown. The count below still
                    // uses whatever cache is current.
                    Logger.Error(e.Message, true);
                }

                // For example, 300 entries before and 420 after return 120. If trimming made the
                // cache smaller, 0 is returned instead.
                int count1 = tick_series_cache_dic.Count - count;
                //形成这次收到的数据的数量
                if (count1 < 0)
                {
                    return 0;
                }
                else
                {
                    return count1;
                }
            }
            return 0;

        }

        /// <summary>
        /// tick数据的插入 因为存在插入时间重复 故需要加毫秒数
        /// </summary>
        private void InsertTickItem(TradeHistroyDataItem item, Dictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            // Several trades can share one second, and a dictionary key must be unique, so each
            // trade is shifted by milliseconds.
            DateTime itemDate = item.date_time;
            // Counts keys in the same second, compared as text to second precision. With keys
            // 09:30:05.000 and 09:30:05.001 already present, the next 09:30:05 trade is stored at
            // 09:30:05.002.
            int count = dic.Count(x => x.Key.ToString("yyyyMMdd HHmmss").Equals(item.date_time.ToString("yyyyMMdd HHmmss")));
            itemDate = itemDate.AddMilliseconds(count);
            dic.Add(itemDate, item.values);
        }

        /// <summary>
        /// Redraws only when this pack owns the cache, using the same main-series and positive-id
        /// rule as CacheTickSeriesData.
        /// </summary>
        public void on_replied(Security CurPacksSecurity, bool isPush)
        {
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                update_series_data(isPush, CurPacksSecurity);
            }
        }

        /// <summary>
        /// 刷新系列数据及同组的其他指标
        /// </summary>
        public override void update_series_data(bool isPush, Security CurPacksSecurity)
        {
            // Nothing is drawn until the cache has at least one entry.
            if (tick_series_cache_dic == null || tick_series_cache_dic.Count == 0)
                return;

            // Keys in enumeration order, which the caching code keeps as time order. GetSeriesData
            // indexes into this list with StartIndex.
            List<DateTime> sorted_time = tick_series_cache_dic.Keys.ToList();
            DateTime last_time;
            int timeIndex;
            GetSeriesData(sorted_time, isPush, CurPacksSecurity, out last_time, out timeIndex);
            // A push only refreshes the float window. A full load also moves the crosshair back to
            // the zoom date.
            if (isPush)
            {
                if (p_chart_Widget == null)
                    return;
                p_chart_Widget.to_update_float_window();
            }
            else
            {
                TickInfo tickInfo = tick_instance.get_instance().get_tick_info(m_group_manager_id);
                // A zoomDate year above 1000 means a zoom date was set, as opposed to the default
                // year 1.
                if (tickInfo.zoomDate.Year > 1000)
                {
                    // The zoom date must match an x-axis scale exactly. That index is then used as
                    // an index into the price points, so the scales and points are expected to
                    // line up.
                    int index = parent_canvas.axis_x.get_scales().BinarySearch(tickInfo.zoomDate);
                    if (index >= 0)
                    {
                        // The crosshair and y slider are moved to the price at the zoom date only
                        // while the crosshair is showing.
                        double value = (tickSeries.series_data as polyline_series_data).points[index].value;
                        Point drawPoint = tickSeries.point_to_tick_crosee_line_drawing_point(index, value, tickInfo.zoomDate);
                        var canvas = parent_chart_navi.core_chart.canvas;
                        Point maskPoint = canvas.TranslatePoint(drawPoint, canvas.mask);
                        ChartGroupWidget groupWidget = parent_chart_navi.get_nearest_parent_with_type<ChartGroupWidget>();
                        if (canvas.mask.is_show_cross_line)
                        {
                            canvas.mask.move_cross_and_star_location(maskPoint.X, maskPoint.Y, chart_family.tick, true);
                            groupWidget.last_position = drawPoint;
                            canvas.mask.update_y_date_slider(value.ToString());
                        }
                    }
                }
            }

            // Every visible TickBasePack in the group rebuilds from this pack's cache after the
            // main series is updated.
            GroupGather group;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group))
            {
                foreach (var pack in group.all_other_serise)
                {
                    if (pack.parent_chart_navi.IsVisible && pack is TickBasePack)
                    {
                        Logger.Info("绘制指标=" + (pack as TickBasePack).pack_name, true);
                        (pack as TickBasePack).UpdateSeriseFromMainSeries(Security, isPush, true);
                    }
                }
            }

            if (is_first_load_cur_pack)
            {
                is_first_load_cur_pack = false;
            }

            // && binds tighter than ||. The title bar gets the latest values after a history load;
            // after a push if the crosshair is hidden or sits on the last tick; and whenever the
            // mouse is outside the chart grid.
            if (isPush && !parent_canvas.mask.is_show_cross_line || isPush && isLastTick() || !isPush || p_chart_Widget.is_out_chart_grid(Mouse.GetPosition(p_chart_Widget)))
            {
                UpdateTopBarLastInfo();
            }
        }

        /// <summary>
        /// 获取系列数据
        /// </summary>
        /// <param name="sorted_time"></param>
        /// <param name="is_lastest_update"></param>
        /// <param name="CurPacksSecurity"></param>
        /// <param name="last_time"></param>
        /// <param name="timeIndex"></param>
        public void GetSeriesData(List<DateTime> sorted_time, bool is_lastest_update, Security CurPacksSecurity, out DateTime last_time, out int timeIndex)
        {
            // Builds the visible window of price and average points, works out the y range and row
            // count, and assigns the points to the series.
            timeIndex = 0;
            // This first last_time value is always replaced before the method returns.
            if (CurPacksSecurity.CompareTo(_security) != 0)
            {
                last_time = default;
            }
            // All three point lists are rebuilt from scratch on every call, for pushes too.
            tickSeriesData.points.Clear();
            maSeriesData.points.Clear();
            latestPriceSeriesData.points.Clear();
            // The latest-price marker always shows the newest cached price, whatever the window.
            if (tick_series_cache_dic.Count > 0)
            {
                latestPriceSeriesData.latest = tick_series_cache_dic.Last().Value[QuoteFields.latest].ValueAsDouble();
            }
            // visibleCount comes from the base pack. If StartIndex is negative or leaves fewer
            // than visibleCount entries after it, reset_start_index chooses a new start.
            int visibleCount = GetVisibleCount();
            var tickinfo = tick_instance.get_instance().get_tick_info(m_group_manager_id);
            if (tickinfo.StartIndex < 0 || tick_series_cache_dic.Count - tickinfo.StartIndex < visibleCount)
            {
                reset_start_index(sorted_time);
            }
            // Both ends are clamped to the last cache index, and the end is inclusive. For
            // example, with 500 entries, StartIndex 100 and visibleCount 240, points 100 through
            // 340 are drawn.
            int containsStart = tickinfo.StartIndex > (tick_series_cache_dic.Count - 1) ? (tick_series_cache_dic.Count - 1) : (tickinfo.StartIndex);
            int containsEnd = (tickinfo.StartIndex + visibleCount) > tick_series_cache_dic.Count - 1 ? tick_series_cache_dic.Count - 1 : tickinfo.StartIndex + visibleCount;
            //成交额
            double allVol = 0;
            //总成交量
            double tradeAll = 0;
            //Y轴范围最小值
            double maxValue = double.MaxValue;
            //Y轴范围的最大值
            double minValue = double.MinValue;
            // maxValue starts at double.MaxValue and is lowered to the smallest value seen.
            // minValue starts at double.MinValue and is raised to the largest, so they end as the
            // low and the high. The averMax/averMin pair does the same for the average line.
            double averMaxValue = double.MaxValue;
            double averMinValue = double.MinValue;
            // Distinct prices in the window, used only to choose the y row count.
            List<double> valueList = new List<double>();
            last_time = new DateTime(1, 1, 1);
            // The average price is a running volume-weighted mean that starts over at the window's
            // first trade, not at the session open.
            for (int i = containsStart; i <= containsEnd; i++)
            {
                DateTime time = sorted_time[i];
                last_time = time;
                if (tick_series_cache_dic.ContainsKey(time))
                {
                    var dic = tick_series_cache_dic[time];
                    double latest = GetValue(dic, QuoteFields.latest);
                    //实时数据
                    tickSeriesData.points.Add(new polyline_point(latest, time));
                    if (!valueList.Contains(latest))
                    {
                        valueList.Add(latest);
                    }
                    if (latest > minValue)
                    {
                        minValue = latest;
                    }
                    if (latest < maxValue)
                    {
                        maxValue = latest;
                    }

                    //没有成交量 均线值将为NaN
                    var en = dic.ContainsKey(QuoteFields.latest) ? dic[QuoteFields.latest].ValueAsDouble() : double.NaN;
                    // A missing volume becomes NaN.
                    var tf = dic.ContainsKey(QuoteFields.latest_transaction_volume) ? dic[QuoteFields.latest_transaction_volume].ValueAsDouble() : double.NaN;

                    // For example, trades at 10 with volume 2 and 12 with volume 1 give averages
                    // of 10, then (20+12)/3 ≈ 10.67. Once a NaN volume enters the sums, every
                    // later average in the window is NaN.
                    allVol += en * tf;
                    tradeAll += tf;
                    double average_price = allVol / tradeAll;
                    // Only finite averages widen the y range, and none do when the market's
                    // IsNeedReveal is true.
                    if (!double.IsNaN(average_price) && double.MinValue != average_price && !double.IsInfinity(average_price) && !_security.Market.IsNeedReveal())
                    {
                        if (average_price > averMinValue)
                        {
                            averMinValue = average_price;
                        }
                        if (average_price < averMaxValue)
                        {
                            averMaxValue = average_price;
                        }
                        if (average_price > minValue)
                        {
                            minValue = average_price;
                        }
                        if (average_price < maxValue)
                        {
                            maxValue = average_price;
                        }
                    }
                    // A point is added for every trade, with a NaN value where no average could be
                    // found.
                    maSeriesData.points.Add(new polyline_point(average_price, last_time));
                }
            }

            //清空x轴的刻度
            parent_canvas.axis_x.clear();
            //根据当前的值的数量设置Y轴行数
            row_max = GetYRowCount(valueList);
            //根据行数设置Y轴刻度大小
            parent_canvas.axes.y_ratios = Misc.average_layout(row_max);
            // Grid lines use the same even split as the axis labels, so they line up.
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(row_max);
            // Axis number formats, the x family and the percent display are set only on full
            // loads, not on each push.
            if (!is_lastest_update)
            {
                parent_canvas.axis_y.format_string = "F" + collection_profile.GetCodeDecimal(_security);
                parent_canvas.axis_ya.format_string = "F" + collection_profile.GetCodeDecimal(_security);
                parent_canvas.axis_x.family = family;
                parent_canvas.axis_y.show_type = AxisYType.Percent;
                parent_canvas.axis_ya.show_type = AxisYType.Percent;
            }
            //保证走势图占满,将Y轴设定为最大最小值
            parent_canvas.axis_y.set_single_range(maxValue, minValue);
            // Arguments go low then high. If the window had no points, the range stays at
            // double.MaxValue and double.MinValue.
            parent_canvas.axis_ya.set_single_range(maxValue, minValue);

            // Assigning the data lets the series draw the rebuilt points.
            tickSeries.series_data = tickSeriesData;
            maSeries.series_data = maSeriesData;
            latestPriceSeries.series_data = latestPriceSeriesData;
        }

        /// <summary>
        /// Turns a mouse x into a plot-area ratio. For example, x 350, side areas of 0 and 50, and
        /// a plot width of 600 give 0.5. The time at that ratio is then looked up.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;
            double ratio = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            DateTime date_time = parent_canvas.axis_x.ratio_to_value(ratio);
            return summary_from_position(date_time, date_time);
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            // The default time means no x-axis value was found, and an empty readout is returned.
            if (date_time == default)
            {
                return new List<KeyValuePair<string, summary_value>>();
            }
            return summary_from_position(date_time);
        }

        /// <summary>
        /// 获取指定时间的读数框内容
        /// </summary>
        public List<KeyValuePair<string, summary_value>> summary_from_position(DateTime dateTimeKey)
        {
            // Only exact cache keys match, including the millisecond offsets added by
            // InsertTickItem.
            if (tick_series_cache_dic != null && tick_series_cache_dic.ContainsKey(dateTimeKey))
            {
                // The title bar follows the hovered trade even in markets where the readout list
                // is empty.
                UpdateTopBarInfo(dateTimeKey);
                var current = tick_series_cache_dic[dateTimeKey];
                bool isFirst = false;
                int index = 0;
                var previous = new Dictionary<Field, FieldValue>();
                // Walks the cache to the hovered key, keeping the entry just before it for the
                // price change.
                foreach (var item in tick_series_cache_dic)
                {
                    if (item.Key.Equals(dateTimeKey))
                        break;
                    previous = item.Value;
                    index++;
                }
                // The first cached trade has no predecessor, so its change is 0 and it is compared
                // with itself.
                if (index == 0)
                {
                    isFirst = true;
                }

                double rise = 0;
                double preLatest = previous.ContainsKey(QuoteFields.latest) ? previous[QuoteFields.latest].ValueAsDouble() : double.NaN;
                double latest = current.ContainsKey(QuoteFields.latest) ? current[QuoteFields.latest].ValueAsDouble() : double.NaN;
                if (isFirst)
                {
                    rise = 0;
                    preLatest = latest;
                }
                else
                {
                    rise = latest - preLatest;
                }
                double volume = current.ContainsKey(QuoteFields.latest_transaction_volume) ? current[QuoteFields.latest_transaction_volume].ValueAsDouble() : double.NaN;
                double positionIncrease = current.ContainsKey(QuoteFields.position_increase) ? current[QuoteFields.position_increase].ValueAsDouble() : double.NaN;
                double volclass = current.ContainsKey(QuoteFields.volclass) ? current[QuoteFields.volclass].ValueAsDouble() : double.NaN;

                // Only Chinese futures markets get readout rows. For every other market this
                // method returns an empty list.
                if (_security.Market.IsChinaFutures())
                {
                    summary_value timeValue = new summary_value(dateTimeKey.ToString("HH:mm:ss"), BrushKeys.DataUnchanged, SeriesMark.NONE, "");
                    timeValue.date = dateTimeKey;
                    return new List<KeyValuePair<string, summary_value>>
                    {
                        new KeyValuePair<string, summary_value>("时间", timeValue),
                        new KeyValuePair<string, summary_value>("最新", make_summary_value("latest", latest, preLatest)),
                        new KeyValuePair<string, summary_value>("涨跌", make_summary_value("rise", rise, 0)),
                        new KeyValuePair<string, summary_value>("现手", make_summary_value("volume", volume, 0, (int)volclass)),
                        new KeyValuePair<string, summary_value>("现增仓", make_summary_value("posIncrease", positionIncrease, 0)),
                        new KeyValuePair<string, summary_value>("开平", make_summary_value("volclass", volclass, 0, (int)volclass, volume, positionIncrease))
                    };
                }
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// 生成读数框的单项显示值
        /// </summary>
        public summary_value make_summary_value(string summary_id, double value, double prePrice, int bid = -99, double volumn = 0, double position_increase = 0)
        {
            // A NaN value shows as "--" in the neutral colour for any summary id.
            if (double.IsNaN(value))
            {
                return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.NONE, "");
            }
            // Prices use the y-axis decimal format. Volumes and position changes use whole
            // numbers.
            string format_string = parent_canvas.axis_y.format_string;
            switch (summary_id)
            {
                // Price colour comes from comparison with the previous trade, and a rise gets a
                // "+" sign.
                case "latest":
                    if (value > prePrice)
                        return new summary_value("+" + value.ToString(format_string), BrushKeys.DataRise, SeriesMark.NONE, "");
                    if (value < prePrice)
                        return new summary_value(value.ToString(format_string), BrushKeys.DataFall, SeriesMark.NONE, "");
                    if (value == prePrice)
                        return new summary_value(value.ToString(format_string), BrushKeys.DataUnchanged, SeriesMark.NONE, "");
                    return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.NONE, "");
                case "rise":
                    if (value > 0)
                        return new summary_value("+" + value.ToString(format_string), BrushKeys.DataRise, SeriesMark.NONE, "");
                    if (value < 0)
                        return new summary_value(value.ToString(format_string), BrushKeys.DataFall, SeriesMark.NONE, "");
                    if (value == 0)
                        return new summary_value(value.ToString(format_string), BrushKeys.DataUnchanged, SeriesMark.NONE, "");
                    return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.NONE, "");
                // Volume colour comes from the side code: 5 is the rise colour, 1 the fall colour,
                // and anything else neutral.
                case "volume":
                    {
                        string brushKey = BrushKeys.DataUnchanged;
                        // bid keeps its default of -99 unless a volclass is passed, which gives
                        // the neutral colour.
                        if (bid == 5)
                        {
                            brushKey = BrushKeys.DataRise;
                        }
                        else if (bid == 1)
                        {
                            brushKey = BrushKeys.DataFall;
                        }
                        return new summary_value(value.ToString("F0"), brushKey, SeriesMark.NONE, "");
                    }
                case "posIncrease":
                    if (value > 0)
                        return new summary_value("+" + value.ToString("F0"), BrushKeys.DataRise, SeriesMark.NONE, "");
                    if (value < 0)
                        return new summary_value(value.ToString("F0"), BrushKeys.DataFall, SeriesMark.NONE, "");
                    if (value == 0)
                        return new summary_value(value.ToString("F0"), BrushKeys.DataUnchanged, SeriesMark.NONE, "");
                    return new summary_value("--", BrushKeys.DataUnchanged, SeriesMark.NONE, "");
                // Builds the open/close label from the side, volume and change in open interest.
                case "volclass":
                    {
                        string text = string.Empty;
                        //主动买
                        bool isBuy = (int)value == 5;
                        // When open interest grows by the full volume, as with volume 10 and
                        // increase 10, both sides opened. Otherwise the side picks the long-open
                        // or short-open label.
                        if (position_increase > 0)
                        {
                            if (volumn == position_increase)
                                text = "双开";
                            else
                                text = isBuy ? "多开" : "空开";
                        }
                        else if (position_increase < 0)
                        {
                            // When open interest falls by the full volume, as with volume 10 and
                            // increase -10, both sides closed. Otherwise a buy closes a short and
                            // a sell closes a long.
                            if (volumn + position_increase == 0)
                                text = "双平";
                            else
                                text = isBuy ? "空平" : "多平";
                        }
                        else
                        {
                            // Unchanged open interest means positions changed hands, labelled by
                            // the side.
                            text = isBuy ? "多换" : "空换";
                        }
                        return new summary_value(text, BrushKeys.DataFieldValue, SeriesMark.NONE, "");
                    }
                default:
                    return new summary_value("", BrushKeys.DataUnchanged, SeriesMark.NONE, "");
            }
        }

        /// <summary>
        /// 更新顶部名称和代码
        /// </summary>
        private void UpdateTopBarCodeName()
        {
            // Sends the name and code, with "--" for price and average, until trade data fills
            // them in.
            TitleBarDataNotifyEventArgs args = new TitleBarDataNotifyEventArgs();
            // Options and OTC funds need an async code lookup. The title bar is filled later
            // through the dispatcher, and this call returns before that happens.
            if (_security.Market.IsOption() || _security.IsOtcFund())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
                {
                    string code = await Sdk.StockNameQuery.StockNameCache.instance.AsyncGetOptionCodeByKey(_security);
                    args.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(_security_name));
                    args.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(code));
                    args.FieldDataDic.Add(QuoteFields.latest, new FieldValue("--"));
                    args.FieldDataDic.Add(QuoteFields.average_price, new FieldValue("--"));
                    p_chart_Widget.FillTitleBarContent(null, GetType(), args);
                }));
                return;
            }
            args.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(_security_name));
            args.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(_security.Code.ToString()));
            args.FieldDataDic.Add(QuoteFields.latest, new FieldValue("--"));
            args.FieldDataDic.Add(QuoteFields.average_price, new FieldValue("--"));
            p_chart_Widget.FillTitleBarContent(null, GetType(), args);
        }

        /// <summary>
        /// 更新顶部显示值
        /// </summary>
        /// <param name="dateKey"></param>
        public void UpdateTopBarInfo(DateTime dateKey)
        {
            Dictionary<Field, FieldValue> infoNow = new Dictionary<Field, FieldValue>();
            // Does nothing when the cache is missing or has no entry at that exact time.
            if (tick_series_cache_dic == null || !tick_series_cache_dic.TryGetValue(dateKey, out infoNow))
            {
                return;
            }
            string format_string = parent_canvas.axis_y.format_string;

            TitleBarDataNotifyEventArgs args = new TitleBarDataNotifyEventArgs();
            args.FieldDataDic.Add(QuoteFields.latest, new FieldValue(tick_series_cache_dic[dateKey][QuoteFields.latest].ValueAsDouble().ToString(format_string)));

            // The average price is only added for Chinese futures, and only when an average point
            // has exactly that time.
            if (_security.Market.IsChinaFutures() && maSeriesData.points.Count > 0)
            {
                polyline_point point = maSeriesData.points.Find(x => x.date_time.Equals(dateKey));

                if (point != null)
                    args.FieldDataDic.Add(QuoteFields.average_price, new FieldValue(point.value.ToString(format_string)));
            }
            p_chart_Widget.FillTitleBarContent(null, GetType(), args);
        }
        /// <summary>
        /// Shows the trade behind the last average point in the title bar, and resends the name and
        /// code colours.
        /// </summary>
        public void UpdateTopBarLastInfo()
        {
            DateTime date_key = default;
            string format_string = parent_canvas.axis_y.format_string;
            //对国内期货的均线值进行了空值判断，否则会出现顶部切换时间不正常
            if (maSeriesData.points.Count > 0 && !double.IsNaN(maSeriesData.points[maSeriesData.points.Count - 1].value) && maSeriesData.points[maSeriesData.points.Count - 1].value > 0)
            {
                // The last average point is used only when its value is a positive number.
                // Otherwise date_key stays default, the cache lookup fails and nothing is sent.
                date_key = maSeriesData.points[maSeriesData.points.Count - 1].date_time;
            }


            Dictionary<Field, FieldValue> infoNow = new Dictionary<Field, FieldValue>();
            if (!tick_series_cache_dic.TryGetValue(date_key, out infoNow))
            {
                return;
            }


            var symbol_color = Helpers.GetSelfStockBrushColorKey(Security);
            TitleBarDataNotifyEventArgs args = new TitleBarDataNotifyEventArgs();
            args.FieldDataDic.Add(QuoteFields.full_code, new FieldValue(new summary_value(null, symbol_color, SeriesMark.NONE, string.Empty)));
            args.FieldDataDic.Add(QuoteFields.security_name, new FieldValue(new summary_value(null, symbol_color, SeriesMark.NONE, string.Empty)));
            args.FieldDataDic.Add(QuoteFields.latest, new FieldValue(tick_series_cache_dic[date_key][QuoteFields.latest].ValueAsDouble().ToString(format_string)));
            if (_security.Market.IsChinaFutures())
            {
                polyline_point point = maSeriesData.points.Find(x => x.date_time.Equals(date_key));
                if (point != null)
                    args.FieldDataDic.Add(QuoteFields.average_price, new FieldValue(point.value.ToString(format_string)));
            }
            p_chart_Widget.FillTitleBarContent(null, GetType(), args);
        }

        /// <summary>
        /// True when the crosshair's x slider shows the same HH:mm:ss as the last drawn price
        /// point, meaning the crosshair is on the newest tick.
        /// </summary>
        public bool isLastTick()
        {
            try
            {
                // A hidden mask means no crosshair is showing, so it returns false.
                if (!parent_canvas.mask.IsVisible)
                {
                    return false;
                }
                polyline_series_data tick_serises_data = tickSeries.series_data as polyline_series_data;
                if (parent_canvas.mask.slider_x.Text.ToString() == tick_serises_data.points.Last().date_time.ToString("HH:mm:ss"))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                // Any failure, such as an empty point list, is read as not on the last tick.
                return false;
            }
        }

        /// <summary>
        /// Returns the cached trade count, or 0 before anything is cached.
        /// </summary>
        public override int GetCacheCount()
        {
            if (tick_series_cache_dic == null)
                return 0;
            return tick_series_cache_dic.Count;
        }

        /// <summary>
        /// 刷新显示
        /// </summary>
        public void OnButtonCheck(bool bChecked = true)
        {
            // Redraws as a full, non-push update from the current cache. The checked flag is not
            // read.
            update_series_data(false, _security);
        }
        /// <summary>
        /// Reloads both line pens from the current theme and re-plots, so a theme change shows at
        /// once.
        /// </summary>
        public override void DoThemeColorChanged()
        {
            tickSeries.series_pen = Theme.Pens[PenKeys.DataTrendLine];
            maSeries.series_pen = Theme.Pens[PenKeys.DataAveLine];
            parent_canvas.re_plot_all_serieses();
        }
    }
}
