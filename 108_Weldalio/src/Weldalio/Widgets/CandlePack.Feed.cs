/*
 * Feeds the candle chart pack. It requests candle history, subscribes to realtime pushes for the
 * current security, and rebuilds the drawn series from the time-keyed cache
 * group_main_series_cache_dic. StartDataFeed resets state when needed and then runs
 * StartRequestAndPushAsync, which requests candles, subscribes to pushes and reloads saved close
 * prices from disk. A push for the security reaches on_pushed, which on the UI thread asks for the
 * latest candle unless the chart is zooming. The main-line, info-mine and kxyd builders all read
 * the shared candle_info for m_group_manager_id and walk the cache keys by index from
 * m_plot_start_index. StopDataFeed stops pushes, saves close prices to a file per security, period
 * and right option, and then empties the cache.
 */
using Weldalio.DataModel.Business;
using System;
using System.Linq;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.UI.Controls;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using WeldalioData = Weldalio.DataVisualization.Interface;
using System.Windows;
using System.Threading.Tasks;
using Weldalio.DataVisualization.Interface;
using System.Text.Json;
using System.IO;
using System.Collections.Concurrent;

using static Weldalio.Table.PushJobsExtension;

namespace Weldalio.Widgets
{
    public sealed partial class CandlePack : CandleBasePack
    {
        /// <summary>
        /// Builds a close-price polyline for the visible candles, but only for an OTC fund on the
        /// day period.
        /// </summary>
        void SetMainLineSeriesData(Security CurPacksSecurity)
        {
            // p_main_line stays null outside the fund/day branch, and that null is still written
            // to MainLineSeries below, which clears a line left from an earlier security or
            // period.
            polyline_series_data p_main_line = null;
            if (CurPacksSecurity.IsOtcFund() && candle_period == Periods.day)
            {
                UseMainLineSeries();
                candle_info pinfo = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                // m_plot_start_index is -1 after ClearDataCache, so no line is built until a plot
                // position has been set.
                if (pinfo.m_plot_start_index >= 0)
                {
                    p_main_line = new polyline_series_data();

                    var period_data = group_main_series_cache_dic;
                    // The keys are copied to a list so that a plot index can reach a candle: index
                    // i is the i-th key in the cache's enumeration order.
                    List<DateTime> real_time_list = (from k in period_data.Keys select k).ToList<DateTime>();

                    int visible_count = this.visible_count(true);
                    for (int i = pinfo.m_plot_start_index; i < pinfo.m_plot_start_index + visible_count; i++)
                    {
                        // Stops at the end of the data. With a start of 10, 50 visible bars and 40
                        // keys, points come from indices 10 to 39 only.
                        if (i > real_time_list.Count - 1)
                        {
                            break;
                        }
                        DateTime t = real_time_list[i];
                        if (this.group_main_series_cache_dic.ContainsKey(t))
                        {
                            double close = period_data[t][QuoteFields.close].ValueAsDouble();
                            p_main_line.points.Add(new polyline_point(close, t));
                            // The spacing comes from candle_info so that the line's x positions
                            // match the candle bars.
                            p_main_line.stick_interval = pinfo.interval_width;
                            p_main_line.stick_width = pinfo.point_width;
                        }
                    }
                }
            }
            if (MainLineSeries != null)
            {
                MainLineSeries.series_data = p_main_line;
                // The percent base depends on the candle points, so it is set again whenever the
                // line data changes.
                this.SetMainLineBasePercent();
            }
        }
        /// <summary>
        /// Uses the open of the first candle point as the base value for the main line's percentage
        /// scale. Nothing changes while there are no candle points.
        /// </summary>
        public void SetMainLineBasePercent()
        {
            if (MainLineSeries != null && MainCandleSeriesData.points.Count != 0)
            {
                MainLineSeries.base_value_for_y_percent = MainCandleSeriesData.points[0].open;
            }
        }

