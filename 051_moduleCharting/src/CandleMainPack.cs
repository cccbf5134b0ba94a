/*
 * Draws a pane of institutional buy and sell columns with an averaged net line, and formats the
 * title bar and crosshair summary text from the same figures. On a day-period update it reads the
 * group's shared main-series cache, then either sends a financial-candle request for extra fields
 * or recomputes straight from the cache; a reply is merged into that cache before recomputing.
 * ReCalculateDicData turns the cache into one item per bar time in kdj_dic, GetSeriesData draws
 * the visible window from those items, and UpdateTitleData and summary_from_position format a
 * single item. The four raw-value dictionaries and first_data_time persist across updates until
 * ClearDataCache resets them, while other periods get an empty, zero-range pane.
 */
#pragma warning disable 1591
using Weldalio.Sdk;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.Sdk.Quotes;
using System;
using System.Collections.Generic;
using System.Linq;
using QuoteField = Weldalio.Core.QuoteField;
using System.Windows;
using Weldalio.Core;

namespace Module.Charting
{
    /// <summary>
    /// An indicator pack with one parameter, the averaging length, which must lie in 1..100 and
    /// defaults to 1.
    /// </summary>
    public class CandleMainPack : CandleBasePack
    {
        /// <summary>
        /// Holds the request last sent by UpdateSeriseFromMainSeries, or null when ZDMR_request
        /// declined to send one.
        /// </summary>
        protected Requestor ZDMR_requestor = null;
        public override List<Field> get_need_request_data_ids()
        {
            // Returns null; the fields this pack draws are fetched by its own request in
            // ZDMR_request.
            return null;
        }
        public override string pack_name { get { return "主力"; } }
        public override string display_name { get { return "主力"; } }
        /// <summary>
        /// Fields asked for by each ZDMR_request; on reply, every returned field except date_time
        /// is copied into the group cache under its matching date.
        /// </summary>
        private readonly List<Field> request_fields = new List<Field> { QuoteFields.ZDMR, QuoteFields.ZDMC, QuoteFields.BDMR, QuoteFields.BDMC, QuoteFields.position};
        /// <summary>
        /// Column series that receives the four raw values of each visible bar.
        /// </summary>
        private main_column_series candle_volume_series = new main_column_series();
        /// <summary>
        /// Line series that draws ave_value of each visible bar.
        /// </summary>
        private polyline_series ave_series = new polyline_series();
        /// <summary>
        /// Raw values per bar time, kept across recalculations and emptied only by ClearDataCache,
        /// so a time whose cache row lacks a field keeps the last value seen for it.
        /// </summary>
        private Dictionary<DateTime, double> all_ZDMR = new Dictionary<DateTime, double>();
        private Dictionary<DateTime, double> all_ZDMC = new Dictionary<DateTime, double>();
        private Dictionary<DateTime, double> all_BDMR = new Dictionary<DateTime, double>();
        private Dictionary<DateTime, double> all_BDMC = new Dictionary<DateTime, double>();

        /// <summary>
        /// Date text (yyyyMMdd) of the first row of the last reply, or "0" before any reply; it is
        /// passed as the request start, and its position in the cache keys decides whether the next
        /// day update requests again.
        /// </summary>
        private string first_data_time = "0";
        private object lock_obj = new object();
        /// <summary>
        /// Computed item per bar time; written by ReCalculateDicData and read for drawing, the
        /// title bar and the crosshair summary.
        /// </summary>
        private Dictionary<DateTime, main_item_data> kdj_dic = new Dictionary<DateTime, main_item_data>();
        private double pre_mouse_x = 0;
        // 参数的范围限制
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(1, 100) };

        /// <summary>
        /// Carries the four raw values as received, plus the moving averages of volume, buy total,
        /// sell total and net, and ave_value, which averages the net with the -1 flag passed to
        /// formulas.ma.
        /// </summary>
        public class main_item_data
        {
            public double ZDMR_value;
            public double ZDMC_value;
            public double BDMR_value;
            public double BDMC_value;
            public double vol_value;
            public double MR_value;
            public double MC_value;
            public double JMR_value;
            public double ave_value;
        }

