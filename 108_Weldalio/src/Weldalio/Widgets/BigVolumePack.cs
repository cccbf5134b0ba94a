/*
 * Shows one column for each intraday trend bar, holding the summed volume of trades at or above a
 * user-set threshold. It follows the group's main series: update_request_reply_from_main_series
 * detects a security or period change, and UpdateReplied rebuilds the columns from the main
 * series' bars and a minute-keyed cache of big-trade volume. DoRequest fills that cache from trade
 * history, and DoSubcribe keeps it growing from pushes that Job_Pushed hands to the UI thread. A
 * change to the shared threshold setting triggers a fresh request. Each bar's volume and close are
 * kept in bigVolume_dic, which drives the title-bar summary text, colour and up/down mark.
 */
using Weldalio.DataModel.Business;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using static Weldalio.Table.PushJobsExtension;

namespace Weldalio.Widgets
{

    /// <summary>
    /// Volume and close for one displayed bar, stored in bigVolume_dic for the summaries.
    /// </summary>
    class bigVolume_item_data
    {
        public double volume { get; set; }

        public double close { get; set; }
    }

    public class BigVolumePack : TrendBasePack
    {
        /// <summary>
        /// Time and per-trade volume only. These are used for both the history request and the push
        /// subscription.
        /// </summary>
        private readonly List<QuoteField> pre_request_fields = new List<QuoteField>()
        {
            QuoteFields.date_time,
            QuoteFields.latest_transaction_volume
        };

        /// <summary>
        /// Also asks for the latest price, unlike the pre-request fields.
        /// </summary>
        private readonly List<Field> request_fields = new List<Field>()
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.latest_transaction_volume
        };

        public override List<QuoteField> get_pre_request_fields()
        {
            return pre_request_fields;
        }

        public override List<Field> get_request_fields()
        {
            return request_fields;
        }

        public override string pack_name { get => "大单成交量"; set {} }
        public override string display_name { get => "大单成交量"; set {} }

        /// <summary>
        /// Sorted by bar time, so First() and Last() give the earliest and latest bars. It is
        /// rebuilt on every UpdateReplied.
        /// </summary>
        private SortedDictionary<DateTime, bigVolume_item_data> bigVolume_dic = new SortedDictionary<DateTime, bigVolume_item_data>();

        /// <summary>
        /// Copies of the main series' multi-day flag and day count.
        /// update_request_reply_from_main_series compares them with the main series to detect a
        /// period switch.
        /// </summary>
        private bool is_mulity_trend = false;
        private int mulity_count = 1;
        /// <summary>
        /// BadSecurity means nothing is loaded. ClearPoints and an unusable trend reply set it
        /// back, so the next main-series update is treated as a new security and requests again.
        /// </summary>
        private Security curSecurity = Security.BadSecurity;
        /// <summary>
        /// Big-trade volume summed per minute key. DoRequest and on_pushed_done_ui fill it, and
        /// UpdateReplied reads it.
        /// </summary>
        private Dictionary<DateTime, double> volumeCacheDic = new Dictionary<DateTime, double>();
        private TradeTimeSpanCollection tradetime;
        public BigTransactionThresholdSetting _bigTransactionThresholdSetting;
        private bool _showExchangeTime;

        public BigVolumePack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
        :base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_y.show_base_zero = true;

