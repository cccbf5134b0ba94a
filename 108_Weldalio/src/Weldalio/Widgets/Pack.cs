/*
 * Keeps per-group tick-chart view state and implements the shared paging and zoom logic for tick
 * chart packs. The tick_instance singleton hands out one TickInfo per group id; every TickBasePack
 * reads and writes its group's entry, so packs in the same group share start index, zoom level and
 * zoom anchor. Zoom and scroll handlers only change that state, clear the x axis and call
 * update_series_data, which derived packs override to redraw; reset_start_index and
 * GetVisibleCount turn the state into a window over the sorted times. When too little data is
 * cached, zoom_out and move_offset ask TickPack or RequestLeftData for older ticks instead of
 * redrawing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

using RuntimeMonitor = Weldalio.Common.RuntimeMonitor;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Process-wide holder created lazily by get_instance; its stopwatch is started at construction
    /// only when RuntimeMonitor reports IsCompanyUsers.
    /// </summary>
    public class tick_instance
    {
        private Dictionary<int, TickInfo> tick_info_dictionary = new();
        private tick_instance()
        {
            if (RuntimeMonitor.Current.IsCompanyUsers())
            {
                stopwatch.Start();
            }
        }
        public static tick_instance get_instance()
        {
            instance ??= new tick_instance();
            return instance;
        }
        /// <summary>
        /// Creates a default TickInfo the first time a group id is asked for, so callers never get
        /// null.
        /// </summary>
        public TickInfo get_tick_info(int group_id)
        {
            if (tick_info_dictionary.ContainsKey(group_id) == false)
            {
                tick_info_dictionary[group_id] = new TickInfo();
            }
            return tick_info_dictionary[group_id];
        }
        public void release_tick_info(int group_id)
        {
            tick_info_dictionary.Remove(group_id);
        }
        public int count;
        static tick_instance instance;
        public Stopwatch stopwatch = new();
        public bool show_blank;
        public bool is_state_in_draging;
        public DateTime pre_request_tick_count;
    }
    /// <summary>
    /// StartIndex -1 means the window must be recomputed by reset_start_index, and a zoomDate of
    /// 1/1/1 means there is no zoom anchor.
    /// </summary>
    public class TickInfo
    {
        public int StartIndex = -1;
        public TickStatus TickType = TickStatus.defualt;
        public bool IsRequestLeft;
        public DateTime zoomDate = new(1, 1, 1);
    }
    public abstract class TickBasePack : SecuritySeriesPack
    {
        /// <summary>
        /// Extra ticks requested beyond the strict need when zoom_out fetches history; it is added
        /// before the cap of _maxVisibleCount minus the cache count is applied.
        /// </summary>
        public static int _additional_request_count = 130;
        public static int _maxCacheCount = 2500;
        public static int _maxVisibleCount = 1800;
        public override string display_name { get { return "Tick图基础类"; } set { } }
        public override string pack_name { get { return "Tick图基础类"; } set { } }
        public TickBasePack(ChartWidget parent_chart_navi) : base(parent_chart_navi)
        {
        }
        public override void StartDataFeed() { }
        public override void StopDataFeed() { }
        public virtual void ClearDataCache() { }
        /// <summary>
        /// Blanks the title with 1/1/1 dates and sets both Y ranges to NaN before replotting.
        /// </summary>
        public virtual void ClearReDraw()
        {
            UpdateTitleData(new DateTime(1, 1, 1), new DateTime(1, 1, 1));
            parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
            parent_canvas.axis_ya.set_single_range(double.NaN, double.NaN);
            parent_canvas.axes.replot();
        }
        public virtual void update_series_data(bool is_lastest_update = false, Weldalio.Core.Security? CurPacksSecurity = null) { }
        /// <summary>
        /// Recomputes StartIndex only when it is unset or fewer than a full window of items remains
        /// after it. With 1000 times, 240 visible and the cross line shown, an anchor found at 500
        /// gives StartIndex 380; otherwise the window ends at the last item, giving 760.
        /// </summary>
        public void reset_start_index(List<DateTime> sorted_time)
        {
            var tick_info = tick_instance.get_instance().get_tick_info(m_group_manager_id);
            if (tick_info.StartIndex < 0 || sorted_time.Count - tick_info.StartIndex < GetVisibleCount())
            {
                int visibleCount = GetVisibleCount();
                int base_start_index = 0;
                // Year > 1000 separates a real anchor from the 1/1/1 value.
                if (tick_info.zoomDate.Year > 1000)
                {
                    base_start_index = sorted_time.BinarySearch(tick_info.zoomDate);
                    // BinarySearch returns a negative value when the date is absent, so only an
                    // exact match past index 0 centers the window; an anchor within half a window
                    // of the end falls through to the tail window.
                    if (base_start_index > 0 && parent_chart_navi.core_chart.canvas.mask.is_show_cross_line && Math.Abs(base_start_index - sorted_time.Count) >= visibleCount / 2)
                    {
                        if (base_start_index >= visibleCount / 2)
                            tick_info.StartIndex = base_start_index - visibleCount / 2;
                        else
                        {
                            tick_info.StartIndex = 0;
                        }
                        return;
                    }
                }
                int start_index = 0;
                start_index = sorted_time.Count - visibleCount;
                // With fewer times than the window size the view starts at 0.
                if (start_index < 0) start_index = 0;
                tick_info.StartIndex = start_index;
            }
        }
        /// <summary>
        /// Maps the zoom level to a bar count, doubling from 30 at reduce3 up to 960 at add2; add3
        /// uses _maxVisibleCount, and any other value keeps 240.
        /// </summary>
        public int GetVisibleCount()
        {
            var tick_info = tick_instance.get_instance().get_tick_info(m_group_manager_id);
            int count = 240;
            switch (tick_info.TickType)
            {
                case TickStatus.reduce3:
                    count = 30;
                    break;
                case TickStatus.reduce2:
                    count = 60;
                    break;
                case TickStatus.reduce1:
                    count = 120;
                    break;
                case TickStatus.defualt:
                    count = 240;
                    break;
                case TickStatus.add1:
                    count = 480;
                    break;
                case TickStatus.add2:
                    count = 960;
                    break;
                case TickStatus.add3:
                    count = _maxVisibleCount;
                    break;
            }
            return count;
        }
        /// <summary>
        /// Gives NaN both for a missing field and for one flagged IsBad, so callers can test only
        /// for NaN.
        /// </summary>
        public double GetValue(Dictionary<Field, FieldValue> dic, QuoteField field)
        {
            if (dic.TryGetValue((Field)field, out var value))
            {
                if (value.IsBad) return double.NaN;
                return value.ValueAsDouble();
            }
            return double.NaN;
        }
        /// <summary>
        /// Steps one x-axis index back from the given time on the first series, never below index
        /// 0.
        /// </summary>
        public override DateTime get_date_time_before(DateTime time)
        {
            BaseSeries series = parent_canvas.serieses.First();
            int start_index = series.parent_canvas.axis_x.value_to_index(time);
            start_index = start_index - 1 > 0 ? start_index - 1 : 0;
            return series.parent_canvas.axis_x.index_to_value(start_index);
        }
        /// <summary>
        /// Positive offsets shift StartIndex toward newer data. Zero or negative offsets move
        /// toward older data, and when StartIndex drops under 65 a single history request is made
        /// instead of scrolling. Only the group's main series acts.
        /// </summary>
        public void move_offset(int offset, bool is_drag_candle = false)
        {
            if (_is_main_serise_in_group == false) return;
            var tick_info = tick_instance.get_instance().get_tick_info(m_group_manager_id);

            if (offset > 0)
            {
                // At the left edge a positive offset only redraws without moving.
                if (tick_info.StartIndex <= 0)
                {
                    parent_canvas.axis_x.clear();
                    update_series_data(false, Security);
                    return;
                }
                if (this is TickPack)
                {
                    tick_info.StartIndex += offset;
                    if (tick_info.StartIndex <= 0)
                    {
                        tick_info.StartIndex = 0;
                    }
                }
                parent_canvas.axis_x.clear();
                update_series_data(false, Security);
                return;
            }
            else
            {
                if (tick_info.StartIndex <= 0)
                {
                    return;
                }
                else if (tick_info.StartIndex < 65 && tick_info.IsRequestLeft == false)
                {
                    parent_canvas.axis_x.clear();
                    tick_info.IsRequestLeft = true;
                    // 获取更多历史数据
                    RequestLeftData(offset);
                    return;
                }
                if (this is TickPack)
                {
                    // Dragging moves by the whole offset, clamped at 0, while other scrolls move
                    // one item at a time.
                    if (is_drag_candle)
                        tick_info.StartIndex = tick_info.StartIndex + offset >= 0 ? tick_info.StartIndex + offset : 0;
                    else
                        tick_info.StartIndex--;
                }
            }
            parent_canvas.axis_x.clear();
            update_series_data(false, Security);
        }

        public virtual void RequestLeftData(int offset)
        {

        }
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            return null;
        }

        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            return null;
        }

        /// <summary>
        /// The base returns 0, which makes zoom_out stop at its cache check unless a subclass
        /// overrides this.
        /// </summary>
        public virtual int GetCacheCount()
        {
            return 0;
        }

        /// <summary>
        /// Stops at reduce3; otherwise steps TickType down by one and anchors the zoom on the last
        /// x-axis time, the date in sel_date, or the time under the mouse when the cross line is
        /// shown. StartIndex -1 forces reset_start_index to center on that anchor.
        /// </summary>
        public override void zoom_in(bool menu_is_show_cross_line, string sel_date)
        {
            if (_is_main_serise_in_group == false) return;
            if (!parent_canvas.IsVisible)
                return;
            if (parent_canvas.axis_x.is_empty())
                return;
            var tick_info = tick_instance.get_instance().get_tick_info(m_group_manager_id);
            if (tick_info.TickType == TickStatus.reduce3) return;

            DateTime date_time = new();
            if (!menu_is_show_cross_line)
            {
                date_time = parent_canvas.axis_x.index_to_value(parent_canvas.axis_x.get_count() - 1);
            }
            else
            {
                if (string.IsNullOrEmpty(sel_date))
                {
                    var mouse_pos = System.Windows.Input.Mouse.GetPosition(parent_canvas);
                    date_time = ConvertMouseXToDateTime(mouse_pos.X);
                }
                else
                {
                    date_time = get_data_time(sel_date);
                }
            }
            tick_info.TickType--;
            tick_info.zoomDate = date_time;
            tick_info.StartIndex = -1;
            parent_canvas.axis_x.clear();
            update_series_data(false, Security);
        }

        /// <summary>
        /// Works only for TickPack and stops at add3 or when the current window already exceeds the
        /// cache.
        /// </summary>
        public override void zoom_out(bool menu_is_show_cross_line, string sel_date)
        {
            if (_is_main_serise_in_group == false) return;

            if (parent_canvas == null || parent_canvas.axis_x == null)
                return;
            if (!parent_canvas.IsVisible)
                return;
            if (parent_canvas.axis_x.is_empty())
                return;
            if (!(this is TickPack))
                return;
            var tick_info = tick_instance.get_instance().get_tick_info(m_group_manager_id);

            int visibleCount = GetVisibleCount();
            int cacheCount = GetCacheCount();
            // Saved before StartIndex is reset, because it converts the anchor's on-screen index
            // into a cache index below.
            int pre_start_index = tick_info.StartIndex;
            if (visibleCount > cacheCount || tick_info.TickType == TickStatus.add3)
            {
                return;
            }

            DateTime date_time = new();
            if (!menu_is_show_cross_line)
                date_time = parent_canvas.axis_x.index_to_value(parent_canvas.axis_x.get_count() - 1);
            else
            {
                if (string.IsNullOrEmpty(sel_date))
                {
                    var mouse_pos = System.Windows.Input.Mouse.GetPosition(parent_canvas);
                    date_time = ConvertMouseXToDateTime(mouse_pos.X);
                }
                else
                    date_time = get_data_time(sel_date);
            }
            tick_info.TickType++;
            tick_info.zoomDate = date_time;
            tick_info.StartIndex = -1;
            if (_is_main_serise_in_group)
            {
                int visibleCount1 = GetVisibleCount();
                int index = parent_canvas.axis_x.value_to_index(date_time);
                int new_index = index + pre_start_index;
                // Too little data lies right of the anchor to center it. With a cache of 500 and a
                // new window of 960, 460 + 130 = 590 ticks are requested, within the cap of 1800 -
                // 500 = 1300.
                if (cacheCount - new_index < visibleCount1 / 2)
                {
                    if (cacheCount >= visibleCount1)
                    {
                        parent_canvas.axis_x.clear();
                        update_series_data(false, Security);
                    }
                    else
                    {
                        int stamp = GetFirstTimeStamp();
                        int reqCount = visibleCount1 - cacheCount + _additional_request_count;
                        if (reqCount > _maxVisibleCount - cacheCount) reqCount = _maxVisibleCount - cacheCount;
                        (this as TickPack).DoTickRequest(stamp, reqCount, false, zoomOut: true);
                    }

                    return;
                }
                // Otherwise the left side decides: with a new window of 480, the anchor at cache
                // index 100 and a cache of 1000, 240 - 100 + 130 = 270 older ticks are requested;
                // a cap of zero or less just redraws.
                if (new_index > visibleCount1 / 2)
                {
                    parent_canvas.axis_x.clear();
                    update_series_data(false, Security);
                }
                else
                {
                    int stamp = GetFirstTimeStamp();
                    int reqCount = visibleCount1 / 2 - new_index + _additional_request_count;
                    if (reqCount > _maxVisibleCount - cacheCount) reqCount = _maxVisibleCount - cacheCount;
                    if (reqCount > 0)
                        (this as TickPack).DoTickRequest(stamp, reqCount, false, zoomOut: true);
                    else
                        update_series_data(false, Security);
                }
            }
        }

        /// <summary>
        /// Restores the default zoom level, clears the anchor and marks StartIndex for
        /// recomputation; exceptions are logged rather than thrown.
        /// </summary>
        public override void zoom_reset()
        {
            if (_is_main_serise_in_group == false) return;
            try
            {
                if (_is_main_serise_in_group)
                {
                    var tick_info = tick_instance.get_instance().get_tick_info(m_group_manager_id);
                    tick_info.StartIndex = -1;
                    tick_info.TickType = TickStatus.defualt;
                    tick_info.zoomDate = new(1, 1, 1);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, true);
            }
        }

        public virtual DateTime ConvertMouseXToDateTime(double mouse_x)
        {

            tick_instance.get_instance().get_tick_info(m_group_manager_id);

            // Converts the pixel to a 0..1 ratio across the plot: with margin 10, axis width 50
            // and plot width 400, x = 260 gives (260 - 60) / 400 = 0.5.
            double value = (mouse_x - parent_canvas.default_margin_x - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            if (value <= 0)
            {
                value = 0;
                // A point inside the Y axis area maps to the last time, while other points left of
                // the plot clamp to ratio 0.
                if (mouse_x < parent_canvas.axis_y_area.Width)
                {
                    return parent_canvas.axis_x.index_to_value(parent_canvas.axis_x.get_count() - 1);
                }

            }
            else if (value >= 1)
            {
                return parent_canvas.axis_x.index_to_value(parent_canvas.axis_x.get_count() - 1);
            }
            return parent_canvas.axis_x.ratio_to_value(value);
        }

        /// <summary>
        /// Takes the first key the cache enumeration yields, truncated to an int Unix timestamp, or
        /// 0 when the cache is empty; zoom_out passes it when requesting older ticks.
        /// </summary>
        public int GetFirstTimeStamp()
        {
            int first_time_stamp = 0;
            foreach (var kv in tick_series_cache_dic)
            {
                first_time_stamp = (int)WeldalioHelper.DateTimeToUnixTimeStamp(kv.Key);
                break;
            }
            return first_time_stamp;
        }

        public override void UpdateSeriseFromMainSeries(Weldalio.Core.Security CurPacksSecurity, bool is_lastest_update, bool is_need_re_cal = false)
        {
            GetSeriesData();
        }
        public virtual void GetSeriesData()
        {
        }

        public void cal_y_axis_count()
        {
            // Uses one label per 30 pixels, rounded down to an even count: a height of 400 gives
            // floor(6.67) * 2 = 12. Heights under 60 give 0, which is raised to 1.
            uint y_axis_count = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;
            if (y_axis_count < 1)
                y_axis_count = 1;
            parent_canvas.axes.y_ratios = Misc.average_layout(y_axis_count);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_axis_count);
        }

        /// <summary>
        /// Unlike ConvertMouseXToDateTime, the ratio here is not clamped, and the plot's top-left
        /// is the only offset.
        /// </summary>
        public override System.DateTime get_date_time(double mouse_x)
        {
            var pos = parent_canvas.plot_area.TopLeft;
            double x = (mouse_x - pos.X) / parent_canvas.plot_area.Width;
            return parent_canvas.serieses.First().parent_canvas.axis_x.ratio_to_value(x);
        }
    }

    /// <summary>
    /// Pairs a trade record's time and field values with its index on the time axis; the values
    /// dictionary is shared with the trade item, not copied.
    /// </summary>
    public class TickItem
    {
        public DateTime date_time;
        public int timeIndex;
        public Dictionary<Field, FieldValue> values;
        public TickItem(TradeHistroyDataItem tradeItem, int timeIndex)
        {
            date_time = tradeItem.date_time;
            this.timeIndex = timeIndex;
            values = tradeItem.values;
        }
    }

}