        /// <summary>
        /// Main refresh. It sets up the candle series and reloads the shown pack's parameters after
        /// a period change. It applies a locked zoom, turns the cache into series data through
        /// GetSeriesData, updates the title and float window, and starts the drawing refresh.
        /// is_lastest_update separates a latest-bar update from a full reload.
        /// </summary>
        public override void update_series_data(bool is_lastest_update, Security CurPacksSecurity)
        {
            SetMainCandleSeriesNeedCandle(CurPacksSecurity);
            if (this.cur_show_pack != null)
            {
                // The pack's parameters are reloaded only when the period key differs from the one
                // last drawn. Recording the period afterwards makes this run once per change.
                if (last_sel_period.Key != this.candle_period.Key)
                {
                    this.cur_show_pack.load_param(true);
                    this.last_sel_period = this.candle_period;
                }
            }

            // Without a cache there is nothing to draw, and the canvas is left untouched.
            if (this.group_main_series_cache_dic == null)
            {
                return;
            }

            // A full reload takes the overlapping candle series off the canvas. The Contains check
            // skips series that are not on it.
            if (is_lastest_update == false)
            {
                foreach (var item in this.list_over_lap_candle)
                {
                    if (this.parent_canvas.serieses.Contains(item))
                    {
                        this.parent_canvas.remove_series(item);
                    }
                }
            }

            candle_info pinfo = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            // In the quotation page, while the zoom lock is on and its key is not raised, the
            // locked point width, interval and config_index replace this chart's own. The same
            // override is repeated in the info-mine and kxyd builders so all three share one bar
            // size.
            if (this.IsInQuotationPage && !candle_instance.get_instance().lock_candle_zoom_info.is_key_raised && candle_instance.get_instance().lock_candle_zoom_info.is_lock())
            {
                pinfo.point_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width;
                pinfo.interval_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width;
                this.config_index = candle_instance.get_instance().lock_candle_zoom_info.config_index;
            }
            if (group_main_series_cache_dic.Any())
            {
                List<DateTime> real_time_list = (from k in group_main_series_cache_dic.Keys select k).ToList<DateTime>();
                listDateTime = real_time_list;
                bool isNoDataInCommonSecurity = false;
                // begin_time starts at 1/1/0001 and is passed by ref. GetSeriesData fills it and
                // returns the second time, and both are then used for the title and the drawing
                // refresh.
                DateTime begin_time = new DateTime(1, 1, 1);
                DateTime time = GetSeriesData(real_time_list, ref isNoDataInCommonSecurity, is_lastest_update, ref begin_time, CurPacksSecurity);
                // When GetSeriesData reports no data for the security, the method returns here.
                // The title, float window, drawing and SetJetonData are all skipped.
                if (isNoDataInCommonSecurity)
                {
                    return;
                }
                // The nearest ChartGroupWidget above parent_chart_navi supplies the chart style,
                // the float window and the position request.
                ChartGroupWidget cgw = Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi);
                if (IsInQuotationPage || cgw.chart_style_type == ChartGroupType.market_deep)
                {
                    UpdateTitleData(begin_time, time);
                }
                // A latest-bar update only refreshes the float window. The position request runs
                // once, on the first full refresh for the pack's own security, and is re-armed by
                // StartDataFeed.
                if (is_lastest_update == true)
                {
                    if (cgw == null)
                    {
                        return;
                    }
                    cgw.to_update_float_window();
                }
                else if (is_first_refresh_position && CurPacksSecurity.Equals(this._security))// 还有一种情况，是新周期旧数据加载时的重复刷新不考虑(容易把之前请求的清理掉)
                {
                    is_first_refresh_position = false;
                    cgw.RequestPositionAndResting();
                }

                // The drawing refresh is started without being awaited, so this method goes on to
                // SetJetonData before it completes.
                _ = this.ReFreshDrawingAsync(cgw, pinfo, is_lastest_update, CurPacksSecurity, begin_time, time);
            }
            else
            {
                // An empty cache clears whatever is drawn.
                clear_draw();
            }
            this.SetJetonData();
        }

