/*
 * Draws a candlestick series on a chart canvas and fills it with candle data for the current
 * security. StartDataFeed clears state if needed and calls DoCandleRequest, which fetches bars
 * asynchronously and hands them to on_replied. on_replied calls CacheCandleSeriesData to merge the
 * bars into group_main_series_cache_dic, a dictionary sorted by time, and then calls
 * update_series_data. update_series_data calls GetSeriesData, which builds the visible window of
 * points and the axis layout. Scroll, zoom and total-count state lives in the shared candle_info
 * for m_group_manager_id, so a resize, ClearDataCache or reply changes what other code in the same
 * group sees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Core.DataModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.Table.PushJobsExtension;
using Weldalio.DataModel.Business;

namespace Weldalio.Widgets
{
    public sealed class CandleZDJSPack : CandleBasePack
    {
        /// <summary>
        /// Field list passed to RequestCandleV2 through ConverListFiled; it stays null unless
        /// assigned through RequestList.
        /// </summary>
        private List<Field> _requestList;

        public override string display_name { set { } get { return "K线"; } }
        public override string pack_name { set { } get { return "K线"; } }

        /// <summary>
        /// Added to parent_canvas in the constructor; each build in GetSeriesData assigns it a new
        /// data object.
        /// </summary>
        public candle_series MainCandleSeries = new candle_series();
        /// <summary>
        /// Replaced with a new instance on every GetSeriesData call; plot_series_data reassigns the
        /// last one built without rebuilding it.
        /// </summary>
        private candle_series_data MainCandleSeriesData = new candle_series_data();

        bool is_first_init = true;
        /// <summary>
        /// True until the first non-Contrast UpdateTitleData call, so the title bar and settings
        /// icon are filled only once.
        /// </summary>
        bool is_init = true;

        public CandleZDJSPack(ChartWidget ChartNavi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(ChartNavi)
        {
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            parent_chart_navi = ChartNavi;

            // The group id and main-series flag are set before this, because the SizeChanged
            // handler and the cache methods read them.
            parent_canvas.add_series(MainCandleSeries);
            parent_canvas.SizeChanged += (sender, e) => 
            {
                // Skips small resizes where the width change plus the height change is 4 pixels or
                // less, e.g. 800→802 wide and 600→601 high sums to 3 and is ignored.
                if (Math.Abs(e.NewSize.Width - e.PreviousSize.Width) + Math.Abs(e.NewSize.Height - e.PreviousSize.Height) <= 4)
                {
                    return;
                }

                if (!parent_canvas.IsVisible || e.NewSize.Width <= 0 || e.NewSize.Height <= 0)
                {
                    return;
                }

                // Resets the shared scroll state: a start index of -1 makes GetSeriesData call
                // reset_start_index, and a total count of 0 makes DoCandleRequest size its request
                // from visible_count instead of the previous total.
                var candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                candle_info.m_is_data_to_left_end = false;
                candle_info.m_plot_start_index = -1;
                candle_info.m_total_count = 0;
                candle_instance.get_instance().show_blank = false;

                // Re-requests with is_open_new_index true, so the bar count fits the new canvas
                // size.
                DoCandleRequest(true, false, true);
            };
        }
        public override void DoThemeColorChanged()
        {
            // Recolours the series, then the base pack, then replots every series on the canvas so
            // the new colours are drawn.
            MainCandleSeries.DoThemeColorChanged();
            base.DoThemeColorChanged();

            parent_canvas.re_plot_all_serieses();
        }

        public List<Field> RequestList
        {
            get { return _requestList; }
            set { _requestList = value; }
        }

        /// <summary>
        /// Builds a new list of the four OHLC fields on each call; it does not assign RequestList.
        /// </summary>
        public List<Field> get_request_fields()
        {
            var list = new List<Field>();
            list.Add(QuoteFields.high);
            list.Add(QuoteFields.low);
            list.Add(QuoteFields.open);
            list.Add(QuoteFields.close);
            return list;
        }
     
        void OnReqCandleReplied(CandleReplyDataV2 data)
        {
            if (data == null)
            {
                return;
            }

            var candle_replied = data;

            // Replies with two bars or fewer use calc_data_time for every bar, and longer replies
            // use get_data_time; the converted times are not stored here.
            bool is_less_than_base_period = candle_replied.data.Count <= 2;

            for (int i = 0; i < candle_replied.data.Count; i++)
            {
                var kline = candle_replied.data[i];
                var date_time_string = kline[QuoteFields.date_time].ValueAsString();
                //计算第一个tick时间以及最后一次的,第一次计算出的时间是准确的时间，教后面的有可能出现时间不对。所以最后再纠正一次时间。
                if(!is_less_than_base_period)
                { get_data_time(date_time_string); }
                else
                { calc_data_time(date_time_string); }
                if (i == candle_replied.data.Count - 1)
                {
                    calc_data_time(date_time_string);
                }
            }
        }

        /// <summary>
        /// 收集数据包格式为dic key是time
        /// </summary>
        public int  CacheCandleSeriesData(CandleReplyDataV2 candle_replied , Security CurPacksSecurity)
        {
            try
            {
              // Calls the main overload with is_latest false; any exception is swallowed and
              // reported as 0 new bars.
              return   CacheCandleSeriesData(candle_replied, CurPacksSecurity, false);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public int CacheCandleSeriesData(CandleReplyDataV2 candle_replied, Security CurPacksSecurity, bool is_latest)
        {
    
            // Only the main series of a real group (id above 0) caches bars; every other pack
            // returns 0 and leaves the cache untouched.
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                if (group_main_series_cache_dic == null)
                {
                    // Created lazily; SortedDictionary keeps keys in chronological order, which
                    // GetSeriesData relies on when it indexes sorted_time by position.
                    group_main_series_cache_dic = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
                }

                // Count before merging; the difference at the end is the number of new bar times,
                // because bars at existing times only overwrite fields.
                int original_line = group_main_series_cache_dic.Count;

                bool is_less_than_base_period = candle_replied.data.Count <= 2;

                // Holds the previous bar's UTC time in the futures/spot branch and is MaxValue
                // until the first bar is read.
                DateTime next_time = DateTime.MaxValue;
                for (int i = 0; i < candle_replied.data.Count; i++)
                {
                    var kline = candle_replied.data[i];

                    DateTime time;
                    try
                    {
                        // Minute periods carry a numeric Unix timestamp; all other periods carry a
                        // date string that is converted below.
                        if (candle_replied.period.IsMinute)
                        {
                            var utc_time = WeldalioHelper.UnixTimeStampToDateTime(kline[QuoteFields.date_time].ValueAsInt64());
                            time = utc_time;

                            if (_security.Market.IsFutureOrSpot())
                            {
                                // Only the last bar of a multi-bar reply is checked, which
                                // guarantees next_time already holds the previous bar. With a
                                // 5-minute period and a previous bar at 10:00, a last bar at 10:05
                                // is kept. A last bar at 10:03 that is not already cached is moved
                                // with GetNextRoundMinuteTime, counting from 10:00.
                                if (i == candle_replied.data.Count - 1 && candle_replied.data.Count > 1)
                                {
                                    var span_min = (utc_time - next_time);
                                    if (group_main_series_cache_dic.ContainsKey(utc_time) ||
                                        span_min.TotalMinutes == converter.GetMinutes(candle_period))
                                    {
                                        time = utc_time;
                                    }
                                    else
                                    {
                                        time = converter.GetNextRoundMinuteTime(Security, next_time, 
                                            converter.GetMinutes(candle_period));
                                    }
                                }
                                next_time = utc_time;
                            }
                            else
                            {
                                // In other markets, replies of two bars or fewer map every bar
                                // through calc_base_time, and the last bar is always mapped that
                                // way.
                                time = is_less_than_base_period ? converter.calc_base_time(Security, candle_period, utc_time) : utc_time;
                                if (i == candle_replied.data.Count - 1)
                                {
                                    time = converter.calc_base_time(Security, candle_period, utc_time);
                                }
                            }                          
                        }
                        else
                        {
                            var date_time_string = kline[QuoteFields.date_time].ValueAsString();

                            // Same pattern for date strings: short replies use calc_data_time
                            // throughout, and the last bar is always recomputed with
                            // calc_data_time.
                            time = is_less_than_base_period ? calc_data_time(date_time_string) : get_data_time(date_time_string);
                            if (i == candle_replied.data.Count - 1)
                            {
                                time = calc_data_time(date_time_string);
                            }
                        }
                    }
                    catch(Exception)
                    {
                        // A bar whose time cannot be converted is skipped alone; the rest of the
                        // reply is still cached.
                        continue;
                    }
                    

                    bool isKeyContained = group_main_series_cache_dic.ContainsKey(time);
                    // When is_latest is set, the last bar of the reply is always written, so its
                    // changing values reach the cache.
                    if (is_latest == true && isKeyContained == true && i != candle_replied.data.Count - 1)//特殊处理，实时数据推送过来，当前bar还在变更的数据，先不处理
                    {
                        continue;
                    }

                    if (isKeyContained == false)
                    {
                        group_main_series_cache_dic.Add(time, new Dictionary<Field, FieldValue>());
                    }

                    // Merges field by field: values in this bar overwrite the cached ones, and
                    // fields missing from this bar keep their earlier cached values.
                    foreach (var pair in kline)
                    {
                        Dictionary<Field, FieldValue> kline_fileds = null;
                        if (group_main_series_cache_dic.TryGetValue(time, out kline_fileds))
                        {
                            group_main_series_cache_dic[time][pair.Key] = pair.Value;
                        }
                        else
                        {
                            kline_fileds = new Dictionary<Field, FieldValue>();
                            kline_fileds[pair.Key] = pair.Value;

                            group_main_series_cache_dic[time] = kline_fileds;
                        }
                    }
                }

                if (group_main_series_cache_dic.Count - original_line < 0)
                {
                    return 0;
                }
                return group_main_series_cache_dic.Count - original_line;
            }
            return 0;
        }

        public void on_replied(CandleReplyDataV2 replied, Security CurPacksSecurity)
        {
            var rsp2 = replied;

            // A null or empty reply clears both the drawing and the cache rather than keeping
            // stale bars.
            if (rsp2.data == null || rsp2.data.Count <= 0)
            {
                clear_draw();
                return;
            }

            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                // The session's trade time is applied before caching, so it is in place when the
                // bar times are converted.
                var session = time_zone_market_info_service.instance.GetSession(Security);

                if (!string.IsNullOrEmpty(session))
                {
                    var convert_arg = Helpers.GetTimeConvertArg(_security, false, _security);
                    TradeTimeSpanCollectionHelper.ChangeTradeTime(Security.Market, session, convert_arg);
                }

                // Cache and redraw failures are logged and not rethrown, so the total count below
                // is still updated.
                try
                {
                    CacheCandleSeriesData(rsp2, CurPacksSecurity);
                    update_series_data(false, CurPacksSecurity);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                }

                // DoCandleRequest later requests this total minus one bars, so the next request
                // matches what is cached.
                candle_instance.get_instance().get_candle_info(m_group_manager_id).m_total_count = get_cache_count();
            }
        }

        /// <summary>
        /// Returns the time of the last bar drawn (first_time is overwritten on each pass) and sets
        /// last_time_before to the bar before it. A default DateTime is returned when the security
        /// differs or need_stop is set.
        /// </summary>
        public DateTime GetSeriesData(List<DateTime> sorted_time, ref bool need_stop, bool is_lastest_update, ref DateTime last_time_before,
            Security CurPacksSecurity)
        {
            if (CurPacksSecurity.CompareTo(_security) != 0)
            {
                return new DateTime();
            }

            candle_info candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            // A negative start index, as set by a resize or ClearDataCache, makes
            // reset_start_index choose a new one.
            if (candle_info.m_plot_start_index < 0)
            {
                need_stop = reset_start_index(sorted_time);
                if (need_stop)
                {
                    return new DateTime();
                }
            }
            else
            {
                // Fewer bars than fit remain after the start index. With show_blank the index is
                // kept and only clamped: 100 bars and a start of 120 give 99. Without it the index
                // is recomputed.
                if (sorted_time.Count - candle_info.m_plot_start_index < this.visible_count())
                {
                    if (candle_instance.get_instance().show_blank)
                    {
                        if (candle_info.m_plot_start_index >= sorted_time.Count)
                        {
                            candle_info.m_plot_start_index = sorted_time.Count - 1;
                        }
                    }
                    else
                    {
                        need_stop = reset_start_index(sorted_time);
                        if (need_stop)
                        {
                            return new DateTime();
                        }
                    }
                }
            }

            // A locked zoom overrides the stick widths and config index unless its key is
            // currently raised.
            if (!candle_instance.get_instance().lock_candle_zoom_info.is_key_raised && candle_instance.get_instance().lock_candle_zoom_info.is_lock())
            {
                candle_info.point_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width;
                candle_info.interval_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width;
                config_index = candle_instance.get_instance().lock_candle_zoom_info.config_index;
            }

            MainCandleSeriesData = new candle_series_data();
            MainCandleSeriesData.stick_interval = candle_info.interval_width;
            MainCandleSeriesData.stick_width = candle_info.point_width;

            // pre_close is taken from the bar just before the first visible one, e.g. index 9 when
            // the start is 10, only if that bar is cached.
            if (candle_info.m_plot_start_index > 0)
            {
                var pre_index = candle_info.m_plot_start_index - 1;
                if (pre_index < (sorted_time.Count - 1))
                {
                    var pre_date_time = sorted_time[pre_index];
                    if (group_main_series_cache_dic.ContainsKey(pre_date_time))
                    {
                        var kline_filed = group_main_series_cache_dic[pre_date_time];
                        MainCandleSeriesData.pre_close = get_value(kline_filed, QuoteFields.close);
                    }
                }
            }

            DateTime first_time = new DateTime(1, 1, 1);

            var visible_next_count = visible_count();

            for (var i = candle_info.m_plot_start_index; i < candle_info.m_plot_start_index + visible_next_count; i++)
            {
                // Stops at the end of the data, so the last window can hold fewer than
                // visible_count points.
                if (i > sorted_time.Count - 1 || sorted_time.Count == 0)
                {
                    break;
                }

                var date_time = sorted_time[i];
                first_time = date_time;

                // For i = 0 the index is clamped to 0, so last_time_before equals the first bar's
                // own time.
                last_time_before = sorted_time[((i - 1) >= 0 ? (i - 1) : 0)];

                if (group_main_series_cache_dic.ContainsKey(date_time))
                {
                    var kline_filed = group_main_series_cache_dic[date_time];

                    var high = get_value(kline_filed, QuoteFields.high);
                    var low = get_value(kline_filed, QuoteFields.low);
                    var open = get_value(kline_filed, QuoteFields.open);
                    var close = get_value(kline_filed, QuoteFields.close);
                    
                    // A missing or bad high, low or open falls back to close, which draws the
                    // candle flat at the close; a NaN close stays NaN.
                    high = Double.IsNaN(high) ? close : high;
                    low = Double.IsNaN(low) ? close : low;
                    open = Double.IsNaN(open) ? close : open;

                    var point = new candle_point(date_time, high, low, open, close);
                    MainCandleSeriesData.points.Add(point);
                }
            }

       
            // With no points, lowest and highest are NaN and the range falls back to 0.
            double min_inited = Double.IsNaN(MainCandleSeriesData.lowest) ? 0 : MainCandleSeriesData.lowest;
            double max_inited = Double.IsNaN(MainCandleSeriesData.highest) ? 0 : MainCandleSeriesData.highest;

            parent_canvas.axis_x.clear();//数据更新的时候，清理原来的标签

            var event_Basic = parent_chart_navi.core_chart.find_stack_grid_nogrid() as candle_event;

            //如果事件之前，事件高度的占比
            double canvas_candle_height_ratio = (event_Basic != null && parent_canvas.plot_area.Height > 0)
                                   ? ((candle_event)event_Basic).canvas_height / parent_canvas.plot_area.Height
                                   : 0;

            // Lowers the minimum by the event panel's share of the height: with min 10, max 20 and
            // ratio 0.25, min becomes 7.5, leaving the bottom quarter below the lowest candle.
            double min = min_inited - canvas_candle_height_ratio * (max_inited - min_inited);
            double max = max_inited;


            //硬创建一个分析返回这些值。
            calc_candle_axis_info Candle_axis_info = new calc_candle_axis_info(min, max);

            parent_canvas.axis_y.show_base_zero = false;
            parent_canvas.axis_ya.show_base_zero = false;
            parent_canvas.axis_y.show_last_label = false;
            parent_canvas.axis_ya.show_last_label = false;

            // The x axis uses 8 equal sections; the y axis and horizontal grid share the layout
            // from calc_candle_axis_info; vertical grid lines use a single section.
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.convert_to_actual_layout_ex(Candle_axis_info.user_layout);

            parent_canvas.grid_lines.y_ratios = Misc.convert_to_actual_layout_ex(Candle_axis_info.user_layout);

            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // Label precision follows the security's decimal count, e.g. 2 gives the format "F2".
            parent_canvas.axis_y.format_string = "F" + collection_profile.GetCodeDecimal(_security);
            parent_canvas.axis_ya.format_string = "F" + collection_profile.GetCodeDecimal(_security);
            parent_canvas.axis_x.family = family;

            MainCandleSeries.series_data = MainCandleSeriesData;
            return first_time;
        }

        /// <summary>
        /// Returns NaN when the field is absent or flagged bad, so callers can use Double.IsNaN for
        /// both cases.
        /// </summary>
        public double get_value(Dictionary<Field, FieldValue> dic, QuoteField field)
        {
            FieldValue value;
            if (dic.TryGetValue(field, out value))
            {
                if (value.IsBad == true)
                {
                    return double.NaN;
                }

                return value.ValueAsDouble();
            }

            return double.NaN;
        }

        public override void plot_series_data(Security CurPacksSecurity)
        {
            MainCandleSeries.series_data = MainCandleSeriesData;
        }
       

        /// <summary>
        /// In Contrast mode the top bar gets a summary on every call; otherwise the title bar and
        /// settings icon are filled only on the first call.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (parent_chart_Widget == null)
            {
                return;
            }
            if (parent_chart_Widget.chart_style_type == ChartGroupType.Contrast)
            {
                parent_chart_Widget.mulityTopBarUpdate(this.summary_from_position(select_time, select_time));
                return;
            }
            if (is_init)
            {
                if (parent_chart_Widget == null)
                {
                    return;
                }
                parent_chart_Widget.FillTitleBarContent(null, this.GetType(), null);
                if (parent_chart_navi.core_chart.set_button != null)
                {
                    parent_chart_navi.core_chart.set_button.Content = new Weldalio.UI.Controls.WeldalioIcon("DrawingGroup.Settings");
                }
            }
            is_init = false;
        }

        public void ClearCandleCache()
        {
            // Delegates entirely to RestartDataFeed.
            RestartDataFeed();
        }

        public override void update_series_data(bool is_lastest_update, Security CurPacksSecurity)
        {
            // A null cache means CacheCandleSeriesData never ran for this pack, so nothing is
            // drawn or cleared.
            if(group_main_series_cache_dic == null)
            {
                return;
            }

            candle_info candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            if (!candle_instance.get_instance().lock_candle_zoom_info.is_key_raised 
                && candle_instance.get_instance().lock_candle_zoom_info.is_lock() 
            )
            {
                candle_info.point_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width;
                candle_info.interval_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width;
                config_index = candle_instance.get_instance().lock_candle_zoom_info.config_index;
            }

            if (group_main_series_cache_dic.Any() == true)
            {
                // Keys come out of the SortedDictionary in time order, so positions in sorted_time
                // match the plot start index.
                var sorted_time = group_main_series_cache_dic.Keys.ToList();

                bool need_stop = false;
                DateTime last_time_before = new DateTime(1, 1, 1);

                DateTime first_time = GetSeriesData(sorted_time, ref need_stop, is_lastest_update, ref last_time_before, CurPacksSecurity);
                if (need_stop)
                {
                    return;
                }

                // The title is refreshed here only when the nearest ChartGroupWidget is in
                // Contrast mode.
                if (Helpers.get_nearest_parent_with_type<ChartGroupWidget>(parent_chart_navi).chart_style_type == ChartGroupType.Contrast)
                {
                    UpdateTitleData(last_time_before, first_time);
                }
            }
            else
            {
                clear_draw();
            }
        }

        List<Weldalio.Core.Protocols.DataPushJob> push_jobs = new List<Weldalio.Core.Protocols.DataPushJob>();
        /// <summary>
        /// Marshals to the UI thread only when the push lists a change for this pack's security;
        /// pushes for other securities are ignored.
        /// </summary>
        public void on_pushed(Weldalio.Core.Protocols.DataPushJob push_job, Weldalio.Core.Protocols.DataResponse replied)
        {
            var rsp2 = replied as Weldalio.Core.Protocols.DataResponseV2;
            if (rsp2.AsPushChanged().ContainsKey(_security) == true)
            {
                Application.Current.Dispatcher.Invoke(on_pushed_done_ui);
            }
        }
        public void on_pushed_done_ui()
        {
        }

        /// <summary>
        /// Clears the cached bars and resets the shared scroll state, zoom and x labels. For the
        /// group's main series, it also clears every other CandleBasePack in the same group.
        /// </summary>
        public override void ClearDataCache()
        {
            if (group_main_series_cache_dic != null)
            {
                group_main_series_cache_dic.Clear();
            }

            var candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            candle_info.m_is_data_to_left_end = false;
            candle_info.m_plot_start_index = -1;
            candle_info.m_total_count = 0;
            candle_instance.get_instance().show_blank = false;
            zoom_reset();

            parent_canvas.axis_x.clear();

			if (_is_main_serise_in_group)
			{
				GroupGather groups;
				if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out groups))
				{
					foreach (var other_serise in groups.all_other_serise)
					{
						if (other_serise is CandleBasePack)
						{
							(other_serise as CandleBasePack).ClearDataCache();
						}
					}
				}
			}
		}

        /// <summary>
        /// BadSecurity means no window-state change was recorded; StopDataFeed stores the current
        /// security here when the main window state changes.
        /// </summary>
        Security last_security = Security.BadSecurity;
        /// <summary>
        /// Read from Application.Current.MainWindow at construction, so a main window must exist
        /// when the pack is created.
        /// </summary>
        WindowState last_window_state = Application.Current.MainWindow.WindowState;
        public override void StartDataFeed()
        {
            // Nothing is requested until the plot area has width and a valid security is set.
            if (parent_canvas.plot_area.Width <=0 || Security.IsNullOrBad(_security))
            {
                return;
            }

            // A fresh start resets the cache and scroll state; after a window-state change,
            // ClearDataCache is skipped so candle_info keeps its position, and the marker is
            // reset.
            if (Security.IsNullOrBad(last_security)  && !Security.IsNullOrBad(_security))
            {               
                ClearDataCache();
            }
            else
            {
                last_security = Security.BadSecurity;
            }
			parent_canvas.axis_x.clear();

            DoCandleRequest();
            DoCandlePush();
        }

        /// <summary>
        /// Stops and drops earlier subscriptions first, so at most one trend subscription exists,
        /// and only while the canvas is visible.
        /// </summary>
        private void DoCandlePush()
        {
            if (push_jobs != null)
            {
                push_jobs.Stop();
            }
            push_jobs.Clear();

            if (Security.IsNullOrBad(_security))
            {
				return;
			}

			if (this.parent_canvas.IsVisible)
            {
                // Subscribes to trend pushes for full_code and latest only; on_pushed handles each
                // push.
                var push_job = NewProtocol.DataCenter.SubscribeTrendV2("", this._security, new List<QuoteField>() { QuoteFields.full_code, QuoteFields.latest });
                if (push_job != null)
                {
                    push_jobs.Add(push_job);
                    push_job.Pushed += this.on_pushed;
                }
            }
        }

        public void DoCandleRequest(bool IsNeedKxydRequest = true, bool IsHandleFrontRequest = false, bool is_open_new_index = false)
        {
            // Fire-and-forget entry point with endtime "0" and count 0; faults are logged through
            // the continuation instead of being thrown.
            DoCandleRequest("0", 0, 0, IsNeedKxydRequest, IsHandleFrontRequest, is_open_new_index)
                .ContinueWith(t => Logger.Error(t.Exception.ToString()),
                    System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }
       
        public async System.Threading.Tasks.Task DoCandleRequest(string endtime, int count, int offset = 0, bool IsNeedKxydRequest = true, bool IsHandleFrontRequest = false, bool is_open_new_index = false)
        {
            var info = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            int candle_count = 0;

            // Count priority: an explicit count, then the cached total minus one (300 cached gives
            // 299), then visible_count(false) plus additional_request_count.
            if (count > 0)
            {
                candle_count = count;
            }
            else if (info.m_total_count > 0)
            {
                candle_count = info.m_total_count - 1;
            }
            else
            {
                candle_count = visible_count(false);
                candle_count += additional_request_count;
            }

            // Requests are capped at 9999 bars.
            if (candle_count >= 10000)
            {
                candle_count = 9999;
            }
             
            var rsp2_v2 = await NewProtocol.DataCenter.RequestCandleV2(_security, candle_period, candle_count, endtime, WeldalioHelper.ConverListFiled(RequestList), right_opt);
      
            // Drops a reply whose request code is not the current security's code, e.g. when the
            // security changed while the request was pending.
            if (IsRequestInfoIsCurSecurity(rsp2_v2) == false)
            {
                return;
            }

            // The security is captured before the reply is converted on a thread-pool task, and
            // on_replied receives this value.
            var sec = _security;
            var candle_replied = await System.Threading.Tasks.Task.Run(() => new CandleReplyDataV2(rsp2_v2, candle_period,null));
		
            on_replied(candle_replied , sec);

            // One-shot flag: the zoom-drawline command runs once after a reply, and the flag is
            // cleared before it executes.
            if (info.is_need_zoom_kline == true)
            {
                info.is_need_zoom_kline = false;
                ConsoleCommands.app_zoom_drawline_command.command.Execute(null, Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// True if any response's request has a "code" parameter equal to the current code; an
        /// empty sequence gives false.
        /// </summary>
        private bool IsRequestInfoIsCurSecurity(IEnumerable<DataResponseV2> responses)
        {
            bool is_cur_sec = false;
            foreach (var item in responses)
            {
                string value;
                if(item.Request != null && item.Request.Parameters.TryGetValue("code", out value))
                {
                    if (value == _security.Code.ToString())
                    {
                        is_cur_sec = true;
                        break;
                    }
                }
            }

            return is_cur_sec;
        }

        public override void StopDataFeed()
        {
            if (push_jobs != null)
            {
                push_jobs.Stop();
            }
            push_jobs.Clear();

            var window_state = Application.Current.MainWindow.WindowState;
            // A window-state change records the current security, so the next StartDataFeed skips
            // ClearDataCache and keeps the scroll state.
            if (window_state != last_window_state)
            {
                last_security = _security;//用于判断是全屏状态退回到普通状态，重新刷新生成新的主图价格数据框
            }

           

            // The window state is recorded only while a valid security is set.
            if (Security.IsNullOrBad(_security) == false)
            {
                last_window_state = window_state;
            }
            
            if (Security.IsNullOrBad(last_security) == true && Security.IsNullOrBad(_security)==false)
            {
                ClearDataCache();
            }
            // The cached bars are always dropped on stop, whichever branch ran above.
            if (group_main_series_cache_dic != null)
            {
                group_main_series_cache_dic.Clear();
            }
        }

        /// <summary>
        /// Detaches the drawn data, empties the cache, resets the title, sets both y axes to a NaN
        /// range and replots the axes.
        /// </summary>
        void clear_draw()
        {
            MainCandleSeries.series_data = null;

            if (group_main_series_cache_dic != null)
            {
                group_main_series_cache_dic.Clear();
            }

            UpdateTitleData(new DateTime(), new DateTime());

            parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
            parent_canvas.axis_ya.set_single_range(double.NaN, double.NaN);
            parent_canvas.axes.replot();
        }



        string get_time_summary_value(DateTime time)
        {
            // Minute bars show month-day hour:minute, second bars add seconds, and longer periods
            // show yyyy/MM/dd followed by the last character of the current culture's day name.
            if (candle_period.IsMinute)
            {
                return String.Format("{0:d2}-{1:d2} {2:d2}:{3:d2}", time.Month, time.Day, time.Hour, time.Minute);
            }
            else if (candle_period.IsSecond)
            {
                return String.Format("{0:d2}-{1:d2} {2:d2}:{3:d2}:{4:d2}", time.Month, time.Day, time.Hour, time.Minute, time.Second);
            }
            else
            {
                var date_string = time.ToString("yyyy\\/MM\\/dd");
                var day_of_week = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(time.DayOfWeek);
                return date_string + "/" + day_of_week.Last();
            }
        }
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, DateTime date_time_before)
        {
            // Ignores date_time_before and passes -1 as the vertical position.
            return summary_from_position(cur_mouse_x_date_time, -1);
        }

        public List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x, double mouse_y)
        {
            // Converts the horizontal mouse position to a bar time before building the summary.
            var cur_mouse_x_date_time = ConvertMouseXToDateTime(mouse_x);

            return summary_from_position(cur_mouse_x_date_time, mouse_y);
        }

        public List<KeyValuePair<string, summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, double mouse_y)
        {
            List<KeyValuePair<string, summary_value>> summary = new List<KeyValuePair<string, summary_value>>();

            return summary;
        }

    }
}
