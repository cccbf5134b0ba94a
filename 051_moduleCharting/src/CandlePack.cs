/*
 * Drives the main candlestick chart of a chart group: it requests candle rows through DataService,
 * merges them by date into the group-shared group_main_series_cache_dic, and draws the visible
 * slice into MainCandleSeries, an optional overlay indicator pack and info-mine markers. A first
 * load runs StartDataFeed, request(), pn, on_replied, CacheCandleSeriesData, update_series_data,
 * GetSeriesData and then change_axis_y_type. After that, pushes only trigger a throttled one-row
 * request that is merged in latest mode, and scrolling left asks for older rows ending at the
 * first cached date. The visible window (start index, candle widths, left-end flag) lives in the
 * per-group candle_info from candle_instance, and the other series of the same group are refreshed
 * from this cache after each redraw. Overlaid comparison securities are kept in a per-account ini
 * file and aligned to the main x-axis dates; closing prices are written to a JSON file on
 * StopDataFeed and read back on StartDataFeed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.ComponentModel.Composition;
using Weldalio;
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.Cache;
using System.IO;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using Weldalio.UI;
using Newtonsoft.Json;
using System.Collections;
using Weldalio.Core;


namespace Module.Charting
{
    /// <summary>
    /// Main candle pack of a chart group. Only an instance built with is_main_series_in_group true
    /// and a positive group_manager_id writes rows into the shared cache. For any other instance,
    /// CacheCandleSeriesData returns 0 and on_replied does nothing after its empty-reply check.
    /// </summary>
    public class CandlePack : CandleBasePack
    {
        #region candle 自身 信息
        /// <summary>
        /// Added to the canvas in the constructor and never removed. GetSeriesData replaces its
        /// series_data object on every redraw instead of editing points in place, and clear_draw
        /// sets it to null.
        /// </summary>
        public candle_series MainCandleSeries = new candle_series();
        /// <summary>
        /// Marker series for info-mine titles. It is on the canvas only while
        /// set_is_show_info_mine_bar(true) is in effect, and its points are rebuilt in
        /// GetSeriesData from info_mine_cache_dic for dates in the visible window.
        /// </summary>
        private discrete_series InfoMineSeries = new discrete_series(chart_family.date_time);
        /// <summary>
        /// Gates the info-mine request made when the first reply arrives in pn and when older rows
        /// are fetched in request_more_data. set_is_show_info_mine_bar keeps it in step with the
        /// marker series.
        /// </summary>
        public bool IsNeedInfoMineBar = true;
        /// <summary>
        /// Only when true does the pack apply the global zoom lock, feed _jeton_control, reload
        /// overlays on a full redraw, and fire LocationCross.
        /// </summary>
        public bool IsInQuotationPage = false;
        /// <summary>
        /// One-shot callback: the first full (non-latest) redraw on the quotation page invokes it
        /// and then sets it back to null, so it must be assigned again for each use.
        /// </summary>
        public Action LocationCross = null;

        #endregion

        #region 上叠加指标
        /// <summary>
        /// Backing field of cur_show_pack. Assigning it directly skips the canvas add/remove of the
        /// pack's series and the settings-icon change that the property setter performs.
        /// </summary>
        public CandleBasePack CurrentShowPack = null;  //上叠加指标
        #endregion
        #region 请求成分
        public override string display_name
        {
            get
            {

                return "K线";
            }
        }

        public override string pack_name
        {
            get
            {

                return "K线";
            }
        }

        /// <summary>
        /// Only one extra request is kept; ExtraRequestAndDraw cancels the previous one before
        /// sending a new request.
        /// </summary>
        protected Requestor ExtraRequestor;

        /// <summary>
        /// Draw callback handed in by the hunting pack's event. HandleExtraRequest invokes it after
        /// the extra fields have been merged into the shared cache.
        /// </summary>
        protected Action<List<DateTime>, SortedDictionary<DateTime, Dictionary<Field, FieldValue>>, DateTime>
            SpecialExtraRequestAndDraw;
        #endregion

        #region 构造
        /// <summary>
        /// Rebuilt from get_request_fields before each request. ExtraRequest and ExtraRemoveFileds
        /// then add or remove fields on the rebuilt list, so request_candle sends whatever list
        /// those calls left behind.
        /// </summary>
        private List<Field> _requestList;
        public bool Ishunting = false;
        /// <summary>
        /// Tick stamp of the last latest-bar request. requst_latest_candle_data drops any call that
        /// comes within one second (TimeSpan.TicksPerSecond ticks) of it.
        /// </summary>
        private long pre_request_tick_count;
        private Requestor latest_requestor;
        /// <summary>
        /// Chip-distribution control fed from the shared cache in update_series_data. It is resized
        /// by the widget SizeChanged handler when only the height changes.
        /// </summary>
        public jeton_control _jeton_control;
        /// <summary>
        /// Running previous close. CacheCandleSeriesData resets it to NaN per batch and chains it
        /// row to row; handle_request_over_lap_candle reuses the same field for overlay rows.
        /// </summary>
        public double pre_close;
        public ChartGroupType parent_chart_style_type;

        #region 数据初始化变量
        /// <summary>
        /// Replaced by new objects at every GetSeriesData. plot_series_data reassigns these exact
        /// objects to the series.
        /// </summary>
        candle_series_data MainCandleSeriesData = new candle_series_data();
        discrete_series_data InfoMineSeriesData = new discrete_series_data();

        /// <summary>
        /// Declared as a set of group series packs; the group members this file uses come from
        /// ChartGroupManager's GroupGather.
        /// </summary>
        public HashSet<SecuritySeriesPack> AllMainSerise = new HashSet<SecuritySeriesPack>();
        /// <summary>
        /// Ensures the Loaded handler subscribes ExtraRequestAndDraw to a hunting pack's event at
        /// most once, even when the canvas is loaded again.
        /// </summary>
        private bool is_first_init = true;
        /// <summary>
        /// End time passed by ExtraRequest. It starts as "0", the same end time
        /// requst_latest_candle_data sends, and OnExtraReplied replaces it with the first row date
        /// of each extra reply.
        /// </summary>
        private string first_data_time = "0";

        /// <summary>
        /// Date to DQLTG value, filled by OnReqCandleReplied and handed to _jeton_control on each
        /// full redraw of the quotation page.
        /// </summary>
        public Dictionary<DateTime, double> DictionaryTimeToDQLTG = new Dictionary<DateTime, double>();
        /// <summary>
        /// Date to L entry, filled by OnLTGRequestReplied and passed to
        /// candle_event.start_all_request at the end of GetSeriesData.
        /// </summary>
        public Dictionary<DateTime, L> DictionaryTimeToL = new Dictionary<DateTime, L>();
        /// <summary>
        /// True until the first non-highlight UpdateTitleData call. Only that first call resets the
        /// title bar when no overlay pack is shown.
        /// </summary>
        private bool is_init = true;
        /// <summary>
        /// Combined y range of the visible candles (with the event margin) and the overlay pack. It
        /// stays NaN until the first GetSeriesData; change_axis_y_type and the overlay handler read
        /// it.
        /// </summary>
        private double pack_and_cur_pack_max = double.NaN;
        private double pack_and_cur_pack_min = double.NaN;
        /// <summary>
        /// Set true by StartDataFeed. While true, update_series_data reloads parameters of the
        /// group series, records the visible count and loads overlays; the first redraw then clears
        /// it.
        /// </summary>
        private bool is_first_load_cur_pack = true;
        /// <summary>
        /// Period seen by the last update_series_data. When candle_period has a different Key, the
        /// overlay pack's parameters are reloaded before drawing.
        /// </summary>
        private Period last_sel_period = Periods.day;
        /// <summary>
        /// Together with last_window_state, decides whether StartDataFeed clears the cache.
        /// StopDataFeed stores the current security here only when the main window state has
        /// changed since the last recorded stop.
        /// </summary>
        private Security last_security = Security.bad_value;
        private WindowState last_window_state = Application.Current.MainWindow.WindowState;
        /// <summary>
        /// Close price per date. It is read from the local JSON file in StartDataFeed and merged
        /// with cached closes, then written back, in StopDataFeed.
        /// </summary>
        public SortedDictionary<DateTime, double> dic_time_to_close_price = new SortedDictionary<DateTime, double>();
        /// <summary>
        /// Date to info-mine title. GetSeriesData turns entries whose date is in the visible window
        /// into markers.
        /// </summary>
        private Dictionary<DateTime, string> info_mine_cache_dic = new Dictionary<DateTime, string>();
        #endregion
        #region hunting 成分
        /// <summary>
        /// Requestors for the DQLTG and DQLTG2/DQLTG3 side requests. request_candle cancels both
        /// before it sends new ones.
        /// </summary>
        private Requestor CandleRequestor;
        private Requestor LtgCandleRequestor;
        #endregion
        /// <summary>
        /// The wiring order matters: the main series is added to parent_canvas before the canvas
        /// handlers can run, and the Loaded handler hooks the hunting pack only after the group has
        /// been registered.
        /// </summary>
        public CandlePack(ChartWidget ChartNavi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(ChartNavi)
        {
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            parent_chart_navi = ChartNavi;
            // Every left click on the widget is routed to OnLeftButtonDown, which then checks that
            // the widget's pack type is exactly CandlePack.
            ChartNavi.MouseLeftButtonDown +=
                delegate (object sender, MouseButtonEventArgs e) { OnLeftButtonDown(ChartNavi, e); };
            // Runs only when the width is unchanged, that is a pure height change, and the chip
            // control already holds data. The control takes the new plot height and recomputes
            // only while its related control is visible.
            ChartNavi.SizeChanged += (s, e) =>
            {
                if (e.PreviousSize.Width == e.NewSize.Width && _jeton_control != null && _jeton_control._data_dictionary != null)
                {
                    _jeton_control.height = parent_canvas.plot_area.Height;
                    if (_jeton_control.related_control != null && _jeton_control.related_control.IsVisible)
                    {
                        _jeton_control.get_data_from_main_series_data(security.market);
                        _jeton_control.re_calc_jeton(_jeton_control.timer, security.market);
                    }
                }
            };
            parent_canvas.add_series(MainCandleSeries);

            // When the visible canvas has a positive width and has become shorter, the whole data
            // set is fetched again and the handler returns. Any other resize only redraws from the
            // cache as a latest update.
            parent_canvas.SizeChanged += (_, e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    if (e.NewSize.Width > 0)
                    {
                        if (e.NewSize.Height < e.PreviousSize.Height)
                        {
                            candle_instance.get_instance()
                                .get_candle_info(m_group_manager_id);
                            // ReRequestData clears the cache and the drawing first, so the chart
                            // stays empty until the new reply arrives.
                            ReRequestData();
                            return;
                        }
                    }
                }
                // Reached for growth, width-only changes and hidden or zero-width canvases; it
                // redraws from the cache without touching the network.
                update_series_data(true);
            };

            #region loading事件
            // On the first Loaded only, the first CandleFundBarginHuntingPack found in the group
            // gets ExtraRequestAndDraw attached to its DoOtherRequestorEvent. is_first_init is
            // cleared even when the group is not yet registered, so a later load does not retry.
            parent_canvas.Loaded += (ls, le) =>
            {
                if (is_first_init)
                {
                    GroupGather GatherOfGroup = null;
                    if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GatherOfGroup))
                    {
                        foreach (SecuritySeriesPack serise in GatherOfGroup.all_other_serise)
                        {
                            if (serise is CandleFundBarginHuntingPack)  //super
                            {
                                ((IDoOtherRequestor)(serise as CandleFundBarginHuntingPack)).DoOtherRequestorEvent += ExtraRequestAndDraw;
                                break;
                            }
                        }
                    }
                    is_first_init = false;
                }
            };
            #endregion
        }
        #endregion



        /// <summary>
        /// Full refetch: clear_draw empties the shared cache, any running main request is
        /// cancelled, and a new request() is sent. Its reply starts the info-mine request from
        /// today, merges and draws through on_replied, and registers the requestor with
        /// GC_Timer_Instance.
        /// </summary>
        private void ReRequestData()
        {
            clear_draw();
            if (requestor != null)
            {
                requestor.Cancel();
                requestor = null;
            }
            requestor = request();
            if (requestor != null)
                requestor.DoneUI((req, data) =>
                {
                    info_mine_request_strat(DateTime.Today);
                    on_replied(data);
                    data = null;
                    GC_Timer_Instance.GetInstance().AddNewRequest(req);
                });
        }
        //专门请求叠加型指标数据
        public void ExtraRequestAndDraw(List<Field> list, Action<List<DateTime>, SortedDictionary<DateTime, Dictionary<Field, FieldValue>>, DateTime> draw)
        {
            // count stays -1 unless the daily cache holds a key equal to new DateTime(1,1,1).
            // BinarySearch on the ascending keys returns -1 when that smallest date is absent, so
            // ExtraRequest falls back to visible_count() + 50 rows, for example 170 rows for 120
            // visible candles.
            int count = -1;
            GroupGather GatherOfGroup = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GatherOfGroup))
            {
                SortedDictionary<DateTime, Dictionary<Field, FieldValue>> mainSeriseDic = GatherOfGroup.main_serise.group_main_series_cache_dic;
                // With no main rows there is nothing to attach extra fields to, so the overlay
                // pack's drawing is cleared and no request is sent.
                if (mainSeriseDic == null || mainSeriseDic.Count <= 0)
                {
                    ClearReDraw();
                    return;
                }
                if (mainSeriseDic != null && mainSeriseDic.Count > 0)
                {
                    List<DateTime> sorted_time = mainSeriseDic.Keys.ToList();
                    if (candle_period.Equals(Periods.day))
                    {
                        count = sorted_time.BinarySearch(new DateTime(1, 1, 1));
                    }
                }
            }
            else
            {
                // Nothing is requested when this pack's group id is not registered with
                // ChartGroupManager.
                return;
            }

            // Stored before sending, so the reply handler always uses the callback of the most
            // recent call.
            this.SpecialExtraRequestAndDraw = draw;

            // Cancelling the previous extra request keeps an older reply from merging after a
            // newer one has been asked for.
            ExtraRequestor?.Cancel();
            ExtraRequestor = ExtraRequest(count, list);
            if (ExtraRequestor != null)
                ExtraRequestor.DoneUI(HandleExtraRequest);
        }
        /// <summary>
        /// Ignores the reply when the group is no longer registered. Otherwise it merges the extra
        /// fields into the shared cache, then passes the callback all cached dates, the cache
        /// itself and new DateTime(1,1,1).
        /// </summary>
        private void HandleExtraRequest(Requestor req, ReplyData data)
        {
            GroupGather GatherOfGroup = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GatherOfGroup))
            {
                OnExtraReplied(data);
                this.SpecialExtraRequestAndDraw?.Invoke(GatherOfGroup.main_serise.group_main_series_cache_dic.Keys.ToList(), GatherOfGroup.main_serise.group_main_series_cache_dic, new DateTime(1, 1, 1));
            }
        }
        /// <summary>
        /// Returns null when the chart is hidden or the security is bad. The row count is index
        /// when positive, else visible_count() + 50, capped at 9999. Only the fields in list are
        /// requested, with the financial candle period and first_data_time as end time.
        /// </summary>
        public Requestor ExtraRequest(int index, List<Field> list)
        {
            if (!parent_chart_navi.IsVisible)
            {
                return null;
            }
            if (_security.IsBad)
            {
                return null;
            }
            int extra_count = index > 0 ? index : this.visible_count() + 50;
            // Counts of 10000 or more are cut to 9999, the same cap request_more_ave_data applies.
            if (extra_count >= 10000)
            {
                extra_count = 9999;
            }
            // Side effect: RequestList is rebuilt and extended with list, so the next
            // request_candle also asks for these fields unless ExtraRemoveFileds removes them.
            this._requestList = get_request_fields();
            foreach (Field f in list)
            {
                if (!this.RequestList.Contains(f))
                {
                    this.RequestList.Add(f);
                }
            }
            CandleRequestArgs req = new CandleRequestArgs(_security, Periods.candle_financial, first_data_time, extra_count, right_opt, list);
            return DataService.Current.Provider.SendRequest(req);
        }
        /// <summary>
        /// Rebuilds RequestList, then the first CandleFundBarginHuntingPack in the group decides:
        /// if it is shown, the given fields are added; otherwise they are removed. Without such a
        /// pack the rebuilt list is left as it is, and without a registered group the list is not
        /// even rebuilt.
        /// </summary>
        public void ExtraRemoveFileds(List<Field> fileds)
        {
            GroupGather GatherOfGroup = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GatherOfGroup))
            {
                this._requestList = get_request_fields();
                foreach (SecuritySeriesPack serise in GatherOfGroup.all_other_serise)
                {
                    if (serise is CandleFundBarginHuntingPack)  //super
                    {
                        if (((IDoOtherRequestor)(serise as CandleFundBarginHuntingPack)).IsShow)
                        {
                            foreach (Field f in fileds)
                            {
                                if (!this.RequestList.Contains(f))
                                {
                                    this.RequestList.Add(f);
                                }
                            }
                            return;
                        }
                        else
                        {
                            foreach (Field f in fileds)
                            {
                                if (this.RequestList.Contains(f))
                                {
                                    this.RequestList.Remove(f);
                                }
                            }
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads the comma-separated layout value "candle_index" of section "SHSZ", drops empty
        /// items, and checks whether extraName is one of them. Any exception during the lookup
        /// yields false.
        /// </summary>
        private bool ExtraIsChecked(string extraName)
        {
            try
            {
                List<string> list = personal_center.instance.GetLayoutValue("SHSZ",
                        "candle_index")
                    .Split(',')
                    .Where((it) => !string.IsNullOrEmpty(it)).ToList()
                    .Where((it) => !string.IsNullOrEmpty(it)).ToList();
                if (list.Contains(extraName))
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Copies extra fields only onto dates already in the shared cache. Rows are keyed by
        /// yyyyMMdd strings; unparseable dates and dates not in the cache are skipped, and
        /// date_time itself is never copied. Any exception, including a reply that is not
        /// CandleReplyData, ends the merge silently.
        /// </summary>
        public void OnExtraReplied(ReplyData data)
        {
            try
            {
                GroupGather GatherOfGroup = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GatherOfGroup)
                    && GatherOfGroup.main_serise.group_main_series_cache_dic != null)
                {
                    var cData = data as CandleReplyData;
                    if (cData.data.Count <= 0) return;
                    // Recorded before the merge, so the next ExtraRequest ends at the earliest
                    // date of this reply.
                    this.first_data_time = cData.data[0][QuoteFields.date_time].ValueAs<string>();
                    foreach (var dict in cData.data)
                    {
                        if (DateTime.TryParseExact(dict[QuoteFields.date_time].ValueAs<string>(),
                        "yyyyMMdd",
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.None,
                        out DateTime dt))
                        {
                            if (GatherOfGroup.main_serise.group_main_series_cache_dic.TryGetValue(dt, out Dictionary<Field, FieldValue> dict_serie))
                            {
                                foreach (var kk in dict)
                                {
                                    if (kk.Key.id != QuoteFields.date_time.id)
                                    {
                                        GatherOfGroup.main_serise.group_main_series_cache_dic[dt][kk.Key] =
                                                        kk.Value;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public List<Field> RequestList { get => _requestList; set => _requestList = value; }

        /// <summary>
        /// Builds the field list for the main request. Futures and spot add settlement and position
        /// fields and drop turnover_rate; transaction_volume and transaction_amount are appended a
        /// second time, but the set built below removes the duplicates.
        /// </summary>
        public List<Field> get_request_fields()
        {
            List<Field> res = new List<Field>()
            {
                QuoteFields.prev_close,
                QuoteFields.transaction_volume,
                QuoteFields.transaction_amount,
                QuoteFields.turnover_rate,
                QuoteFields.high,
                QuoteFields.low,
                QuoteFields.open,
            };
            if (_security.market.IsFutureOrSpot)
            {
                res.Add(QuoteFields.pre_settlement);
                res.Add(QuoteFields.settlement_price);
                res.Add(QuoteFields.position);
                res.Add(QuoteFields.position_increase_daily);
                res.Add(QuoteFields.transaction_volume);
                res.Add(QuoteFields.transaction_amount);

                res.Remove(QuoteFields.turnover_rate);
            }
            // Only the group main series gathers the fields of the other group series. A HashSet
            // removes duplicates, so the returned list order follows set order, not the order of
            // res.
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                HashSet<Field> request_fileds = new HashSet<Field>();
                foreach (Field f in res)
                {
                    request_fileds.Add(f);
                }
                GroupGather GatherOfGroup = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GatherOfGroup))
                {
                    foreach (SecuritySeriesPack serise in GatherOfGroup.all_other_serise)
                    {
                        // A position pack contributes nothing for securities that are not futures
                        // or spot: continue also skips its get_need_request_data_ids.
                        if (serise is CandlePositionPack) 
                        {
                            if(!_security.market.IsFutureOrSpot)
                            {
                                continue;
                            }
                        }
                        if (serise is CandleFundBarginHuntingPack)  //super
                        {
                            HashSet<Field> baseRequest = new HashSet<Field>()
                            {
                                QuoteFields.close,
                                    QuoteFields.high,
                                QuoteFields.low,
                                QuoteFields.open,
                                QuoteFields.ZDMR,
                                QuoteFields.ZDMC,
                                QuoteFields.BDMR,
                                QuoteFields.BDMC,
                            };
                            // Shown hunting pack: its price and ZD/BD fields are added. Hidden:
                            // those fields are removed from the set built so far, which also drops
                            // high, low and open from the base list; a later series whose own
                            // fields include them adds them back.
                            if (((IDoOtherRequestor)(serise as CandleFundBarginHuntingPack)).IsShow)
                            {
                                foreach (Field f in baseRequest)
                                {
                                    request_fileds.Add(f);
                                }
                            }
                            else
                            {
                                foreach (Field f in baseRequest)
                                {
                                    if (request_fileds.Contains(f))
                                    {
                                        request_fileds.Remove(f);
                                    }
                                }
                            }
                        }
                        // Each series' own field list is merged after the hunting-pack rule, so it
                        // can restore fields that rule removed.
                        List<Field> temp_res = serise.get_need_request_data_ids();
                        if (temp_res != null)
                        {
                            foreach (Field f in temp_res)
                            {
                                request_fileds.Add(f);
                            }
                        }
                    }
                    // Reached only when the group is registered; otherwise, or for non-main packs,
                    // the plain res list is returned.
                    return request_fileds.ToList();
                }
            }
            return res;
        }
        #region  请求数据  K线本身
        #region  请求
        /// <summary>
        /// Returns null for a bad security. Otherwise it clears the left-end flag, cancels the
        /// latest and DQLTG side requests, and sends the main request for candle_period ending at
        /// end_time with count rows. The caller attaches the reply handler.
        /// </summary>
        public override Requestor request_candle(string end_time, int count)
        {
            if (_security.IsBad)
            {
                return null;
            }
            candle_instance.get_instance().get_candle_info(m_group_manager_id).m_is_data_to_left_end = false;

            latest_requestor?.Cancel();
            latest_requestor = null;
            CandleRequestor?.Cancel();
            CandleRequestor = null;
            LtgCandleRequestor?.Cancel();
            LtgCandleRequestor = null;
            // Only charts inside a quotation chart group ask for the DQLTG side data; it uses the
            // financial candle period with the same end time and count as the main request.
            if (((IChartGroupConfigurable)Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi)).is_quotation_chart_group)
            {
                #region 请求代T昨结
                var request_list = new List<QuoteField>
                {
                    QuoteFields.DQLTG,
                };

                var daiTongArgs = new CandleRequestArgs(security, Periods.candle_financial, end_time,
                    count,
                    right_opt, request_list,
                    false);

                CandleRequestor = DataService.Current.Provider.SendRequest(daiTongArgs);
                // Success and failure go to the same handler; the handler returns early when the
                // failure payload is not ReplyData.
                CandleRequestor.DoneUI(OnReqCandleReplied);
                CandleRequestor.FailUI(OnReqCandleReplied);


                var ltgArguments = new CandleRequestArgs(security, Periods.candle_financial, end_time, count,
                    right_opt, new List<QuoteField>()
                    {
                        QuoteFields.DQLTG2,
                        QuoteFields.DQLTG3
                    }, false);

                LtgCandleRequestor = DataService.Current.Provider.SendRequest(ltgArguments);
                LtgCandleRequestor.DoneUI(OnLTGRequestReplied);
                LtgCandleRequestor.FailUI(OnLTGRequestReplied);
                #endregion
            }
            //去掉的内容，不请求
            List<Field> need_move_requestor = new List<Field>()
            {
                QuoteFields.ZDMR,
                QuoteFields.ZDMC,
                QuoteFields.BDMR,
                QuoteFields.BDMC
            };
            // Strips the ZD/BD fields unless the hunting pack is shown, after rebuilding
            // RequestList, so the main request below carries the current field set.
            ExtraRemoveFileds(need_move_requestor);
            var args = new CandleRequestArgs(_security, candle_period, end_time, count,
                right_opt, RequestList, false);

            var requestor = DataService.Current.Provider.SendRequest(args);
            return requestor;

        }
        /// <summary>
        /// Processes the reply and only then hands the requestor to GC_Timer_Instance.
        /// </summary>
        void OnReqCandleReplied(Requestor requestor, object o)
        {
            OnReqCandleReplied(o);
            GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
        }
        /// <summary>
        /// Keys rows with the same date rules as the main cache. Replies of two rows or fewer use
        /// calc_data_time for every row; longer replies use get_data_time, except the last row,
        /// which always goes through calc_data_time.
        /// </summary>
        void OnReqCandleReplied(object o)
        {
            ReplyData replied = o as ReplyData;
            if (replied == null) return;

            var cData = replied as CandleReplyData;
            bool is_plate_date = cData.data.Count <= 2;
            for (int i = 0; i < cData.data.Count; i++)
            {
                var dict = cData.data[i];
                string to_config_time_str = dict[QuoteFields.date_time].ValueAs<string>();
                DateTime data_time = is_plate_date ? calc_data_time(to_config_time_str) : get_data_time(to_config_time_str);
                if (i == cData.data.Count - 1)
                {
                    data_time = calc_data_time(to_config_time_str);
                }
                #region 代T昨结
                {
                    double LtgTmpValue = double.NaN;
                    if (DictionaryTimeToDQLTG.TryGetValue(data_time, out LtgTmpValue))
                    {
                        double daita = dict[QuoteFields.DQLTG].ValueAs<double>();
                        // An existing date is overwritten only by a positive value, so a later
                        // zero or negative reply cannot replace a stored one. A date seen for the
                        // first time is stored with whatever value it has.
                        if (daita > 0)  //防止后弹数据覆盖正确值
                        {
                            DictionaryTimeToDQLTG[data_time] = daita;
                        }
                    }
                    else
                    {
                        DictionaryTimeToDQLTG.Add(data_time, dict[QuoteFields.DQLTG].ValueAs<double>());
                    }
                }
                #endregion
            }
        }
        /// <summary>
        /// Same wrapper pattern as OnReqCandleReplied: process first, then hand the requestor to
        /// GC_Timer_Instance.
        /// </summary>
        void OnLTGRequestReplied(Requestor requestor, object o)
        {
            OnLTGRequestReplied(o);
            GC_Timer_Instance.GetInstance().AddNewRequest(requestor);
        }
        /// <summary>
        /// Stores a date only when DQLTG3 is good and non-zero and DQLTG2 is good. DQLTG2 is parsed
        /// as yyyyMMdd with the current culture into last_time, and DQLTG3 becomes l_changed.
        /// </summary>
        void OnLTGRequestReplied(object o)
        {
            ReplyData replied = o as ReplyData;
            if (replied == null) return;
            var cData = replied as CandleReplyData;
            bool is_plate_date = cData.data.Count <= 2;
            for (int i = 0; i < cData.data.Count; i++)
            {
                var dict = cData.data[i];
                string to_config_time_str = dict[QuoteFields.date_time].ValueAs<string>();
                DateTime data_time = is_plate_date ? calc_data_time(to_config_time_str) : get_data_time(to_config_time_str);
                L my_tmp_ltg = new L();
                FieldValue ltg = dict[QuoteFields.DQLTG3];
                FieldValue update_date = dict[QuoteFields.DQLTG2];
                // For a date already present, the fetched entry's last_time and l_changed are
                // assigned; for a new date, an entry is added only when the value checks pass.
                if (DictionaryTimeToL.TryGetValue(data_time, out my_tmp_ltg))
                {
                    if (!ltg.IsBad && ltg.ValueAs<double>() != 0 && !update_date.IsBad)
                    {
                        my_tmp_ltg.last_time = DateTime.ParseExact(update_date.ToString(),
                            "yyyyMMdd",
                            CultureInfo.CurrentCulture);
                        my_tmp_ltg.l_changed = ltg.ValueAs<double>();
                    }
                }
                else
                {
                    if (!ltg.IsBad && ltg.ValueAs<double>() != 0 && !update_date.IsBad)
                    {
                        my_tmp_ltg = new L()
                        {
                            last_time = DateTime.ParseExact(update_date.ToString(),
                                "yyyyMMdd",
                                CultureInfo.CurrentCulture),
                            l_changed = ltg.ValueAs<double>()
                        };
                        DictionaryTimeToL.Add(data_time, my_tmp_ltg);
                    }
                }

            }
        }
        //se 用于代码，name用于展示名称
        public Requestor request_over_lap_candle(code_to_name se, string end_time, long start_time, bool is_Add = false)
        {
            // Returns null for a bad overlay security. The request always carries OHLC plus
            // prev_close. Its count argument is -start_time, the first axis date as a yyyyMMdd
            // number negated, and user_data carries the code_to_name and is_Add that
            // handle_request_over_lap_candle reads back.
            if (se._se.IsBad)
            {
                return null;
            }
            
            List<Field> list_need = new List<Field>()
            { QuoteFields.prev_close, QuoteFields.high, QuoteFields.low, QuoteFields.open, QuoteFields.close};

            var args = new CandleRequestArgs(se._se, candle_period, end_time, -start_time,
                                right_opt, list_need, false);
            args.user_data = new Tuple<code_to_name, bool>(se, is_Add);
            var requestor = DataService.Current.Provider.SendRequest(args);
            return requestor;
        }

        /// <summary>
        /// Asks for one row of the newest data with end time "0". It is skipped while the canvas is
        /// hidden, the cache is empty, the security is bad, or less than one second has passed
        /// since the last call; a call half a second after the previous one is dropped.
        /// </summary>
        public void requst_latest_candle_data()
        {
            if (!parent_canvas.IsVisible)
            {
                return;
            }
            if (group_main_series_cache_dic == null || group_main_series_cache_dic.Count <= 0)
            {
                return;
            }
            long now_tick_count = DateTime.Now.Ticks;
            if (_security.IsBad || (now_tick_count - pre_request_tick_count < TimeSpan.TicksPerSecond && group_main_series_cache_dic != null))
            {
                return;
            }
            pre_request_tick_count = now_tick_count;
            this._requestList = get_request_fields();


            // Only the newest latest-bar request is kept; an older one still pending is cancelled.
            latest_requestor?.Cancel();
            var args = new CandleRequestArgs(_security, candle_period, "0", 1,
                        right_opt, RequestList, false);
            latest_requestor = DataService.Current.Provider.SendRequest(args);
            latest_requestor.DoneUI(on_replied_latest);
        }

        private void on_replied_latest(Requestor req, ReplyData data)
        {
            on_replied_latest(data);
        }
        /// <summary>
        /// Merges the single latest row in latest mode. If the last candle was visible before the
        /// merge and the merge added a new date, the view scrolls so the new candle stays at the
        /// right edge; the group total count is updated afterwards.
        /// </summary>
        private void on_replied_latest(ReplyData replied)
        {

            CandleReplyData cData = (replied as CandleReplyData);
            if (cData.data.Count <= 0 || group_main_series_cache_dic == null || group_main_series_cache_dic.Count <= 0)
            {
                return;
            }

            // Read before CacheCandleSeriesData, because after the merge a new last date may
            // already lie outside the window.
            bool show_on_right_end = is_last_point_can_see();
            int count_before_combine = group_main_series_cache_dic.Keys.Count;
            CacheCandleSeriesData(cData, true);
            if (show_on_right_end && group_main_series_cache_dic.Keys.Count > count_before_combine)
            {
                scroll_to_end(group_main_series_cache_dic.Keys.ToList());
            }
            update_series_data(true);
            candle_instance.get_instance().get_candle_info(m_group_manager_id).m_total_count = get_cache_count();
        }
        #endregion
        #endregion
        #region 在上面叠加指标，得到

        /// <summary>
        /// Getter and setter work on CurrentShowPack. Assigning null detaches the current pack's
        /// series and restores the empty title bar and the disabled settings icon. A different pack
        /// replaces the series on the canvas and reloads its parameters. Either case, and assigning
        /// the same pack, ends with a full redraw while the widget is visible, except the early
        /// return below.
        /// </summary>
        public CandleBasePack cur_show_pack
        {
            set
            {
                chart_group_Widget chart_group = null;
                if (value == null)
                {
                    if (CurrentShowPack != null)
                    {
                        foreach (BaseSeries cbs in CurrentShowPack.list_series)
                        {
                            parent_canvas.remove_series(cbs);
                        }
                    }

                    CurrentShowPack = null;
                    chart_group = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);
                    if (chart_group != null)
                    {
                        chart_group.FillTitleBarContent(null, this.GetType());
                    }
                    if (parent_chart_navi.core_chart.set_button != null)
                    {
                        WeldalioIcon icon = new WeldalioIcon("DrawingGroup.SettingsDisable");
                        parent_chart_navi.core_chart.set_button.Content = icon;
                    }
                }
                else if (CurrentShowPack != value)
                {
                    if (CurrentShowPack != null)
                    {
                        foreach (BaseSeries cbs in CurrentShowPack.list_series)
                        {
                            parent_canvas.remove_series(cbs);
                        }
                    }
                    else
                    {
                        // The enabled settings icon is set only when no pack was shown before;
                        // when one pack replaces another, the icon stays as it is.
                        if (parent_chart_navi.core_chart.set_button != null)
                        {
                            WeldalioIcon icon = new WeldalioIcon("DrawingGroup.Settings");
                            parent_chart_navi.core_chart.set_button.Content = icon;
                        }
                    }
                    foreach (BaseSeries cbs in value.list_series)
                    {
                        parent_canvas.add_series(cbs, false);
                    }

                    CurrentShowPack = value;
                    // Parameters are loaded and the pack's cache is cleared before drawing, so the
                    // pack recalculates from the main cache.
                    CurrentShowPack.load_param(true);
                    CurrentShowPack.ClearDataCache();
                    if (CurrentShowPack.list_param.Count == 0)
                    {
                        // A pack without parameters returns here without the redraw at the end of
                        // the setter.
                        return;
                    }
                    // The largest parameter becomes the minimum extra history to fetch; parameters
                    // 5, 10 and 20 with additional_request_count 0 raise it to 20, and it never
                    // shrinks here.
                    int max_need_value = CurrentShowPack.list_param.Max();
                    additional_request_count = max_need_value > additional_request_count ? max_need_value : additional_request_count;
                }
                if (parent_chart_navi != null && parent_chart_navi.IsVisible)
                {
                    update_series_data(false);
                }
            }
            get
            {
                return CurrentShowPack;
            }
        }
        #endregion

        #region info_mine
        /// <summary>
        /// Asks for the info-mine list ending at endtime, sized to the number of visible candles.
        /// </summary>
        public Requestor info_mine_request(DateTime endtime)
        {
            visible_count();
            var info_mine_req = new InfoMineHistoryListRequestArgs(_security, endtime, visible_count());
            return DataService.Current.Provider.SendRequest(info_mine_req);
        }
        /// <summary>
        /// Showing the bar adds the marker series once and, when rows are cached, requests
        /// info-mine data ending at the first cached date; with an empty cache it returns after
        /// adding the series. Hiding only removes the series.
        /// </summary>
        public void set_is_show_info_mine_bar(bool is_show)
        {
            IsNeedInfoMineBar = is_show;
            if (is_show)
            {
                if (!parent_canvas.serieses.Contains(InfoMineSeries))
                {
                    parent_canvas.add_series(InfoMineSeries, false);
                }
                //当没有数据时headers请求完毕立马发送一个请求
                if (parent_canvas != null && group_main_series_cache_dic != null)
                {
                    List<DateTime> sorted_time = group_main_series_cache_dic.Keys.ToList();
                    if (sorted_time == null || sorted_time.Count <= 0) return;
                    DateTime begin_time = sorted_time[0];
                    info_mine_request_strat(begin_time);
                }
            }
            else
            {
                if (parent_canvas.serieses.Contains(InfoMineSeries))
                {
                    parent_canvas.remove_series(InfoMineSeries);
                }
            }
        }

        #endregion



        #region 缓存数据

        /// <summary>
        /// Binary search by date: ma_series_data.points must be sorted by date for
        /// polyline_point_date_compare. A missing date returns 0, which cannot be told apart from a
        /// real 0 value.
        /// </summary>
        private double get_ma_form_series_data(DateTime dt, polyline_series_data ma_series_data)
        {
            var so = new polyline_point { date_time = dt, value = 0.0 };
            int binary_ten = ma_series_data.points.BinarySearch(so, new polyline_point_date_compare());
            if (binary_ten >= 0)
            {
                return ma_series_data.points[binary_ten].value;
            }
            return 0;
        }

        #region request_ing

        /// <summary>
        /// Plain merge, with every reply row allowed to overwrite cached fields.
        /// </summary>
        public override int CacheCandleSeriesData(CandleReplyData candle_replied)
        {

            return CacheCandleSeriesData(candle_replied, false);



        }

        /// <summary>
        /// Merges reply rows into the shared cache and returns how many new dates were added, never
        /// below 0. Only the group main series writes; others return 0. Example: 100 cached dates
        /// and 251 rows of which 1 date is already cached give 350 dates and a return of 250.
        /// </summary>
        public override int CacheCandleSeriesData(CandleReplyData candle_replied, bool is_latest)
        {
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                //还没有初始化视图时,这个属性默认字典为空
                if (group_main_series_cache_dic == null)
                {
                    group_main_series_cache_dic = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
                }

                // Reset per batch so each row's prev_close is the previous row's close within this
                // reply; the first row keeps the prev_close the server sent.
                pre_close = double.NaN;
                //将cache中已有的数据保存起来
                int count_before_combine = group_main_series_cache_dic.Count;
                // Replies of at most two rows are treated differently when keying: every row goes
                // through the base-time calculation.
                bool is_plate_date = candle_replied.data.Count <= 2;

                DateTime lastKey = DateTime.MaxValue;
                int features = candle_replied.data.Count;
                for (int i = 0; i < features; i++)
                {

                    var dict = candle_replied.data[i];
                    //读取dict中最关键的time数据
                    DateTime data_time;
                    bool ContainDataTime;
                    try
                    {
                        if (candle_replied.period.IsMinute)
                        {
                            // Minute rows carry a numeric time that Helpers.from_garvitia_time
                            // turns into a DateTime.
                            var time = Helpers.from_garvitia_time((long)dict[QuoteFields.date_time].ValueAs<long>());
                            if (_security.market.IsFutureOrSpot)
                            {
                                // For futures and spot, only the last row may be re-keyed. It
                                // keeps its time when that time is already cached or lies exactly
                                // one period after the previous row, for example 10:05 after 10:00
                                // on 5-minute candles. Otherwise it takes
                                // converter.GetNextRoundMinuteTime from the previous row.
                                if (i == features - 1)
                                {
                                    if (features > 1)
                                    {
                                        TimeSpan span = time - lastKey;
                                        if (group_main_series_cache_dic.ContainsKey(time) || span.TotalMinutes == converter.GetMinutes(candle_period))
                                        {
                                            data_time = time;
                                        }
                                        else
                                        {
                                            data_time = converter.GetNextRoundMinuteTime(security, lastKey, converter.GetMinutes(candle_period));
                                        }
                                    }
                                    else//k线较少的情况
                                    {
                                        // A single-row reply has no previous row to step from, so
                                        // the time is aligned with calc_base_time.
                                        data_time = converter.calc_base_time(security, candle_period, time);
                                    }
                                }
                                else
                                {
                                    data_time = time;
                                }
                                lastKey = time;
                            }
                            else
                            {
                                // Other markets use the raw time except in short replies, and the
                                // last row is always aligned with calc_base_time.
                                data_time = is_plate_date ? converter.calc_base_time(security, candle_period, time) : time;
                                if (i == features - 1)
                                {
                                    data_time = converter.calc_base_time(security, candle_period, time);
                                }
                            }

                        }
                        else
                        {
                            // Non-minute periods carry date strings; the same rule applies, with
                            // calc_data_time for short replies and for the last row.
                            string to_config_time_str = dict[QuoteFields.date_time].ValueAs<string>();
                            data_time = is_plate_date ? calc_data_time(to_config_time_str) : get_data_time(to_config_time_str);
                            if (i == features - 1)
                            {
                                data_time = calc_data_time(to_config_time_str);
                            }
                        }




                    }
                    catch (Exception)
                    {
                        // A row whose time cannot be converted is skipped entirely and does not
                        // update pre_close.
                        continue;
                    }
                   
                    if (!double.IsNaN(pre_close))
                    {
                        dict[QuoteFields.prev_close] = new FieldValue(pre_close);
                    }
                    
                    pre_close = dict[QuoteFields.close].ValueAs<double>();

                    ContainDataTime = group_main_series_cache_dic.ContainsKey(data_time);



                    // In latest mode, rows for dates already cached are left alone except the last
                    // row, which always overwrites. Otherwise every row is written. Fields are
                    // copied key by key, so fields absent from the reply keep their cached values.
                    if (!(is_latest & ContainDataTime) || i == features - 1)
                    {
                        if (!ContainDataTime)
                        {
                            group_main_series_cache_dic.Add(data_time, new Dictionary<Field, FieldValue>());
                        }
                        foreach (var kk in dict)
                        {
                            group_main_series_cache_dic[data_time][kk.Key] =
                                            kk.Value;
                        }
                    }
                }
                int count_after_combine = group_main_series_cache_dic.Count;

                return count_after_combine - count_before_combine < 0 ? 0 : count_after_combine - count_before_combine;
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// Maps a mouse x to a date and whether that date is the current trade date. Slots are
        /// interval_width + point_width wide after the margin and y-axis: with margin 0, axis 60,
        /// interval 2 and point 8, x = 95 gives ceil(3.5) - 1 = 3. An empty cache returns a default
        /// date with false.
        /// </summary>
        public KeyValuePair<DateTime, bool> HistoryMouseXToDateTime(double mouse_x)
        {
            // When the time-zone service knows a trade date, the flag compares yyyyMMdd strings
            // with it; otherwise the flag is true only for the last cached date.
            string base_time_setting = time_zone_market_info_service.instance.GetTradeDate(_security);
            if (group_main_series_cache_dic == null || group_main_series_cache_dic.Count == 0)
                return new KeyValuePair<DateTime, bool>(new DateTime(), false);
            DateTime the_last_time_data = group_main_series_cache_dic.Last().Key;
            candle_info the_cur_candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int hit_index = (int)Math.Ceiling((mouse_x - parent_canvas.default_margin_x - parent_canvas.axis_y_area.Width) / (the_cur_candle_info.interval_width + the_cur_candle_info.point_width)) - 1;
            DateTime cur_time = new DateTime();
            // A non-positive index clamps to 0, but a mouse left of the y-axis reports the last
            // axis date. An index past the axis count also reports the last date.
            if (hit_index <= 0)
            {
                hit_index = 0;
                if (mouse_x < parent_canvas.axis_y_area.Width)
                {

                    cur_time = parent_canvas.axis_x.index_to_value(parent_canvas.axis_x.get_count() - 1);
                    if (!string.IsNullOrEmpty(base_time_setting))
                    {
                        return new KeyValuePair<DateTime, bool>(cur_time, base_time_setting == cur_time.ToString("yyyyMMdd"));
                    }
                    else
                    {
                        return cur_time == the_last_time_data ? new KeyValuePair<DateTime, bool>(cur_time, true) : new KeyValuePair<DateTime, bool>(cur_time, false);
                    }
                }
            }
            else if (hit_index >= parent_canvas.axis_x.get_count())
            {

                cur_time = parent_canvas.axis_x.index_to_value(parent_canvas.axis_x.get_count() - 1);
                if (!string.IsNullOrEmpty(base_time_setting))
                {
                    return new KeyValuePair<DateTime, bool>(cur_time, base_time_setting == cur_time.ToString("yyyyMMdd"));
                }
                else
                {
                    return cur_time == the_last_time_data ? new KeyValuePair<DateTime, bool>(cur_time, true) : new KeyValuePair<DateTime, bool>(cur_time, false);
                }
            }
            cur_time = parent_canvas.axis_x.index_to_value(hit_index);
            if (!string.IsNullOrEmpty(base_time_setting))
            {
                return new KeyValuePair<DateTime, bool>(cur_time, base_time_setting == cur_time.ToString("yyyyMMdd"));
            }
            else
            {
                return cur_time == the_last_time_data ? new KeyValuePair<DateTime, bool>(cur_time, true) : new KeyValuePair<DateTime, bool>(cur_time, false);
            }



        }

        public override int get_cache_count()
        {
            if (group_main_series_cache_dic == null)
                return 0;
            return group_main_series_cache_dic.Count();
        }

        /// <summary>
        /// Fetches 251 older rows ending at the period end of the first cached date, but only when
        /// the previous main request has finished with success or failure; the reply goes to
        /// HandleFrontRequestReplied with offset. Otherwise, including when no requestor exists, it
        /// moves the start index one step left and redraws from the cache.
        /// </summary>
        public override void request_more_data(int offset)
        {

            if (group_main_series_cache_dic.Any())
            {
                DateTime first_key_data = group_main_series_cache_dic.Keys.ToList()[0];
                #region 250 条数据请求
                if (requestor != null && (requestor._state == RequestState.Fail || requestor._state == RequestState.Success))
                {
                    int next_request_count = 251;
                    requestor = request_candle(this.get_end_time_by_period(first_key_data, candle_period), next_request_count);
                    if (IsNeedInfoMineBar)
                    {
                        info_mine_request_strat(first_key_data);
                    }

                    requestor?.DoneUI((req, data) =>
                    {
                        HandleFrontRequestReplied(data, offset);
                        data = null;
                        GC_Timer_Instance.GetInstance().AddNewRequest(req);
                    });
                }
                else
                {

                    // Used while a request is still running or none exists: the window moves
                    // within the cached rows.
                    candle_instance.get_instance().get_candle_info(m_group_manager_id).m_plot_start_index--;
                    parent_canvas.axis_x.clear();
                    update_series_data(false);
                }
                #endregion

            }

        }

        /// <summary>
        /// Fetches visible_count() + additional_request_count older rows, for example 200 + 60 =
        /// 260, ending at the first cached date; counts at or below 0 send nothing, and counts of
        /// 10000 or more are capped at 9999.
        /// </summary>
        public override void request_more_ave_data()
        {
            if (group_main_series_cache_dic.Any())
            {
                DateTime first_key_data = group_main_series_cache_dic.Keys.ToList()[0];
                int request_candle_count = visible_count() + additional_request_count;
                if (request_candle_count <= 0)
                {
                    return;
                }
                if (request_candle_count >= 10000)
                {
                    request_candle_count = 9999;
                }
                requestor = request_candle(this.get_end_time_by_period(first_key_data, candle_period), request_candle_count);
                if (requestor != null)
                    requestor.DoneUI((req, data) =>
                    {
                        var panel = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                        // A reply of 10 rows or fewer, while the panel is not flagged
                        // m_is_candle_reply, marks the data as reaching its left end.
                        if (((CandleReplyData)data).data.Count <= 10 && !panel.m_is_candle_reply)
                        {
                            panel.m_is_data_to_left_end = true;
                        }

                        on_replied(data);
                        data = null;
                        GC_Timer_Instance.GetInstance().AddNewRequest(req);
                    });
            }

        }
        #endregion
        #region
        /// <summary>
        /// Close of the row before index; index 0 uses its own close, and a negative index returns
        /// 0.
        /// </summary>
        private double get_pre_close(int index, CandleReplyData candle_replied)
        {
            if (index >= 0)
                return candle_replied.data[index - 1 >= 0 ? index - 1 : 0][QuoteFields.close].ValueAs<double>();
            return 0;
        }
        /// <summary>
        /// An empty or missing reply clears the whole drawing. For the group main series, the
        /// trading session from the time-zone service is applied to the security profile before the
        /// rows are cached, and the group total count is updated after drawing.
        /// </summary>
        public override void on_replied(ReplyData replied)
        {
            var cData = replied as CandleReplyData;
            if (cData.data == null || cData.data.Count <= 0)
            {
                clear_draw();
                return;
            }
            if (m_group_manager_id > 0 && _is_main_serise_in_group)
            {
                #region 增加缓存数据的规则

                #region 用于历史分时
                string session = time_zone_market_info_service.instance.GetSession(security);
                if (!string.IsNullOrEmpty(session))
                {
                    security.profile.change_trading_sessions(session);
                }
                #endregion

                // Exceptions while caching or drawing are swallowed, so the total count below is
                // still updated.
                try
                {
                    CacheCandleSeriesData(cData);
                    update_series_data(false);
                }
                catch (Exception)
                {

                }
                #endregion
                candle_instance.get_instance().get_candle_info(m_group_manager_id).m_total_count = get_cache_count();
            }
        }
        /// <summary>
        /// Reads the close of each listed time from the shared cache into a local list; a time that
        /// is not cached throws KeyNotFoundException.
        /// </summary>
        public void calculate_average_data(List<DateTime> list_time, int count, int dic_index)
        {
            List<double> list = new List<double>();
            for (int i = 0; i < list_time.Count; i++)
            {
                Dictionary<Field, FieldValue> dic = group_main_series_cache_dic[list_time[i]];
                double cur_close = get_value(dic, QuoteFields.close);
                list.Add(cur_close);
            }
        }

        /// <summary>
        /// Builds the visible candle and marker data from sorted_time, sets the y range and axis
        /// type, and refreshes the overlay pack. It returns the last drawn date, or DateTime(1,1,1)
        /// when none is drawn, and leaves in last_time_before the date before it. need_stop is set
        /// when reset_start_index asks to stop.
        /// </summary>
        public DateTime GetSeriesData(List<DateTime> sorted_time, ref bool need_stop, bool is_lastest_update, ref DateTime last_time_before)
        {
            candle_info cur_candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            // A negative start index, as left by ClearDataCache, lets reset_start_index pick the
            // window.
            if (cur_candle_info.m_plot_start_index < 0)
            {
                need_stop = reset_start_index(sorted_time);
                if (need_stop)
                {
                    return new DateTime();
                }
            }
            else if (sorted_time.Count() - cur_candle_info.m_plot_start_index < this.visible_count())
            {
                // When fewer rows remain than fit on screen, show_blank (set by drag_candle) keeps
                // the index and only clamps it to the last row; otherwise the window is reset.
                if (candle_instance.get_instance().show_blank)
                {
                    if (cur_candle_info.m_plot_start_index >= sorted_time.Count())
                    {
                        cur_candle_info.m_plot_start_index = sorted_time.Count() - 1;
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
            // An active zoom lock overrides the candle widths and config_index, but only on the
            // quotation page and only while is_key_raised is false.
            if (IsInQuotationPage && !candle_instance.get_instance().lock_candle_zoom_info.is_key_raised && candle_instance.get_instance().lock_candle_zoom_info.is_lock())
            {
                cur_candle_info.point_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width;
                cur_candle_info.interval_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width;
                config_index = candle_instance.get_instance().lock_candle_zoom_info.config_index;
            }

            int begin_index, end_index;
            if (cur_candle_info.m_plot_start_index <= sorted_time.Count - 1)
            {
                begin_index = cur_candle_info.m_plot_start_index;
            }
            else
            {
                begin_index = sorted_time.Count;
            }
            // The window runs from the start index for visible_count() rows, cut at the row count:
            // 500 rows, start 400 and 120 visible give end 500 and 100 candles.
            if (cur_candle_info.m_plot_start_index + this.visible_count() <= sorted_time.Count - 1)
            {
                end_index = cur_candle_info.m_plot_start_index + this.visible_count();
            }
            else
            {
                end_index = sorted_time.Count;
            }

            MainCandleSeriesData = new candle_series_data();
            InfoMineSeriesData = new discrete_series_data();
            MainCandleSeriesData.stick_interval = cur_candle_info.interval_width;
            MainCandleSeriesData.stick_width = cur_candle_info.point_width;
            InfoMineSeriesData.stick_interval = cur_candle_info.interval_width;
            InfoMineSeriesData.stick_width = cur_candle_info.point_width;
            InfoMineSeries.is_mouse_left_button_down = false;
            DateTime min_time_before = new DateTime(1, 1, 1);

            // The close just before the window becomes pre_close of the series, used for the first
            // candle's colour; it is set only when the start index is above 0 and the previous
            // index is below the last row.
            if (cur_candle_info.m_plot_start_index > 0)
            {
                int prev_close_index = cur_candle_info.m_plot_start_index - 1;
                if (prev_close_index < sorted_time.Count - 1)
                {
                    DateTime prev_close_time = sorted_time[prev_close_index];
                    if (group_main_series_cache_dic.ContainsKey(prev_close_time))
                    {
                        Dictionary<Field, FieldValue> cur_dic = group_main_series_cache_dic[prev_close_time];
                        MainCandleSeriesData.pre_close = get_value(cur_dic, QuoteFields.close);
                    }
                }

            }
            for (int i = begin_index; i < end_index; ++i)
            {
                if (i > sorted_time.Count - 1 || sorted_time.Count == 0)
                {
                    break;
                }
                DateTime cur_time = sorted_time[i];
                min_time_before = cur_time;
                // For the first row (index 0) the row itself is used. After the loop, this holds
                // the date just before the last drawn candle, which title updates use as the
                // previous date.
                last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                if (group_main_series_cache_dic.ContainsKey(cur_time))
                {

                    Dictionary<Field, FieldValue> cur_dic = group_main_series_cache_dic[cur_time];
                    double high = get_value(cur_dic, QuoteFields.high);
                    double low = get_value(cur_dic, QuoteFields.low);
                    double open = get_value(cur_dic, QuoteFields.open);
                    double close = get_value(cur_dic, QuoteFields.close);
                    // Missing high, low or open fall back to close, so a close-only row draws as a
                    // flat candle.
                    high = double.IsNaN(high) ? close : high;
                    low = double.IsNaN(low) ? close : low;
                    open = double.IsNaN(open) ? close : open;
                    candle_point mcp = new candle_point(cur_time, high, low,
                        open, close);
                    MainCandleSeriesData.points.Add(mcp);
                    if (info_mine_cache_dic.Count > 0)
                    {
                        string news_title = string.Empty;
                        if (info_mine_cache_dic.TryGetValue(cur_time, out news_title))
                        {
                            InfoMineSeriesData.points.Add(new discrete_point(news_title, cur_time));
                        }
                    }
                }

            }
            // Empty data has NaN extremes, which become 0 so the range calculation gets numbers.
            double Min = double.IsNaN(MainCandleSeriesData.lowest) ? 0 : MainCandleSeriesData.lowest;
            double Max = double.IsNaN(MainCandleSeriesData.highest) ? 0 : MainCandleSeriesData.highest;

            parent_canvas.axis_x.clear();
            candle_event event_ = parent_chart_navi.core_chart.find_stack_grid_nogrid() as candle_event;
            // The event strip height as a share of the plot height extends the lower bound: low
            // 10, high 20, strip 50 and plot 250 give a ratio of 0.2 and a lower bound of 8 before
            // calc_candle_axis_info.
            double up_margin = event_ != null && parent_canvas.plot_area.Height > 0 ? event_.canvas_height / parent_canvas.plot_area.Height : 0;
            double down_margin = up_margin;
            var tempData = new calc_candle_axis_info(Min - (down_margin) * (Max - Min), Max);

            if (cur_show_pack != null)
            {
                //得到新的主图估算的最高和最低
                if (!is_lastest_update)
                {
                    // The overlay pack's security is set on full updates only; latest updates
                    // assume it is already set.
                    cur_show_pack.security = security;
                }
                cur_show_pack.UpdateSeriseFromMainSeries(is_lastest_update);

                // The overlay pack's max and min widen the range unless they are NaN or -1, which
                // are treated as having no value.
                pack_and_cur_pack_max = ((double.IsNaN(cur_show_pack.max)) || cur_show_pack.max == -1d) ? tempData.m_maxprice : Math.Max(tempData.m_maxprice, cur_show_pack.max);
                pack_and_cur_pack_min = ((double.IsNaN(cur_show_pack.min)) || cur_show_pack.min == -1d) ? tempData.m_minprice : Math.Min(tempData.m_minprice, cur_show_pack.min);

            }
            else
            {
                pack_and_cur_pack_max = tempData.m_maxprice;
                pack_and_cur_pack_min = tempData.m_minprice;
            }

            #region 多序列
            // A latest update assigns the data and redraws the overlay pack at once; a full update
            // instead resets axis labels, the 8-part x layout and the y grid from
            // calc_candle_axis_info's layout.
            if (is_lastest_update)
            {

                MainCandleSeries.series_data = MainCandleSeriesData;
                if (cur_show_pack != null)
                {
                    foreach (var cbs in cur_show_pack.list_series)
                    {
                        if (MainCandleSeriesData.points.Count != 0)
                        {
                            if (cbs is polyline_series)
                            {
                                (cbs as polyline_series).base_value_for_y_percent = MainCandleSeriesData.points[0].open;
                            }
                            else if (cbs is number_line_series)
                            {
                                (cbs as number_line_series).base_value_for_y_percent = MainCandleSeriesData.points[0].open;
                            }
                        }
                    }
                    cur_show_pack.plot_series_data();
                }
            }
            else
            {
                parent_canvas.axis_y.show_base_zero = false;
                parent_canvas.axis_ya.show_base_zero = false;
                parent_canvas.axis_y.show_last_label = false;
                parent_canvas.axis_ya.show_last_label = false;
                parent_canvas.axes.x_ratios = Misc.average_layout(8);
                parent_canvas.axes.y_ratios = Misc.convert_to_actual_layout_ex(tempData.user_layout);
                parent_canvas.grid_lines.y_ratios = Misc.convert_to_actual_layout_ex(tempData.user_layout);
                parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);


                // The y-axis format follows the security's price decimals, for example "F2" for 2
                // decimals.
                parent_canvas.axis_y.format_string = "F" + _security.profile.price_decimal.ToString();
                parent_canvas.axis_ya.format_string = "F" + _security.profile.price_decimal.ToString();
                parent_canvas.axis_x.family = family;
            }

            // The global axis type string chooses percent, log or price scaling; any other value
            // falls back to price.
            if (ChangeAxisType.change_axis_type == axis_type.precent.ToString())
            {
                change_axis_y_type(axis_type.precent, MainCandleSeriesData);
            }
            else if (ChangeAxisType.change_axis_type == axis_type.log.ToString())
            {
                change_axis_y_type(axis_type.log, MainCandleSeriesData);
            }
            else
            {
                change_axis_y_type(axis_type.price, MainCandleSeriesData);
            }

            MainCandleSeries.series_data = MainCandleSeriesData;
            if (cur_show_pack != null)
            {
                if (MainCandleSeriesData.points.Count != 0)
                {
                    foreach (BaseSeries cbs in cur_show_pack.list_series)
                    {
                        // Percent-mode lines of the overlay pack use the first visible candle's
                        // open as their zero base.
                        if (cbs is polyline_series)
                        {
                            (cbs as polyline_series).base_value_for_y_percent = MainCandleSeriesData.points[0].open;
                        }
                        else if (cbs is number_line_series)
                        {
                            (cbs as number_line_series).base_value_for_y_percent = MainCandleSeriesData.points[0].open;
                        }
                    }
                }
                cur_show_pack.plot_series_data();
            }
            #endregion
            InfoMineSeries.series_data = InfoMineSeriesData;
            if (event_ != null)
            {
                // Event markers are requested for the drawn candles together with the
                // DictionaryTimeToL data.
                event_.start_all_request(_security, parent_chart_navi.ParentModule, MainCandleSeriesData, candle_period, right_opt, DictionaryTimeToL);
            }
            return min_time_before;
        }
        /// <summary>
        /// Returns NaN both for a missing field and for a bad value, so callers can treat both as
        /// absent.
        /// </summary>
        public double get_value (Dictionary<Field, FieldValue> dic, QuoteField field)
        {
            FieldValue fieldValue;
            if (dic.TryGetValue(field, out fieldValue))
            {
                if (!fieldValue.IsBad)
                {
                    return fieldValue.ValueAs<double>();
                }
                else
                {
                    return double.NaN;
                }
            }
            else
            {
                return double.NaN;
            }
        }
        /// <summary>
        /// Reattaches the last built data objects without recomputing them, used after an axis
        /// range change.
        /// </summary>
        public override void plot_series_data()
        {
            MainCandleSeries.series_data = MainCandleSeriesData;
            InfoMineSeries.series_data = InfoMineSeriesData;
        }
        #endregion

        #region title_bar update
        /// <summary>
        /// In highlight-tick groups the multi top bar gets the summary for select_time. Otherwise
        /// only the first call, when no overlay pack is shown, fills an empty title bar and sets
        /// the disabled settings icon; every non-highlight call clears is_init.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (parent_chart_Widget == null)
                return;

            if (parent_chart_Widget.chart_style_type == ChartGroupType.highlight_tick)
            {
                parent_chart_Widget.mulityTopBarUpdate(summary_from_position(select_time, select_time));
                return;
            }

            if (is_init && CurrentShowPack == null)
            {
                if (parent_chart_Widget == null)
                    return;
                parent_chart_Widget.FillTitleBarContent(null, this.GetType());
                if (parent_chart_navi.core_chart.set_button != null)
                {
                    WeldalioIcon icon = new WeldalioIcon("DrawingGroup.SettingsDisable");
                    parent_chart_navi.core_chart.set_button.Content = icon;
                }
            }

            is_init = false;

        }
        #endregion
        #region 更新
        /// <summary>
        /// Deletes the locally cached candle table for this security, period and rights option,
        /// then restarts the data feed.
        /// </summary>
        public void ClearCandleCache()
        {
            CandleDataCache.Current.DeleteTable(_security, candle_period, right_opt);
            RestartDataFeed();
        }
        /// <summary>
        /// Returns true for every pair of times.
        /// </summary>
        public bool IsNeedReCalDicData(DateTime begin_time, DateTime end_time)
        {
            return true;
        }
        /// <summary>
        /// Redraws from the shared cache. is_lastest_update true is the light path used for pushes
        /// and resizes; false is a full redraw that also resets axes, reloads overlays and runs the
        /// drawline reload command. An empty cache clears the drawing; a null cache returns early.
        /// </summary>
        public override void update_series_data(bool is_lastest_update)
        {
            if (cur_show_pack != null)
            {
                // Parameters depend on the period, so a period change reloads them before drawing.
                if (last_sel_period.Key != candle_period.Key)
                {
                    cur_show_pack.load_param(true);
                    last_sel_period = candle_period;
                }
            }
            if (group_main_series_cache_dic == null)
            {
                return;
            }
            #region 叠加 预先处理
            // Full updates take overlay candle series off the canvas; load_all_over_lap adds them
            // again later in this method on the quotation page.
            if (!is_lastest_update)
            {
                foreach (candle_series cs in list_over_lap_candle)
                {
                    if (parent_canvas.serieses.Contains(cs))
                    {
                        parent_canvas.remove_series(cs);
                    }
                }
            }

            #endregion

            candle_info cur_candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            if (IsInQuotationPage && !candle_instance.get_instance().lock_candle_zoom_info.is_key_raised && candle_instance.get_instance().lock_candle_zoom_info.is_lock())
            {
                cur_candle_info.point_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width;
                cur_candle_info.interval_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width;
                config_index = candle_instance.get_instance().lock_candle_zoom_info.config_index;
            }
            
            if (group_main_series_cache_dic.Any())
            {
                List<DateTime> sorted_time = group_main_series_cache_dic.Keys.ToList();
                bool need_stop = false;

                DateTime last_time_before = new DateTime(1, 1, 1);
                //更新完数据了
                DateTime min_time_before = GetSeriesData(sorted_time, ref need_stop, is_lastest_update, ref last_time_before);
                // reset_start_index asked to stop, so nothing else is refreshed in this pass.
                if (need_stop) return;
                chart_group_Widget ParentGroup = Helpers.get_nearest_parent_with_type<chart_group_Widget>(this.parent_chart_navi);
                if (IsInQuotationPage || ParentGroup.chart_style_type == ChartGroupType.highlight_tick)
                {
                    UpdateTitleData(last_time_before, min_time_before);
                }
                if (is_lastest_update)
                {
                    if (ParentGroup == null)
                    {
                        return;
                    }
                    ParentGroup.to_update_float_window();
                }



                #region deeple

                if (m_group_manager_id > 0 && _is_main_serise_in_group)
                {
                    GroupGather GatherOfGroup = null;
                    if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GatherOfGroup))
                    {
                        // If the pointer is over any group chart or over this group, the other
                        // series keep the titles set by mouse movement; titles follow the last
                        // drawn candle only when the pointer is elsewhere.
                        bool isKChartMouseOver = false;
                        foreach (SecuritySeriesPack serise in GatherOfGroup.all_other_serise)
                        {
                            if (serise.parent_chart_navi.IsMouseOver)
                            {
                                isKChartMouseOver = true;
                            }
                        }
                        if (ParentGroup.IsMouseOver)
                        {
                            isKChartMouseOver = true;
                        }
                        foreach (SecuritySeriesPack serise in GatherOfGroup.all_other_serise)
                        {
                            if (serise.parent_chart_navi.IsVisible)
                            {
                                // Only the first redraw after StartDataFeed reloads the parameters
                                // of the group series; visible series are then refreshed from the
                                // main cache.
                                if (is_first_load_cur_pack)
                                {
                                    serise.load_param(true);
                                }
                                serise.UpdateSeriseFromMainSeries(is_lastest_update);
                            }
                        }
                        foreach (SecuritySeriesPack serise in GatherOfGroup.all_other_serise)
                        {
                            if (!isKChartMouseOver)
                            {
                                //改为视图和K线的mouse_over判断
                                serise.UpdateTitleData(last_time_before, min_time_before);
                            }
                        }
                    }
                }
                #endregion


                // Runs on the first load and on every full redraw. Clearing is_first_load_cur_pack
                // here prevents the next full redraw from reloading group parameters again.
                if (is_first_load_cur_pack || !is_lastest_update)
                {
                    if (MainCandleSeries != null && MainCandleSeries.series_data != null && MainCandleSeries.series_data is candle_series_data)
                    {
                        cur_candle_info.m_visble_kline_count = (MainCandleSeries.series_data as candle_series_data).points.Count;
                        cur_candle_info.right_opt = right_opt;
                    }
                    if (IsInQuotationPage)
                        load_all_over_lap(is_first_load_cur_pack, true);
                    is_first_load_cur_pack = false;
                    ((ConsoleCommand)ConsoleCommands.app_reload_drawline_command).command.Execute(null,
                        Application.Current.MainWindow);
                }

                // A year above 1000 marks a zoom date that has been set, since a default DateTime
                // has year 1. The cross line then moves to that candle's close when the date is
                // visible and the cross line is shown.
                if (cur_candle_info.m_zoom_in_out_sel_date.Year > 1000)
                {
                    candle_point dummy = new candle_point(cur_candle_info.m_zoom_in_out_sel_date, 0, 0, 0, 0);
                    int binary = ((MainCandleSeries.series_data as candle_series_data).points).BinarySearch(dummy, new series_date_compare());
                    if (binary >= 0)
                    {
                        double cur_close =
                            (MainCandleSeries.series_data as candle_series_data).points[binary].close;
                        Point p = MainCandleSeries.point_to_candle_crosee_line_drawing_point(binary, cur_close,
                            cur_candle_info.point_width, cur_candle_info.interval_width);

                        Point v_p = parent_chart_navi.core_chart.canvas.TranslatePoint(p, parent_chart_navi.core_chart.canvas.mask);

                        chart_group_Widget p_parent = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);
                        if (parent_chart_navi.core_chart.canvas.mask.is_show_cross_line)
                        {

                            parent_chart_navi.core_chart.canvas.mask.move_cross_and_star_location(v_p.X, v_p.Y);
                            p_parent.last_position = p;
                            parent_chart_navi.core_chart.canvas.mask.update_y_date_slider(cur_close.ToString());
                        }

                    }
                }

            }
            else
            {
                // An existing but empty cache clears the drawing, titles and axis ranges.
                clear_draw();
            }

            //IsInQuotationPage行情页面初次调用或者display，第二次及以后为update
            if (IsInQuotationPage && !is_lastest_update)
            {
                #region 支持显示数据和刷新筹码数据
                if (_jeton_control != null)
                {
                    // On the first feed the chip timer points at the last axis date; a set zoom
                    // date then takes precedence.
                    if (_jeton_control.is_first)
                    {
                        _jeton_control.is_first = false;
                        _jeton_control.timer = parent_canvas.axis_x.get_last_DateTime();
                    }
                    if (cur_candle_info.m_zoom_in_out_sel_date.Year > 1000)
                    {
                        _jeton_control.timer = cur_candle_info.m_zoom_in_out_sel_date;
                    }
                    // The control shares the cache and the DQLTG dictionary by reference, so later
                    // merges are visible to it without a copy.
                    _jeton_control._data_dictionary = group_main_series_cache_dic;
                    _jeton_control.dic_time_to_DQLTG = DictionaryTimeToDQLTG;
                    _jeton_control.height = parent_canvas.plot_area.Height;
                    _jeton_control.max_price = parent_canvas.axis_y.get_max_value();
                    _jeton_control.min_price = parent_canvas.axis_y.get_min_value();
                    _jeton_control.percent_first_open = parent_canvas.axis_y._base_value_for_percent_y;
                    _jeton_control.period = candle_period;
                   
                    if (_jeton_control.related_control != null && _jeton_control.related_control.IsVisible)
                    {
                        _jeton_control.get_data_from_main_series_data(security.market);
                        _jeton_control.re_calc_jeton(_jeton_control.timer, security.market);
                    }
                }

                #endregion

                if (LocationCross != null)
                {
                    LocationCross();
                    LocationCross = null;
                }
            }

        }
        #endregion

        #region
        /// <summary>
        /// A leftward drag while the start index is below 65 is handed to move_offset instead.
        /// Otherwise the start index moves by offset, floored at 0: 480 + 30 gives 510. show_blank
        /// is then set so GetSeriesData keeps an index that runs past the data, clamped to the last
        /// row.
        /// </summary>
        public void drag_candle(int offset)
        {
            candle_info cur_candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            if (offset < 0 && cur_candle_info.m_plot_start_index < 65)
            {
                move_offset(offset);
                return;
            }
            cur_candle_info.m_plot_start_index = (cur_candle_info.m_plot_start_index + offset) >= 0 ? cur_candle_info.m_plot_start_index + offset : 0;
            candle_instance.get_instance().show_blank = true;
            update_series_data(false);
        }
        #endregion
        /// <summary>
        /// Pushes are ignored until the first load has filled the cache; their payload is not read
        /// and only triggers the throttled latest-bar request.
        /// </summary>
        public override void on_pushed(PushData replied)
        {
            if (group_main_series_cache_dic == null || group_main_series_cache_dic.Count <= 0)
            {
                return;
            }
            requst_latest_candle_data();
        }
        /// <summary>
        /// Keeps one info-mine list request: it resets the marker click flag, cancels the pending
        /// request, sends a new one ending at endtime, and routes the reply to
        /// on_info_mine_replied.
        /// </summary>
        void info_mine_request_strat(DateTime endtime)
        {
            InfoMineSeries.is_mouse_left_button_down = false;
            if (info_mine__history_list_requestor != null)
            {
                info_mine__history_list_requestor.Cancel();
                info_mine__history_list_requestor = null;
            }
            info_mine__history_list_requestor = info_mine_request(endtime);
            if (info_mine__history_list_requestor != null)
                info_mine__history_list_requestor.DoneUI((req, data) => { on_info_mine_replied(data); });
        }

        /// <summary>
        /// Clears every cache and the shared window state. A start index of -1 makes the next
        /// GetSeriesData call reset_start_index. When this is the group main series, every
        /// CandleBasePack in the group clears its cache too.
        /// </summary>
        public override void ClearDataCache()
        {
            if (group_main_series_cache_dic != null)
            {
                group_main_series_cache_dic.Clear();
            }
            if (dic_time_to_close_price != null)
            {
                dic_time_to_close_price.Clear();
            }
            if (DictionaryTimeToDQLTG != null)
            {
                DictionaryTimeToDQLTG.Clear();
            }
            if (DictionaryTimeToL != null)
            {
                DictionaryTimeToL.Clear();
            }
            if (CurrentShowPack != null)
            {
                CurrentShowPack.ClearDataCache();
            }
            if (info_mine_cache_dic != null)
            {
                info_mine_cache_dic.Clear();
            }


            candle_info cur_candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);


            cur_candle_info.m_is_data_to_left_end = false;
            cur_candle_info.m_plot_start_index = -1;
            cur_candle_info.m_total_count = 0;
            candle_instance.get_instance().show_blank = false;
            zoom_reset();
            parent_canvas.axis_x.clear();
            if (_is_main_serise_in_group)
            {
                GroupGather GatherOfGroup = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GatherOfGroup))
                {
                    foreach (SecuritySeriesPack serise in GatherOfGroup.all_other_serise)
                    {
                        if (serise is CandleBasePack)
                        {
                            ((CandleBasePack)serise).ClearDataCache();
                        }
                    }
                }
            }

        }
        #region 订阅
        /// <summary>
        /// Subscribes to full_code and latest for the security under "candle_pack.sub"; on_pushed
        /// uses a push only as a trigger.
        /// </summary>
        public override Subscriptor subscribe()
        {
            if (_security.IsBad)
            {
                return null;
            }
            var args = new GenericSubscriptionArgs("candle_pack.sub", new List<Security> { _security },
                new List<Field> { QuoteFields.full_code, QuoteFields.latest });
            var subscriptor = DataService.Current.Provider.SendSubscription(args);
            return subscriptor;
        }
        #endregion

        #region feed_start_stop

        /// <summary>
        /// Does nothing while the plot area has no width. The cache is cleared unless StopDataFeed
        /// stored a security because the window state changed, in which case that stored value is
        /// reset to bad. Then the main request and the subscription start, and saved closes are
        /// loaded.
        /// </summary>
        public override void StartDataFeed()
        {
            if (parent_canvas.plot_area.Width <= 0)
            {
                return;
            }
            if (last_security.IsBad && !_security.IsBad)
                ClearDataCache();
            else last_security = Security.bad_value;
            #region hunting 初始化变量
            is_first_load_cur_pack = true;
            #endregion
            // The reply goes to pn, which also starts the info-mine request and cancels the
            // requestor once it has been handled.
            requestor = request();
            if (requestor != null)
                requestor.DoneUI(pn);
            #region 读取本地收盘价缓存
            if (subscriptor != null) {subscriptor.Cancel(); subscriptor = null;}
            subscriptor = subscribe();
                if (subscriptor != null)
                    subscriptor.SetPushHandlerByUiThread(
                        (sub, data) => { on_pushed(data); });

                try
                {
                    // The file lives under the application base directory, in a folder named after
                    // the security, and is named by period id and rights status; StopDataFeed
                    // writes the same path.
                    string file = @"users\public\Candle\" + security.ToString() + @"\" + candle_period.GetRealId().ToString() + "_" + (int)right_opt.Status + ".dat";
                    string aBsoluteFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
                    if (File.Exists(aBsoluteFilePath))
                    {
                        FileStream fs = new FileStream(aBsoluteFilePath, FileMode.Open, FileAccess.Read);
                        StreamReader sr = new StreamReader(fs);
                        string strResult = sr.ReadToEnd();
                        sr.Close();
                        fs.Close();
                        // A missing file leaves the current dictionary as is; a read or JSON error
                        // is ignored in the same way.
                        dic_time_to_close_price = JsonConvert.DeserializeObject<SortedDictionary<DateTime, double>>(strResult);
                    }
                }
                catch (Exception)
                {


                }
                #endregion
        }
        /// <summary>
        /// Cancels every running request and the subscription, writes cached closes to the local
        /// file, and clears the shared cache. The security is stored in last_security only when the
        /// window state differs from the last recorded one, which makes the next StartDataFeed skip
        /// its cache clearing.
        /// </summary>
        public override void StopDataFeed()
        {
            WindowState aa = Application.Current.MainWindow.WindowState;
            if(aa!=last_window_state)
            {
                last_security = _security;
            }
            if (!_security.IsBad)
            {
                last_window_state = aa;
            }

            if (pre_requestor != null)
            {
                pre_requestor.Cancel();
                pre_requestor = null;
            }
            if (requestor != null)
            {
                requestor.Cancel();
                requestor = null;
            }
            if (latest_requestor != null)
            {
                latest_requestor.Cancel();
                latest_requestor = null;
            }
            if (subscriptor != null)
            {
                subscriptor.Cancel();
                subscriptor = null;
            }
            if (info_mine__history_list_requestor != null)
            {
                info_mine__history_list_requestor.Cancel();
                info_mine__history_list_requestor = null;
            }
            if (info_mine_detail_requestor != null)
            {
                info_mine_detail_requestor.Cancel();
                info_mine_detail_requestor = null;
            }


            #region  请求关闭时处理一个个缓存
            if (group_main_series_cache_dic != null && group_main_series_cache_dic.Count > 0)
            {
              
                #region 一个放close的字典
                try
                {
                    string file = @"users\public\Candle\" + security.ToString();
                    string aBsoluteFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
                    if (!Directory.Exists(aBsoluteFolderPath))
                    {
                        Directory.CreateDirectory(aBsoluteFolderPath);
                    }

                    aBsoluteFolderPath += @"\" + candle_period.GetRealId().ToString() + "_" + (int)right_opt.Status + ".dat";
                    // Cached closes are merged into the dictionary loaded at start, so dates from
                    // earlier sessions stay in the file.
                    foreach (var single in group_main_series_cache_dic)
                    {
                        DateTime cur_dt = single.Key;
                        if (single.Value.TryGetValue(QuoteFields.close, out FieldValue v))
                        {
                            dic_time_to_close_price[cur_dt] = v.ValueAs<double>();
                        }
                    }
                    // FileMode.Create replaces the whole file with the merged dictionary as
                    // indented JSON.
                    FileStream fs = new FileStream(aBsoluteFolderPath, FileMode.Create, FileAccess.Write);
                    StreamWriter sw = new StreamWriter(fs);
                    sw.WriteLine(JsonConvert.SerializeObject(dic_time_to_close_price, Formatting.Indented));
                    sw.Close();
                    fs.Close();
                }
                catch (Exception)
                {

                }
                #endregion
            }
            // When no security was stored above (a stop with an unchanged window state), the whole
            // cache and the group state are cleared.
            if (last_security.IsBad && !_security.IsBad)
            {
                ClearDataCache();
            }
            if (group_main_series_cache_dic != null)
            {
                group_main_series_cache_dic.Clear();
                if (dic_time_to_close_price != null)
                {
                    dic_time_to_close_price.Clear();
                }
            }
            #endregion

        }
        #endregion
        /// <summary>
        /// Empties the chart: detaches the data, clears the shared cache, closes and DQLTG values,
        /// blanks the titles with default dates, and sets NaN axis ranges. Visible group series are
        /// then refreshed from the empty cache.
        /// </summary>
        void clear_draw()
        {
            MainCandleSeries.series_data = null;

            if (group_main_series_cache_dic != null)
            {
                group_main_series_cache_dic.Clear();
                if (dic_time_to_close_price != null)
                {
                    dic_time_to_close_price.Clear();
                }
            }
            if (DictionaryTimeToDQLTG != null)
            {
                DictionaryTimeToDQLTG.Clear();
            }
            if (CurrentShowPack != null)
            {
                CurrentShowPack.ClearReDraw();
            }
            var info_mine_series_data = new discrete_series_data();
            UpdateTitleData(new DateTime(), new DateTime());
            InfoMineSeries.series_data = null;
            parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
            parent_canvas.axis_ya.set_single_range(double.NaN, double.NaN);
            parent_canvas.axes.replot();
            GroupGather GatherOfGroup = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GatherOfGroup))
            {
                foreach (SecuritySeriesPack serise in GatherOfGroup.all_other_serise)
                {
                    if (serise.parent_chart_navi.IsVisible)
                    {
                        serise.UpdateSeriseFromMainSeries(false);
                    }
                }
            }
        }
        #region 更新数据的内容
        /// <summary>
        /// Minute periods show "MM-dd HH:mm"; other periods show yyyyMMdd, a slash and the last
        /// character of the current culture's day name.
        /// </summary>
        string get_time_summary_value(DateTime time)
        {
            if (candle_period.IsMinute)
            {
                return string.Format("{0:d2}-{1:d2} {2:d2}:{3:d2}", time.Month, time.Day, time.Hour, time.Minute);
            }
            else
            {
                string str_day = time.ToString("yyyyMMdd");
                string week = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(time.DayOfWeek);
                return str_day + "/" + week.Last();
            }
        }
        /// <summary>
        /// Passes mouse_y -1, so the value row is derived from the close rather than from a pointer
        /// height; date_time_before is not used.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, DateTime date_time_before)
        {
            return summary_from_position(cur_mouse_x_date_time, -1);
        }
        /// <summary>
        /// Converts x to a date, builds the candle summary, and appends the overlay pack's summary,
        /// passing it the axis date one index before the hit (clamped to index 0).
        /// </summary>
        public List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x, double mouse_y)
        {
            DateTime cur_date = ConvertMouseXToDateTime(mouse_x);
            int index = parent_canvas.axis_x.value_to_index(cur_date);
            #region his_candle
            index = (index - 1) > 0 ? index - 1 : 0;
            {
                List<KeyValuePair<string, summary_value>> List_summary_data = summary_from_position(cur_date, mouse_y);
                if (CurrentShowPack != null)
                {
                    List<KeyValuePair<string, summary_value>> List_summary_data_cur_show_pack = CurrentShowPack.summary_from_position(cur_date, parent_canvas.axis_x.index_to_value(index));
                    List_summary_data.AddRange(List_summary_data_cur_show_pack);
                }
                return List_summary_data;

            }
            #endregion
        }
        /// <summary>
        /// Returns an empty list when the date is not cached. The fields are read with the indexer,
        /// so a cached row must contain each field read here.
        /// </summary>
        public List<KeyValuePair<string, summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, double mouse_y)
        {
            //不存在时返回空
            if (group_main_series_cache_dic != null && group_main_series_cache_dic.ContainsKey(cur_mouse_x_date_time))
            {
                if (group_main_series_cache_dic != null && group_main_series_cache_dic.ContainsKey(cur_mouse_x_date_time))
                {
                    DateTime cur_dt = cur_mouse_x_date_time;
                    Dictionary<Field, FieldValue> cur_data = group_main_series_cache_dic[cur_dt];
                    FieldValue fv_pre_close = cur_data[QuoteFields.prev_close];
                    double close_prev = fv_pre_close.ValueAs<double>();
                    // For futures and spot with a pre_settlement field, a non-NaN settlement
                    // replaces the previous close as the reference for colours and percentages.
                    if (security.market.IsFutureOrSpot && cur_data.ContainsKey(QuoteFields.pre_settlement))
                    {
                        fv_pre_close = cur_data[QuoteFields.pre_settlement];
                        double close_prev_settle = fv_pre_close.ValueAs<double>();
                        if (!double.IsNaN(close_prev_settle))
                        {
                            close_prev = close_prev_settle;
                        }
                    }
                    FieldValue fv_high = cur_data[QuoteFields.high];
                    double high = fv_high.ValueAs<double>();
                    FieldValue fv_low = cur_data[QuoteFields.low];
                    double low = fv_low.ValueAs<double>();
                    FieldValue fv_open = cur_data[QuoteFields.open];
                    double open = fv_open.ValueAs<double>();
                    FieldValue fv_close = cur_data[QuoteFields.close];
                    double close = fv_close.ValueAs<double>();
                    high = double.IsNaN(high) ? close : high;
                    low = double.IsNaN(low) ? close : low;
                    open = double.IsNaN(open) ? close : open;
                    // Example: close 11, previous 10, high 12 and low 9 give a rise of 0.1, shown
                    // as "+10.00%", and an amplitude of 0.3, shown as "+30.00%".
                    double rise = (close - close_prev) / close_prev;
                    double amplitude = (high - low) / close_prev;

                    FieldValue fv_vol = cur_data[QuoteFields.transaction_volume];
                    double volume = fv_vol.ValueAs<double>();
                    FieldValue fv_amount = cur_data[QuoteFields.transaction_amount];
                    double amount = fv_amount.ValueAs<double>();
                    double y = 0;
                    // A mouse_y of -1 or less takes the value from the close in the axis' scale.
                    // Otherwise the pointer height is mapped: top 0, height 200 and y 50 give a
                    // ratio of 0.75, floored at 0.
                    if (mouse_y <= -1)
                    {
                        if (parent_canvas.axis_y.show_type == axis_type.price
                           || parent_canvas.axis_y.show_type == axis_type.percent)
                        { y = close; }
                        else if (parent_canvas.axis_y.show_type == axis_type.log)
                        {
                            double to_price_ratio = parent_canvas.axis_y.value_to_ratio(close);
                            y = parent_canvas.axis_y.ratio_to_value(to_price_ratio);

                        }
                        else if (parent_canvas.axis_y.show_type == axis_type.precent)
                        {
                            if (parent_canvas.axis_y._base_value_for_percent_y > 0)
                            {
                                double to_pen_d_value_rat_for_perce = parent_canvas.axis_y.value_to_ratio(close, parent_canvas.axis_y._base_value_for_percent_y);
                                y = parent_canvas.axis_y.ratio_to_value(to_pen_d_value_rat_for_perce);
                            }
                        }
                    }
                    else
                    {
                        var ratio = 1 - (mouse_y - parent_canvas.plot_area.TopLeft.Y) / parent_canvas.plot_area.Height;
                        ratio = Math.Max(ratio, 0);
                        y = parent_canvas.axis_y.ratio_to_value(ratio);
                    }

                    #region future version
                    // Market checks run in order and the first match returns, so these futures
                    // markets never reach the spot or stock layouts below.
                    if (security.market.IsOneOf(Markets.IndexFuture,
                        Markets.ShangHaiFutures,
                        Markets.DaLianFutures,
                        Markets.ZhengZhouFutures,
                        Markets.ForeignFutures))
                    {
                        double position = 0;
                        // Daily position increase is today's position minus the position on the
                        // previous trade date, with 0 used when that date is not cached or its
                        // value is NaN.
                        var pre_time = parent_canvas.axis_x.get_pre_trade_date(cur_dt);
                        if (group_main_series_cache_dic.ContainsKey(pre_time))
                        {
                            fv_pre_close = group_main_series_cache_dic[pre_time][QuoteFields.position];
                            position = fv_pre_close.ValueAs<double>();
                            if (double.IsNaN(position))
                            {
                                position = 0;
                            }
                        }
                        var value_time = new summary_value(get_time_summary_value(cur_dt), "Brush.TextHighlight")
                        {
                            date = cur_dt
                        };

                        // On a log axis y is a base-10 logarithm, so the value row shows 10^y.
                        return new List<KeyValuePair<string, summary_value>>()
                        {
                            new KeyValuePair<string, summary_value> ("时间", value_time),
                            new KeyValuePair<string, summary_value> ("数值",
                            make_summary_value(parent_canvas.axis_y.show_type == axis_type.precent
                            ? "rise_precent"
                            : "open", parent_canvas.axis_y.show_type == axis_type.log
                                ? Math.Pow(10, y)
                                : y, close_prev)),
                            new KeyValuePair<string, summary_value> ("开盘", make_summary_value("open", open,
                                close_prev)),
                            new KeyValuePair<string, summary_value> ("收盘", make_summary_value("open", close,
                                close_prev)),
                            new KeyValuePair<string, summary_value> ("今结",
                                make_summary_value("settlement", cur_data[QuoteFields.settlement_price].ValueAs<double>(),0)),
                            new KeyValuePair<string, summary_value> ("涨幅", make_summary_value("rise_precent", rise,0)),
                            new KeyValuePair<string, summary_value> ("振幅", make_summary_value("amplitude", amplitude, 0)),
                            new KeyValuePair<string, summary_value> ("最高", make_summary_value("open",  high, close_prev)),
                            new KeyValuePair<string, summary_value> ("最低", make_summary_value("open", low, 
                                close_prev)),
                            new KeyValuePair<string, summary_value> ("持仓",
                                make_summary_value("position",
                                    cur_data[QuoteFields.position].ValueAs<double>(), 0)),
                            new KeyValuePair<string, summary_value> ("日增仓",
                                make_summary_value("position_increase_daily",
                                    cur_data[QuoteFields.position].ValueAs<double>() - position, 0)),
                            new KeyValuePair<string, summary_value> ("总量",
                                make_summary_value("transaction_volume", volume, 0)),
                            new KeyValuePair<string, summary_value> ("成交额",make_summary_value("transaction_amount",amount, 0))
                        };
                    }
                    #endregion
                    #region spot
                    if (security.market.IsSpot)
                    {
                        var value_time = new summary_value(get_time_summary_value(cur_dt), "Brush.TextHighlight")
                        {
                            date = cur_dt
                        };

                        return new List<KeyValuePair<string, summary_value>>()
                        {
                            new KeyValuePair<string, summary_value> ("时间", value_time),
                            new KeyValuePair<string, summary_value> ("数值",
                                make_summary_value(parent_canvas.axis_y.show_type == axis_type.precent
                                ? "rise_precent"
                                : "open", parent_canvas.axis_y.show_type == axis_type.log
                                    ? Math.Pow(10, y)
                                    : y, close_prev)),
                            new KeyValuePair<string, summary_value> ("开盘",
                                make_summary_value("open", open, 
                                    close_prev)),
                            new KeyValuePair<string, summary_value> ("最高",
                                make_summary_value("open", high, 
                                    close_prev)),
                            new KeyValuePair<string, summary_value> ("最低",
                                make_summary_value("open", low, 
                                    close_prev)),
                            new KeyValuePair<string, summary_value> ("收盘",
                                make_summary_value("open", close,
                                    close_prev)),
                            new KeyValuePair<string, summary_value> ("结算价", make_summary_value("settlement", cur_data[QuoteFields.settlement_price].ValueAs<double>(),0)),
                            new KeyValuePair<string, summary_value> ("振幅",
                                make_summary_value("amplitude", amplitude, 0)),
                            new KeyValuePair<string, summary_value> ("涨幅",
                                make_summary_value("rise_precent", rise, 0)),
                            new KeyValuePair<string, summary_value> ("总手",
                                make_summary_value("transaction_volume", volume, 0)),
                            new KeyValuePair<string, summary_value> ("持仓量",
                                make_summary_value("position", cur_data[QuoteFields.position].ValueAs<double>(), 0))
                        };
                    }
                    #endregion
                    #region usa_index

                    // Volumes for US indices, domestic indices, bonds and stocks are divided by
                    // volume_unit: 150000 with a unit of 100 is shown as "1500.00".
                    if (security.market.IsOneOf(Markets.UsaIndex))
                    {
                        var value_time = new summary_value(get_time_summary_value(cur_dt), "Brush.TextHighlight")
                        {
                            date = cur_dt
                        };
                        return new List<KeyValuePair<string, summary_value>>()
                            {
                                new KeyValuePair<string, summary_value> ("时间", value_time),
                                new KeyValuePair<string, summary_value> ("数值",
                                    make_summary_value(parent_canvas.axis_y.show_type ==
                                                       axis_type.precent
                                    ? "rise_precent"
                                    : "open", parent_canvas.axis_y.show_type == axis_type.log
                                        ? Math.Pow(10, y)
                                        : y, close_prev)),
                                new KeyValuePair<string, summary_value> ("开盘", make_summary_value("open", open,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("收盘", make_summary_value("open", close,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("最高", make_summary_value("open", high,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("最低", make_summary_value("open", low,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("涨幅",
                                    make_summary_value("rise_precent",
                                        rise, 0)),
                                new KeyValuePair<string, summary_value> ("振幅",
                                    make_summary_value("amplitude",
                                        amplitude, 0)),
                                new KeyValuePair<string, summary_value> ("成交量",
                                    make_summary_value("transaction_amount",
                                        _security.IsBad ? 0 : volume / _security.profile.volume_unit, 0)),
                            };
                    }
                    #endregion
                    #region foreign_exchange

                    if (security.market.IsOneOfForeign)
                    {
                        var value_time = new summary_value(get_time_summary_value(cur_dt), "Brush.TextHighlight")
                        {
                            date = cur_dt
                        };
                        return new List<KeyValuePair<string, summary_value>>()
                            {
                                new KeyValuePair<string, summary_value> ("时间", value_time),
                                new KeyValuePair<string, summary_value> ("数值",
                                    make_summary_value(parent_canvas.axis_y.show_type ==
                                                       axis_type.precent
                                    ? "rise_precent"
                                    : "open", parent_canvas.axis_y.show_type == axis_type.log
                                        ? Math.Pow(10, y)
                                        : y, close_prev)),
                                new KeyValuePair<string, summary_value> ("开盘", make_summary_value("open", open,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("收盘", make_summary_value("open", close,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("最高", make_summary_value("open", high,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("最低", make_summary_value("open", low,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("涨幅",
                                    make_summary_value("rise_precent",
                                        rise, 0)),
                                new KeyValuePair<string, summary_value> ("振幅",
                                    make_summary_value("amplitude",
                                        amplitude, 0)),
                            };
                    }
                    #endregion
                    #region

                    if (security.market.IsOneOf(Markets.ShanghaiIndex,
                        Markets.ShenzhenIndex,
                        Markets.JalsavanIndex,
                        Markets.HongkongIndex))
                    {
                        var value_time = new summary_value(get_time_summary_value(cur_dt), "Brush.TextHighlight")
                        {
                            date = cur_dt
                        };
                        return new List<KeyValuePair<string, summary_value>>()
                            {
                                new KeyValuePair<string, summary_value> ("时间", value_time),
                                new KeyValuePair<string, summary_value> ("数值",
                                    make_summary_value(parent_canvas.axis_y.show_type ==
                                                       axis_type.precent
                                    ? "rise_precent"
                                    : "open", parent_canvas.axis_y.show_type == axis_type.log
                                        ? Math.Pow(10, y)
                                        : y, close_prev)),
                                new KeyValuePair<string, summary_value> ("开盘", make_summary_value("open", open,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("收盘", make_summary_value("open", close,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("最高", make_summary_value("open", high,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("最低", make_summary_value("open", low,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("涨幅",
                                    make_summary_value("rise_precent",
                                        rise, 0)),
                                new KeyValuePair<string, summary_value> ("振幅",
                                    make_summary_value("amplitude",
                                        amplitude, 0)),
                                new KeyValuePair<string, summary_value> ("成交量",
                                    make_summary_value("transaction_amount",
                                        _security.IsBad ? 0 : volume / _security.profile.volume_unit, 0)),
                                new KeyValuePair<string, summary_value> ("成交额",
                                    make_summary_value("transaction_amount",
                                        amount, 0)),
                            };
                    }
                    #region
                    if ( security.market.IsOneofBonds)
                    {
                        var value_time = new summary_value(get_time_summary_value(cur_dt), "Brush.TextHighlight")
                        {
                            date = cur_dt
                        };
                        return new List<KeyValuePair<string, summary_value>>()
                    {
                                new KeyValuePair<string, summary_value> ("时间", value_time),
                                new KeyValuePair<string, summary_value> ("数值",
                                    make_summary_value(parent_canvas.axis_y.show_type ==
                                                       axis_type.precent
                                    ? "rise_precent"
                                    : "open", parent_canvas.axis_y.show_type == axis_type.log
                                        ? Math.Pow(10, y)
                                        : y, close_prev)),
                                new KeyValuePair<string, summary_value> ("开盘", make_summary_value("open", open,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("收盘", make_summary_value("open", close,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("最高", make_summary_value("open", high,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("最低", make_summary_value("open", low,
                                    close_prev)),
                                new KeyValuePair<string, summary_value> ("涨幅",
                                    make_summary_value("rise_precent",
                                        rise, 0)),
                                new KeyValuePair<string, summary_value> ("振幅",
                                    make_summary_value("amplitude",
                                        amplitude, 0)),
                                new KeyValuePair<string, summary_value> ("总手",
                                    make_summary_value("transaction_amount",
                                        _security.IsBad ? 0 : volume / _security.profile.volume_unit, 0)),
                                new KeyValuePair<string, summary_value> ("金额",
                                    make_summary_value("transaction_amount",
                                        amount, 0))
                    };
                    }
                    #endregion
                    #endregion

                    // Reached only by markets matching none of the checks above; it adds turnover,
                    // read with the indexer like the other fields.
                    FieldValue fv_turnover_rate = cur_data[QuoteFields.turnover_rate];
                    double turnover = fv_turnover_rate.ValueAs<double>();
                    var value_time1 = new summary_value(get_time_summary_value(cur_dt), "Brush.TextHighlight")
                    {
                        date = cur_dt
                    };
                    return new List<KeyValuePair<string, summary_value>>()
                    {
                        new KeyValuePair<string, summary_value> ("时间", value_time1),
                        new KeyValuePair<string, summary_value> ("数值", make_summary_value(parent_canvas.axis_y.show_type == axis_type.precent ? "rise_precent" : "open",
                            parent_canvas.axis_y.show_type == axis_type.log ? Math.Pow(10, y) : y,close_prev)),
                        new KeyValuePair<string, summary_value> ("开盘", make_summary_value("open", open, close_prev)),
                        new KeyValuePair<string, summary_value> ("收盘", make_summary_value("open", close, close_prev)),
                        new KeyValuePair<string, summary_value> ("最高", make_summary_value("open",  high, close_prev)),
                        new KeyValuePair<string, summary_value> ("最低", make_summary_value("open",  low,  close_prev)),
                        new KeyValuePair<string, summary_value> ("涨幅", make_summary_value("rise_precent", rise,0)),
                        new KeyValuePair<string, summary_value> ("振幅", make_summary_value("amplitude",amplitude, 0)),
                        new KeyValuePair<string, summary_value> ("成交量", make_summary_value("transaction_amount",
                            _security.IsBad ? 0 : volume / _security.profile.volume_unit, 0)),
                        new KeyValuePair<string, summary_value> ("成交额", make_summary_value("transaction_amount",amount, 0)),
                        new KeyValuePair<string, summary_value> ("换手率", make_summary_value("turnover_rate",turnover, 0))

                    };
                }

            }

            return new List<KeyValuePair<string, summary_value>>() { };
        }
        /// <summary>
        /// Formats a value and picks its brush key; NaN always shows "--". Prices take the y-axis
        /// format and compare with pre_close for rise or fall colouring.
        /// </summary>
        public summary_value make_summary_value(string summary_id, double value, double pre_close)
        {
            var up_down_brush = QuickBrushes.DataRise;
            if (double.IsNaN(value))
            {
                return new summary_value("--", "Brush.TextHighlight");
            }
            switch (summary_id)
            {
                case "price":
                    {
                        return new summary_value(value.ToString(parent_canvas.axis_y.format_string), "Brush.TextHighlight");
                    }
                case "open":
                case "settlement":
                    {
                        if (value > pre_close)
                        {
                            return new summary_value(value.ToString(parent_canvas.axis_y.format_string), "Brush.Rise");
                        }

                        if (value < pre_close)
                        {
                            return new summary_value(value.ToString(parent_canvas.axis_y.format_string), "Brush.Fall");
                        }

                        return new summary_value(value.ToString(parent_canvas.axis_y.format_string),
                            "Brush.TextHighlight");
                    }
                // Rates are fractions: 0.0123 becomes "+1.23%".
                case "rise_precent":
                    {
                        if (value > 0)
                        {
                            return new summary_value("+" + (value * 100).ToString("F2") + "%", "Brush.Rise");
                        }
                        else if (value < 0)
                        {
                            return new summary_value((value * 100).ToString("F2") + "%", "Brush.Fall");
                        }
                        else if (value == 0)
                        {
                            return new summary_value((value * 100).ToString("F2") + "%", "Brush.TextHighlight");
                        }

                        return new summary_value("--", "Brush.TextHighlight");
                    }
                case "turnover_rate":
                    {
                        // Unlike the other rates, turnover is printed as given, without
                        // multiplying by 100.
                        return new summary_value(value.ToString("F2") + "%", "Brush.Macro");
                    }
                case "amplitude":
                    {
                        return new summary_value("+" + (value * 100).ToString("F2") + "%", "Brush.Macro");
                    }
                case "transaction_amount":
                    {
                        // Values between 10000 and 100000000 are shown in units of 10000 with the
                        // 万 suffix: 25000000 gives "2500.00万". From 100000000 up, units of
                        // 100000000 with 亿 are used. Smaller values are truncated to an integer
                        // and printed with two decimals, so 9999.7 gives "9999.00".
                        if (value > 10000 && value < 100000000)
                        {
                            return new summary_value((value / 10000).ToString("F2") + "万", "Brush.Macro");
                        }
                        else if (value >= 100000000)
                        {
                            return new summary_value((value / 100000000).ToString("F2") + "亿", "Brush.Macro");
                        }
                        return new summary_value(((int)value).ToString("F2"), "Brush.Macro");
                    }
                case "position":
                case "position_increase_daily":
                case "transaction_volume":
                    {
                        return new summary_value(value.ToString("F0"), "Brush.Macro");
                    }
                case "no_value":
                    {
                        return new summary_value("--", "Brush.TextHighlight");
                    }
                default:
                    // An unknown id yields an empty text rather than "--".
                    return new summary_value("", "Brush.TextHighlight");
            }
        }
        #endregion

        #region
        //仅限于CandlePack
        private void OnLeftButtonDown(ChartWidget cn, MouseButtonEventArgs e)
        {
            // The type check is exact, so subclasses of CandlePack do not react to marker clicks.
            if (cn.series_pack.GetType() != typeof(CandlePack)) return;
            discrete_series_data infoMineSeriesData = InfoMineSeries.series_data as discrete_series_data;
            if (infoMineSeriesData == null)
            {
                return;
            }
            if (cn.series_pack.GetType() == typeof(CandlePack) && !infoMineSeriesData.is_empty)
            {
                if (InfoMineSeries.parent_canvas == null) return;
                candle_info cur_candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                if (IsInQuotationPage && !candle_instance.get_instance().lock_candle_zoom_info.is_key_raised && candle_instance.get_instance().lock_candle_zoom_info.is_lock())
                {
                    cur_candle_info.point_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width;
                    cur_candle_info.interval_width = candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width;
                    config_index = candle_instance.get_instance().lock_candle_zoom_info.config_index;
                }
                Point mouse_pos = e.GetPosition(cn);
                double X = mouse_pos.X;
                double Y = mouse_pos.Y;
                // The click x is shifted left by half a candle width before it is mapped to a date
                // on the marker series.
                DateTime dt = InfoMineSeries.history_trend_date(X - cur_candle_info.point_width / 2);
                string url = string.Empty;
                // Only clicks in the 22 to 36 pixel band that hit a marker date are handled; they
                // are marked Handled so the event does not bubble further.
                if (Y >= 22 && Y <= 36 && infoMineSeriesData.to_find_time(dt))
                {

                    // While the marker click flag is false, a click requests info-mine details for
                    // the whole visible range, from the first to the last drawn candle; with the
                    // flag set it opens the marker's page in a 900 by 620 window.
                    if (!InfoMineSeries.is_mouse_left_button_down)
                    {
                        candle_series_data _candle_series_data = MainCandleSeries.series_data as candle_series_data;
                        if (info_mine_detail_requestor != null)
                        {
                            info_mine_detail_requestor.Cancel();
                            info_mine_detail_requestor = null;
                        }
                        var info_mine_detail_req = new InfoMineHistoryDetailRequestArgs(_security, _candle_series_data.points[0].date_time, _candle_series_data.points[_candle_series_data.points.Count - 1].date_time);
                        info_mine_detail_requestor = DataService.Current.Provider.SendRequest(info_mine_detail_req);
                        info_mine_detail_requestor?.DoneUI((req, data) => { handle_info_mine_history_detail(data); });
                    }

                    if (url.Length == 0 && InfoMineSeries.is_mouse_left_button_down)
                    {
                        if (infoMineSeriesData.to_find_url(dt, ref url))
                        {
                            web_windows_show.trend_informine_instance.show_window(cn, url, 900, 620, false);

                        }

                    }
                    e.Handled = true;
                }

            }
        }
        #endregion

        #region  再请求不缓存
        public override void move_to_first_point(bool is_first)
        {
        }



        /// <summary>
        /// Refetches everything for the current rights option. Caches and group caches are cleared,
        /// but unlike ClearDataCache the start index and zoom are kept. It also restarts the
        /// subscription and does nothing while the canvas is hidden or has no width.
        /// </summary>
        public void request_fuquan_data()
        {

            if (!parent_canvas.IsVisible)
            {
                return;
            }
            if (parent_canvas.plot_area.Width <= 0)
            {
                return;
            }

            if (group_main_series_cache_dic != null)
            {
                group_main_series_cache_dic.Clear();
                if (dic_time_to_close_price != null)
                {
                    dic_time_to_close_price.Clear();
                }
            }
            if (CurrentShowPack != null)
            {
                CurrentShowPack.ClearDataCache();
            }
            if (DictionaryTimeToDQLTG != null)
            {
                DictionaryTimeToDQLTG.Clear();
            }
            #region info_mine

            {

                info_mine_cache_dic.Clear();
            }

            #endregion

            parent_canvas.axis_x.clear();
            if (_is_main_serise_in_group)
            {
                GroupGather GatherOfGroup = null;
                if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GatherOfGroup))
                {
                    foreach (SecuritySeriesPack serise in GatherOfGroup.all_other_serise)
                    {
                        if (serise is CandleBasePack)
                        {
                            ((CandleBasePack)serise).ClearDataCache();
                        }
                    }
                }
            }


            requestor = request();
            if (requestor != null)
                requestor.DoneUI((req, data) =>
                {
                    info_mine_request_strat(DateTime.Today);
                    on_replied(data);
                    data = null;
                    GC_Timer_Instance.GetInstance().AddNewRequest(req);
                });
            if (subscriptor != null) { subscriptor.Cancel(); subscriptor = null; }
            subscriptor = subscribe();
            if (subscriptor != null)
                subscriptor.SetPushHandlerByUiThread(
                    (sub, data) => { on_pushed(data); });

        }

        #endregion

        #region 新设置颜色之后的其他响应
        /// <summary>
        /// Replots every series and rebuilds the overlays, so they take the brushes of the new
        /// colour profile.
        /// </summary>
        public override void HandleColorProfileChanged(object sender, EventArgs e)
        {
            base.HandleColorProfileChanged(sender, e);
            this.parent_canvas.re_plot_all_serieses();
            load_all_over_lap(false);
        }
        #endregion


        #region over_lap new
        /// <summary>
        /// One overlaid security with its display name. color_index is a slot from 0 to 2, and -1
        /// means no slot has been assigned yet.
        /// </summary>
        public class code_to_name
        {
            public Security _se;
            public string _name;
            public int color_index = -1;
            public code_to_name(Security se, string name)
            {
                _se = se;
                _name = name;

            }

        }
        /// <summary>
        /// Overlay entries as loaded from the ini file; load_current_security_over_lap rebuilds
        /// this list on every overlay load.
        /// </summary>
        public List<code_to_name> list_over_lap = new List<code_to_name>();
        /// <summary>
        /// Overlay series currently on the canvas, in the order their replies arrived.
        /// </summary>
        public List<candle_series> list_over_lap_candle = new List<candle_series>();
        /// <summary>
        /// Colour slots 0 to 2 already taken; both add_over_lap and the overlay reply handler look
        /// for the first slot not listed here.
        /// </summary>
        public List<int> list_color_index = new List<int>();
        /// <summary>
        /// Pending overlay requests, cancelled and cleared at the start of each load_all_over_lap.
        /// </summary>
        private List<Requestor> list_last_requestor = new List<Requestor>();

        /// <summary>
        /// Orders candle points by date ticks; BinarySearch with it needs points in ascending date
        /// order, as GetSeriesData builds them.
        /// </summary>
        public class series_date_compare : IComparer<candle_point>
        {
            public virtual int Compare(candle_point x, candle_point y)
            {
                long x_ticks = x.date_time.Ticks;
                long y_ticks = y.date_time.Ticks;
                if (x_ticks > y_ticks)
                {
                    return 1;
                }
                else if (x_ticks < y_ticks)
                {
                    return -1;
                }
                return 0;
            }
        }
        /// <summary>
        /// Takes the first free slot of 0 to 2, saves and reloads the overlays. With all three
        /// slots taken, nothing is added. Whenever at least one overlay exists, the axis type is
        /// switched to percent globally and saved to the personal settings.
        /// </summary>
        public void add_over_lap(Security security, string name)
        {
            code_to_name code_name = new code_to_name(security, name);
            for (int i = 0; i < 3; i++)
            {
                if (list_color_index.IndexOf(i) < 0)
                {
                    code_name.color_index = i;
                    list_over_lap.Add(code_name);
                    save_cur_security_over_lap();
                    load_all_over_lap(false, true);
                    break;
                }
            }
            if (list_over_lap.Count >= 1)
            {
                ChangeAxisType.change_axis_type = axis_type.precent.ToString();
                personal_center.instance.SetValue("function_set/axis_type/change_axis_type",
                    axis_type.precent.ToString());
            }

        }
        /// <summary>
        /// Writes entries as code&amp;name&amp;slot, or code&amp;name when no slot is set, each
        /// followed by ";". They are stored under section "Candle", keyed by the main security, in
        /// over_lap.ini in the account's folder. Errors are ignored.
        /// </summary>
        public void save_cur_security_over_lap()
        {
            {
                Security se = security;
                if (se.IsBad) return;
                try
                {
                    string all_value = "";
                    foreach (code_to_name code_name in list_over_lap)
                    {
                        if (code_name != null)
                        {
                            string code = code_name._se.ToString();
                            string name = code_name._name;

                            if (code_name.color_index >= 0)
                            {
                                string int_index = code_name.color_index.ToString();
                                all_value = all_value + code + "&" + name + "&" + int_index + ";";
                            }
                            else
                            {
                                all_value = all_value + code + "&" + name + ";";
                            }

                        }
                    }
                    string account = DataService.Current.auth_info.UserAccount;
                    string ini_path = System.AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\over_lap.ini";

                    ini_file.WritePrivateProfileString("Candle", security.ToString(), all_value, ini_path);
                }
                catch (Exception)
                {

                }

            }




        }
        /// <summary>
        /// Clears both lists and reads back the string written by save_cur_security_over_lap, up to
        /// 1024 characters. The first 4 characters of each code are the market and the rest the
        /// code. An unparseable slot becomes -1 and is not recorded as taken.
        /// </summary>
        void load_current_security_over_lap()
        {
            list_over_lap.Clear();
            list_color_index.Clear();

            Security se = security;
            if (se.IsBad) return;
            try
            {
                string account = DataService.Current.auth_info.UserAccount;
                string ini_path = System.AppDomain.CurrentDomain.BaseDirectory + "users\\" + account + "\\over_lap.ini";
                StringBuilder temp = new StringBuilder(1024);
                ini_file.GetPrivateProfileString("Candle", security.ToString(), "", temp, 1024, ini_path);
                string[] value_arr = temp.ToString().Split(';');

                foreach (string single in value_arr)
                {
                    string[] name_code = single.Split('&');
                    if (!string.IsNullOrEmpty(name_code[0]) && !string.IsNullOrEmpty(name_code[1]))
                    {

                        string code = name_code[0];
                        string market_str = code.Substring(0, 4);
                        string code_str = code.Substring(4);
                        code_to_name code_name = new code_to_name(new Security((Market)market_str, (Code)code_str), name_code[1]);
                        if (name_code.Length >= 3 && !string.IsNullOrEmpty(name_code[2]))
                        {
                            try
                            {
                                code_name.color_index = Convert.ToInt32(name_code[2]);
                                list_color_index.Add(code_name.color_index);
                            }
                            catch (Exception)
                            {

                                code_name.color_index = -1;
                            }

                        }

                        list_over_lap.Add(code_name);
                    }
                }
            }

            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Uses the same brush for rising and falling candles with 1-pixel pens, so each overlay
        /// draws in a single colour.
        /// </summary>
        void set_over_lap_series_brush(candle_series cs, string brush_key)
        {
            cs.rise_brush = Theme.ResourceBrush(brush_key);
            cs.fall_brush = Theme.ResourceBrush(brush_key);
            cs.rise_pen = new Pen(Theme.ResourceBrush(brush_key), 1);
            cs.fall_pen = new Pen(Theme.ResourceBrush(brush_key), 1);
        }

        /// <summary>
        /// Turns one overlay reply into a candle series aligned with the main x-axis, recomputes
        /// the y range with all overlays, and adds the series with its colour slot and a title
        /// chip. Empty replies, or replies with no date on the axis, are only handed to
        /// GC_Timer_Instance.
        /// </summary>
        void handle_request_over_lap_candle(Requestor req, ReplyData data)
        {
            Tuple<code_to_name, bool> tp_clone_sp = (req.request_args as CandleRequestArgs).user_data as Tuple<code_to_name, bool>;
            var se = tp_clone_sp.Item1;
            bool is_Add = tp_clone_sp.Item2;
            var replied = data as CandleReplyData;
            if (replied.data.Count <= 0)
            {
                GC_Timer_Instance.GetInstance().AddNewRequest(req);
                return;
            }

            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> group = new SortedDictionary<DateTime, Dictionary<Field, FieldValue>>();
            bool is_plate_date = replied.data.Count <= 2;

            // Rows are keyed with the main cache's date rules. Earlier rows with a duplicate date
            // are kept, but the last row always wins. prev_close chains through the shared
            // pre_close field only when it is positive.
            for (int i = 0; i < replied.data.Count; i++)
            {
                var dict = replied.data[i];
                string to_config_time_str = dict[QuoteFields.date_time].ValueAs<string>();
                DateTime data_time = is_plate_date ? calc_data_time(to_config_time_str) : get_data_time(to_config_time_str);
                if (i == replied.data.Count - 1)
                {
                    data_time = calc_data_time(to_config_time_str);
                }
                if (pre_close > 0)
                {
                    dict[QuoteFields.prev_close] = new FieldValue(pre_close);
                }
                if (dict.ContainsKey(QuoteFields.close))
                {
                    pre_close = dict[QuoteFields.close].ValueAs<double>();
                }
                if (!group.ContainsKey(data_time) || i == replied.data.Count - 1)
                {
                    group[data_time] = dict;
                }
            }
            candle_series_data cs_data = new candle_series_data();
            candle_info cur_candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            cs_data.stick_interval = cur_candle_info.interval_width;
            cs_data.stick_width = cur_candle_info.point_width;

            bool exist_data = false;
            // Every axis date gets a point, with NaN where the overlay has no row, so overlay
            // index i lines up with main candle i.
            var times = parent_canvas.axis_x.get_list_times();
            foreach (DateTime cur_time in times)
            {
                Dictionary<Field, FieldValue> cur_dic = null;
                if (group.TryGetValue(cur_time, out cur_dic))
                {
                    double high = double.NaN, low = double.NaN, open = double.NaN, close = double.NaN;
                    if (cur_dic.ContainsKey(QuoteFields.high))
                    {
                        high = cur_dic[QuoteFields.high].ValueAs<double>();
                    }
                    if (cur_dic.ContainsKey(QuoteFields.low))
                    {
                        low = cur_dic[QuoteFields.low].ValueAs<double>();
                    }
                    if (cur_dic.ContainsKey(QuoteFields.open))
                    {
                        open = cur_dic[QuoteFields.open].ValueAs<double>();
                    }
                    if (cur_dic.ContainsKey(QuoteFields.close))
                    {
                        close = cur_dic[QuoteFields.close].ValueAs<double>();
                    }
                    high = double.IsNaN(high) ? close : high;
                    low = double.IsNaN(low) ? close : low;
                    open = double.IsNaN(open) ? close : open;
                    candle_point mcp = new candle_point(cur_time, high, low,
                    open, close);
                    cs_data.points.Add(mcp);
                    exist_data = true;
                }

                else
                {
                    candle_point mcp = new candle_point(cur_time,
                    double.NaN, double.NaN, double.NaN, double.NaN);
                    cs_data.points.Add(mcp);
                }
            }

            double Min = double.IsNaN(cs_data.lowest) ? 0 : cs_data.lowest;
            double Max = double.IsNaN(cs_data.highest) ? 0 : cs_data.highest;
            // Also stops when both extremes are not positive, as with only NaN points turned into
            // 0.
            if (Min <= 0 && Max <= 0 || !exist_data)
            {
                GC_Timer_Instance.GetInstance().AddNewRequest(req);
                return;
            }
            candle_event event_ = parent_chart_navi.core_chart.find_stack_grid_nogrid() as candle_event;
            double up_margin = event_ != null ? event_.canvas_height / parent_canvas.plot_area.Height : 0;
            double down_margin = up_margin;
            var tempData = new calc_candle_axis_info(Min - (down_margin) * (Max - Min), Max);


            // The range and the new series are set only when the main series has points and the
            // right axis already has ranges; otherwise the overlay is not drawn.
            if (parent_canvas.axis_ya != null && MainCandleSeries.series_data != null && parent_canvas.axis_ya.ranges.Count > 0 && (MainCandleSeries.series_data as candle_series_data).points.Count > 0)
            {
                double tmp_price_over_up = 0, tmp_price_over_down = 0;
                double main_price_open = (MainCandleSeries.series_data as candle_series_data).points[0].open;
                double cur_show_pack_min = pack_and_cur_pack_min;
                double cur_show_pack_max = pack_and_cur_pack_max;
                // In percent mode the main range is taken relative to the main first open: open 10
                // with a combined range of 9 to 12 gives -0.1 to +0.2.
                if (ChangeAxisType.change_axis_type == axis_type.precent.ToString())
                {
                    tempData = new calc_candle_axis_info(cur_show_pack_min - (down_margin) * (cur_show_pack_max - cur_show_pack_min), cur_show_pack_max);

                    //基准值为主图第一个开盘价
                    tmp_price_over_up = (pack_and_cur_pack_max - main_price_open) / main_price_open;
                    tmp_price_over_down = (pack_and_cur_pack_min - main_price_open) / main_price_open;
                }
                else if (ChangeAxisType.change_axis_type == axis_type.log.ToString())
                {
                    cur_show_pack_min = Math.Min(tempData.m_minprice, cur_show_pack_min);
                    cur_show_pack_max = Math.Max(tempData.m_maxprice, cur_show_pack_max);
                }
                else if (ChangeAxisType.change_axis_type == axis_type.price.ToString())
                {
                    cur_show_pack_min = Math.Min(tempData.m_minprice, cur_show_pack_min);
                    cur_show_pack_max = Math.Max(tempData.m_maxprice, cur_show_pack_max);
                }

                double cs_data_up = 0, cs_data_down = 0;
                double over_lap_first_open = 0;
                // The overlay base is its first positive open, else its first non-NaN open: open
                // 50 with highest 55 and lowest 45 gives +0.1 and -0.1.
                double first_not_nan_open = 0;
                bool cs_data_fisrst = true;
                bool not_default_cs_data = false;
                foreach (var cp in cs_data.points)
                {
                    if (!double.IsNaN(cp.open))
                    {
                        if (cs_data_fisrst)
                        {
                            first_not_nan_open = cp.open;
                            cs_data_fisrst = false;

                        }
                        if (cp.open > 0)
                        {
                            over_lap_first_open = cp.open;
                            not_default_cs_data = true;
                            break;
                        }

                    }
                }
                if (!not_default_cs_data)
                {
                    over_lap_first_open = first_not_nan_open;
                }
                cs_data_up = (Max - over_lap_first_open) / over_lap_first_open;
                cs_data_down = (Min - over_lap_first_open) / over_lap_first_open;
                if (Min < 0)
                {
                    cs_data_down = -Math.Abs(Min - over_lap_first_open) / over_lap_first_open;
                }
                // Widens the bounds with the overlays already on the canvas; the new series is
                // added after this call, so its bounds come only from cs_data_up and cs_data_down.
                cal_max_min_y_range(ref cur_show_pack_max, ref cur_show_pack_min, ref cs_data_up, ref cs_data_down);

                if (ChangeAxisType.change_axis_type == axis_type.precent.ToString())
                {
                    double cur_main_pack_max_percent = Math.Max(tmp_price_over_up, cs_data_up);
                    double cur_main_packmin_percent = Math.Min(tmp_price_over_down, cs_data_down);
                    parent_canvas.axis_y.show_type = axis_type.precent;
                    parent_canvas.axis_ya.show_type = axis_type.precent;
                    parent_canvas.axis_y.set_single_range(cur_main_packmin_percent, cur_main_pack_max_percent);
                    parent_canvas.axis_ya.set_single_range(cur_main_packmin_percent, cur_main_pack_max_percent);
                }
                else if (ChangeAxisType.change_axis_type == axis_type.log.ToString())
                {

                    double cur_main_pack_max = Math.Log10(cur_show_pack_max);
                    double cur_main_packmin = Math.Log10(cur_show_pack_min);
                    parent_canvas.axis_y.set_single_range(cur_main_packmin, cur_main_pack_max);
                    parent_canvas.axis_ya.set_single_range(cur_main_packmin, cur_main_pack_max);
                }
                else if (ChangeAxisType.change_axis_type == axis_type.price.ToString())
                {

                    parent_canvas.axis_y.show_type = _security.profile.show_info.axis_y_deault_type;
                    parent_canvas.axis_ya.show_type = _security.profile.show_info.axis_y_deault_type;
                    parent_canvas.axis_y.set_single_range(cur_show_pack_min, cur_show_pack_max);
                    parent_canvas.axis_ya.set_single_range(cur_show_pack_min, cur_show_pack_max);
                }
                parent_canvas.axes.replot();
                MainCandleSeries.replot();
                if (cur_show_pack != null)
                {
                    foreach (var cbs in cur_show_pack.list_series)
                    {
                        if (cbs is polyline_series)
                        {
                            (cbs as polyline_series).base_value_for_y_percent = MainCandleSeriesData.points[0].open;
                        }
                        else if (cbs is number_line_series)
                        {
                            (cbs as number_line_series).base_value_for_y_percent = MainCandleSeriesData.points[0].open;
                        }
                    }
                    cur_show_pack.plot_series_data();
                }
                if (is_Add)
                {
                    ((ConsoleCommand)ConsoleCommands.app_reload_drawline_command).command.Execute(null,
                        Application.Current.MainWindow);
                    is_Add = false;
                }
                foreach (candle_series over_lap_series in list_over_lap_candle)
                {
                    over_lap_series.replot();
                }
                candle_series new_over_lap_series = new candle_series() { show_cap = false, is_over_lap_series = true };
                parent_canvas.add_series(new_over_lap_series, false);
                int used_color_index = -1;
                // A stored slot picks the fixed overlay brushes 1 to 3. Without one, the first
                // free slot takes palette keys 0, 3 or 16 and is recorded as taken.
                if (se.color_index >= 0)
                {
                    if (se.color_index == 0)
                    {
                        set_over_lap_series_brush(new_over_lap_series, "Brush.OverLap.1");
                    }
                    else if (se.color_index == 1)
                    {
                        set_over_lap_series_brush(new_over_lap_series, "Brush.OverLap.2");
                    }
                    else
                    {
                        set_over_lap_series_brush(new_over_lap_series, "Brush.OverLap.3");
                    }
                    used_color_index = se.color_index;
                }
                else
                {
                    for (int ci = 0; ci < 3; ci++)
                    {
                        if (list_color_index.IndexOf(ci) < 0)
                        {
                            if (ci == 0)
                            {
                                set_over_lap_series_brush(new_over_lap_series, IndexedPalette.IndexToBrushKey(0));
                            }
                            else if (ci == 1)
                            {
                                set_over_lap_series_brush(new_over_lap_series, IndexedPalette.IndexToBrushKey(3));
                            }
                            else
                            {
                                set_over_lap_series_brush(new_over_lap_series, IndexedPalette.IndexToBrushKey(16));
                            }
                            list_color_index.Add(ci);
                            used_color_index = ci;
                            break;
                        }
                    }
                }
                new_over_lap_series.open_price = over_lap_first_open;
                new_over_lap_series.series_data = cs_data;
                list_over_lap_candle.Add(new_over_lap_series);
                if (parent_chart_Widget != null)
                {
                    string title = " 【" + se._name + "】";
                    Label title_label = new Label() { Content = title, Foreground = new_over_lap_series.rise_brush };
                    ControlExtension.SetFontSizeKey(title_label, "FontSize.Smallest");
                    // The title chip goes to the grid column of its slot, and its remove button
                    // hands the security to the shared OverlappedControl.
                    if (used_color_index >= 0 && used_color_index < 3)
                    {
                        DockPanel title_panel = new DockPanel() { Background = Theme.ResourceBrush("Brush.ContainerBorder"), Margin = new Thickness(0, 0, 5, 0) };
                        title_panel.Children.Add(title_label);
                        Button remove_button = new Button()
                        {
                            Padding = new Thickness(0),
                            Margin = new Thickness(0),
                            Content = "x",
                            Background = Brushes.Transparent,
                            Focusable = false,
                            FontSize = 9,
                            BorderThickness = new Thickness(0),
                            VerticalAlignment = VerticalAlignment.Top,
                            Height = 12,
                            Width = 12
                        };
                        remove_button.Click += (sender, args) =>
                        {
                            if (DrawLineTools_instance.instance.m_overlap_control == null)
                            {
                                DrawLineTools_instance.instance.m_overlap_control = new OverlappedControl(true, security);
                            }
                            DrawLineTools_instance.instance.m_overlap_control.remove_one_security(security, se._se);
                        };
                        title_panel.Children.Add(remove_button);
                        parent_chart_Widget.title_dock_over_lap.Children.Add(title_panel);
                        se.color_index = used_color_index;
                        Grid.SetColumn(title_panel, used_color_index);
                    }
                }
            }

            // The percent base of the y-axis is reset to the main first open after every overlay
            // reply.
            parent_canvas.axis_y._base_value_for_percent_y = MainCandleSeriesData.points[0].open;

            data = null;
            GC_Timer_Instance.GetInstance().AddNewRequest(req);
        }



        /// <summary>
        /// Cancels pending overlay requests, removes overlay series and titles, then requests each
        /// stored overlay for the current axis dates. Minute periods stop after the clearing, so
        /// they never show overlays.
        /// </summary>
        public void load_all_over_lap(bool is_reload, bool is_Add = false)
        {
            foreach (Requestor req in list_last_requestor)
            {
                if (req != null)
                {
                    req.Cancel();
                }
            }
            list_last_requestor.Clear();
            bool is_have_pre_ol = false;
            foreach (candle_series cs in list_over_lap_candle)
            {
                parent_canvas.remove_series(cs);
                is_have_pre_ol = true;
            }
            list_over_lap_candle.Clear();
            chart_group_Widget ChartNav = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);
            if (ChartNav != null)
            {
                ChartNav.title_dock_over_lap.Children.Clear();
            }

            {
                if (candle_period.IsMinute)
                {
                    return;
                }

                load_current_security_over_lap();
                if (list_over_lap.Count == 0)
                {
                    // Restores the default axis type when the last overlay was removed.
                    // is_first_load_cur_pack is cleared first, so the redraw's own call back into
                    // this method passes is_reload false and does not repeat this branch.
                    if (is_reload && is_have_pre_ol)
                    {
                        parent_canvas.axis_y.show_type = _security.profile.show_info.axis_y_deault_type;
                        parent_canvas.axis_ya.show_type = _security.profile.show_info.axis_y_deault_type;
                        is_first_load_cur_pack = false;
                        update_series_data(false);
                    }

                    return;
                }

                foreach (code_to_name code_name in list_over_lap)
                {
                    // The request spans the whole x-axis: the last axis date is the end time, and
                    // the first axis date, as a yyyyMMdd number, becomes the negated count.
                    DateTime start_time = parent_canvas.axis_x.index_to_value(0);
                    DateTime end_time = parent_canvas.axis_x.index_to_value(parent_canvas.axis_x.get_count() - 1);
                    string start_time_str = start_time.ToString("yyyyMMdd");


                    try
                    {


                        string end_time_str = end_time.ToString("yyyyMMdd");
                        long start_time_int = Convert.ToInt64(start_time_str);

                        var requestor = request_over_lap_candle(code_name, end_time_str, start_time_int, is_Add);
                        if (requestor != null)
                        {
                            list_last_requestor.Add(requestor);
                            requestor.DoneUI( handle_request_over_lap_candle);
                        }
                    }

                    catch (Exception)
                    {

                    }
                }
            }

        }
        #endregion



        #region candle区域主要功能
        /// <summary>
        /// Sets price scaling globally and saves it in the personal settings; callers redraw.
        /// </summary>
        public void ToDefaultAxis()
        {
            ChangeAxisType.change_axis_type = axis_type.price.ToString();
            personal_center.instance.SetValue("function_set/axis_type/change_axis_type", axis_type.price.ToString());
        }
        #region 锁定缩放
        /// <summary>
        /// Only on the quotation page. When not locked, it stores the current widths, or the Misc
        /// table entries at index 0 or 8 when config_index is outside 0 to 8, and sets
        /// is_key_raised. When locked, it writes -1 to both widths, as unlock_Candle_zoom does.
        /// </summary>
        public void lock_candle_zoom()
        {
            if (!IsInQuotationPage)
                return;
            if (!candle_instance.get_instance().lock_candle_zoom_info.is_lock())
            {
                if (config_index > 8)
                {
                    candle_instance.get_instance().lock_candle_zoom_info.config_index = 8;
                    candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width = Misc.point_widths[8];
                    candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width = Misc.point_intervals[8];

                }
                else if (config_index < 0)
                {
                    candle_instance.get_instance().lock_candle_zoom_info.config_index = 0;
                    candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width = Misc.point_widths[0];
                    candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width = Misc.point_intervals[0];
                }
                else
                {
                    candle_info cur_candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                    candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width = cur_candle_info.point_width;
                    candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width = cur_candle_info.interval_width;
                    candle_instance.get_instance().lock_candle_zoom_info.config_index = config_index;
                }
                candle_instance.get_instance().lock_candle_zoom_info.is_key_raised = true;
            }
            else
            {
                candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width = -1;
                candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width = -1;
            }
        }
        public void unlock_Candle_zoom()
        {
            candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width = -1;
            candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width = -1;
        }
        #endregion

        #region 行情页面叠加品种中需要动态模拟主图的max和min
        /// <summary>
        /// Widens the price and percent bounds with every overlay series. Minute periods leave them
        /// unchanged. Each overlay's percent is relative to its first non-NaN open, and overlays
        /// without one, or with a negative open, are skipped. Open 20, highest 24 and lowest 18
        /// give +0.2 and -0.1.
        /// </summary>
        public void cal_max_min_y_range(ref double price_overlap_up, ref double price_overlap_down, ref double percent_overlap_up, ref double percent_overlap_down)
        {
            if (candle_period.IsMinute)
            {
                return;
            }
            foreach (candle_series cs in list_over_lap_candle)
            {
                double temp_over_lap_open = -1;
                foreach (candle_point cp in (cs.series_data as candle_series_data).points)
                {
                    if (!double.IsNaN(cp.open))
                    {
                        temp_over_lap_open = cp.open;
                        break;
                    }
                }
                if (temp_over_lap_open < 0)
                {
                    continue;
                }
                double tmp_up = ((cs.series_data as candle_series_data).highest - temp_over_lap_open) / temp_over_lap_open;
                double tmp__down = ((cs.series_data as candle_series_data).lowest - temp_over_lap_open) / temp_over_lap_open;
                price_overlap_up = Math.Max((cs.series_data as candle_series_data).highest, price_overlap_up);
                price_overlap_down = Math.Min((cs.series_data as candle_series_data).lowest, price_overlap_down);
                percent_overlap_up = Math.Max(percent_overlap_up, tmp_up);
                percent_overlap_down = Math.Min(percent_overlap_down, tmp__down);
            }

        }

        #endregion

        /// <summary>
        /// Sets the y range and show type for the chosen scaling. It redraws, reloads overlays and
        /// replots only when the range actually changed, which keeps overlay reloads from running
        /// on every redraw. Any exception falls back to the price range.
        /// </summary>
        public void change_axis_y_type(axis_type type, candle_series_data main_series_data)
        {
            double backup_max = 0d, backup_min = 0d;
            if (!parent_canvas.axis_y.is_ranges_empty())
            { backup_max = parent_canvas.axis_y.get_max_value(); backup_min = parent_canvas.axis_y.get_min_value(); }
            try
            {
                if (main_series_data == null)
                {
                    main_series_data = MainCandleSeries.series_data as candle_series_data;
                }
                if (type == axis_type.precent)
                {
                    //预先与指标做出比较
                    double cur_show_pack_max = pack_and_cur_pack_max;
                    double cur_show_pack_min = pack_and_cur_pack_min;
                    // Percent bounds are relative to the first visible open: open 10 and a range
                    // of 8 to 12 give -0.2 to +0.2, before overlays widen them.
                    double main_price_open = main_series_data.points[0].open;
                    double cur_max_price_Percent = (cur_show_pack_max - main_price_open) / main_price_open;
                    double cur_min_price_Percent = (cur_show_pack_min - main_price_open) / main_price_open;
                    cal_max_min_y_range(ref cur_show_pack_max, ref cur_show_pack_min,
                        ref cur_max_price_Percent, ref cur_min_price_Percent);
                    parent_canvas.axis_y.set_single_range(cur_min_price_Percent, cur_max_price_Percent);
                    parent_canvas.axis_ya.set_single_range(cur_min_price_Percent, cur_max_price_Percent);
                    if (_jeton_control != null)
                    {
                        _jeton_control.percent_first_open = main_price_open;
                    }
                }
                else if (type == axis_type.price)
                {
                    parent_canvas.axis_y.set_single_range(pack_and_cur_pack_min, pack_and_cur_pack_max);
                    parent_canvas.axis_ya.set_single_range(pack_and_cur_pack_min, pack_and_cur_pack_max);
                    // Price scaling shows the security's default axis type rather than a plain
                    // price type.
                    type = _security.profile.show_info.axis_y_deault_type;
                }
                else if (type == axis_type.log)
                {
                    // A log axis needs positive values, so any negative main or overlay-pack
                    // extreme switches to price scaling and reads the series data back from
                    // MainCandleSeries.
                    if (MainCandleSeriesData.lowest < 0 ||
                        MainCandleSeriesData.highest < 0 || cur_show_pack != null && !double.IsNaN(cur_show_pack.max) && cur_show_pack.max != -1 && cur_show_pack.max < 0 || cur_show_pack != null && !double.IsNaN(cur_show_pack.min) && cur_show_pack.min != -1 && cur_show_pack.min < 0)
                    {
                        change_axis_y_type(axis_type.price, null);
                        return;
                    }
                    double Min = double.IsNaN(main_series_data.lowest) ? 0 : main_series_data.lowest;
                    double Max = double.IsNaN(main_series_data.highest) ? 0 : main_series_data.highest;
                    // Log bounds are base-10 logarithms of the extremes, with the same lower
                    // margin as the price axis; the overlay pack's extremes are merged as
                    // logarithms too.
                    Max = Math.Log10(Max);
                    Min = Math.Log10(Min);
                    candle_event event_ = parent_chart_navi.core_chart.find_stack_grid_nogrid() as candle_event;
                    double up_margin = event_ != null && parent_canvas.plot_area.Height > 0 ? event_.canvas_height / parent_canvas.plot_area.Height : 0;
                    double down_margin = up_margin;
                    var tempData = new calc_candle_axis_info(Min - (down_margin) * (Max - Min), Max);

                    Max = ((cur_show_pack == null || double.IsNaN(cur_show_pack.max) || cur_show_pack.max == -1)) ? tempData.m_maxprice : Math.Max(tempData.m_maxprice, Math.Log10(cur_show_pack.max));
                    Min = ((cur_show_pack == null || double.IsNaN(cur_show_pack.min) || cur_show_pack.min == -1)) ? tempData.m_minprice : Math.Min(tempData.m_minprice, Math.Log10(cur_show_pack.min));
                    parent_canvas.axis_y.set_single_range(Min, Max);
                    parent_canvas.axis_ya.set_single_range(Min, Max);
                }
                if (_jeton_control != null)
                {
                    _jeton_control.max_price = parent_canvas.axis_y.get_max_value();
                    _jeton_control.min_price = parent_canvas.axis_y.get_min_value();
                }
                parent_canvas.axis_y.show_type = type;
                parent_canvas.axis_ya.show_type = type;
                if (parent_canvas.axis_y.get_max_value() != backup_max || parent_canvas.axis_y.get_min_value() != backup_min)
                {
                    parent_canvas.axes.replot();
                    plot_series_data();
                    if (cur_show_pack != null)
                    {
                        cur_show_pack.plot_series_data();
                    }
                    load_all_over_lap(false);

                    parent_canvas.axes.replot();
                }

            }
            catch
            {
                parent_canvas.axis_y.set_single_range(pack_and_cur_pack_min, pack_and_cur_pack_max);
                parent_canvas.axis_ya.set_single_range(pack_and_cur_pack_min, pack_and_cur_pack_max);
                type = _security.profile.show_info.axis_y_deault_type;

            }

        }


        /// <summary>
        /// Reply handler of StartDataFeed's first request: it starts the info-mine request when the
        /// bar is wanted, merges and draws the rows, and then cancels the requestor.
        /// </summary>
        private void pn(Requestor req, ReplyData data)
        {
            if (IsNeedInfoMineBar)
            {
                info_mine_request_strat(DateTime.Today);
            }
            on_replied(data);
            data = null;
            req?.Cancel();
        }
        #endregion

    }
}