            parent_canvas.add_series(volume_series, true);
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // Resizes recompute the bands and re-plot only while the canvas is visible.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                }
            };
            // The field is always null at this point, so every instance takes the shared singleton
            // and adds its own handler to it while its canvas is loaded.
            if (_bigTransactionThresholdSetting == null)
            {
                _bigTransactionThresholdSetting = BigTransactionThresholdSetting.SingletonThresholdSetting;
                // Re-runs the whole update with a request, so history is fetched again and
                // filtered with the new threshold. Nothing happens while the chart is hidden or
                // the group has no main series.
                Action on_threshold_changed = () =>
                {
                    if (parent_chart_navi.IsVisible)
                    {
                        GroupGather gather = null;
                        if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
                        {
                            if (gather.main_serise == null) return;
                            StopDataFeed();
                            UpdateReplied(gather.main_serise, true);
                        }
                    }
                };
                _bigTransactionThresholdSetting.ThresholdValueChanged += on_threshold_changed;
                parent_canvas.Loaded += (sender, e) =>
                {
                    // Removing before adding keeps this handler registered at most once, even
                    // though the constructor has already added it.
                    _bigTransactionThresholdSetting.ThresholdValueChanged -= on_threshold_changed;
                    _bigTransactionThresholdSetting.ThresholdValueChanged += on_threshold_changed;
                };
                // Detaching on unload stops the shared setting from calling this pack while its
                // canvas is unloaded.
                parent_canvas.Unloaded += (sender, e) => _bigTransactionThresholdSetting.ThresholdValueChanged -= on_threshold_changed;
            }
        }

        /// <summary>
        /// Recolours only the column series; the base implementation is not called.
        /// </summary>
        public override void DoThemeColorChanged()
        {
            volume_series.DoThemeColorChanged();
        }

        private column_series volume_series = new column_series();
        private column_series_data volume_series_data = new column_series_data();

        public uint grid_line_y_ratio_count = 3;
        public uint grid_line_x_ratio_count = 8;
        public uint axex_x_ratio_count = 8;

        private List<DataPushJob> pushJob = new List<DataPushJob>(); //历史成交订阅任务

        /// <summary>
        /// Resetting curSecurity makes the next main-series update see a security change and
        /// request history again.
        /// </summary>
        public override void ClearPoints()
        {
            volume_series_data.points.Clear();
            volume_series.series_data = volume_series_data;
            curSecurity = Security.BadSecurity;
            bigVolume_dic.Clear();
        }

        /// <summary>
        /// Stops and removes every push job before clearing cached data, so these jobs deliver no
        /// further pushes to on_pushed_done_ui.
        /// </summary>
        public override void StopDataFeed()
        {
            pushJob?.Stop();
            pushJob.Clear();
            ClearDataCache();
        }

        private async Task DoRequest()
        {
            // The current threshold value is appended to the last argument of the history request.
            var rsp_v2_historyTrend = await NewProtocol.DataCenter.RequestTradeHistoryV2(curSecurity, 0, 0, get_pre_request_fields(), null, true, "49ge" + _bigTransactionThresholdSetting.GetThresholdValue().ToString());
            // Task.Run moves the parsing of the response off the calling thread.
            TradeHistoryReplyData replyData_historyTrend = await Task.Run(() => { return new TradeHistoryReplyData(rsp_v2_historyTrend); }) ;

            // Drops the reply if curSecurity changed while the request was in flight.
            if (!replyData_historyTrend.Code.Equals(curSecurity))
            {
                return;
            }
            // The cache is cleared before an empty reply returns, so no bars of the previous
            // security are kept.
            volumeCacheDic.Clear();
            if (replyData_historyTrend.data == null || replyData_historyTrend.data.Count <= 0)
            {
                return;
            }
            // Each trade at or above the threshold is shifted by the time-zone difference, moved
            // one minute later for China futures and options, and added to its minute key. Smaller
            // trades are ignored.
            foreach (var item in replyData_historyTrend.data)
            {
                double v = item.values[QuoteFields.latest_transaction_volume].ValueAsDouble();
                if (v >= _bigTransactionThresholdSetting.GetThresholdValue())
                {
                    ConvertTimeArg args = Sdk.Helpers.GetTimeConvertArg(curSecurity, _showExchangeTime, curSecurity);
                    // The hour shift is the difference of two terms. Each term is the negated
                    // offset in seconds divided by 3600, plus one hour when its daylight flag is
                    // set. With TimeZoneConvert and TimeZone both -28800 and no daylight, 8 − 8
                    // gives no shift.
                    DateTime date_time = item.date_time.AddHours(-args.TimeZoneConvert / 3600 + (args.IsDayLightConvert ? 1 : 0) - (-args.TimeZone / 3600 + (args.IsDayLight ? 1 : 0)));
                    if ((curSecurity.Market.IsChinaFutures() || curSecurity.Market.IsOption()))
                    {
                        date_time = date_time.AddMinutes(1);
                    }
                    // Removes the whole seconds, so trades in the same minute share a key:
                    // 10:31:45 becomes 10:31:00, or 10:32:00 after the one-minute shift above.
                    DateTime key_time = date_time.AddSeconds(-date_time.Second);
                    if (!double.IsNaN(v))
                    {
                        // Trades in one minute accumulate: 600 and 900 give 1500 for that key.
                        if (!volumeCacheDic.ContainsKey(key_time))
                        {
                            volumeCacheDic.Add(key_time, v);
                        }
                        else
                        {
                            volumeCacheDic[key_time] += v;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps a single job by stopping and removing earlier ones first. Pushes are not filtered
        /// here; on_pushed_done_ui applies the threshold.
        /// </summary>
        private void DoSubcribe()
        {
            pushJob?.Stop();
            pushJob.Clear();
            var job = NewProtocol.DataCenter.SubscribeTradeHistoryV2(curSecurity, get_pre_request_fields());
            if (job != null)
            {
                pushJob.Add(job);
                job.Pushed += Job_Pushed;
            }
        }

        /// <summary>
        /// Runs on the thread that delivers the push. Invoke blocks that thread until the UI thread
        /// has merged the data, so the cache and canvas are updated on the UI thread.
        /// </summary>
        private void Job_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            TradeHistoryReplyData replied_trends_v2 = new TradeHistoryReplyData(data_response as DataResponseV2);

            Application.Current.Dispatcher.Invoke(new Action<TradeHistoryReplyData>(on_pushed_done_ui), replied_trends_v2);
        }
        /// <summary>
        /// Applies the same time shift, minute key and threshold as DoRequest, then rebuilds the
        /// columns from the cache without a new request. Replies for another security are dropped,
        /// as are replies that arrive when the group has no main series.
        /// </summary>
        public void on_pushed_done_ui(TradeHistoryReplyData reply)
        {
            if (!reply.Code.Equals(curSecurity))
            {
                return;
            }
            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise == null) return;
                foreach (var item in reply.data)
                {
                    ConvertTimeArg args = Sdk.Helpers.GetTimeConvertArg(curSecurity, _showExchangeTime, curSecurity);
                    DateTime date_time = item.date_time.AddHours(-args.TimeZoneConvert / 3600 + (args.IsDayLightConvert ? 1 : 0) - (-args.TimeZone / 3600 + (args.IsDayLight ? 1 : 0)));
                    if ((curSecurity.Market.IsChinaFutures() || curSecurity.Market.IsOption()))
                    {
                        date_time = date_time.AddMinutes(1);
                    }
                    DateTime key_time = date_time.AddSeconds(-date_time.Second);
                    double v = item.values[QuoteFields.latest_transaction_volume].ValueAsDouble();
                    if (!double.IsNaN(v) && v >= _bigTransactionThresholdSetting.GetThresholdValue())
                    {
                        if (!volumeCacheDic.ContainsKey(key_time))
                        {
                            volumeCacheDic.Add(key_time, v);
                        }
                        else
                        {
                            volumeCacheDic[key_time] += v;
                        }
                    }
                }
                UpdateReplied(gather.main_serise, false);
            }
        }

        public override void update_pre_request_reply_from_main_series(bool is_lastest_update, bool is_need_re_cal)
        {
        }

        /// <summary>
        /// Returns at once when the main series still shows curSecurity with the same period. A
        /// period change alone only rebuilds from the cache. A security change, with or without a
        /// period change, reloads the session times and threshold for the new security and requests
        /// history.
        /// </summary>
        public override void update_request_reply_from_main_series(bool is_lastest_update,bool is_need_re_cal)
        {
            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise == null) return;
                //NOTE 判断主线是否还是当前的Security，或周期是否发生变化
                if (gather.main_serise.Security == curSecurity && ((gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend == is_mulity_trend) && ((((gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count) == mulity_count))) return;
                //NOTE 判断是否是大单成交量的周期切换
                bool need_request = true;
                if ((gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend != is_mulity_trend || (((gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count) != mulity_count)) {
                    is_mulity_trend = (gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                    mulity_count = (gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                    need_request = false;
                }
                if (gather.main_serise.Security != curSecurity)
                {
                    curSecurity = gather.main_serise.Security;
                    // An empty session string leaves tradetime as it was.
                    string tradeTime = Sdk.time_zone_market_info_service.instance.GetSession(curSecurity);
                    if (!string.IsNullOrEmpty(tradeTime))
                    {
                        ConvertTimeArg timeConvertArg = Sdk.Helpers.GetTimeConvertArg(curSecurity, _showExchangeTime, curSecurity);
                        TradeTimeSpanCollectionHelper.ChangeTradeTime(curSecurity.Market, tradeTime, timeConvertArg);
                        tradetime = curSecurity.Market.Info.TradeTime;
                    }
                    // The threshold is kept per security, so the user's saved value is loaded
                    // before the request that uses it.
                    _bigTransactionThresholdSetting.SetSecurity(curSecurity);
                    _bigTransactionThresholdSetting.LoadUserSelectedConfig();
                    need_request = true;
                }

                UpdateReplied(gather.main_serise, need_request);
            }
        }

        /// <summary>
        /// async void with a catch-all: any exception, including one from the awaited request, ends
        /// the update silently and leaves the canvas as far as it got.
        /// </summary>
        async void UpdateReplied(SecuritySeriesPack seriesPack, bool isRequest)
        {
            try
            {
                // Copies the main chart's auction-area flags so both panes share the same x
                // layout.
                parent_canvas.has_jihe = (seriesPack as TrendAndMaPack).parent_canvas.has_jihe;
                parent_canvas.has_kcb_jihe = (seriesPack as TrendAndMaPack).parent_canvas.has_kcb_jihe;

                // The main series' cached trend bars set the x positions, and each column is
                // aligned to one of them.
                TrendReplyData trend_replied = (seriesPack as TrendBasePack).group_trend_data_cache_dic;
                // With no usable trend data, the columns are emptied and the axes reset in one
                // edit block. The cache is then cleared and the security marked bad, so the next
                // update requests again.
                if (trend_replied == null || trend_replied.IsBad())
                {
                    volume_series_data.points.Clear();

                    parent_canvas.BeginEditMode();
                    try
                    {
                        volume_series.series_data = volume_series_data;
                        parent_canvas.axis_y.set_single_range(Double.NaN, Double.NaN);
                        parent_canvas.axis_x.set_scales((seriesPack as TrendBasePack).trend_asix_scales);
                    }
                    finally
                    {
                        parent_canvas.EndEditMode();
                    }

                    UpdateTitleData();
                    curSecurity = Security.BadSecurity;
                    volumeCacheDic.Clear();
                    return;
                }
                volume_series_data.points.Clear();
                volume_series.series_data = volume_series_data;
                parent_canvas.axis_y.set_single_range(Double.NaN, Double.NaN);
                parent_canvas.axis_x.set_scales((seriesPack as TrendBasePack).trend_asix_scales);
                //NOTE 每一次设置区间数量前和显示周期需要同步
                parent_canvas.axis_x.is_mulity_trend = (seriesPack as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                parent_canvas.axis_x.mulity_count = (seriesPack as TrendAndMaPack).parent_canvas.axis_x.mulity_count;

                // Session times are applied only to a single-day view: either not multi-day, or
                // multi-day with a count of 1.
                if (!(parent_canvas.axis_x.is_mulity_trend) || (parent_canvas.axis_x.is_mulity_trend && parent_canvas.axis_x.mulity_count == 1))
                {
                    if ((tradetime != null))
                    {
                        parent_canvas.axis_x.set_trading_session_collection(tradetime);
                    }
                }

                //NOTE 方法一，根据缓存请求大单成交量数据

                if (isRequest) await DoRequest();
                bigVolume_dic.Clear();
                // Builds one column per trend bar. A bar whose exact time has no cache entry gets
                // 0, so only cache keys that equal bar times show here.
                foreach (var data_item in trend_replied.data)
                {
                    double v = 0;
                    if (volumeCacheDic.ContainsKey(data_item.date_time))
                    {
                        v = volumeCacheDic[data_item.date_time];
                    }
                    double current_close = data_item.field_values[QuoteFields.latest].ValueAsDouble();
                    volume_series_data.points.Add(new column_point(0, v, data_item.date_time, current_close, ""));
                    bigVolume_item_data tmp = new bigVolume_item_data()
                    {
                        volume = v,
                        close = current_close
                    };
                    bigVolume_dic[data_item.date_time] = tmp;
                }

                //NOTE 缓存中早于第一根柱线时间的数据累加入第一根柱线
                double first_sum = volumeCacheDic.Where(dr => dr.Key < bigVolume_dic.First().Key).Select(dr => dr.Value).Sum();
                // Example: with bars from 09:30 to 15:00 and cache entries 09:25→300, 09:31→1200
                // and 15:01→400, bar 09:31 shows 1200, the first bar gets 300 here and the last
                // bar gets 400 below. With no trend bars, First() throws and the catch ends the
                // update.
                if (first_sum > 0)
                {
                    volume_series_data.points.First().end_value += first_sum;
                    bigVolume_dic.First().Value.volume += first_sum;
                }

                //NOTE 缓存中晚于最后一根柱线时间的数据累加入最后一根柱线
                double last_sum = volumeCacheDic.Where(dr => dr.Key > bigVolume_dic.Last().Key).Select(dr => dr.Value).Sum();
                if (last_sum > 0)
                {
                    volume_series_data.points.Last().end_value += last_sum;
                    bigVolume_dic.Last().Value.volume += last_sum;
                }

                // The range runs from 0 to the tallest column, or 0 to 0 when every column is 0.
                // auction_max is cleared, and the grid lines follow the x axis count.
                parent_canvas.axis_y.show_base_zero = false;
                double tmp_max = Math.Max(volume_series_data.get_max(), 0);
                // The axis scales by the market's shares-per-unit, but only when a real security
                // is loaded.
                if (!Security.IsNullOrBad(curSecurity)) parent_canvas.axis_y.unit_scale = curSecurity.Market.Info.ShareCountPerUnit;
                parent_canvas.axis_y.set_single_range(0, tmp_max);
                parent_canvas.axis_y.auction_max = Double.NaN;
                parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());

                parent_canvas.BeginEditMode();
                try
                {
                    volume_series.series_data = volume_series_data;
                }
                finally
                {
                    parent_canvas.EndEditMode();
                }

                // The title is refreshed before re-subscribing. A subscription follows only a
                // request, so rebuilds from the cache keep the existing job.
                UpdateTitleData();

                //NOTE 方法一，重新订阅数据，用于大单成交量
                if (isRequest)
                    DoSubcribe();
            }
            catch (Exception e)
            {

            }

        }

        /// <summary>
        /// Returns an even band count, one pair per 60 pixels, at least 1. A 200-pixel plot gives
        /// floor(200/60)=3, times 2 = 6 bands for both the axes and the grid.
        /// </summary>
        void cal_y_axis_count()
        {
            uint count = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (count < 1) count = 1;
            parent_canvas.axes.y_ratios = Misc.average_layout(count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(count);
        }
        
        /// <summary>
        /// Refreshes the group title bar from the x last passed to summary_from_position, and does
        /// nothing while the cross line is shown. If that position is not a bar, the last bar is
        /// used, so the title follows the newest bar as data arrives.
        /// </summary>
        public void UpdateTitleData()
        {
            try
            {
                ChartGroupWidget rt = Sdk.Helpers.get_nearest_parent_with_type<ChartGroupWidget>(this.parent_chart_navi);
                // Turns the stored x into a ratio of the plot width after removing the auction and
                // y-axis areas.
                double pre_ratio = (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
                if (rt.menu_is_show_cross_line)
                {
                    return;
                }
                if (bigVolume_dic.ContainsKey(parent_canvas.axis_x.ratio_to_value(pre_ratio)))
                {
                    DateTime current_time = parent_canvas.axis_x.ratio_to_value(pre_ratio);
                    int current_index = parent_canvas.axis_x.value_to_index(current_time);
                    // Compares with the previous bar. At index 0 the bar is compared with itself,
                    // which gives no colour change and no mark.
                    current_index = current_index - 1 >= 0 ? current_index - 1 : 0;
                    DateTime before_time = parent_canvas.axis_x.index_to_value(current_index);

                    rt.FillTitleBarContent(SummaryListDicToList(summary_from_position(current_time, before_time)), this.GetType());
                }
                else if (bigVolume_dic.Any())
                {
                    //NOTE 如未找到，则取最后一根柱线，满足自动跟踪最后一根柱线
                    List<DateTime> list_dateTime_tmp = bigVolume_dic.Keys.ToList();
                    DateTime current_time = list_dateTime_tmp[list_dateTime_tmp.Count - 1];
                    int current_index = parent_canvas.axis_x.value_to_index(current_time);
                    current_index = current_index - 1 >= 0 ? current_index - 1 : 0;
                    DateTime before_time = parent_canvas.axis_x.index_to_value(current_index);
                    rt.FillTitleBarContent(SummaryListDicToList(summary_from_position(current_time, before_time)), this.GetType());
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Joins each key and value text into one item and keeps its colour, but sets the mark to
        /// none.
        /// </summary>
        private List<summary_value> SummaryListDicToList(List<KeyValuePair<string, summary_value>> listDic)
        {
            List<summary_value> result = new List<summary_value>();
            foreach (var item in listDic)
            {
                result.Add(new summary_value(item.Key + item.Value.string_value, item.Value.foreground_resource_key, SeriesMark.none));
            }
            return result;
        }

        /// <summary>
        /// Stores mouse_x for UpdateTitleData, then falls back to the last bar when the time under
        /// the cursor is not a bar.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;
            // As in UpdateTitleData, the width of the auction area is also subtracted here before
            // the ratio is taken.
            double current_ratio = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            DateTime current_time = parent_canvas.axis_x.ratio_to_value(current_ratio);
            if (!bigVolume_dic.ContainsKey(current_time) && bigVolume_dic.Count != 0)
            {
                current_time = bigVolume_dic.Last().Key;
            }
            int current_index = parent_canvas.axis_x.value_to_index(current_time);
            // Index 0 and index 1 both give index 0 as the previous bar.
            current_index = current_index - 1 > 0 ? current_index - 1 : 0;
            DateTime before_time = parent_canvas.axis_x.index_to_value(current_index);
            return summary_from_position(current_time, before_time);
        }

        /// <summary>
        /// Both times must be bars, or an empty list is returned. The result is a grey label item
        /// followed by the value item.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            if (bigVolume_dic.ContainsKey(date_time) && bigVolume_dic.ContainsKey(before_date_time))
            {
                KeyValuePair<string, summary_value> volume_unit = new KeyValuePair<string, summary_value>("", make_volume_unit(date_time, before_date_time, this.bigVolume_dic));
                List<KeyValuePair<string, summary_value>> result = new List<KeyValuePair<string, summary_value>>()
                {
                    new KeyValuePair<string, summary_value>("大单成交量 ", new summary_value("", BrushKeys.Gray8, SeriesMark.none)),
                    volume_unit
                };
                return result;
            }

            return new List<KeyValuePair<string, summary_value>>();
        }

        private summary_value make_volume_unit(DateTime datetime, DateTime before_time, SortedDictionary<DateTime, bigVolume_item_data> bigVolume_dic)
        {
            var current_data = bigVolume_dic[datetime];
            var before_data = bigVolume_dic[before_time];
            // Defaults to 100 shares per unit when the market has no info.
            uint share_count_per_unit = 100;
            if (curSecurity.Market.Info != null)
            {
                share_count_per_unit = curSecurity.Market.Info.ShareCountPerUnit;
            }
            // Example: 2,500,000 shares at 100 per unit gives 25000. That is at least 1e4 and
            // below 1e8, so the text becomes 2.50 with the 万 suffix, prefixed by the label below.
            double v = current_data.volume / share_count_per_unit;
            summary_value result = new summary_value("", BrushKeys.DataUnchanged, SeriesMark.none);
            if (current_data == null) return result;
            if (double.IsNaN(v)) result.string_value = string.Empty;
            else if (v >= 1000000000000d) result.string_value = (v / 1000000000000d).ToString("F2") + "万亿";
            else if (1e8 <= v && v < 1e12) result.string_value = (v / 1e8).ToString("F2") + "亿";
            else if (v >= 10000d && v < 1e8) result.string_value = (v / 10000d).ToString("F2") + "万";
            else result.string_value = v.ToString("F2");
            if (!string.IsNullOrEmpty(result.string_value)) result.string_value = "总量：" + result.string_value;

            // The colour becomes rise or fall only when the closes differ by more than 0.00001.
            // Otherwise, or if either close is NaN, it stays DataUnchanged.
            if (!double.IsNaN(current_data.close) && !double.IsNaN(before_data.close))
            {
                if (((before_data.close - current_data.close) > 0.00001 || (before_data.close - current_data.close) < -0.00001))
                {
                    result.foreground_resource_key = current_data.close > before_data.close ? BrushKeys.DataRise : BrushKeys.DataFall;
                }
            }

            // The mark compares raw volumes: up when this bar exceeds the previous one, down when
            // lower, none when equal.
            double current_v = current_data.volume;
            double before_v = before_data.volume;
            SeriesMark mark_type = SeriesMark.none;
            if (current_v > before_v)
            {
                mark_type = SeriesMark.up_0;
            }
            else if (current_v < before_v)
            {
                mark_type = SeriesMark.down_0;
            }
            result.show_mark = mark_type;
            return result;
        }
    }
}
