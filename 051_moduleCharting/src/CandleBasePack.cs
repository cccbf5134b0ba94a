/*
 * Provides the shared candlestick behaviour for a chart series pack: it maps the group's
 * main-series cache onto a visible window of bars, converts mouse x positions to bar times, and
 * handles zooming, scrolling and history requests. The view state is held in the candle_info
 * fetched from candle_instance by m_group_manager_id, so every pack in a group reads and writes
 * the same state. That state covers the plot start index, bar and gap widths, total count, the
 * left-end flag and the zoom anchor date. Zoom and scroll methods change this state, copy the
 * widths into axis_x and grid_lines, then call update_series_data. Most data hooks
 * (update_series_data, GetSeriesData, ReCalculateDicData, CacheCandleSeriesData, request_candle)
 * are empty here and are filled in by subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Weldalio.Sdk;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.Core;


namespace Module.Charting {
    /// <summary>
    /// Implements i_zoominable; both zoom_in overloads and zoom_out act only when
    /// _is_main_serise_in_group is set, so only the group's main pack drives the shared zoom state.
    /// </summary>
    public class CandleBasePack : SecuritySeriesPack, Weldalio.Sdk.ModuleModel.i_zoominable {

        /// <summary>
        /// Returns fixed text; the setter discards any assigned value.
        /// </summary>
        public override string display_name {
            get {
                return "K线基础类";
            }
            set {
            }
        }

        /// <summary>
        /// Returns the same fixed text as display_name, and its setter also discards values.
        /// </summary>
        public override string pack_name {
            get {
                return "K线基础类";
            }
            set {
            }
        }

        /// <summary>
        /// Static, so the instance property below reads and writes one value for every pack. It is
        /// the number of extra bars requested beyond the visible count (visible 99 gives a request
        /// of 229). reset_start_index also uses it as the minimum centred start index.
        /// </summary>
        public static int _additional_request_count = 130;
        public int additional_request_count {
            get {
                return _additional_request_count;
            }
            set {
                _additional_request_count = value;
            }
        }

        public double min = double.NaN;
        public double max = double.NaN;

        /// <summary>
        /// Holds the in-flight history request started by zoom_out, so StopDataFeed or the next
        /// zoom_out can cancel it before a new one is made.
        /// </summary>
        private Requestor new_requestor = null;
        /// <summary>
        /// Remembers the period seen at the last redraw; a different candle_period key makes
        /// UpdateSeriseFromMainSeries call load_param before drawing.
        /// </summary>
        private Period last_sel_period = Periods.day;

        public CandleBasePack(ChartWidget parent_chart_navi)
            : base(parent_chart_navi) {

        }

        public override void StartDataFeed() {

        }

        /// <summary>
        /// Cancels and drops the zoom_out request, so its callback no longer updates the group's
        /// state.
        /// </summary>
        public override void StopDataFeed() {
            if (new_requestor != null) {
                new_requestor.Cancel();
                new_requestor = null;
            }
        }

        public virtual void ClearDataCache() {

        }

        /// <summary>
        /// Blanks the title by passing year-1 dates, sets both y axes to a NaN range and replots.
        /// UpdateSeriseFromMainSeries calls it when the main-series cache is empty.
        /// </summary>
        public virtual void ClearReDraw() {
            UpdateTitleData(new DateTime(1, 1, 1), new DateTime(1, 1, 1));
            parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
            parent_canvas.axis_ya.set_single_range(double.NaN, double.NaN);
            parent_canvas.axes.replot();
        }

        public virtual DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before) {
            return new DateTime();
        }


        public virtual void plot_series_data() {
        }

        public virtual void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic) {

        }

        /// <summary>
        /// Returns false only when both ends of the visible window are already in list_date_time; a
        /// null or empty list always returns true. BinarySearch needs the list sorted ascending.
        /// Example: with list [a,b,c], begin b and end c give false, while end d gives true.
        /// </summary>
        public bool IsNeedReCalDicData(DateTime begin_time, DateTime end_time, List<DateTime> list_date_time) {
            if (list_date_time == null || list_date_time.Count == 0) {
                return true;
            }

            if (list_date_time.BinarySearch(begin_time) >= 0 && list_date_time.BinarySearch(end_time) >= 0) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gives the number of horizontal divisions for the plot, one per 30 px, rounded down to an
        /// even number. Example: height 200 gives floor(200/2/30)=3, times 2 = 6. Height 50 gives
        /// 0, which is raised to 1.
        /// </summary>
        public uint get_y_ratios() {
            uint gs = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (gs < 1)
                gs = 1;
            return gs;
        }

        /// <summary>
        /// Returning null makes IsNeedReCalDicData report true, so packs that do not override this
        /// always recalculate.
        /// </summary>
        public virtual List<DateTime> GetListDateTime() {
            return null;
        }

        /// <summary>
        /// Redraw path driven by the group's main series. It finds the visible window from the
        /// shared plot start index, then either runs the formula path or recalculates data, calls
        /// the Step2 hook, reads the series data and updates the title. If the group id is not
        /// registered, nothing happens.
        /// </summary>
        public override void UpdateSeriseFromMainSeries(bool is_lastest_update, bool is_need_re_cal = false, bool is_test_mode = false) {
            // A period change reloads parameters before drawing, then records the new period so
            // this runs once per change.
            if (last_sel_period.Key != candle_period.Key) {
                load_param(true, false);
                last_sel_period = candle_period;
            }
            GroupGather group;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group)) {
                SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic = group.main_serise.group_main_series_cache_dic;
                // An empty or missing cache clears the axes and title instead of drawing stale
                // data.
                if (dic == null || dic.Count <= 0) {
                    ClearReDraw();
                    return;
                }
                if (dic != null && dic.Any()) {
                    // Keys of a SortedDictionary come out ascending, which the BinarySearch calls
                    // in IsNeedReCalDicData and reset_start_index rely on.
                    List<DateTime> sorted_time = dic.Keys.ToList();
                    candle_info cand_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                    int index = 0;
                    int count = 0;
                    index = cand_info.m_plot_start_index;
                    // Despite its name, count is the inclusive index of the last visible bar,
                    // capped at the last key. Example: start 100 and visible 50 with 200 bars
                    // gives 150; with 120 bars it gives 119.
                    count = cand_info.m_plot_start_index + visible_count() > sorted_time.Count - 1 ? sorted_time.Count - 1 : cand_info.m_plot_start_index + visible_count();
                    // A start index of -1 (set by the zoom methods) or one past the data ends the
                    // redraw here; reset_start_index is what turns -1 into a real position.
                    if (index < 0 || count < 0 || index >= sorted_time.Count) {
                        return;
                    }
                    // Formula packs compute their points from the main series viewed as a
                    // CandlePack, using its cache and its DictionaryTimeToDQLTG map, over the same
                    // index range.
                    if (this is CandleFormulaPack) {
                        SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic1 = ((group.main_serise as CandlePack).group_main_series_cache_dic);
                        if (dic1 == null)
                            return;

                        DateTime formula_last_time_before = new DateTime(1, 1, 1);

                        DateTime formula_now_time = new DateTime(1, 1, 1);
                        CandleFormulaPack formulaPack = this as CandleFormulaPack;
                        // Copies the shared bar and gap widths into the formula series first, so
                        // its sticks line up with the candles.
                        formulaPack.basic_series.stick_interval = cand_info.interval_width;
                        formulaPack.basic_series.stick_width = cand_info.point_width;
                        List<SeriesListPoint> seriesPoints = formulaPack.CalculateDataByFormula(dic1,
                            (group.main_serise as CandlePack).DictionaryTimeToDQLTG, index, count, ref formula_last_time_before, ref formula_now_time, is_test_mode);
                        formulaPack.DrawPack(seriesPoints);
                        // With no data the title is always refreshed with true. With data it is
                        // refreshed only when the mouse is not over the chart or the crosshair is
                        // off, so a crosshair-driven title is not overwritten.
                        if (!formulaPack.is_has_data) {
                            formulaPack.UpdateFormulaTitle(formula_now_time, formula_last_time_before, true);
                        }
                        else {
                            if (!parent_chart_Widget.IsMouseOver || !parent_chart_Widget.menu_is_show_cross_line)
                                formulaPack.UpdateFormulaTitle(formula_now_time, formula_last_time_before, false);
                        }
                        return;
                    }
                    // MACD, fund, capital-warehouse and volume packs recalculate on every redraw.
                    // Other packs recalculate only when asked or when the window's first or last
                    // time is missing from GetListDateTime.
                    if (this is CandleMacdPack || this is CandleFundBarginHuntingPack || this is CandleCapitalWarehousePack || this is candle_volume_pack || is_need_re_cal || IsNeedReCalDicData(sorted_time[index], sorted_time[count], GetListDateTime())) {
                        ReCalculateDicData(sorted_time, dic);
                    }
                    // The Step2 hook runs after any recalculation and before GetSeriesData reads
                    // the values.
                    UpdateSeriseFromMainSeriesStep2(sorted_time, dic);

                    DateTime last_time_before = new DateTime(1, 1, 1);

                    // GetSeriesData returns the current bar time and writes the time of the bar
                    // before it into last_time_before.
                    DateTime now_time = GetSeriesData(sorted_time, ref last_time_before);

                    // A year below 1000 means no zoom anchor is set (default DateTime, as
                    // zoom_reset leaves it), and only then is the title updated from the series.
                    if (cand_info.m_zoom_in_out_sel_date.Year < 1000)
                        UpdateTitleData(last_time_before, now_time);
                }
            }
        }

        public virtual void UpdateSeriseFromMainSeriesStep2(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic) {
        }

        /// <summary>
        /// Subtracts the left margin and y-axis width, divides by one slot (gap plus bar), rounds
        /// up and subtracts 1 to get a zero-based slot index. Example: margin 5, axis 50, slot 8,
        /// mouse_x 79 gives ceil(24/8)-1 = 2. Positions past the last bar, or over the y axis, map
        /// to the last axis value.
        /// </summary>
        public virtual DateTime ConvertMouseXToDateTime(double mouse_x) {
            candle_info cand_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int index0 = (int)Math.Ceiling((mouse_x - parent_canvas.default_margin_x - parent_canvas.axis_y_area.Width) / (cand_info.interval_width + cand_info.point_width)) - 1;

            if (index0 <= 0) {
                index0 = 0;
                // Over the y-axis area itself the latest bar is reported rather than the first.
                if (mouse_x < parent_canvas.axis_y_area.Width) {
                    return parent_canvas.axis_x.index_to_value(parent_canvas.axis_x.get_count() - 1);
                }
            }
            else if (index0 >= parent_canvas.axis_x.get_count()) {
                return parent_canvas.axis_x.index_to_value(parent_canvas.axis_x.get_count() - 1);
            }
            return parent_canvas.axis_x.index_to_value(index0);
        }

        /// <summary>
        /// Same mapping as ConvertMouseXToDateTime, one bar further left. The fallbacks use the
        /// second-to-last bar, or bar 0 when there are fewer than three.
        /// </summary>
        public virtual DateTime ConvertMouseXToDateTimeBefore(double mouse_x) {
            candle_info cand_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int index0 = (int)Math.Ceiling((mouse_x - parent_canvas.default_margin_x - parent_canvas.axis_y_area.Width) / (cand_info.interval_width + cand_info.point_width)) - 2;
            if (index0 <= 0) {
                index0 = 0;
                if (mouse_x < parent_canvas.axis_y_area.Width) {
                    return parent_canvas.axis_x.index_to_value(parent_canvas.axis_x.get_count() - 2 > 0 ? parent_canvas.axis_x.get_count() - 2 : 0);
                }
            }
            else if (index0 >= parent_canvas.axis_x.get_count()) {
                return parent_canvas.axis_x.index_to_value(parent_canvas.axis_x.get_count() - 2 > 0 ? parent_canvas.axis_x.get_count() - 2 : 0);
            }
            return parent_canvas.axis_x.index_to_value(index0);
        }

        /// <summary>
        /// Steps one axis index back from the given time and clamps at 0, so the first bar maps to
        /// itself.
        /// </summary>
        public virtual DateTime ConvertMouseXToDateTimeBefore(DateTime sel_time) {
            int index0 = parent_canvas.axis_x.value_to_index(sel_time);
            index0 = index0 - 1 > 0 ? index0 - 1 : 0;
            return parent_canvas.axis_x.index_to_value(index0);
        }

        /// <summary>
        /// Applies a reply for older history requested by move_offset. On the first reply after a
        /// request (m_is_candle_reply false), ten bars or fewer marks the left end as reached. The
        /// start index is also moved so the same bars stay in view once the new bars are prepended.
        /// </summary>
        public void HandleFrontRequestReplied(ReplyData replied, int offset) {
            candle_info cand_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            var candle_replied = replied as Weldalio.Sdk.Quotes.CandleReplyData;
            if (candle_replied.data.Count <= 0) {
                return;
            }
            if (candle_replied.data.Count <= 10 && cand_info.m_is_candle_reply == false) {
                cand_info.m_is_data_to_left_end = true;
            }

            int cache_added = CacheCandleSeriesData(candle_replied);

            if (cache_added > 0 && cand_info.m_is_candle_reply == false) {
                // The net shift is cache_added + offset, with offset zero or negative from a
                // leftward scroll. Example: start 40, 100 bars added, offset -1 gives 40+101-2 =
                // 139.
                cand_info.m_plot_start_index += cache_added + 1;
                cand_info.m_plot_start_index += offset - 1;
            }

            // Redraws, then records the total bar count and marks the reply as handled, so a
            // repeated reply does not shift the index again.
            update_series_data(true);
            if (cand_info.m_is_candle_reply == false)
                cand_info.m_total_count = get_cache_count();
            if (cand_info.m_is_candle_reply == false)
                cand_info.m_is_candle_reply = true;
            move_to_first_point(true);
        }

        /// <summary>
        /// Defaults islatest to false. The base version caches nothing and returns 0, so
        /// HandleFrontRequestReplied then leaves the start index unchanged.
        /// </summary>
        public virtual int CacheCandleSeriesData(Weldalio.Sdk.Quotes.CandleReplyData candle_replied) {
            return CacheCandleSeriesData(candle_replied, false);
        }

        public virtual int CacheCandleSeriesData(Weldalio.Sdk.Quotes.CandleReplyData candle_replied, bool islatest) {
            return 0;
        }

        /// <summary>
        /// Steps config_index one entry toward wider bars, and index 0 stops further zooming. The
        /// anchor time is the latest bar when the crosshair is off, the bar under the mouse when
        /// sel_date is empty, and otherwise the parsed sel_date.
        /// </summary>
        public override void zoom_in(bool menu_is_show_cross_line, string sel_date) {
            if (!_is_main_serise_in_group) {
                return;
            }
            if (config_index <= 0) { //  放大 最大 => -1
                return;
            }

            config_index -= 1;

            candle_info cand_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            DateTime sel_time = new DateTime();
            if (!menu_is_show_cross_line) {
                sel_time = parent_canvas.axis_x.index_to_value(parent_canvas.axis_x.get_count() - 1);
            }
            else {
                if (string.IsNullOrEmpty(sel_date)) {
                    Point pnt = Mouse.GetPosition(parent_canvas);
                    sel_time = ConvertMouseXToDateTime(pnt.X);
                }
                else {
                    sel_time = get_data_time(sel_date);
                }
            }

            // An index still past the width table means zoom_out has been halving widths beyond
            // the table's end, so this doubles the width with no gap. Once the old width exceeds
            // 0.5, the index snaps back to the table's last entry so later steps use table widths.
            if (config_index > Misc.point_widths.Count() - 1) {
                double org_point_wdith = cand_info.point_width;
                if (_is_main_serise_in_group) {
                    cand_info.point_width = org_point_wdith * 2;
                    cand_info.interval_width = 0;
                    if (org_point_wdith > 0.5) {
                        config_index = Misc.point_widths.Count() - 1;
                    }
                }
                parent_canvas.axis_x.stick_width = cand_info.point_width;
                parent_canvas.axis_x.stick_interval = cand_info.interval_width;
                parent_canvas.grid_lines.stick_interval = cand_info.interval_width;
                parent_canvas.grid_lines.stick_width = cand_info.point_width;
                // Sets the lock info's is_key_raised flag, as zoom_out does when it passes the
                // bottom of the table.
                candle_instance.get_instance().lock_candle_zoom_info.is_key_raised = true;
            }
            else {

                if (_is_main_serise_in_group) {
                    cand_info.point_width = Misc.point_widths[config_index];
                    cand_info.interval_width = Misc.point_intervals[config_index];
                }
                parent_canvas.axis_x.stick_width = cand_info.point_width;
                parent_canvas.axis_x.stick_interval = cand_info.interval_width;
                parent_canvas.grid_lines.stick_interval = cand_info.interval_width;
                parent_canvas.grid_lines.stick_width = cand_info.point_width;


                // On the quotation page, a locked zoom at table index 8 or below stores the new
                // widths and index in the lock info; visible_count(false) and request() size data
                // from those values. Otherwise an active lock only gets its is_key_raised flag
                // set.
                if ((this is CandlePack) && (this as CandlePack).IsInQuotationPage) {
                    if (config_index <= 8 && candle_instance.get_instance().lock_candle_zoom_info.is_lock()) { // 如果是锁定的，在张大和缩小界面是不会取最大宽度的
                        candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width = cand_info.point_width;
                        candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width = cand_info.interval_width;
                        candle_instance.get_instance().lock_candle_zoom_info.config_index = config_index;

                    }
                    else {
                        if (candle_instance.get_instance().lock_candle_zoom_info.is_lock()) {
                            candle_instance.get_instance().lock_candle_zoom_info.is_key_raised = true;
                        }
                    }

                }
                


            }

            // A hidden canvas keeps the new widths but skips the anchor and the redraw.
            if (!parent_canvas.IsVisible) {
                return;
            }

            // Stores the anchor that reset_start_index centres on once the start index is -1.
            cand_info.m_zoom_in_out_sel_date = sel_time;

            // With the crosshair, -1 makes reset_start_index recompute the window around the
            // anchor; otherwise the anchor is stored but the window ends at the latest bar.
            if (menu_is_show_cross_line) {
                if (cand_info.m_total_count > get_max_show_stick_count()) // 當 K 棒總數大於畫布範圍時才用此行，否則會造成將起始位置設為後方導致放大異常
                    cand_info.m_plot_start_index = -1;
                else
                    cand_info.m_is_data_to_left_end = true;
            }
            else {
                cand_info.m_plot_start_index = -1;
            }

            update_series_data(false);

        }

        /// <summary>
        /// Returns to table entry 6, clears the anchor and sets the start index to -1 so the next
        /// redraw scrolls to the latest bars. It does not redraw itself.
        /// </summary>
        public override void zoom_reset() {
            if (!_is_main_serise_in_group) {
                return;
            }
            config_index = 6; //回复正常显示
            if (_is_main_serise_in_group) {
                candle_info cand_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                cand_info.point_width = Misc.point_widths[config_index];
                cand_info.interval_width = Misc.point_intervals[config_index];
                cand_info.m_zoom_in_out_sel_date = new DateTime();
                cand_info.m_plot_start_index = -1;
                parent_canvas.axis_x.stick_width = cand_info.point_width;
                parent_canvas.axis_x.stick_interval = cand_info.interval_width;
                parent_canvas.grid_lines.stick_interval = cand_info.interval_width;
                parent_canvas.grid_lines.stick_width = cand_info.point_width;            
            }
        }

        /// <summary>
        /// The whole body sits in a try with an empty catch, so any exception ends the zoom step
        /// with no message.
        /// </summary>
        public override void zoom_out(bool menu_is_show_cross_line, string sel_date) {
            try {
                if (!_is_main_serise_in_group) {
                    return;
                }
                if (parent_canvas == null || parent_canvas.axis_x == null) {
                    return;
                }
                // A visible canvas with an empty x axis has nothing to zoom out from.
                if (parent_canvas.IsVisible && parent_canvas.axis_x.is_empty()) {
                    return;
                }
                int k_num = get_cache_count();
                candle_info ci = candle_instance.get_instance().get_candle_info(m_group_manager_id);
                // k_num2 is 1.5 times the bars from the start index to the end. Example: cache
                // 300, start 200 gives (300-200+1)*1.5 = 151. If the canvas can already show more
                // than that with widths at or below entry 6, zooming out would only add empty
                // space, so it stops.
                int k_num2 = (int)((k_num - ci.m_plot_start_index + 1) * 1.5);
                if (_is_main_serise_in_group) {
                    ci.m_is_need_request = false;

                    if (parent_canvas.IsVisible && get_max_show_stick_count() > k_num2
                        && ci.point_width <= Misc.point_widths[6] && ci.interval_width <= Misc.point_intervals[6]) {
                        return;
                    }
                }
                else {
                    if (!ci.m_is_need_request && parent_canvas.IsVisible && get_max_show_stick_count() > k_num2) {
                        return;
                    }
                }

                config_index += 1;
                DateTime sel_time = new DateTime();
                if (!menu_is_show_cross_line) {
                    sel_time = parent_canvas.axis_x.index_to_value(parent_canvas.axis_x.get_count() - 1);
                }
                else {
                    if (string.IsNullOrEmpty(sel_date)) {
                        Point pnt = Mouse.GetPosition(parent_canvas);
                        sel_time = ConvertMouseXToDateTime(pnt.X);
                    }
                    else {
                        sel_time = get_data_time(sel_date);
                    }
                }
                // At or past the table's last entry the bar width is halved while the half stays
                // above 0.015, with no gap. Example: 0.1 becomes 0.05, then 0.025, then stays at
                // 0.025 because 0.0125 is not above 0.015.
                if (config_index >= Misc.point_intervals.Length - 1) {
                    if (_is_main_serise_in_group) {
                        ci.m_is_need_request = true;
                        if (ci.point_width / 2 > 0.015) {
                            ci.point_width = ci.point_width / 2;
                        }
                        ci.interval_width = 0;
                    }
                    parent_canvas.axis_x.stick_width = ci.point_width;
                    parent_canvas.axis_x.stick_interval = ci.interval_width;
                    parent_canvas.grid_lines.stick_interval = ci.interval_width;
                    parent_canvas.grid_lines.stick_width = ci.point_width;
                    candle_instance.get_instance().lock_candle_zoom_info.is_key_raised = true; // 如果到最底了，不让用锁定的宽度数据了
                }
                else {
                    if (_is_main_serise_in_group) {
                        ci.m_is_need_request = true;
                        ci.point_width = Misc.point_widths[config_index];
                        ci.interval_width = Misc.point_intervals[config_index];
                    }

                    parent_canvas.axis_x.stick_width = ci.point_width; // 修改宽度和间隙
                    parent_canvas.axis_x.stick_interval = ci.interval_width;
                    parent_canvas.grid_lines.stick_interval = ci.interval_width;
                    parent_canvas.grid_lines.stick_width = ci.point_width;

                    if ((this is CandlePack) && (this as CandlePack).IsInQuotationPage) {
                        if (config_index <= 8 && candle_instance.get_instance().lock_candle_zoom_info.is_lock()) { // 如果是锁定的，在张大和缩小界面是不会取最大宽度的
                            candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width = ci.point_width;
                            candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width = ci.interval_width;
                            candle_instance.get_instance().lock_candle_zoom_info.config_index = config_index;
                        }
                        else {
                            if (candle_instance.get_instance().lock_candle_zoom_info.is_lock()) {
                                candle_instance.get_instance().lock_candle_zoom_info.is_key_raised = true;
                            }
                        }
                    }

                }

                if (!parent_canvas.IsVisible) {
                    return;
                }
                // The anchor is stored either way; without the crosshair, -1 makes the next redraw
                // end at the latest bar.
                ci.m_zoom_in_out_sel_date = sel_time;
                if (menu_is_show_cross_line) {

                    ci.m_zoom_in_out_sel_date = sel_time;
                }
                else {
                    ci.m_plot_start_index = -1;
                }

                // The main series requests more history ending at the oldest bar on the axis. The
                // request is sized at the visible count plus additional_request_count and capped
                // at 9999. If the left end is already reached, it just redraws.
                if (_is_main_serise_in_group) {
                    DateTime last_time = parent_canvas.axis_x.index_to_value(0);
                    ci.m_plot_start_index = -1;
                    int visible_count1 = visible_count();
                    int request_num = visible_count1 + additional_request_count;
                    if (request_num <= 0 || ci.m_is_data_to_left_end == true) {
                        update_series_data(false);
                        return;
                    }
                    if (request_num >= 10000)
                        request_num = 9999;
                    // Cancels any earlier zoom_out request so only the newest reply updates the
                    // chart.
                    if (new_requestor != null) {
                        new_requestor.Cancel();
                        new_requestor = null;
                    }
                    new_requestor = request_candle(get_end_time_by_period(last_time, candle_period), request_num);
                    if (new_requestor != null) {
                        // A reply with no more bars than requested (even exactly request_num)
                        // marks the left end, so later zoom-outs stop requesting. A pending
                        // is_need_zoom_kline flag is cleared and the draw-line zoom command runs
                        // on the main window. Exceptions in the callback are swallowed.
                        new_requestor.DoneUI(delegate(Requestor req, ReplyData data) {
                            try {
                                if (data is Weldalio.Sdk.Quotes.CandleReplyData) {
                                    Weldalio.Sdk.Quotes.CandleReplyData replied = data as Weldalio.Sdk.Quotes.CandleReplyData;
                                    if (replied != null && replied.data.Count <= request_num) {
                                        ci.m_is_data_to_left_end = true;
                                    }
                                    on_replied(data);
                                }
                                data = null;

                                if (ci.is_need_zoom_kline) {
                                    ci.is_need_zoom_kline = false;
                                    Weldalio.Sdk.ConsoleCommands.app_zoom_drawline_command.command.Execute(null, System.Windows.Application.Current.MainWindow);
                                }

                            }
                            catch {
                            }
                        });
                    }
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Counts the bars that fit across the plot after reserving the larger of 14 px or three
        /// slots. Example: width 800, bar 6, gap 2 reserves 24 and gives 776/8 = 97.
        /// </summary>
        int get_max_show_stick_count() {
            candle_info cand = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            double half_width = (cand.point_width + cand.interval_width) * 3;
            double lest_width = Math.Max(14, half_width);
            return (int)((parent_canvas.plot_area.Width - lest_width) / (cand.point_width + cand.interval_width));
        }

        /// <summary>
        /// By default uses the group's widths; with skip_lock_Candle false and an active lock it
        /// uses the locked widths instead. One gap is added back because the last bar needs no
        /// trailing gap. Example: width 800, margin 5, bar 6, gap 2 gives (800-5+2-3)/8 = 99. A
        /// result of zero or less (such as before layout) falls back to 190.
        /// </summary>
        public int visible_count(bool skip_lock_Candle = true) {
            candle_info cand = candle_instance.get_instance().get_candle_info(m_group_manager_id);


            int num = 0;
            if (!skip_lock_Candle && candle_instance.get_instance().lock_candle_zoom_info.is_lock()) {
                num = (int)((parent_canvas.plot_area.Width - parent_canvas.default_margin_x + candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width - 3) / (candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width + candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width));
            }
            else {
                num = (int)((parent_canvas.plot_area.Width - parent_canvas.default_margin_x + cand.interval_width - 3) / (cand.point_width + cand.interval_width));
            }
            if (num <= 0) {
                return 190;
            }
            return num;
        }

        public virtual int get_cache_count() {
            return 0;
        }

        public virtual void update_series_data(bool is_lastest_update = false) {

        }

        public virtual void request_more_data(int offset) {

        }

        public virtual void request_more_ave_data() {

        }

        /// <summary>
        /// Recomputes the start index when it is -1 or fewer than a screen of bars lies to its
        /// right. Returns true only when it has asked for more history, so the caller can wait for
        /// that reply.
        /// </summary>
        public bool reset_start_index(List<DateTime> sorted_time) {
            candle_info cand_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int index = 0;
            if (cand_info.m_plot_start_index < 0 || sorted_time.Count() - cand_info.m_plot_start_index < visible_count()) {
                int visible_count1 = visible_count();
                // With a real anchor, the crosshair shown and the anchor at least half a screen
                // from the end, the anchor is centred. Example: index 500, visible 100 gives start
                // 450, used because it is at least additional_request_count. A smaller start is
                // clamped to 0 once the left end is reached, and otherwise more history is
                // requested.
                if (cand_info.m_zoom_in_out_sel_date.Year > 1000) {
                    index = sorted_time.BinarySearch(cand_info.m_zoom_in_out_sel_date);
                    if (index > 0 && parent_chart_navi.core_chart.canvas.mask.is_show_cross_line && Math.Abs(index - sorted_time.Count) >= visible_count1 / 2) {
                        if (index - visible_count1 / 2 >= this.additional_request_count) {
                            cand_info.m_plot_start_index = index - visible_count1 / 2;
                            return false;
                        }
                        else if (cand_info.m_is_data_to_left_end == true) {
                            if (index - visible_count1 / 2 >= 0) {
                                cand_info.m_plot_start_index = index - visible_count1 / 2;
                            }
                            else {
                                cand_info.m_plot_start_index = 0;
                            }
                            return false;
                        }
                        request_more_ave_data();
                        return true;
                    }
                }
                // Otherwise the window ends at the latest bar (Count - visible + 1, e.g. 300 bars
                // and 99 visible gives 202), or at the anchor when the crosshair is off. Negative
                // results clamp to 0, which covers an anchor BinarySearch did not find.
                int m = 0;
                if (parent_chart_navi.core_chart.canvas.mask.is_show_cross_line || cand_info.m_zoom_in_out_sel_date.Year < 1000)
                    m = sorted_time.Count - visible_count1 + 1;
                else
                    m = index - visible_count1 + 1;
                if (m < 0)
                    m = 0;
                cand_info.m_plot_start_index = m;

            }
            return false;
        }


        /// <summary>
        /// True when the window from the start index reaches or passes the cached bar count.
        /// </summary>
        public bool is_last_point_can_see() {
            return candle_instance.get_instance().get_candle_info(m_group_manager_id).m_plot_start_index + visible_count() >= get_cache_count();
        }

        /// <summary>
        /// Places the window so it ends at the latest bar, using the same formula and clamp as
        /// reset_start_index.
        /// </summary>
        public void scroll_to_end(List<DateTime> sorted_time) {
            int m = 0;
            int call = visible_count();
            m = sorted_time.Count - call + 1;
            if (m < 0)
                m = 0;
            candle_instance.get_instance().get_candle_info(m_group_manager_id).m_plot_start_index = m;
        }

        /// <summary>
        /// A positive offset moves one bar right whatever its size, or only redraws if the last bar
        /// is already visible. Only a CandlePack changes the shared index; other packs redraw with
        /// it.
        /// </summary>
        public void move_offset(int offset, bool is_drag_candle = false) {
            if (!_is_main_serise_in_group) {
                return;
            }
            candle_info cand_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            if (offset > 0) {
                if (cand_info.m_plot_start_index + visible_count() >= get_cache_count()) {  //RIGHT
                    parent_canvas.axis_x.clear();
                    update_series_data();
                    return;
                }
                if (this is CandlePack) {
                    cand_info.m_plot_start_index += 1;
                }
                parent_canvas.axis_x.clear();
                update_series_data();
                if (parent_chart_navi.IsMouseOver) {
                    move_to_first_point(false);
                }

            }
            else {
                // Moving left stops at index 0. Below 65 with history still available, it requests
                // older bars and marks the reply pending. HandleFrontRequestReplied then shifts
                // the index once the bars arrive.
                if ((cand_info.m_plot_start_index) <= 0) {
                    return;
                }
                if (cand_info.m_plot_start_index < 65 && cand_info.m_is_data_to_left_end == false) {
                    parent_canvas.axis_x.clear();
                    request_more_data(offset);
                    cand_info.m_is_candle_reply = false;
                    return;
                }
                if (this is CandlePack) {
                    // Dragging moves by the full offset, clamped at 0; other leftward moves step
                    // back one bar.
                    if (is_drag_candle) {
                        cand_info.m_plot_start_index = cand_info.m_plot_start_index + offset >= 0 ? cand_info.m_plot_start_index + offset : 0;
                    }
                    else {
                        cand_info.m_plot_start_index -= 1;
                    }
                }
                parent_canvas.axis_x.clear();
                update_series_data();
                if (parent_chart_navi.IsMouseOver) {
                    move_to_first_point(true);
                }
            }
        }

        public virtual void move_to_first_point(bool is_first) {

        }

        public void move_to_first_point(bool is_first, polyline_series series) {
        }

        public override Weldalio.Sdk.Requestor pre_request() {
            return null;
        }

        public override void on_pre_replied(Weldalio.Sdk.ReplyData pre_replied) {
        }

        /// <summary>
        /// With a known total, the same number of bars minus one is requested again. Otherwise it
        /// requests the lock-aware visible count plus additional_request_count, capped at 9999.
        /// </summary>
        public override Weldalio.Sdk.Requestor request() {
            parent_canvas.axis_x.clear();
            candle_info cand_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            if (cand_info.m_total_count > 0) {
                return request_candle("0", cand_info.m_total_count - 1);
            }

            int request_num = visible_count(false) + additional_request_count;
                if (request_num >= 10000)
                    request_num = 9999;
                return request_candle("0", request_num);
        }

        public virtual Requestor request_candle(string end_time, int count) {
            return null;
        }

        public override Weldalio.Sdk.Subscriptor subscribe() {
            return null;
        }

        public override void on_pushed(Weldalio.Sdk.PushData replied) {
        }

        public override void on_replied(Weldalio.Sdk.ReplyData replied) {
        }

        /// <summary>
        /// Stores the mouse x in pre_mouse_x before converting it to a bar time.
        /// </summary>
        public override DateTime get_date_time(double mouse_x) {
            pre_mouse_x = mouse_x;
            return ConvertMouseXToDateTime(mouse_x);
        }

        public override DateTime get_date_time_before(double mouse_x) {
            return ConvertMouseXToDateTimeBefore(mouse_x);
        }

        public override DateTime get_date_time_before(DateTime time) {
            return ConvertMouseXToDateTimeBefore(time);
        }

        public override List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_from_position(double mouse_x) {
            return null;
        }

        public override List<KeyValuePair<string, Weldalio.Sdk.summary_value>> summary_from_position(DateTime date_time, DateTime date_time_before) {
            return null;
        }

        /// <summary>
        /// The one-, five-, fifteen-, thirty- and sixty-minute periods send the time through
        /// Helpers.to_garvitia_time; every other period sends a yyyyMMdd date string.
        /// </summary>
        public string get_end_time_by_period(DateTime date_time, Period candle_period) {
            if (candle_period == Periods.one_min || candle_period == Periods.five_min || candle_period == Periods.fifteen_min || candle_period == Periods.thirty_min || candle_period == Periods.sixty_min) {
                return Helpers.to_garvitia_time(date_time).ToString();
            }
            return date_time.ToString("yyyyMMdd");
        }

        /// <summary>
        /// Orders DateTime values by Ticks ascending and ignores Kind.
        /// </summary>
        public class date_compare : IComparer<DateTime> {
            public virtual int Compare(DateTime x, DateTime y) {
                Int64 lx = x.Ticks;
                Int64 ly = y.Ticks;
                if (lx > ly) {
                    return 1;
                }
                else if (lx < ly) {
                    return -1;
                }
                return 0;
            }

        }

        public bool is_can_zoom_in() {
            return true;
        }

        /// <summary>
        /// Scans table entries from config-1 down toward 0 and returns one above the first entry
        /// that cannot fit selected_count bars, or 0 if all fit. Example: config 6, selected 80,
        /// max counts 120, 90, 70 at entries 5, 4, 3 returns 4. config is first clamped to the
        /// table length.
        /// </summary>
        public int get_zoom_in_config_index(int config, int start_index, int selected_count) {
            if (config >= Misc.point_widths.Length)
                config = Misc.point_widths.Length;
            int index = config;
            while ((--index) >= 0) {
                if (get_config_max_count(index) < selected_count) {
                    return ++index;
                }
            }
            return 0;
        }

        /// <summary>
        /// Counts the bars that table entry index fits across the plot after reserving the larger
        /// of 14 px or one slot plus 1.
        /// </summary>
        public int get_config_max_count(int index) {
            double _point_width = Misc.point_widths[index];
            double _interval_width = Misc.point_intervals[index];
            double total_width = _point_width + _interval_width + 1;
            double lest_width = Math.Max(14, total_width);
            return (int)((parent_canvas.plot_area.Width - lest_width) / (_point_width + _interval_width));
        }

        /// <summary>
        /// Gives the exact bar width that fits count bars into the plot after 3 px. Example: width
        /// 800, count 400 gives 1.9925.
        /// </summary>
        public double get_config_interval_count(int count) {
            double lest_width = 3;
            return (double)((parent_canvas.plot_area.Width - lest_width) / count);
        }

        /// <summary>
        /// Clips the rectangle's right edge to the end of the drawn bars (m_visble_kline_count
        /// slots plus margin and y-axis width), never giving a negative width.
        /// </summary>
        public void rejust_rect(ref Rect rect) {
            candle_info cand_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            double right = cand_info.m_visble_kline_count * (cand_info.point_width + cand_info.interval_width) + parent_canvas.default_margin_x + parent_canvas.axis_y_area.Width;
            if (rect.BottomRight.X > right) {
                rect.Width = Math.Max(right - rect.Left, 0);
            }
        }

        /// <summary>
        /// Zooms so the bars inside a selected rectangle fill the view. Its edges are turned into
        /// bar indices half a pixel in, and fewer than two selected bars do nothing.
        /// </summary>
        public void zoom_in(Rect rect) {
            if (!_is_main_serise_in_group) {
                return;
            }
            if (config_index <= 0) { //  放大 最大 => -1
                return;
            }
            rejust_rect(ref rect);

            int start_index = parent_chart_navi.core_chart.canvas.mask.get_cur_mouse_x_index(rect.TopLeft.X - 0.5);
            int count = parent_chart_navi.core_chart.canvas.mask.get_cur_mouse_x_index(rect.Right - 0.5) - start_index + 1;
            if (count <= 1) { // 减少错误请单
                return;
            }
            candle_info cand_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int tmp_plot_start_index = cand_info.m_plot_start_index + start_index;
            // More bars than the narrowest table entry can show get an exact-fit width with no
            // gap, starting at the selection.
            if (count > get_config_max_count(Misc.point_widths.Count() - 1)) {
                double interval_count_rt = get_config_interval_count(count);
                cand_info.point_width = interval_count_rt;
                cand_info.interval_width = 0;
                cand_info.m_plot_start_index = tmp_plot_start_index;
                if (!parent_canvas.IsVisible) {
                    return;
                }
                parent_canvas.axis_x.clear();
                update_series_data(false);
                return;
            }
            // Chooses the widest table entry that still shows the selection. If too few bars
            // remain after the start, the start moves back so the window ends at the last cached
            // bar.
            config_index = get_zoom_in_config_index(config_index, tmp_plot_start_index, count);
            if (group_main_series_cache_dic.Keys.Count - tmp_plot_start_index < get_config_max_count(config_index)) {
                tmp_plot_start_index = group_main_series_cache_dic.Keys.Count - get_config_max_count(config_index);
            }
            cand_info.m_plot_start_index = tmp_plot_start_index;

            // Mirrors the width update and lock handling of the button zoom_in, but without
            // snapping config_index back.
            if (config_index > Misc.point_widths.Count() - 1) {
                double org_point_wdith = cand_info.point_width;
                if (_is_main_serise_in_group) {
                    cand_info.point_width = org_point_wdith * 2;
                    cand_info.interval_width = 0;
                }
                parent_canvas.axis_x.stick_width = cand_info.point_width;
                parent_canvas.axis_x.stick_interval = cand_info.interval_width;
                parent_canvas.grid_lines.stick_interval = cand_info.interval_width;
                parent_canvas.grid_lines.stick_width = cand_info.point_width;
                candle_instance.get_instance().lock_candle_zoom_info.is_key_raised = true;
            }
            else {

                if (_is_main_serise_in_group) {
                    cand_info.point_width = Misc.point_widths[config_index];
                    cand_info.interval_width = Misc.point_intervals[config_index];
                }
                parent_canvas.axis_x.stick_width = cand_info.point_width;
                parent_canvas.axis_x.stick_interval = cand_info.interval_width;
                parent_canvas.grid_lines.stick_interval = cand_info.interval_width;
                parent_canvas.grid_lines.stick_width = cand_info.point_width;
                if ((this is CandlePack) && (this as CandlePack).IsInQuotationPage) {
                    if (config_index <= 8 && candle_instance.get_instance().lock_candle_zoom_info.is_lock()) { // 如果是锁定的，在张大和缩小界面是不会取最大宽度的
                        candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_point_width = cand_info.point_width;
                        candle_instance.get_instance().lock_candle_zoom_info.lock_candle_zoom_internal_width = cand_info.interval_width;
                        candle_instance.get_instance().lock_candle_zoom_info.config_index = config_index;

                    }
                    else {
                        if (candle_instance.get_instance().lock_candle_zoom_info.is_lock()) {
                            candle_instance.get_instance().lock_candle_zoom_info.is_key_raised = true;
                        }
                    }
                }

            }

            if (!parent_canvas.IsVisible) {
                return;
            }
            // Clears the axis before redrawing so it is rebuilt for the new width and start index.
            parent_canvas.axis_x.clear();
            update_series_data(false);
        }
    }
}
