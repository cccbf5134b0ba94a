/*
 * Loads candle data for this pack: a financial-period request for two extra quote fields, the main
 * candle load for the current security, and candles for each overlaid security. Each async method
 * awaits the data center, then checks that the reply still matches the current security or period
 * before it touches chart state, and passes the reply on to a handler such as OnLTGRequestReplied,
 * CacheCandleSeriesData or handle_request_over_lap_candle. The main load first makes sure
 * trading-session data exists, then sizes the request, then either fetches from the network or
 * takes the local day cache. Overlay requests use the first and last dates of MainCandleSeriesData
 * as their range, so they do nothing until the main series holds points.
 */
using Microsoft.SqlServer.Server;
using Microsoft.VisualBasic.CompilerServices;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Scripting.Utils;
using Weldalio.Sdk;
using Weldalio.Sdk.Common;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization;
namespace Weldalio.Widgets
{
    public sealed partial class CandlePack : CandleBasePack
    {
        /// <summary>
        /// Runs on the thread pool. When need_request is true it fetches financial-period candles
        /// for DQLTG2 and DQLTG3. It then posts start_all_request to the UI dispatcher at
        /// ApplicationIdle priority, so the call runs only after pending higher-priority UI work.
        /// </summary>
        private async Task RequstOverLapLTG(bool need_request, int request_count = 0)
        {
            await Task.Run(async delegate
            {
                if (need_request)
                {
                    var rspDayCandleV2 = await NewProtocol.DataCenter.RequestCandleV2(Security, Periods.candle_financial, request_count, "0", new List<QuoteField> { QuoteFields.DQLTG2, QuoteFields.DQLTG3 }, right_opt);
                    var candleSeep = await GetCandleRepley(rspDayCandleV2, Periods.candle_financial);
                    // The reply is parsed before this check, so a stale reply is parsed and then
                    // dropped; returning here also skips the dispatcher post below.
                    if (!this.IsRequestInfoIsCurSecurity(rspDayCandleV2)) //返回的数据验证是否是当前品种
                    {
                        return;
                    }
                    OnLTGRequestReplied(candleSeep); // 控制请求到的数据加载到图上
                }
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(async delegate
               {
                   if (parent_chart_navi.core_chart.find_stack_grid_nogrid() is candle_event me) // 全部请求执行完毕，开始请求事件和K线
                   {
                       me.start_all_request(_security, parent_chart_navi.ParentModule, this.MainCandleSeriesData, candle_period, right_opt, this.DictionaryTimeToL, group_main_series_cache_dic.Count);
                   }
               }));
            });
        }
        private async Task _requestKLineAndIndexLine4Edit1(bool ignore_cache = false, bool IsNeedKxydRequest = true, bool is_open_new_index = false, int count = 0, string endtime = "0", bool IsStartDataFeed = false, bool IsHandleFrontRequest = false, int offset = 0)
        {
            List<string> securityList = new List<string>();

            // Security is captured before the await, so a security switch during the session fetch
            // is caught at the check below and the load stops.
            Security security = Security;
            var session = time_zone_market_info_service.instance.GetSession(security);
            // Session data is fetched from the server only when none is stored for this security.
            if (string.IsNullOrEmpty(session))
            {
                DataResponseV2 rsp = await NewProtocol.DataCenter.RequestTodayTimeInfoV2(security);
                var json = rsp.AsString();
                time_zone_market_info_service.instance.SaveData(security, json);
            }
            if (!security.Equals(Security))
                return;
            session = time_zone_market_info_service.instance.GetSession(Security);
            // Trade-time spans are changed only when a session is available; otherwise the load
            // goes on without changing them.
            if (!string.IsNullOrEmpty(session))
            {
                var arg = Helpers.GetTimeConvertArg(_security, _showExchangeTime, _security);
                TradeTimeSpanCollectionHelper.ChangeTradeTime(Security.Market, session, arg);
            }

            candle_info info = candle_instance.get_instance().get_candle_info(this.m_group_manager_id);
            int request_count = 0;

            // Sizing order is an explicit count, then total count minus one, then visible count
            // plus additional_request_count; for example 120 visible plus 50 additional gives 170.
            if (count > 0)
            {
                request_count = count;
            }
            else if (info.m_total_count > 0)
            {
                request_count = info.m_total_count - 1;
            }
            else
            {
                var visible_count = this.visible_count(false);
                request_count = visible_count + this.additional_request_count;
            }

            // After this cap of 9999 a floor of 100 is applied, and the WuXianPu pack forces 852
            // over both bounds; for example a count of 30 becomes 100.
            if (request_count >= 10000)
                request_count = 9999;

            // The single & evaluates GetSpecialConfig even when IsStartDataFeed is false. If the
            // realtime reply has no entry for Security, the whole load returns before any candles
            // are requested.
            if (Helpers.GetSpecialConfig(Functions.RelativelyRealtimeRangeQuotation, false) & IsStartDataFeed)
            {
                List<QuoteField> latestPriceFields = new List<QuoteField>() { QuoteFields.latest, QuoteFields.upperlim, QuoteFields.lowerlim };
                var rspRealtimeV2 = await NewProtocol.DataCenter.RequestRealtimeV2(security, latestPriceFields);
                RealtimeReplyData data = new RealtimeReplyData(rspRealtimeV2, latestPriceFields);
                // The response is reset only after RealtimeReplyData has been built from it.
                rspRealtimeV2.Reset();
                if (data.data.Count == 0 || !data.data.ContainsKey(Security))
                    return;
                LatestPriceSeriesData = new latestPrice_series_data();
                LatestPriceSeriesData.points.Add(new latestPrice_point(data.data[Security][QuoteFields.latest].ValueAsDouble(), data.data[Security][QuoteFields.upperlim].ValueAsDouble(), data.data[Security][QuoteFields.lowerlim].ValueAsDouble()));
            }
            var realtimeV2Fields = new List<Field>() { QuoteFields.ZDMR, QuoteFields.ZDMC, QuoteFields.BDMR, QuoteFields.BDMC }; // 近实时行情字段
            _requestList = get_request_fields();
            // These near-realtime fields go to ExtraRemoveFileds only after _requestList has been
            // rebuilt by get_request_fields.
            ExtraRemoveFileds(realtimeV2Fields);
            if (request_count < 100)
                request_count = 100;
            if (cur_show_pack is CandleWuXianPuPack)
            {
               request_count = 852;
            }
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dicFromCache2 = null;
            // Only the day period reads the local cache; in_count keeps the sized count before it
            // may drop to 1, and later goes to AsyncStartEventBarRequest.
            if (candle_period == Periods.day)
            {
                dicFromCache2 = Weldalio.DataVisualization.LocalCadleCache.instance.candleQueue.GetCacheData(_security, request_count, endtime);
            }
            int in_count = request_count;
            // The network path runs when there is no cache or endtime is "0". With a cache and
            // endtime "0", only one candle is fetched if the cache already holds every requested
            // field.
            if (dicFromCache2 == null || endtime == "0") //线上网络数据
            {
                if (dicFromCache2 != null && endtime == "0")//加载一条
                {
                    if (IsHasAllDataReady(_requestList, dicFromCache2))
                        request_count = 1;
                }
                // The period is captured before the await, so the reply is parsed with the period
                // that was requested, and the reply is dropped below if candle_period has changed
                // in the meantime.
                var Cur_temp_period = candle_period;
                var rsp2_v2 = await NewProtocol.DataCenter.RequestCandleV2(_security, candle_period, (long)request_count, endtime, WeldalioHelper.ConverListFiled(RequestList), right_opt);
                if (!IsRequestInfoIsCurSecurity(rsp2_v2))  //返回的数据验证是否是当前品种
                {
                    Logger.Debug($"返回的k线数据不存在----{_security}");
                    return;
                }
                // When the data feed starts, the plot state is reset so drawing starts again from
                // the new data.
                if (IsStartDataFeed)
                {
                    candle_info inform_info = candle_instance.get_instance().get_candle_info(this.m_group_manager_id);
                    inform_info.m_is_data_to_left_end = false;
                    inform_info.m_plot_start_index = -1;
                    inform_info.m_total_count = 0;
                }
                if (IsNeedInfoMineBar)
                {
                    info_mine_request_strat(DateTime.Today);
                }

                var convertTimeArg = Helpers.GetTimeConvertArg(_security, _showExchangeTime, _security);
                var reply = await Task.Run<CandleReplyDataV2>(() => new CandleReplyDataV2(rsp2_v2, Cur_temp_period, convertTimeArg));
                if (reply.period != candle_period)
                {
                    return;
                }
                // On an empty reply the zoom flag is cleared. A one-candle top-up leaves the
                // cached chart as it is; any other empty load clears the kxyd series, the link
                // points and the drawing.
                if (reply.data == null || reply.data.Count <= 0)
                {
                    if (info.is_zooming_kline)
                    {
                        info.is_zooming_kline = false;
                    }
                    if (request_count == 1)
                        return;
                    KXYDSeries.series_data = new kxyd_series_data();
                    parent_chart_navi.core_chart.canvas.mask.link_canvas.HidePoints();
                    clear_draw();
                    return;
                }
                // Getting no more rows than requested means no older data exists; for example
                // asking for 500 and getting 320 marks the left end. The local cache records this
                // only for the day period when m_is_candle_reply is false.
                if (reply.data.Count <= request_count)
                {
                    if (!info.m_is_candle_reply)
                    {
                        info.m_is_data_to_left_end = true;
                        if (candle_period == Periods.day)
                        {
                            Weldalio.DataVisualization.LocalCadleCache.instance.candleQueue.SetIsToLeftEnd(_security, true);
                        }
                    }
                    else
                    {
                        info.m_is_data_to_left_end = true;
                    }
                }
                // Front requests go to HandleFrontRequestReplied with the offset and also skip
                // on_replied below.
                if (IsHandleFrontRequest)
                {
                    HandleFrontRequestReplied(reply, offset);
                }
                else
                {
                    // A result of -1 from CacheCandleSeriesData stops the load after clearing the
                    // zoom flag.
                    if (CacheCandleSeriesData(reply, _security) == -1)
                    {
                        if (info.is_zooming_kline)
                        {
                            info.is_zooming_kline = false;
                        }
                        return;
                    }
                }
            }
            else
            {
                // On the cache path the cached dictionary becomes the series cache directly, and
                // the left-end state is read back from the cache.
                this.group_main_series_cache_dic = dicFromCache2;
                info.m_is_data_to_left_end = Weldalio.DataVisualization.LocalCadleCache.instance.candleQueue.IsToLeftEnd(_security);
            }
            var sec = _security;
            ChartGroupWidget chartGroupWidget = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);
            if (!IsHandleFrontRequest)
                this.on_replied(sec);