        /// <summary>
        /// Registers both series on the canvas, puts them, the x axis and the grid in the
        /// price_volume family, and turns on unit display for both y axes so they show the volume
        /// unit set later from the security profile.
        /// </summary>
        public CandleMainPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.axis_y.show_unit = true;
            parent_canvas.axis_ya.show_unit = true;
            parent_canvas.add_series(candle_volume_series, true);
            parent_canvas.add_series(ave_series, false);

            ave_series.name = "均线";
            list_series.Add(ave_series);
            ave_series.series_pen = QuickPens.column_ave;

            parent_canvas.axis_x.family = chart_family.price_volume;
            candle_volume_series.family = chart_family.price_volume;
            parent_canvas.grid_lines.family = chart_family.price_volume;
            ave_series.family = chart_family.price_volume;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;

            // A resize of a visible canvas re-runs the base update and then this class's update,
            // both with is_lastest_update set to true.
            parent_canvas.SizeChanged += (object sender, SizeChangedEventArgs e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    base.UpdateSeriseFromMainSeries(true);
                    this.UpdateSeriseFromMainSeries(true);
                }
            };
        }

        public override int get_cache_count()
        {
            // Counts computed items, not rows of the group cache.
            return kdj_dic.Count();
        }

        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// Builds kdj_dic from the cache. For example, ZDMR 300, BDMR 200, ZDMC 100 and BDMC 150
        /// give buy total 500, sell total 250 and net 250, each then averaged over param_day bars.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            try
            {
                // An empty cache returns at once and leaves existing items untouched.
                if (dic.Count <= 0)
                {
                    return;
                }

                List<double> vol_lst = new List<double>();
                List<double> MR_value = new List<double>();
                List<double> MC_value = new List<double>();
                List<double> JMR_value = new List<double>();
                List<double> MR_value_ma = new List<double>();
                List<double> MC_value_ma = new List<double>();
                List<double> JMR_value_ma = new List<double>();
                List<double> ave_value = new List<double>();
                List<double> vol_value_ma = new List<double>();
                // Averaging length used by every formulas.ma call below and shown in the title
                // text.
                int param_day = list_param[0];

                for (int i = 0; i < sorted_time.Count; i++)
                {
                    DateTime cur_time = sorted_time[i];
                    // Times missing from dic add nothing, so the lists hold one entry per time
                    // that is present.
                    if (dic.ContainsKey(cur_time))
                    {
                        try
                        {
                            // A missing or unconvertible volume is stored as 0 so the list keeps
                            // its length.
                            var vol = dic[cur_time][QuoteFields.transaction_volume].ValueAs<double>();
                            vol_lst.Add(vol);
                        }
                        catch (Exception)
                        {
                            vol_lst.Add(0);
                        }
                        FieldValue fieldValue;
                        // Only fields present in this row overwrite the stored value; absent
                        // fields keep what an earlier reply put there.
                        if (dic[cur_time].TryGetValue(QuoteFields.ZDMR, out fieldValue))
                        {
                            var tmp = fieldValue.ValueAs<double>();
                            all_ZDMR[cur_time] = tmp;
                        }
                        if (dic[cur_time].TryGetValue(QuoteFields.ZDMC, out fieldValue))
                        {
                            var tmp = fieldValue.ValueAs<double>();
                            all_ZDMC[cur_time] = tmp;
                        }
                        if (dic[cur_time].TryGetValue(QuoteFields.BDMR, out fieldValue))
                        {
                            var tmp = fieldValue.ValueAs<double>();
                            all_BDMR[cur_time] = tmp;
                        }
                        if (dic[cur_time].TryGetValue(QuoteFields.BDMC, out fieldValue))
                        {
                            var tmp = fieldValue.ValueAs<double>();
                            all_BDMC[cur_time] = tmp;
                        }

                        // main item的值
                        double tmp_ZDMR = 0;
                        // TryGetValue sets 0 when the time has never had that field, so a missing
                        // side counts as zero.
                        all_ZDMR.TryGetValue(cur_time, out tmp_ZDMR);
                        double tmp_BDMR = 0;
                        all_BDMR.TryGetValue(cur_time, out tmp_BDMR);
                        double tmp_ZDMC = 0;
                        all_ZDMC.TryGetValue(cur_time, out tmp_ZDMC);
                        double tmp_BDMC = 0;
                        all_BDMC.TryGetValue(cur_time, out tmp_BDMC);
                        MR_value.Add(tmp_ZDMR + tmp_BDMR);
                        MC_value.Add(tmp_ZDMC + tmp_BDMC);
                        JMR_value.Add(tmp_ZDMR + tmp_BDMR - tmp_ZDMC - tmp_BDMC);

                        // Zero placeholders give each output list the same length as its input
                        // before formulas.ma fills it.
                        vol_value_ma.Add(0);
                        MR_value_ma.Add(0);
                        MC_value_ma.Add(0);
                        JMR_value_ma.Add(0);
                        ave_value.Add(0);
                    }
                }

                // Each call reads the first list and writes the second over param_day bars; the
                // net list is averaged twice, with flag 1 into JMR_value_ma and with -1 into
                // ave_value.
                Weldalio.Sdk.Misc.formulas.ma(MR_value, MR_value_ma, param_day, 1);
                Weldalio.Sdk.Misc.formulas.ma(MC_value, MC_value_ma, param_day, 1);
                Weldalio.Sdk.Misc.formulas.ma(JMR_value, JMR_value_ma, param_day, 1);
                Weldalio.Sdk.Misc.formulas.ma(JMR_value, ave_value, param_day, -1);
                Weldalio.Sdk.Misc.formulas.ma(vol_lst, vol_value_ma, param_day, 1);

                // Indexes the lists by position in sorted_time, so positions line up only when
                // every time in sorted_time is a key of dic; any exception in the pass is caught
                // below and leaves the items written so far.
                for (int i = 0; i < sorted_time.Count; i++)
                {
                    DateTime cur_time = sorted_time[i];
                    main_item_data item = new main_item_data();

                    double ZDMR_value = 0;
                    all_ZDMR.TryGetValue(cur_time, out ZDMR_value);
                    double BDMR_value = 0;
                    all_BDMR.TryGetValue(cur_time, out BDMR_value);
                    double ZDMC_value = 0;
                    all_ZDMC.TryGetValue(cur_time, out ZDMC_value);
                    double BDMC_value = 0;
                    all_BDMC.TryGetValue(cur_time, out BDMC_value);

                    item.ZDMR_value = ZDMR_value;
                    item.ZDMC_value = ZDMC_value;
                    item.BDMR_value = BDMR_value;
                    item.BDMC_value = BDMC_value;
                    item.vol_value = vol_value_ma[i];
                    item.MR_value = MR_value_ma[i];
                    item.MC_value = MC_value_ma[i];
                    // JMR_value is filled from the averaged net list computed above.
                    item.JMR_value = JMR_value_ma[i];
                    item.ave_value = ave_value[i];

                    // Overwrites by time, so items for times no longer in sorted_time stay unless
                    // kdj_dic was cleared first, as HandleMainSeriesRequest does.
                    kdj_dic[cur_time] = item;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws the visible window and returns the time of the last bar drawn, or 0001-01-01 when
        /// none was, which UpdateTitleData treats as no selection.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            var candle_vol_series = new main_column_series_data();
            var ave_series_data = new polyline_series_data();

            // Bar spacing and the first visible index are shared per group, so this pane lines up
            // with the group's main chart.
            candle_info candle_inf = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            candle_vol_series.stick_interval = candle_inf.interval_width;
            candle_vol_series.stick_width = candle_inf.point_width;
            ave_series_data.stick_interval = candle_inf.interval_width;
            ave_series_data.stick_width = candle_inf.point_width;
            parent_canvas.axis_x.stick_interval = candle_inf.interval_width;
            parent_canvas.axis_x.stick_width = candle_inf.point_width;
            parent_canvas.grid_lines.stick_interval = candle_inf.interval_width;
            parent_canvas.grid_lines.stick_width = candle_inf.point_width;

            DateTime last_data_tm = new DateTime(1, 1, 1);
            double max_ave_value = 0;
            double min_ave_value = 0;

            var visible_counters = visible_count(true);
            // Walks from the group's first visible index for as many bars as fit, stopping at
            // either end of the time list.
            for (int ii = candle_inf.m_plot_start_index; ii < candle_inf.m_plot_start_index + visible_counters; ii++)
            {
                if (ii > (sorted_time.Count - 1) || ii < 0)
                {
                    break;
                }
                var drawDateTime = sorted_time[ii];
                if (kdj_dic.ContainsKey(drawDateTime))
                {
                    last_data_tm = drawDateTime;
                    // Sets the time before the drawn bar, or the first time when the drawn bar is
                    // at index 0.
                    last_time_before = sorted_time[ii - 1 >= 0 ? ii - 1 : 0];

                    var itemData = kdj_dic[drawDateTime];
                    candle_vol_series.points.Add(new main_column_point(itemData.ZDMR_value, itemData.BDMR_value, itemData.ZDMC_value, itemData.BDMC_value, drawDateTime));
                    ave_series_data.points.Add(new polyline_point(itemData.ave_value, drawDateTime));

                    // The upper bound tracks the largest buy total (ZDMR + BDMR), starting from 0.
                    if ((itemData.ZDMR_value + itemData.BDMR_value) > max_ave_value)
                    {
                        max_ave_value = itemData.ZDMR_value + itemData.BDMR_value;
                    }
                    // Sells are drawn below zero, so the lower bound tracks the most negative
                    // -(ZDMC + BDMC), starting from 0.
                    if ((-itemData.ZDMC_value + -itemData.BDMC_value) < min_ave_value)
                    {
                        min_ave_value = -itemData.ZDMC_value - itemData.BDMC_value;
                    }
                }
            }

            // Makes the y range symmetric around zero from the larger magnitude plus 5%: a largest
            // buy of 800 and sell of 1000 give -1050..1050.
            double range = Math.Abs(max_ave_value) > Math.Abs(min_ave_value) ? Math.Abs(max_ave_value) : Math.Abs(min_ave_value);
            range *= 1.05f;
            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_y.set_single_range(-range, range);
            parent_canvas.axis_ya.base_value = 0;
            parent_canvas.axis_ya.set_single_range(-range, range);
           // The volume unit is applied only for a valid security; otherwise the axes keep their
           // earlier scale.
           if (!_security.IsBad)
            {
                parent_canvas.axis_y.unit_scale = _security.profile.volume_unit;
                parent_canvas.axis_ya.unit_scale = _security.profile.volume_unit;
            }

            // The x axis always gets 8 even divisions, while the y axes and grid use get_y_ratios;
            // the grid has one x division.
            uint y = get_y_ratios();
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(y);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // Takes the pen from the first listed series, which the constructor set to ave_series.
            ave_series.series_pen = list_series[0].series_pen;

            parent_canvas.axis_x.clear();
            candle_volume_series.series_data = candle_vol_series;
            ave_series.series_data = ave_series_data;

            // The title shows the last drawn bar unless the mouse is over the chart with the
            // crosshair shown, when the crosshair supplies its own text.
            if (!parent_chart_Widget.IsMouseOver || !parent_chart_Widget.menu_is_show_cross_line)
            {
                UpdateTitleData(last_time_before, last_data_tm);
            }
            return last_data_tm;
        }

        /// <summary>
        /// Handles a reply: merges it into the group cache, rebuilds all items from the cache and
        /// time list saved in the request, redraws, then hands the request to GC_Timer_Instance.
        /// </summary>
        private void HandleMainSeriesRequest(Requestor req, ReplyData data)
        {
            var args = req.request_args as CandleRequestArgs;
            var content = args.user_data as Tuple<SortedDictionary<DateTime, Dictionary<Field, FieldValue>>, List<DateTime>>;
            // Drops the saved cache reference from the request before it is handed on.
            args.user_data = null;
            DateTime select_before_date = new DateTime(1, 1, 1);

            on_ZDMR_replied(data);
            // Cleared so items for times that left the cache are not kept.
            kdj_dic.Clear();
            ReCalculateDicData(content.Item2, content.Item1);
            DateTime select_time = GetSeriesData(content.Item2, ref select_before_date);
            if (!parent_chart_Widget.IsMouseOver || !parent_chart_Widget.menu_is_show_cross_line)
            {
                UpdateTitleData(select_before_date, select_time);
            }
            GC_Timer_Instance.GetInstance().AddNewRequest(req);
        }
        /// <summary>
        /// Called with is_lastest_update true, it returns before doing any work.
        /// </summary>
        public override void UpdateSeriseFromMainSeries(bool is_lastest_update, bool is_need_re_cal = false, bool is_test_mode = false)
        {
            if (is_lastest_update)
            {
                return;
            }

            GroupGather group_gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out group_gather))
            {
                SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic = group_gather.main_serise.group_main_series_cache_dic;
                // A missing or empty group cache clears the drawing and stops.
                if (dic == null || dic.Count <= 0)
                {
                    ClearReDraw();
                    return;
                }
                if (dic != null && dic.Count > 0)
                {
                    chart_group_Widget group_navi = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);
                    List<DateTime> time = dic.Keys.ToList();
                    // For periods other than day, the title is cleared and the visible window is
                    // drawn as zero columns on a 0..0 y range, so the x positions still match the
                    // group.
                    if (candle_period != Periods.day)
                    {
                        parent_canvas.grid_lines.y_ratios = Misc.average_layout(get_y_ratios());
                        ClearReDraw();
                        if (group_navi != null)
                        {
                            group_navi.FillTitleBarContent(null, GetType(), null);
                        }

                        candle_info candle_inf = candle_instance.get_instance().get_candle_info(m_group_manager_id);

                        parent_canvas.axis_x.stick_interval = candle_inf.interval_width;
                        parent_canvas.axis_x.stick_width = candle_inf.point_width;
                        parent_canvas.grid_lines.stick_interval = candle_inf.interval_width;
                        parent_canvas.grid_lines.stick_width = candle_inf.point_width;

                        DateTime last_data_tm = new DateTime(1, 1, 1);

                        var visible_counters = visible_count(true);
                        var candle_vol_series = new main_column_series_data();
                        for (int ii = candle_inf.m_plot_start_index; ii < candle_inf.m_plot_start_index + visible_counters; ii++)
                        {
                            if (ii > (time.Count - 1) || ii < 0)
                            {
                                break;
                            }
                            var drawDateTime = time[ii];
                            candle_vol_series.points.Add(new main_column_point(0, 0, 0, 0, drawDateTime));
                        }
                        
                        parent_canvas.axis_y.base_value = 0;
                        parent_canvas.axis_y.set_single_range(0, 0);
                        parent_canvas.axis_ya.base_value = 0;
                        parent_canvas.axis_ya.set_single_range(0, 0);
                        if (!_security.IsBad)
                        {
                            parent_canvas.axis_y.unit_scale = _security.profile.volume_unit;
                            parent_canvas.axis_ya.unit_scale = _security.profile.volume_unit;
                        }
                        uint y_count = get_y_ratios();
                        parent_canvas.axes.x_ratios = Misc.average_layout(8);
                        parent_canvas.axes.y_ratios = Misc.average_layout(y_count);
                        parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_count);
                        parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

                        parent_canvas.axis_x.clear();
                        candle_volume_series.series_data = candle_vol_series;

                        return;
                    }
                    bool is_need = false;
                    int index = -1;
                    DateTime copy = new DateTime(1, 1, 1);
                    // Decides whether to request: "0" always requests; otherwise the stored date
                    // is found in the sorted keys. At index 3, bars before it exist and a request
                    // for 3 rows is sent; at index 0, or when the date is absent or unparsable, it
                    // recomputes from the cache alone.
                    if (first_data_time == "0")
                    {
                        is_need = true;
                    }
                    else if (DateTime.TryParseExact(first_data_time, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out copy))
                    {
                        index = time.BinarySearch(copy);
                        if (index > 0)
                        {
                            is_need = true;
                        }
                        else if (index == 0)
                        {
                            is_need = false;
                        }
                    }
                    DateTime select_before_date = new DateTime(1, 1, 1);
                    if (is_need)
                    {
                        // The reply is handled on the UI thread by HandleMainSeriesRequest; a null
                        // request sends nothing and leaves the pane as it was.
                        ZDMR_requestor = ZDMR_request(index, dic, time);
                        if (ZDMR_requestor != null)
                        {
                            ZDMR_requestor.DoneUI(HandleMainSeriesRequest);
                        }
                    }
                    else
                    {
                        // No request needed, so the pane is rebuilt directly from the cache and
                        // the title always updated.
                        ReCalculateDicData(time, dic);
                        DateTime select_time = GetSeriesData(time, ref select_before_date);
                        UpdateTitleData(select_before_date, select_time);
                    }
                    return;   
                }
            }
        }
        /// <summary>
        /// Sends a financial-candle request starting from first_data_time, carrying the cache and
        /// time list so the reply handler can recompute; returns null for a hidden pane or an
        /// invalid security.
        /// </summary>
        public Requestor ZDMR_request(int index, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic, List<DateTime> time)
        {
            if (!parent_chart_navi.IsVisible)
            {
                return null;
            }

            if (_security.IsBad)
            {
                return null;
            }
            // With index 3, asks for 3 rows; on the first request (index -1) with 120 visible
            // bars, asks for 170; any length is capped at 9999.
            int request_len = index > 0 ? index : (visible_count(true) + 50);
            if (request_len >= 10000)
            {
                request_len = 9999;
            }
            var args = new CandleRequestArgs(_security, Periods.candle_financial, first_data_time, request_len, right_opt, request_fields, false)
            {
                user_data = new Tuple<SortedDictionary<DateTime, Dictionary<Field, FieldValue>>, List<DateTime>>(dic, time)
            };
            return DataService.Current.Provider.SendRequest(args);
        }

        /// <summary>
        /// Merges reply rows into the group cache; rows whose date is unparsable or not already a
        /// cache key are dropped, and an empty reply leaves first_data_time as it was.
        /// </summary>
        public void on_ZDMR_replied(ReplyData data)
        {
            GroupGather find_gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out find_gather))
            {
                if (find_gather.main_serise.group_main_series_cache_dic != null)
                {
                    var reply = data as CandleReplyData;
                    if (reply.data.Count <= 0)
                    {
                        return;
                    }
                    // Keeps the first row's date, which the next update looks up in the cache
                    // keys.
                    first_data_time = reply.data[0][QuoteFields.date_time].ValueAs<string>();
                    foreach (var dictionary in reply.data)
                    {
                        DateTime copy;
                        if (DateTime.TryParseExact(dictionary[QuoteFields.date_time].ValueAs<string>(), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out copy))
                        {
                            Dictionary<Field, FieldValue> tmp_time_dic = null;
                            if (find_gather.main_serise.group_main_series_cache_dic.TryGetValue(copy, out tmp_time_dic))
                            {
                                foreach (var item in dictionary)
                                {
                                    // Skips date_time so the cache row keeps its own time value.
                                    if (item.Key.id != QuoteFields.date_time.id)
                                    {
                                        find_gather.main_serise.group_main_series_cache_dic[copy][item.Key] = item.Value;
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Fills the title bar from the item at select_time; the first step clears it.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            // Years below 1500 catch the 0001-01-01 value returned when no bar was drawn, and
            // clear the title.
            if (select_time.Year < 1500)
            {
                parent_chart_Widget.FillTitleBarContent(null, GetType(), null);
                return;
            }
            if (kdj_dic.Any())
            {
                DateTime key = select_time;
                main_item_data item = null;

                if (kdj_dic.TryGetValue(key, out item))
                {
                    List<string> temp_str_list = new List<string>();
                    // Averages are divided by 1,000,000 and shown with one decimal: buy 5,000,000
                    // and sell 3,000,000 give 5.0 and 3.0, a net-buy label and 2.0; with volume
                    // 40,000,000 (40.0) the share is 5.0 %.
                    double MRValue = kdj_dic[key].MR_value / 1000000.000;
                    double MCValue = kdj_dic[key].MC_value / 1000000.000;
                    double temp = MRValue - MCValue;
                    string net_sell_buy_str = "万手，净买入 ";
                    // A negative net switches the label to net selling; the amount is shown as an
                    // absolute value.
                    if (temp < 0)
                    {
                        net_sell_buy_str = "万手，净卖出 ";
                    }
                    // A NaN average volume counts as 0, and a volume of 0 or less leaves the share
                    // at 0 instead of dividing.
                    double vol_value = double.IsNaN(kdj_dic[key].vol_value) ? 0 : kdj_dic[key].vol_value;
                    vol_value = vol_value / 1000000.00;
                    double percent = 0;
                    if (vol_value > 0)
                    {
                        percent = Math.Abs(temp) / vol_value * 100;
                    }

                    string tmp = "统计：" + list_param[0] + "天机构买入 " + MRValue.ToString("F1") + "万手，卖出 " + MCValue.ToString("F1") + net_sell_buy_str + Math.Abs(temp).ToString("F1") + "万手，占总成交 " + percent.ToString("F1") + " %";
                    // Clears the title bar before filling it with the name and the statistic line.
                    parent_chart_Widget.FillTitleBarContent(null, GetType(), null);
                    List<summary_value> list_comment = new List<summary_value>();
                    list_comment.Add(new summary_value("主力  ", "Brush.SecurityName", 0));
                    list_comment.Add(new summary_value(tmp, "Brush.TextHighlight", 0));
                    parent_chart_Widget.FillTitleBarContent(list_comment, GetType(), null);
                }
            }
        }

        public override void ClearReDraw()
        {
            candle_volume_series.series_data = null;
            ave_series.series_data = null;

            base.ClearReDraw();
        }

        /// <summary>
        /// Builds the crosshair text from the same figures as UpdateTitleData, split into label and
        /// value pairs; a time with no item returns an empty list.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime cur_mouse_x_date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(cur_mouse_x_date_time))
            {
                double MRValue = kdj_dic[cur_mouse_x_date_time].MR_value / 1000000.000;
                double MCValue = kdj_dic[cur_mouse_x_date_time].MC_value / 1000000.000;
                double temp = MRValue - MCValue;
                string net_sell_buy_str = "万手，净买入 ";
                if (temp < 0)
                {
                    net_sell_buy_str = "万手，净卖出 ";
                }
                double vol_value = double.IsNaN(kdj_dic[cur_mouse_x_date_time].vol_value) ? 0 : kdj_dic[cur_mouse_x_date_time].vol_value;
                vol_value = vol_value / 1000000.00;
                double percent = 0;
                if (vol_value > 0)
                {
                    percent = Math.Abs(temp) / vol_value * 100;
                }

                List<KeyValuePair<string, summary_value>> list = new List<KeyValuePair<string, summary_value>>()
                {
                    new KeyValuePair<string, summary_value>("主力 ", new summary_value(" " ,"Brush.SecurityName", 0)),
                    new KeyValuePair<string, summary_value>("统计：" + list_param[0] + "天机构买入 ",  new summary_value(MRValue.ToString("F1"),"Brush.TextHighlight",0)),
                    new KeyValuePair<string, summary_value>("万手，卖出 ", new summary_value(MCValue.ToString("F1"), "Brush.TextHighlight", 0)),
                    new KeyValuePair<string, summary_value>(net_sell_buy_str, new summary_value( Math.Abs(temp).ToString("F1"), "Brush.TextHighlight", 0)),
                    new KeyValuePair<string, summary_value>("万手，占总成交 ", new summary_value( percent.ToString("F1") + " %",  "Brush.TextHighlight", 0))
                };
                return list;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// Resets all computed and raw values and sets first_data_time to "0", so the next day
        /// update sends a fresh request for visible count plus 50 rows.
        /// </summary>
        public override void ClearDataCache()
        {
            kdj_dic.Clear();
            all_ZDMR.Clear();
            all_ZDMC.Clear();
            all_BDMR.Clear();
            all_BDMC.Clear();
            first_data_time = "0";
        }

        public override void move_to_first_point(bool is_first)
        {
        }
        /// <summary>
        /// The averaging length defaults to 1 bar.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int>() { 1 };
        }
        public override List<int> get_default_show()
        {
            return new List<int>() { 1 };
        }
        public override List<string> get_default_color()
        {
            return new List<string>() { "7" };
        }

        /// <summary>
        /// Accepts exactly one value inside the inclusive range from list_min_max; 0, 101 or a list
        /// of any other length is rejected.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 1)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    return true;
                }
            }
            return false;
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            // One name for the single averaging parameter.
            return new List<string>() { "主力买卖均值"};
        }
    }
}