        /// <summary>
        /// Returns at once when there is no widget. Otherwise it runs UpdateChoumaControl first, so
        /// a pending LocationCross callback fires before the drawn lines are reloaded.
        /// </summary>
        private async Task ReFreshDrawingAsync(ChartGroupWidget p_chart_Widget, candle_info info, bool is_lastest_update, Security CurPacksSecurity, DateTime last_time_before, DateTime time)
        {
            if (p_chart_Widget == null)
            {
                return;
            }
            await this.UpdateChoumaControl();
            // After a full load the draw-line widget reloads the drawn lines of this security and
            // period onto the new bars (the reload command); a latest-bar update leaves them in place.
            if (!is_lastest_update)
            {
                // Invoke runs the reload command on the canvas's dispatcher thread and waits for
                // it, with the main window as the command target.
                parent_canvas.Dispatcher.Invoke(() => ConsoleCommands.app_reload_drawline_command.command.Execute(null, Application.Current.MainWindow));
            }
        }
        /// <summary>
        /// Records the bar time that CalculateDrawLineOffSet measures from. ClearDataCache resets
        /// it to default.
        /// </summary>
        public void SetFirstDrawLineTime(DateTime time)
        {
            FirstDrawLineTime = time;
        }
        /// <summary>
        /// Returns the pixel distance from the FirstDrawLineTime bar to the last time on the x
        /// axis, or 0 on any exception.
        /// </summary>
        public double CalculateDrawLineOffSet()
        {
            try
            {
                var times = parent_canvas.axis_x.get_list_times();
                int index = times.IndexOf(FirstDrawLineTime);
                // Example: with 100 axis times and FirstDrawLineTime at index 90, offsetIndex is
                // 9, and widths of 6 and 2 give 9 × 8 = 72. If the time is not found, IndexOf
                // returns -1 and offsetIndex becomes the full count. If it is the last time, the
                // result is 0.
                int offsetIndex = times.Count - 1 - index;
                if (offsetIndex <= 0)
                {
                    return 0;
                }
                candle_info info = candle_instance.get_instance().get_candle_info(this.m_group_manager_id);
                return offsetIndex * (info.point_width + info.interval_width);
            }
            catch (Exception ex)
            {
            }
            return 0;
        }
        /// <summary>
        /// Invokes LocationCross once and then clears it, so a later refresh does not run it again.
        /// The method contains no await, so it completes synchronously.
        /// </summary>
        private async Task UpdateChoumaControl()
        {
            if (this.LocationCross != null)
            {
                this.LocationCross();
                this.LocationCross = null;
            }
        }
        /// <summary>
        /// Shifts the plot start by offset bars. A negative offset while the start is below 65 is
        /// handed to move_offset instead. Otherwise the start is clamped at 0, for example a start
        /// of 70 with offset -100 gives 0, and a start of 70 with offset 5 gives 75. A full refresh
        /// for the pack's own security then follows.
        /// </summary>
        public void drag_candle(int offset)
        {
            candle_info pinfo = candle_instance.get_instance().get_candle_info(this.m_group_manager_id);

            if (offset < 0)
            {
                if (pinfo.m_plot_start_index < 65)
                {
                    this.move_offset(offset, true);
                    return;
                }
            }

            pinfo.m_plot_start_index = pinfo.m_plot_start_index + offset >= 0 ? pinfo.m_plot_start_index + offset : 0;
            // show_blank is set before the refresh that redraws the shifted window. ClearDataCache
            // sets it back to false.
            candle_instance.get_instance().show_blank = true;
            this.update_series_data(false, this._security);
            if (this != null && IsInQuotationPage)
            {
                // In the quotation page the event-bar request is started with a count of 0 and
                // need_request false.
                AsyncStartEventBarRequest(0, false);
            }
        }
        /// <summary>
        /// The reply is cast to DataResponseV2, and only a change set that contains this pack's
        /// security triggers a refresh. Invoke blocks the calling thread until on_pushed_done_ui
        /// finishes on the UI thread.
        /// </summary>
        public void on_pushed(DataPushJob push_job, DataResponse replied)
        {
            if ((replied as DataResponseV2).AsPushChanged().ContainsKey(_security))
            {
                Application.Current.Dispatcher.Invoke(on_pushed_done_ui);
            }
        }
        public void on_pushed_done_ui()
        {
            // While the kline is zooming, pushes are ignored and no latest candle is requested.
            if (candle_instance.get_instance().get_candle_info(this.m_group_manager_id).is_zooming_kline)
            {
                return;
            }
            requst_latest_candle_data();
        }
        /// <summary>
        /// Resets the mouse-down flag on InfoMineSeries, then requests the info-mine history for
        /// the security. A bad response is dropped; a good one is wrapped and passed to
        /// on_info_mine_replied.
        /// </summary>
        async void info_mine_request_strat(DateTime endtime)
        {
            InfoMineSeries.is_mouse_left_button_down = false;

            DataResponseV2 response = await DataCenterExtension.RequestRealtimeInfoMinesHistoryV2(NewProtocol.DataCenter, this._security);
            if (response.IsBad) { return; }

            InfoMineReplyData replied = new InfoMineReplyData(response);
            this.on_info_mine_replied(replied);
        }