            // The kxyd request runs only for the day period and only when both flags are set.
            if (IsNeedKxydRequest && IsShowKXYD && candle_period == Periods.day)
            {
                kxyd_request();
            }
            if (info.is_zooming_kline)
            {
                info.is_zooming_kline = false;
            }
            // A pending zoom runs app_zoom_drawline_command once against the main window; the flag
            // is cleared first.
            if (info.is_need_zoom_kline)
            {
                info.is_need_zoom_kline = false;
                (ConsoleCommands.app_zoom_drawline_command).command.Execute(null, Application.Current.MainWindow);
            }
            if (chartGroupWidget.is_quotation_chart_group && !is_open_new_index)
            {
                AsyncStartEventBarRequest(in_count, true);
            }
        }
        /// <summary>
        /// async void, so callers cannot await it or see its exceptions. Each call bumps
        /// request_overlap_index, which wraps to 0 after 10000; each overlay compares that value
        /// after its awaits.
        /// </summary>
        private async void request_over_lap_candle(bool is_Add = false, bool is_push = false, bool is_reload = false)
        {
            this.request_overlap_index = this.request_overlap_index + 1;
            if (this.request_overlap_index > 10000)
            {
                this.request_overlap_index = 0;
            }
            bool is_data_changed = false;//判断数据是否改变
            // is_data_changed becomes true if any overlay series existed; in push mode the series
            // stay on the canvas.
            foreach (candle_series overlapcandle in this.list_over_lap_candle)
            {
                if (!is_push)
                {
                    this.parent_canvas.remove_series(overlapcandle);
                }
                is_data_changed = true;
            }
            // Outside push mode, overlays and their title entries are cleared and list_over_lap is
            // reloaded.
            if (!is_push)
            {
                this.list_over_lap_candle.Clear();
                ChartGroupWidget chartGroupWidget = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);
                if (chartGroupWidget != null)
                    chartGroupWidget.title_dock_over_lap.Children.Clear();
                load_current_security_over_lap();
            }
            if (this.list_over_lap.Count == 0)
            {
                // When a reload removed overlays and none remain, both y axes go back to the
                // market default type and the main series is redrawn.
                if (is_reload && is_data_changed)
                {
                    this.parent_canvas.axis_y.show_type = _security.Market.Info.DefaultAxisYType;
                    this.parent_canvas.axis_ya.show_type = _security.Market.Info.DefaultAxisYType;
                    this.is_first_load_cur_pack = false;
                    update_series_data(false, _security);
                }
                return;
            }
            var get_info = this.list_over_lap.ToList();
            var candle_models = this.MainCandleSeriesData.points;
            var obj = candle_models.Select(kv => kv.date_time).ToList();
            // No main points means there is no date range, so no overlay is requested.
            if (obj.Count < 1)
            {
                return;
            }
            foreach (var over_lap_ in get_info)
            {
                DateTime _date_start = obj.First(), _date_end = obj.Last();
                var _start = _date_start.ToString("yyyyMMdd");
                try
                {
                    var _end = _date_end.ToString("yyyyMMdd");
                    // The start date as an eight-digit yyyyMMdd number is passed negated as the
                    // count, with the end date as the end time.
                    var _start_long = Convert.ToInt64(_start);
                    if (Security.IsNullOrBad(over_lap_._se)) continue;
                    var listfiled = new List<QuoteField> { QuoteFields.high, QuoteFields.low, QuoteFields.open, QuoteFields.close };
                    var overlappingMultipleDuration = request_overlap_index;
                    var rspdayCandleV2 = await NewProtocol.DataCenter.RequestCandleV2(over_lap_._se, candle_period, (long)-_start_long, _end, WeldalioHelper.ConverListFiled(RequestList), right_opt);
                    var convertTimeArg = Helpers.GetTimeConvertArg(over_lap_._se, _showExchangeTime, _security);
                    var result = await Task.Run<CandleReplyDataV2>(() => new CandleReplyDataV2(rspdayCandleV2, candle_period, convertTimeArg));

                    // is_valid is true exactly when another call changed request_overlap_index
                    // while this overlay was being fetched and parsed.
                    var is_valid = false;
                    if (request_overlap_index != overlappingMultipleDuration)
                    {
                        is_valid = true;
                    }
                    handle_request_over_lap_candle(result, over_lap_, is_Add, is_push, obj, is_valid);
                }
                catch
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// Numbered from 1, so default(DrawStep), which is 0, matches none of the named steps.
        /// </summary>
        private enum DrawStep
        {
            KLine = 1,
            Index = 2,
            OverLap = 3,
        }
    }
}
