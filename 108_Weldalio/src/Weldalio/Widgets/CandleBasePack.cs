using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Base of the candle (K-line) chart's packs (the packs derive from it, and
    /// the chart groups use it): the main CandlePack holds the group's candles, and every indicator pane
    /// of the group draws from that cache. UpdateSeriseFromMainSeries takes the main pack's
    /// candles, recalculates the pack's values when the visible candles are not all calculated
    /// yet (or when asked), builds the visible points (GetSeriesData, which also gives min and max
    /// for the value axis) and fills the title. The visible window is the group's candle_info:
    /// its first candle and the candle width and gap, from which visible_count follows.
    /// </summary>
    public abstract class CandleBasePack : SecuritySeriesPack, i_zoominable
    {
        /// <summary>Candles asked for beyond the visible ones, so a scroll to the left has data.</summary>
        public static int _additional_request_count = 130;
        /// <summary>Candles from the left edge within which a scroll left first asks for older data.</summary>
        private const int request_more_margin = 65;
        /// <summary>The count shown while the plot area has no width yet.</summary>
        private const int unmeasured_visible_count = 190;

        public double min = double.NaN;
        public double max = double.NaN;
        private List<DateTime> calculated_times;
        private Period last_sel_period;

        protected CandleBasePack(ChartWidget parent_chart_navi) : base(parent_chart_navi)
        {
        }

        /// <summary>
        /// A pane whose value axes need another width than the canvas' default (the packs that
        /// show units on both axes give 60); 0 keeps the default.
        /// </summary>
        protected CandleBasePack(ChartWidget parent_chart_navi, int value_axis_width) : this(parent_chart_navi)
        {
            if (value_axis_width > 0)
                parent_canvas.plot_margin_x = value_axis_width;
        }

        /// <summary>Whether a latest-candle push redraws this pane: only while it is shown (a hidden pane draws when shown again).</summary>
        protected bool IsPackCanUpdate()
        {
            return parent_canvas != null && parent_canvas.IsVisible;
        }

        /// <summary>A line's title mark: up when its value rose from the previous candle's, down when it fell, none otherwise.</summary>
        public SeriesMark GetSeriesMark(double value, double before_value)
        {
            if (value > before_value)
                return SeriesMark.Rise;
            if (value < before_value)
                return SeriesMark.Fall;
            return SeriesMark.None;
        }

        public override string display_name { get => "K线基础类"; set { } }
        public override string pack_name { get => "K线基础类"; set { } }

        public int additional_request_count
        {
            get { return _additional_request_count; }
            set { _additional_request_count = value; }
        }

        private candle_info cand_info => candle_instance.get_instance().get_candle_info(m_group_manager_id);

        /// <summary>The group's main pack (the one holding the candles), or null before the group is set up.</summary>
        protected SecuritySeriesPack group_main_pack
        {
            get
            {
                ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out GroupGather group);
                return group?.main_serise;
            }
        }

        /// <summary>A pane draws from the main pack's cache when it starts.</summary>
        public override void StartDataFeed()
        {
            UpdateSeriseFromMainSeries(Security, true);
        }

        /// <summary>Panes hold no subscription: the main pack's feed stops theirs; the next start asks again.</summary>
        public override void StopDataFeed()
        {
            hasRequested = false;
        }

        /// <summary>Forgets the calculated values and the visible range.</summary>
        public virtual void ClearDataCache()
        {
            calculated_times = null;
            min = max = double.NaN;
        }

        /// <summary>No candles: an empty title and value axes without a range.</summary>
        public virtual void ClearReDraw()
        {
            UpdateTitleData(new DateTime(1, 1, 1), new DateTime(1, 1, 1));
            parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
            parent_canvas.axis_ya.set_single_range(double.NaN, double.NaN);
            parent_canvas.axes.replot();
        }

        /// <summary>
        /// Calculates the pack's values over all cached candles; the base keeps which candles were
        /// calculated (GetListDateTime).
        /// </summary>
        public virtual void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            calculated_times = new List<DateTime>(sorted_time);
        }

        /// <summary>The candle times the pack's values are calculated for (sorted).</summary>
        public virtual List<DateTime> GetListDateTime()
        {
            return calculated_times;
        }

        /// <summary>Whether the candles from begin_time to end_time are not all among the calculated ones.</summary>
        public bool IsNeedReCalDicData(DateTime begin_time, DateTime end_time, List<DateTime> list_date_time)
        {
            if (list_date_time == null || list_date_time.Count == 0)
                return true;
            return list_date_time.BinarySearch(begin_time) < 0 || list_date_time.BinarySearch(end_time) < 0;
        }

        /// <summary>
        /// Builds the visible points; gives the last visible candle's time and, in
        /// last_time_before, the one before it. The base has no series of its own: no candle.
        /// </summary>
        public virtual DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            return new DateTime(1, 1, 1);
        }

        /// <summary>Hands the built points to the series; the base draws its series again.</summary>
        public virtual void plot_series_data(Security CurPacksSecurity)
        {
            foreach (BaseSeries series in list_series)
                series.replot();
        }

        /// <summary>A step between taking the main pack's candles and building the points (the base has none).</summary>
        public virtual void UpdateSeriseFromMainSeriesStep2(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            calculated_times = calculated_times ?? new List<DateTime>(sorted_time);
        }

        public override void UpdateSeriseFromMainSeries(Security CurPacksSecurity, bool is_lastest_update = false, bool is_need_re_cal = false)
        {
            if (last_sel_period == null || last_sel_period.Key != candle_period.Key)
            {
                load_param(true, false);
                last_sel_period = candle_period;
            }
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic = group_main_pack?.group_main_series_cache_dic;
            if (dic == null || dic.Count == 0)
            {
                ClearReDraw();
                return;
            }
            List<DateTime> sorted_time = dic.Keys.ToList();
            candle_info info = cand_info;
            int first = info.m_plot_start_index;
            int last = Math.Min(sorted_time.Count - 1, first + visible_count());
            if (first < 0 || first >= sorted_time.Count)
                return;
            if (is_need_re_cal || IsNeedReCalDicData(sorted_time[first], sorted_time[last], GetListDateTime()))
                ReCalculateDicData(sorted_time, dic);
            UpdateSeriseFromMainSeriesStep2(sorted_time, dic);
            DateTime last_time_before = new DateTime(1, 1, 1);
            DateTime now_time = GetSeriesData(sorted_time, ref last_time_before);
            plot_series_data(CurPacksSecurity);
            // while a zoom keeps a chosen candle, the title shows that candle instead
            if (info.m_zoom_in_out_sel_date.Year < 1000)
                UpdateTitleData(last_time_before, now_time);
        }

        /// <summary>
        /// How many candles fit in the plot area at the group's width and gap (at the locked ones
        /// when skip_lock_Candle is false and the zoom is locked): one gap more for the last
        /// candle, 3 pixels kept free.
        /// </summary>
        public int visible_count(bool skip_lock_Candle = true)
        {
            lock_candle_zoom_info locked = candle_instance.get_instance().lock_candle_zoom_info;
            bool use_lock = !skip_lock_Candle && locked.is_lock();
            double width = use_lock ? locked.lock_candle_zoom_point_width : cand_info.point_width;
            double gap = use_lock ? locked.lock_candle_zoom_internal_width : cand_info.interval_width;
            int count = (int)((parent_canvas.plot_area.Width - parent_canvas.default_margin_x + gap - 3) / (width + gap));
            return count > 0 ? count : unmeasured_visible_count;
        }

        /// <summary>The candles the main pack holds.</summary>
        public virtual int get_cache_count()
        {
            return group_main_pack?.group_main_series_cache_dic?.Count ?? 0;
        }

        /// <summary>Draws the pane again from the main pack's candles.</summary>
        public virtual void update_series_data(bool is_lastest_update = false, Security CurPacksSecurity = null)
        {
            UpdateSeriseFromMainSeries(CurPacksSecurity ?? Security, is_lastest_update);
        }

        /// <summary>Older candles are asked for by the main pack, which holds them.</summary>
        public virtual void request_more_data(int offset)
        {
            if (group_main_pack is CandleBasePack main && main != this)
                main.request_more_data(offset);
        }

        /// <summary>The candles a zoom around a chosen candle needs are asked for by the main pack.</summary>
        public virtual void request_more_ave_data()
        {
            if (group_main_pack is CandleBasePack main && main != this)
                main.request_more_ave_data();
        }

        /// <summary>Value-axis sections of about 30 pixels, an even count, at least 1.</summary>
        public uint get_y_ratios()
        {
            uint sections = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            return Math.Max(1u, sections);
        }

        /// <summary>
        /// Places the first visible candle when it is unset or too near the end to fill the view:
        /// around the zoom's chosen candle while the cross line shows it (more history is asked
        /// for first, and true returned, while fewer than additional_request_count candles lie
        /// left of it and the left end is not reached), else so that the last candle is in view.
        /// </summary>
        public bool reset_start_index(List<DateTime> sorted_time)
        {
            candle_info info = cand_info;
            int count = visible_count();
            if (info.m_plot_start_index >= 0 && sorted_time.Count - info.m_plot_start_index >= count)
                return false;
            bool cross_line = parent_canvas.mask != null && parent_canvas.mask.is_show_cross_line;
            if (info.m_zoom_in_out_sel_date.Year > 1000)
            {
                int chosen = sorted_time.BinarySearch(info.m_zoom_in_out_sel_date);
                if (chosen > 0 && cross_line && Math.Abs(chosen - sorted_time.Count) >= count / 2)
                {
                    int start = chosen - count / 2;
                    if (start >= additional_request_count || info.m_is_data_to_left_end)
                    {
                        info.m_plot_start_index = Math.Max(0, start);
                        return false;
                    }
                    request_more_ave_data();
                    return true;
                }
            }
            scroll_to_end(sorted_time);
            return false;
        }

        /// <summary>The first visible candle such that the last one is in view.</summary>
        public void scroll_to_end(List<DateTime> sorted_time)
        {
            cand_info.m_plot_start_index = Math.Max(0, sorted_time.Count - visible_count() + 1);
        }

        /// <summary>The end time a candle request names: the packed time for minute periods, else yyyyMMdd.</summary>
        public string get_end_time_by_period(DateTime date_time, Period candle_period)
        {
            if (candle_period == Periods.one_min || candle_period == Periods.five_min || candle_period == Periods.fifteen_min
                || candle_period == Periods.thirty_min || candle_period == Periods.sixty_min)
                return Sdk.Helpers.to_garvitia_time(date_time).ToString();
            return date_time.ToString("yyyyMMdd");
        }

        /// <summary>Whether the last cached candle is in view.</summary>
        public bool is_last_point_can_see()
        {
            return cand_info.m_plot_start_index + visible_count() >= get_cache_count();
        }

        /// <summary>
        /// Scrolls the group's candles by offset (main pack of the group only): right stops at the
        /// last candle; left within request_more_margin candles of the start first asks for
        /// older data, while there is more; a drag moves by the whole offset, a key by one.
        /// </summary>
        public void move_offset(int offset, bool is_drag_candle = false)
        {
            if (!_is_main_serise_in_group)
                return;
            candle_info info = cand_info;
            if (offset > 0)
            {
                bool at_end = info.m_plot_start_index + visible_count() >= get_cache_count();
                if (!at_end)
                    info.m_plot_start_index += 1;
                parent_canvas.axis_x.clear();
                update_series_data();
                if (!at_end && parent_chart_navi.IsMouseOver)
                    move_to_first_point(false);
                return;
            }
            if (info.m_plot_start_index <= 0)
                return;
            if (info.m_plot_start_index < request_more_margin && !info.m_is_data_to_left_end)
            {
                parent_canvas.axis_x.clear();
                request_more_data(offset);
                info.m_is_candle_reply = false;
                return;
            }
            info.m_plot_start_index = is_drag_candle ? Math.Max(0, info.m_plot_start_index + offset) : info.m_plot_start_index - 1;
            parent_canvas.axis_x.clear();
            update_series_data();
            if (parent_chart_navi.IsMouseOver)
                move_to_first_point(true);
        }

        /// <summary>Puts the cross line on the first (or last) visible candle of the pack's main line.</summary>
        public virtual void move_to_first_point(bool is_first)
        {
            BaseSeries series = list_series.FirstOrDefault(s => s is polyline_series);
            if (series != null)
                move_to_first_point(is_first, (polyline_series)series);
        }

        /// <summary>Puts the cross line on the series' first (is_first) or last visible point.</summary>
        public void move_to_first_point(bool is_first, polyline_series series)
        {
            if (!(series.series_data is polyline_series_data data) || data.points.Count == 0 || parent_canvas.mask == null)
                return;
            polyline_point target = is_first ? data.points[0] : data.points[data.points.Count - 1];
            double value = target.value;
            System.Windows.Point at = series.get_move_next_point(is_first ? -1000 : 1000, target.date_time, ref value);
            parent_canvas.mask.move_cross_and_star_location(at.X, at.Y, series.family, false);
        }

        public bool is_can_zoom_in()
        {
            return _is_main_serise_in_group && get_cache_count() > 0;
        }

        /// <summary>Shows the candles under the rectangle: from its left edge, as many as it spans.</summary>
        public void zoom_in(System.Windows.Rect rect)
        {
            if (!is_can_zoom_in())
                return;
            candle_info info = cand_info;
            double slot = info.point_width + info.interval_width;
            int from = info.m_plot_start_index + Math.Max(0, (int)((rect.Left - parent_canvas.plot_area.Left - parent_canvas.default_margin_x) / slot));
            info.m_plot_start_index = Math.Min(from, Math.Max(0, get_cache_count() - 1));
            parent_canvas.axis_x.clear();
            update_series_data();
        }

        /// <summary>The pack's values at the candle under the mouse, against the candle before it.</summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            return summary_from_position(get_date_time(mouse_x), get_date_time_before(mouse_x));
        }

        /// <summary>The pack's values at a candle, against the one before it; a pack without values of its own has none.</summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>The candle under the mouse: its slot from the plot area's left margin, held to the shown candles.</summary>
        public override DateTime get_date_time(double mouse_x)
        {
            return ConvertMouseXToDateTime(mouse_x);
        }

        public virtual DateTime ConvertMouseXToDateTime(double mouse_x)
        {
            return parent_canvas.axis_x.index_to_value(candle_index_at(mouse_x));
        }

        public override DateTime get_date_time_before(double mouse_x)
        {
            return parent_canvas.axis_x.index_to_value(Math.Max(0, candle_index_at(mouse_x) - 1));
        }

        public override DateTime get_date_time_before(DateTime time)
        {
            return parent_canvas.axis_x.index_to_value(Math.Max(0, parent_canvas.axis_x.value_to_index(time) - 1));
        }

        private int candle_index_at(double mouse_x)
        {
            candle_info info = cand_info;
            int count = parent_canvas.axis_x.get_count();
            int index = (int)Math.Ceiling((mouse_x - parent_canvas.default_margin_x - parent_canvas.axis_y_area.Width) / (info.interval_width + info.point_width)) - 1;
            // left of the plot area, or past the last candle: the last candle
            if (index >= count || (index <= 0 && mouse_x < parent_canvas.axis_y_area.Width))
                return Math.Max(0, count - 1);
            return Math.Max(0, index);
        }
    }
}