        /// <summary>
        /// Empties every per-security cache and resets the group's candle_info to its defaults. The
        /// cache clearing sits in its own try, so an exception there still lets the reset below
        /// run.
        /// </summary>
        public override void ClearDataCache()
        {
            try
            {
                group_main_series_cache_dic?.Clear();
                dic_time_to_close_price?.Clear();
                DictionaryTimeToDQLTG?.Clear();
                DictionaryTimeToL?.Clear();
                cur_show_pack?.ClearDataCache();
                info_mine_cache_dic?.Clear();
                listDateTime?.Clear();
                if (kxyd_cache != null)
                {
                    kxyd_cache.Clear();
                    // The kxyd series gets empty data so that markers from the old security
                    // disappear along with the cache.
                    KXYDSeries.series_data = new kxyd_series_data();
                }
            }
            catch (Exception E)
            { }

            candle_info pinfo = candle_instance.get_instance().get_candle_info(this.m_group_manager_id);
            pinfo.m_is_data_to_left_end = false;
            pinfo.is_zooming_kline = false;
            // A plot start of -1 means no position yet; the series builders draw nothing until it
            // is set again.
            pinfo.m_plot_start_index = -1;
            pinfo.m_total_count = 0;
            // config_index 6 selects the default entries in Misc.point_widths and
            // Misc.point_intervals. The axis and grid lines are given the same spacing so bars and
            // grid stay aligned.
            this.config_index = 6;
            pinfo.point_width = Misc.point_widths[this.config_index];
            pinfo.interval_width = Misc.point_intervals[this.config_index];
            pinfo.m_zoom_in_out_sel_date = new DateTime(1, 1, 1);
            pinfo.m_plot_start_index = -1;
            this.parent_canvas.axis_x.stick_width = pinfo.point_width;
            this.parent_canvas.axis_x.stick_interval = pinfo.interval_width;
            this.parent_canvas.grid_lines.stick_interval = pinfo.interval_width;
            this.parent_canvas.grid_lines.stick_width = pinfo.point_width;
            candle_instance.get_instance().show_blank = false;

            FirstDrawLineTime = default;

            this.parent_canvas.axis_x.clear();
            // Only the main series of a group clears the other CandleBasePack members that
            // ChartGroupManager lists for the same group id.
            if (this._is_main_serise_in_group)
            {
                GroupGather gather = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(this.m_group_manager_id, out gather))
                {
                    foreach (var pack in gather.all_other_serise)
                    {
                        if (pack is CandleBasePack)
                        {
                            (pack as CandleBasePack).ClearDataCache();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns without requesting anything while the plot area has no width or the security is
        /// null or bad.
        /// </summary>
        public override void StartDataFeed()
        {
            if (this.parent_canvas.plot_area.Width <= 0 || this._security.IsNullOrBad())
            {
                return;
            }
            try
            {
                // If last_security holds a security, because StopDataFeed saw a window-state
                // change, the ClearDataCache reset is skipped this one time. last_security is then
                // set to BadSecurity so the next start clears again.
                if ((this.last_security.IsNullOrBad() && !this._security.IsNullOrBad()))
                {
                    ClearDataCache();
                }
                else
                {
                    this.last_security = Security.BadSecurity;
                }
                // These flags re-arm the first-load handling and the one-time position request in
                // update_series_data.
                is_first_load_cur_pack = true;
                is_first_refresh_position = true;
            }
            catch (Exception E)
            {
                Logger.Debug(E.Message);
            }
            this.parent_canvas.axis_x.clear();
            Logger.Debug("StartDataFeed：请求K线" + this.Security.ToString());
            // Stores the current time as this group's latest request time.
            candle_instance.get_instance().dic_groupid_to_pre_request_tick_count[this.m_group_manager_id] = DateTime.Now;
            // The request chain runs without being awaited, so StartDataFeed returns before any
            // candles arrive.
            _ = StartRequestAndPushAsync();
        }

        /// <summary>
        /// The steps run in order. The candle request (which stops the old feed and saves close
        /// prices) comes first, then the push subscription, then the load of
        /// dic_time_to_close_price from the file that stop just wrote.
        /// </summary>
        private async Task StartRequestAndPushAsync()
        {
            await DoCandleRequest(true);
            DoCandlePush();
            LoadClosePriceDicFromFile();
        }

        /// <summary>
        /// Stops and drops the old push jobs before subscribing, so this method leaves at most one
        /// job in push_jobs.
        /// </summary>
        private void DoCandlePush()
        {
            this.push_jobs?.Stop();
            push_jobs.Clear();
            if (_security.IsNullOrBad())
            {
                return;
            }

            if (parent_chart_Widget.IsVisible)//非当前窗口不需要订阅
            {
                // Only full_code and latest are subscribed. A push only acts as a trigger for
                // on_pushed to request the latest candle.
                var push_job = NewProtocol.DataCenter.SubscribeRealtimeV2(_security, new List<QuoteField>() { QuoteFields.full_code, QuoteFields.latest });
                if (push_job != null)
                {
                    push_jobs.Add(push_job);
                    push_job.Pushed += on_pushed;
                }
            }
        }

        //判断响应是否为当前合约
        bool IsRequestInfoIsCurSecurity(IEnumerable<DataResponseV2> responses)
        {
            bool result = false;
            foreach (DataResponseV2 response in responses)
            {
                Security rspSec = response.requestSecurity;
                if (rspSec == _security)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Checks a single cache entry: the second one when there is more than one, otherwise the
        /// only one. It returns true when that entry holds every requested field. A null cache
        /// gives false, and an empty one gives true because the loop never runs.
        /// </summary>
        bool IsHasAllDataReady(List<Field> _requestList, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> cache_data)
        {
            if (cache_data == null)
            {
                return false;
            }

            int cur_session_idx = 0;

            foreach (KeyValuePair<DateTime, Dictionary<Field, FieldValue>> iter in cache_data)
            {
                // Example: with three entries, the first is skipped, the second is checked, and
                // the break ends the loop.
                if (cache_data.Count > 1 && cur_session_idx == 0)
                {
                    cur_session_idx++;
                    continue;
                }
                Dictionary<Field, FieldValue> dic_series_data = iter.Value;
                foreach (Field f in _requestList)
                {
                    if (!dic_series_data.ContainsKey(f))
                    {
                        return false;
                    }
                }

                break;
            }
            return true;
        }

        // With no argument (a reload after the pushes were stopped) the feed restarts once the reply is in.
        public async Task DoCandleRequest(bool IsStartDataFeed = true)
        {
            await this.DoCandleRequest("0", 0, IsStartDataFeed);
        }
        /// <summary>
        /// Same as the short overload, but it forwards the kxyd, front-request and new-index flags,
        /// again with endtime "0", count 0 and offset 0.
        /// </summary>
        public async Task DoCandleRequest(bool IsStartDataFeed, bool IsNeedKxydRequest = true, bool IsHandleFrontRequest = false, bool is_open_new_index = false)
        {
            await this.DoCandleRequest("0", 0, IsStartDataFeed, 0, IsNeedKxydRequest, IsHandleFrontRequest, is_open_new_index);
        }
        public async Task DoCandleRequest(string endtime, int count, bool IsStartDataFeed, int offset = 0, bool IsNeedKxydRequest = true, bool IsHandleFrontRequest = false, bool is_open_new_index = false)
        {
            // A fresh start stops the old pushes and clears the cache before the new candles come in.
            if (IsStartDataFeed)
            {
                this.StopDataFeed();
            }
            // All arguments are passed through to _requestKLineAndIndexLine4Edit1, with false as
            // its first argument.
            await this._requestKLineAndIndexLine4Edit1(false, IsNeedKxydRequest, is_open_new_index, count, endtime, IsStartDataFeed, IsHandleFrontRequest, offset);
        }

        /// <summary>
        /// Starts RequstOverLapLTG on a separate task that nobody awaits. StartNew with an async
        /// lambda returns a task that wraps the inner one, and exceptions from the request are
        /// caught and discarded.
        /// </summary>
        public void AsyncStartEventBarRequest(int request_count, bool need_request)
        {
            Task.Factory.StartNew(async () =>
            {
                try
                {
                    await this.RequstOverLapLTG(need_request, request_count);
                }
                catch (Exception)
                {
                }
            });
        }
        /// <summary>
        /// Builds the CandleReplyDataV2 on the thread pool. A time conversion argument is computed
        /// only for minute periods and is null for all others.
        /// </summary>
        private async Task<CandleReplyDataV2> GetCandleRepley(IEnumerable<DataResponseV2> data_response_v2, Period pe)
        {
            return await Task.Run(() =>
            {
                ConvertTimeArg arg = null;
                if (pe.IsMinute)
                {
                    arg = Helpers.GetTimeConvertArg(this._security, this._showExchangeTime, this._security);
                }
                return new CandleReplyDataV2(data_response_v2, pe, arg);
            });
        }

        /// <summary>
        /// Stops and drops the pushes, tracks the window state, saves close prices while the cache
        /// still holds candles, and then empties the cache.
        /// </summary>
        public override void StopDataFeed()
        {
            this.push_jobs?.Stop();
            push_jobs.Clear();
            var _curWindowState = Application.Current.MainWindow.WindowState;
            // A change of main window state copies the current security into last_security, which
            // makes the next StartDataFeed keep its state once. The state is recorded only while
            // the security is valid.
            if (_curWindowState != last_window_state)
            {
                last_security = this._security;
            }
            if (!this._security.IsNullOrBad())
            {
                last_window_state = _curWindowState;
            }

            if (group_main_series_cache_dic != null && group_main_series_cache_dic.Count > 0)
            {
                // Saving must come before the Clear below. SaveClosePriceToFile copies the close
                // prices synchronously, so emptying the cache afterwards does not affect the file
                // write.
                SaveClosePriceToFile();
            }

            if (this.last_security.IsNullOrBad() && !this._security.IsNullOrBad())
            {
                ClearDataCache();
            }

            if (group_main_series_cache_dic != null)
            {
                group_main_series_cache_dic.Clear();
                dic_time_to_close_price?.Clear();
            }
        }
        /// <summary>
        /// Reads the file that SaveClosePriceToFile writes, under the application base directory,
        /// named after the security, the period's real id and the right option's status. The JSON
        /// replaces dic_time_to_close_price. A missing file leaves the dictionary unchanged, and
        /// read or parse errors are swallowed.
        /// </summary>
        void LoadClosePriceDicFromFile()
        {
            try
            {
                string file_path = "users\\public\\Candle\\" + this.Security.ToString() + "\\" + candle_period.GetRealId().ToString() + "_" + ((int)right_opt.Status).ToString() + ".dat";

                string file_full_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file_path);
                if (File.Exists(file_full_path))
                {
                    FileStream fs = new FileStream(file_full_path, FileMode.Open, FileAccess.Read);
                    StreamReader m_streamReader = new StreamReader(fs);
                    string jsonStr = m_streamReader.ReadToEnd();
                    m_streamReader.Close();
                    fs.Close();
                    this.dic_time_to_close_price = JsonSerializer.Deserialize<SortedDictionary<DateTime, double>>(jsonStr);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Copies the close of every cached time into a new sorted dictionary on the calling
        /// thread, skipping times without a close. The file is then written on the thread pool.
        /// FileMode.Create overwrites an earlier file, and write errors are swallowed.
        /// </summary>
        void SaveClosePriceToFile()
        {
            try
            {
                SortedDictionary<DateTime, double> temp_dic_time_to_close_price = new SortedDictionary<DateTime, double>();
                foreach (var kvp in group_main_series_cache_dic)
                {
                    DateTime time = kvp.Key;
                    if (kvp.Value.TryGetValue(QuoteFields.close, out var fieldValue))
                    {
                        temp_dic_time_to_close_price[time] = fieldValue.ValueAsDouble();
                    }
                }

                string file_path = "users\\public\\Candle\\" + this.Security.ToString();
                string file_full_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file_path);
                if (!Directory.Exists(file_full_path))
                {
                    Directory.CreateDirectory(file_full_path);
                }
                // The directory is created before the file name is appended, so the path matches
                // the one LoadClosePriceDicFromFile builds.
                file_full_path = file_full_path + "\\" + candle_period.GetRealId().ToString() + "_" + ((int)right_opt.Status).ToString() + ".dat";
                Task.Run(() =>
                {
                    try
                    {
                        FileStream fs = new FileStream(file_full_path, FileMode.Create, FileAccess.Write);
                        StreamWriter m_streamWriter = new StreamWriter(fs);
                        m_streamWriter.WriteLine(JsonSerializer.Serialize(temp_dic_time_to_close_price));
                        m_streamWriter.Close();
                        fs.Close();
                    }
                    catch (Exception)
                    {
                    }
                });

            }
            catch (Exception)
            {
            }
        }

        //明细
        public void on_info_mine_replied(InfoMineReplyData reply_data)
        {
            // Keys are dates with the time of day dropped, so each day keeps one url and a later
            // item for the same day overwrites an earlier one.
            if (reply_data == null || reply_data.data == null)
            {
                return;
            }

            foreach (var item in reply_data.data)
            {
                DateTime key = new DateTime(item.time.Year, item.time.Month, item.time.Day, 0, 0, 0);
                this.info_mine_cache_dic[key] = item.url;
            }
            if (this.group_main_series_cache_dic != null && this.group_main_series_cache_dic.Any())
            {
                if (this.info_mine_cache_dic.Count > 0)
                {
                    discrete_series_data InfoMineSeriesData = new discrete_series_data();
                    List<DateTime> real_time_list = (from k in group_main_series_cache_dic.Keys select k).ToList<DateTime>();
                    candle_info pinfo = candle_instance.get_instance().get_candle_info(m_group_manager_id);

                    if (this.IsInQuotationPage && !candle_instance.get_instance().lock_candle_zoom_info.is_key_raised && candle_instance.get_instance().lock_candle_zoom_info.is_lock())
                    {
                        pinfo.point_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width;
                        pinfo.interval_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width;
                        this.config_index = candle_instance.get_instance().lock_candle_zoom_info.config_index;
                    }
                    InfoMineSeriesData.stick_interval = pinfo.interval_width;
                    InfoMineSeriesData.stick_width = pinfo.point_width;

                    int visible_count = this.visible_count(true);
                    // A start of -1 breaks out immediately, so nothing is drawn before a plot
                    // position exists. The upper bound uses >, so index start + visible_count is
                    // still included here.
                    for (int i = pinfo.m_plot_start_index; i < real_time_list.Count; i++)
                    {
                        if (i < 0 || i > real_time_list.Count - 1 || i > pinfo.m_plot_start_index + visible_count)
                        {
                            break;
                        }

                        DateTime t = real_time_list[i];
                        string value = string.Empty;
                        if (this.info_mine_cache_dic.TryGetValue(t, out value))
                        {
                            InfoMineSeriesData.points.Add(new discrete_point(value, t));
                        }
                    }
                    // The series is set through the dispatcher because this method can run after
                    // an await in info_mine_request_strat.
                    Application.Current.Dispatcher.Invoke(() => { this.InfoMineSeries.series_data = InfoMineSeriesData; });
                }
            }
        }

        /// <summary>
        /// Builds kxyd markers for the visible candles that have a cached entry. This happens only
        /// on the day period with IsShowKXYD set and both caches non-empty; otherwise the series is
        /// emptied and the link-canvas points are hidden.
        /// </summary>
        public void update_kxyd_series_data()
        {
            if (this.group_main_series_cache_dic != null && this.group_main_series_cache_dic.Any()
                && this.kxyd_cache.Count > 0 && this.candle_period == Periods.day && IsShowKXYD)
            {
                kxyd_series_data pkxyddata = new kxyd_series_data();
                List<DateTime> real_time_list = (from k in group_main_series_cache_dic.Keys select k).ToList<DateTime>();
                candle_info pinfo = candle_instance.get_instance().get_candle_info(m_group_manager_id);

                if (this.IsInQuotationPage && !candle_instance.get_instance().lock_candle_zoom_info.is_key_raised && candle_instance.get_instance().lock_candle_zoom_info.is_lock())
                {
                    pinfo.point_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width;
                    pinfo.interval_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width;
                    this.config_index = candle_instance.get_instance().lock_candle_zoom_info.config_index;
                }
                pkxyddata.stick_interval = pinfo.interval_width;
                pkxyddata.stick_width = pinfo.point_width;

                int visible_count = this.visible_count(true);
                List<DateTime> listShowTime = new List<DateTime>();
                for (int i = pinfo.m_plot_start_index; i < real_time_list.Count; i++)
                {
                    // Here the window ends before index start + visible_count. A start of -1 stops
                    // at once.
                    if (i < 0 || i > real_time_list.Count - 1 || i >= pinfo.m_plot_start_index + visible_count)
                        break;

                    DateTime t = real_time_list[i];
                    // The open of the first visible candle becomes the series' base value.
                    if (i == pinfo.m_plot_start_index)
                    {
                        if (this.group_main_series_cache_dic.ContainsKey(t))
                        {
                            var dic = this.group_main_series_cache_dic[t];
                            if (dic.ContainsKey(QuoteFields.open))
                            {
                                dic[QuoteFields.open].TryValueAsDouble(out double d);
                                this.KXYDSeries.base_value = d;
                            }
                        }
                    }
                    kxyd_time_info cache_kyd_time_info = null;
                    if (this.kxyd_cache.TryGetValue(t, out cache_kyd_time_info))
                    {
                        kxyd_item_info curr_ky_item = null;
                        double curr_high = 0d;
                        double curr_low = 0d;
                        double curr_close = 0d;
                        double curr_open = 0d;
                        double curr_prev_close = 0d;

                        // The item chosen by get_weightes_item supplies the weight, time, title
                        // and url of the marker.
                        curr_ky_item = cache_kyd_time_info.get_weightes_item();
                        // var is half the number of bars that fit in 106 pixels. Widths 6 + 2 = 8
                        // give 106 / 8 = 13.25, halved to 6 after truncation.
                        int var = (int)((106.0 / (pkxyddata.stick_interval + pkxyddata.stick_width)) / 2);
                        // Near the last candle, right_add_var turns negative and moves the other
                        // end further back, so the window keeps its size. With 40 keys, i = 37 and
                        // var = 6, the indices are 39 and max(0, 37 − 6 − 4) = 27, giving 13 bars.
                        int left_var_index = Math.Min(i + var, real_time_list.Count - 1);
                        int right_add_var = left_var_index - i - var;
                        int right_var_index = Math.Max(0, i - var + right_add_var);
                        // High and low start at the double extremes and keep them if no candle in
                        // the window has a readable value.
                        double maxhigh = double.MinValue;
                        double minlow = double.MaxValue;
                        for (int j = right_var_index; j <= left_var_index && j < real_time_list.Count; j++)
                        {
                            DateTime t1 = real_time_list[j];
                            if (group_main_series_cache_dic.ContainsKey(t1))
                            {
                                var dic = this.group_main_series_cache_dic[t1];
                                if (dic.ContainsKey(QuoteFields.high	))
                                {
                                    if (dic[QuoteFields.high	].TryValueAsDouble(out var d))
                                    {
                                        maxhigh =Math.Max(d,maxhigh);
                                    }
                                }
                                if (dic.ContainsKey(QuoteFields.low	))
                                {
                                    if (dic[QuoteFields.low	].TryValueAsDouble(out var d))
                                    {
                                        minlow= Math.Min(d,minlow);
                                    }
                                }
                            }

                        }
                        // Indexing a missing field throws, and the catch leaves that field and the
                        // later ones at 0. Only times that have a cached candle are added to
                        // listShowTime.
                        if (this.group_main_series_cache_dic.ContainsKey(t))
                        {
                            var dic = this.group_main_series_cache_dic[t];
                            try
                            {
                                dic[QuoteFields.high].TryValueAsDouble(out curr_high);
                                dic[QuoteFields.low].TryValueAsDouble(out curr_low);
                                dic[QuoteFields.close].TryValueAsDouble(out curr_close);
                                dic[QuoteFields.open].TryValueAsDouble(out curr_open);
                                dic[QuoteFields.prev_close].TryValueAsDouble(out curr_prev_close);
                            }
                            catch (Exception E) { }
                            listShowTime.Add(t);
                        }

                        // A marker is added for every kxyd time even without a cached candle, in
                        // which case its prices are zero.
                        pkxyddata.points.Add(new kxyd_series_point(
                            curr_ky_item.Wight,
                            t,
                            curr_ky_item.info_time,
                            curr_ky_item.titile,
                            curr_ky_item.url, curr_close, curr_high, curr_low, curr_open,
                            maxhigh, minlow, curr_prev_close
                        ));
                    }
                }

                this.KXYDSeries.series_data = pkxyddata;

                // The link canvas receives the whole kxyd cache and the shown times. Marker height
                // is 24 when the plot area is at most 300 high and 60 otherwise, and the x bounds
                // come from the axis area. Top and down points are shown separately.
                this.parent_chart_navi.core_chart.canvas.mask.link_canvas.data = this.kxyd_cache;
                this.parent_chart_navi.core_chart.canvas.mask.link_canvas.k_times = listShowTime;
                this.parent_chart_navi.core_chart.canvas.mask.link_canvas.k_height = parent_canvas.plot_area.Height <= 300 ? 24 : 60;
                this.parent_chart_navi.core_chart.canvas.mask.link_canvas.x_max = this.parent_canvas.axis_x_area.BottomRight.X;
                this.parent_chart_navi.core_chart.canvas.mask.link_canvas.x_min = this.parent_canvas.axis_x_area.TopLeft.X;
                this.parent_chart_navi.core_chart.canvas.mask.link_canvas.show_points(KXYDSeries.top_points, true);
                this.parent_chart_navi.core_chart.canvas.mask.link_canvas.show_points(KXYDSeries.down_points, false);
            }
            else
            {
                this.KXYDSeries.series_data = new kxyd_series_data();
                this.parent_chart_navi.core_chart.canvas.mask.link_canvas.HidePoints();
            }
        }

        /// <summary>
        /// Groups reply items into one kxyd_time_info per day, parses each item's newline-separated
        /// key=value properties to settle its url, and then rebuilds the kxyd series.
        /// </summary>
        public void on_kxyd_info_replied(Weldalio.Core.ReplyData data)
        {
            List<InfoReplyDataItem> infoDatas = (data as InfoReplyData).data;
            int size = infoDatas.Count;
            kxyd_time_info cur_range_kxyd_info = null;
            for (int i = 0; i < size; i++)
            {
                InfoReplyDataItem item = infoDatas[i];

                //使用本地交易日..
                DateTime infoDate = new DateTime(item.time.Year, item.time.Month, item.time.Day, 0, 0, 0);
                // A new group starts only when the day differs from the previous item's day. Items
                // for one day share a group only when they are adjacent; a later, separate run for
                // the same day replaces that day's cache entry.
                if (cur_range_kxyd_info == null || !cur_range_kxyd_info.time.Equals(infoDate))
                {
                    cur_range_kxyd_info = new kxyd_time_info(infoDate);
                    this.kxyd_cache[infoDate] = cur_range_kxyd_info;
                }
                string[] properties = item.properties.Split('\n');
                Dictionary<string, string> propertiesMap = new Dictionary<string, string>();
                foreach (string pro in properties)
                {
                    string[] pro_arr = pro.Split('=');
                    // Two parts give a key and a value. More parts mean the value contains '=', so
                    // the split is made at the first '=': "url=a?x=1" gives key "url" and value
                    // "a?x=1". Lines with no '=' or an empty key are ignored.
                    if (pro_arr.Length == 2)
                    {
                        propertiesMap[pro_arr[0]] = pro_arr[1];
                    }
                    else if (pro_arr.Length > 2)
                    {
                        int fir_idx = pro.IndexOf('=');
                        if (fir_idx > 0 && fir_idx < pro.Length - 2)
                        {
                            string key = pro.Substring(0, fir_idx);
                            string value = pro.Substring(fir_idx + 1, pro.Length - fir_idx - 1);
                            propertiesMap[key] = value;
                        }
                    }
                }
                long pubTime = 0;
                int weight = 0;

                // pubTime and weight stay 0 when the property is missing or does not parse.
                if (propertiesMap.ContainsKey("pubTime"))
                {
                    long.TryParse(propertiesMap["pubTime"], out pubTime);
                }
                if (propertiesMap.ContainsKey("weight"))
                {
                    int.TryParse(propertiesMap["weight"], out weight);
                }
                // The url rule depends on the category. GongGaokey and cjmx only swap "<id>.shtml"
                // for "<seq>.shtml". "7", "8" and "9" prefer url, then seq, else empty. pdfkey and
                // "5" prefer url, then seq, else keep. Other categories prefer seq, then url.
                // Without a category the url is kept.
                if (propertiesMap.ContainsKey("category"))
                {
                    string category = propertiesMap["category"];
                    if (category == GongGaokey || category == cjmx)
                    {
                        if (propertiesMap.ContainsKey("seq"))
                        {
                            item.url = item.url.Replace($"{item.id}.shtml", $"{propertiesMap["seq"]}.shtml");
                        }
                    }
                    else if (category == "7" || category == "8" || category == "9")
                    {

                        if (propertiesMap.ContainsKey("url"))
                        {
                            item.url = propertiesMap["url"];
                        }
                        else if (propertiesMap.ContainsKey("seq"))
                        {
                            item.url = item.url.Replace($"{item.id}.shtml", $"{propertiesMap["seq"]}.shtml");
                        }
                        else
                        {
                            item.url = string.Empty;
                        }
                    }

                    else if (category == pdfkey || category == "5")
                    {

                        if (propertiesMap.ContainsKey("url"))
                        {
                            item.url = propertiesMap["url"];
                        }
                        else if (propertiesMap.ContainsKey("seq"))
                        {
                            item.url = item.url.Replace($"{item.id}.shtml", $"{propertiesMap["seq"]}.shtml");
                        }

                    }
                    else
                    {
                        if (propertiesMap.ContainsKey("seq"))
                        {
                            item.url = item.url.Replace($"{item.id}.shtml", $"{propertiesMap["seq"]}.shtml");
                        }
                        else if (propertiesMap.ContainsKey("url"))
                        {
                            item.url = propertiesMap["url"];
                        }
                    }
                }

                // Each item is appended to its day's group. The series is rebuilt once, after all
                // items are in.
                kxyd_item_info ky_item = new kxyd_item_info { info_time = pubTime, Summary = item.summary, Wight = weight, titile = item.title, url = item.url };
                cur_range_kxyd_info.items.Add(ky_item);
            }
            this.update_kxyd_series_data();
        }
    }
}
