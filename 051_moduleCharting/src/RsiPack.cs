/*
 * Computes three relative strength index lines from the latest prices held by a group's main trend
 * pack and draws them as polylines on a sub-chart, with an auction stick series alongside. The
 * constructor attaches the series to the canvas and ties replotting to size and visibility
 * changes. The two update methods run from the main series' caches: the first shapes the axes from
 * the pre-request cache, and the second rebuilds the three lines and a table of their values keyed
 * by timestamp. That table, kdj_dic, is the shared state read by the title bar refresh and by both
 * summary_from_position overloads, which report each shown line's value at a time and whether it
 * rose or fell from the point before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Sdk;
using Weldalio.Core;

namespace Module.Charting
{
    /// <summary>
    /// Sub-chart pack whose three RSI periods come from list_param, read from the base pack, in
    /// line order: list_param[0] drives the first line, [1] the second and [2] the third.
    /// </summary>
    public class RsiPack : TrendBasePack
    {
        public override List<Field> get_pre_request_fields()
        {
            return pre_request_fields;
        }

        /// <summary>
        /// Only prev_close is asked for ahead of the main request, and
        /// update_pre_request_reply_from_main_series reads it back from the main pack's cache.
        /// </summary>
        private readonly List<Field> pre_request_fields = new List<Field>()
        {
            QuoteFields.prev_close,
        };

        public override List<int> get_default_param()
        {
            // Default periods for the first, second and third line; each lies inside the 2 to 200
            // bounds in list_min_max.
            return new List<int> { 6, 12, 24 };
        }

        public override List<int> get_default_show()
        {
            // One show flag per line, in line order, so all three lines start visible.
            return new List<int> { 1, 1, 1 };
        }

        public override List<string> get_default_color()
        {
            // One colour code per line, in the same order as the periods.
            return new List<string> { "7", "5", "6" };
        }

        /// <summary>
        /// Stays empty, so this pack requests nothing itself; prices come from the main series'
        /// group cache in update_request_reply_from_main_series.
        /// </summary>
        private readonly List<Field> request_fields = new List<Field>();
        /// <summary>
        /// Inclusive bounds for each of the three periods, used by is_param_correct.
        /// get_list_min_max returns this same list instance, so a caller that edits it also changes
        /// validation.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>
        {
            new KeyValuePair<int,int>(2,200),
            new KeyValuePair<int,int>(2,200),
            new KeyValuePair<int,int>(2,200)
        };
        /// <summary>
        /// latest is the same field read from each data item as the price fed to the RSI formula.
        /// </summary>
        private readonly List<Field> subscription_fields = new List<Field>()
        {
            QuoteFields.latest,
        };

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        public override List<string> get_left_param_name()
        {
            // One label per period, in line order, all with the same text.
            return new List<string>() { "移动平均周期", "移动平均周期", "移动平均周期" };
        }

        public override bool is_param_correct(List<int> load_list_param)
        {
            // Exactly three periods are required, each within its inclusive bounds. For example,
            // {6, 12, 24} passes, while {1, 12, 24} or {6, 12, 201} fail, and so does a list of
            // two or four values.
            if (load_list_param.Count == 3)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                    {
                        if (load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public override List<Field> get_request_fields()
        {
            return request_fields;
        }

        public override string pack_name { get { return "RSI"; } }
        public override string display_name { get { return "RSI"; } }

        polyline_series rsi6_series = new polyline_series();
        polyline_series rsi12_series = new polyline_series();
        polyline_series rsi24_series = new polyline_series();
        auction_series bid_series = new auction_series();
        /// <summary>
        /// Keyed by point time; k_value, d_value and j_value hold the first, second and third RSI
        /// values at that time. It is cleared and refilled on every
        /// update_request_reply_from_main_series call.
        /// </summary>
        SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>(); 

        public RsiPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            // The first line is added with the default second argument and the other three series
            // with false; all four share parent_canvas.
            parent_chart_navi.core_chart.canvas.add_series(rsi6_series);
            parent_chart_navi.core_chart.canvas.add_series(rsi12_series, false);
            parent_chart_navi.core_chart.canvas.add_series(rsi24_series, false);
            parent_chart_navi.core_chart.canvas.add_series(bid_series, false);
            rsi6_series.name = "RSI1";
            rsi12_series.name = "RSI2";
            rsi24_series.name = "RSI3";
            // list_series keeps the three lines in line order, so index i matches list_param[i]
            // and the show flags tested when titles and summaries are built.
            list_series.Add(rsi6_series);
            list_series.Add(rsi12_series);
            list_series.Add(rsi24_series);

            rsi6_series.series_pen = QuickPens.boll_mid;
            rsi12_series.series_pen = QuickPens.boll_upper;
            rsi24_series.series_pen = QuickPens.boll_lower;

            // The group id selects the GroupGather whose main series supplies both caches; with
            // the default -1 the updates only do work if a group is registered under that id.
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            // bid
            bid_series.grid_lines_y_ratios = 3;
            // The auction series is set up here, but the update methods only ever give it empty
            // data.
            bid_series.type = auction_series.kind.stick;

            // Captured by both handlers below: it becomes true only after a resize has happened
            // while the canvas was visible.
            bool is_size_init = false;
            // Becoming visible triggers a recount of the y grid and a replot, but only once a
            // visible resize has already sized the layout.
            parent_canvas.IsVisibleChanged += (sender, e) =>
            {
                if (is_size_init && (bool)e.NewValue)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                }
            };

            // Resizes while hidden are ignored, so the first visible resize is what sets
            // is_size_init.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    cal_y_axis_count();
                    parent_canvas.re_plot_all_serieses();
                    is_size_init = true;
                }
            };
        }

        public override void update_pre_request_reply_from_main_series()
        {
            GroupGather gather = null;
            // Without a registered group, or without a main series in it, nothing is changed.
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise == null) return;
                var dic = (gather.main_serise as TrendBasePack).group_trend_pre_request_cache_dic;
                // A non-empty cache is expected to hold prev_close, because the indexer below
                // reads it directly.
                if (dic != null && dic.Count > 0)
                {
                    // A NaN previous close clears the y range and replots the axes before the
                    // layout settings below are applied.
                    if (double.IsNaN(dic[QuoteFields.prev_close].ValueAs<double>()))
                    {
                        parent_canvas.axis_y.set_single_range(double.NaN, double.NaN);
                        parent_canvas.axes.replot();
                    }

                    // Sets base value 0, four equal x columns, a y grid sized to the plot height
                    // and the x family, and points axis_ya at the same y axis.
                    rsi6_series.parent_canvas.axis_y.base_value = 0;
                    rsi6_series.parent_canvas.axes.x_ratios = Misc.average_layout(4);
                    cal_y_axis_count();
                    rsi6_series.parent_canvas.axis_x.family = family;
                    rsi6_series.parent_canvas.axis_ya = rsi6_series.parent_canvas.axis_y;
                }
            }
        }

        public override void update_request_reply_from_main_series()
        {
            GroupGather gather = null;
            if (ChartGroupManager.get_instance().m_dic_group_id_to_series_pack.TryGetValue(m_group_manager_id, out gather))
            {
                if (gather.main_serise == null) return;
                var data = (gather.main_serise as TrendBasePack).group_trend_data_cache_dic;
                // Both values come from the main pack, which must be a TrendAndMaPack. jihe_area's
                // width is later subtracted from the mouse x when mapping it to a time.
                parent_canvas.has_jihe = (gather.main_serise as TrendAndMaPack).parent_canvas.has_jihe;
                parent_canvas.jihe_area = (gather.main_serise as TrendAndMaPack).parent_canvas.jihe_area;
                // Cleared before the empty-data check, so with no data the title and summaries
                // find no values and show only the header.
                kdj_dic.Clear();
                // Either list missing or empty counts as no data, although only data.data is read
                // below.
                if (data == null || data.data == null || data.data_ex == null || data.data.Count <= 0 || data.data_ex.Count <= 0)
                {
                    polyline_series_data empty_p_series_data = new polyline_series_data();
                    empty_p_series_data.points.Clear();
                    // A single NaN point at the current time, with the same data object given to
                    // all three lines.
                    empty_p_series_data.points.Add(new polyline_point(double.NaN, DateTime.Now));
                    rsi6_series.series_data = empty_p_series_data;
                    rsi12_series.series_data = empty_p_series_data;
                    rsi24_series.series_data = empty_p_series_data;
                    bid_series.series_data = new acuction_series_data();
                    UpdateTitleData();
                    return;
                }
                // The x scales, multi-day flag and count are copied from the main pack so the
                // sub-chart lines up with it, and the grid gets one column per x axis division.
                parent_canvas.axis_x.set_scales((gather.main_serise as TrendBasePack).trend_asix_scales);
                parent_canvas.axis_x.is_mulity_trend = (gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.is_mulity_trend;
                parent_canvas.axis_x.mulity_count = (gather.main_serise as TrendAndMaPack).parent_canvas.axis_x.mulity_count;
                parent_canvas.grid_lines.set_axis_count(parent_canvas.axis_x.get_count());
                polyline_series_data rsi1_series_data = new polyline_series_data();
                polyline_series_data rsi2_series_data = new polyline_series_data();
                polyline_series_data rsi3_series_data = new polyline_series_data();
                List<double> cp_list = new List<double>();
                // One point per data item in order, with a placeholder value of 0 and the price at
                // the same index in cp_list, so index i links a point, a price and the RSI
                // outputs.
                foreach (var item in data.data)
                {
                    var cp = item.field_values[QuoteFields.latest].ValueAs<double>();
                    rsi1_series_data.points.Add(new polyline_point(0, item.date_time));
                    rsi2_series_data.points.Add(new polyline_point(0, item.date_time));
                    rsi3_series_data.points.Add(new polyline_point(0, item.date_time));
                    cp_list.Add(cp);
                }

                double[] temprsi1, temprsi2, temprsi3;
                double[] cp_array = cp_list.ToArray();
                temprsi1 = new double[cp_list.Count];
                temprsi2 = new double[cp_list.Count];
                temprsi3 = new double[cp_list.Count];
                // The three output arrays are sized to the price count and filled in place using
                // the three periods.
                Weldalio.Sdk.Misc.formulas.get_rsi_data(cp_array, temprsi1, temprsi2, temprsi3, list_param[0], list_param[1], list_param[2]);


                // Each point takes its RSI value, and kdj_dic gets one entry per time. If two
                // items share a timestamp, the later entry overwrites the earlier.
                for (int i = 0; i < cp_list.Count; i++)
                {
                    rsi1_series_data.points[i].value = temprsi1[i];
                    rsi2_series_data.points[i].value = temprsi2[i];
                    rsi3_series_data.points[i].value = temprsi3[i];
                    kdj_item_data temp_kdj = new kdj_item_data();
                    temp_kdj.k_value = temprsi1[i];
                    temp_kdj.d_value = temprsi2[i];
                    temp_kdj.j_value = temprsi3[i];
                    kdj_dic[rsi1_series_data.points[i].date_time] = temp_kdj;
                }
                // Only the third line's non-NaN values are gathered first, to test whether
                // anything can be drawn yet.
                List<double> tmp = new List<double>();
                foreach (var item in rsi3_series_data.points)
                {
                    if (!double.IsNaN(item.value))
                    {
                        tmp.Add(item.value);
                    }
                }
                // Every value of the third line is NaN, which happens while there are not yet
                // enough closes for the longest period. Each line then gets its own data and the
                // axis range is left as it was.
                if (tmp.Count <= 0)
                {
                    rsi6_series.series_data = rsi1_series_data;
                    rsi12_series.series_data = rsi2_series_data;
                    rsi24_series.series_data = rsi3_series_data;
                    bid_series.series_data = new acuction_series_data();
                    UpdateTitleData();
                    return;
                }
                // The vertical range comes from the non-NaN values of all three lines, padded
                // to 60% of their minimum and 140% of their maximum. For example, values from 20 to 80
                // give an axis from 12 to 112.
                foreach (var item in rsi1_series_data.points.Concat(rsi2_series_data.points))
                {
                    if (!double.IsNaN(item.value))
                    {
                        tmp.Add(item.value);
                    }
                }
                // Min and max are taken as absolute values before scaling.
                var baseMinValue = Math.Abs(tmp.Min()) * 0.6;
                var baseMaxValue = Math.Abs(tmp.Max()) * 1.4;
                rsi6_series.parent_canvas.axis_y.set_single_range(baseMinValue, baseMaxValue);

                // Pens are copied from list_series by index, which holds these three series as
                // added in the constructor.
                rsi6_series.series_pen = list_series[0].series_pen;
                rsi6_series.series_data = rsi1_series_data;
                rsi12_series.series_pen = list_series[1].series_pen;
                rsi12_series.series_data = rsi2_series_data;
                rsi24_series.series_pen = list_series[2].series_pen;
                rsi24_series.series_data = rsi3_series_data;
                // The auction series gets fresh empty data on every path through this method.
                bid_series.series_data = new acuction_series_data();
                UpdateTitleData();
            }
        }

        void cal_y_axis_count()
        {
            // Pairs of 30-pixel bands across the plot height. For example, a height of 130 gives
            // floor(130 / 2 / 30) = 2, doubled to 4 divisions. The count is always even unless it
            // is clamped to 1.
            uint count = (uint)Math.Floor(parent_canvas.plot_area.Height / 2 / 30) * 2;

            // Heights under 60 pixels give 0 and are raised to 1 so average_layout gets at least
            // one division.
            if (count < 1)
                count = 1;

            this.parent_canvas.axes.y_ratios = Misc.average_layout(count);
            this.parent_canvas.grid_lines.y_ratios = Misc.average_layout(count);
        }
        double pre_mouse_x, pre_mouse_y;
        /// <summary>
        /// Rebuilds the title bar from kdj_dic, using the time under the last mouse x stored by
        /// summary_from_position, or the last two times when that position has no entry.
        /// </summary>
        public void UpdateTitleData()
        {
            // Any exception ends the refresh without passing anything on, and the early returns
            // below also skip FillTitleBarContent.
            try
            {
                var updateUI = Helpers.get_nearest_parent_with_type<chart_group_Widget>(parent_chart_navi);
                // Maps the stored mouse x to a plot ratio. For example, x 250 with a 0 jihe width,
                // a 50 y axis width and a 400 plot width gives 0.5.
                var xRatio = (pre_mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
                // title
                List<summary_value> tmp_StrList = new List<summary_value>();
                tmp_StrList.Add(new summary_value("RSI(" + list_param[0]
                          + ", " + list_param[1] + ", " + list_param[2] + ")", "Brush.SecurityName", SeriesMark.None));
                // The time is computed from the ratio twice, once here and once just below.
                if (kdj_dic.ContainsKey(parent_canvas.axis_x.ratio_to_value(xRatio)))
                {
                    var curtimevalue = parent_canvas.axis_x.ratio_to_value(xRatio);
                    int curtimeindex = parent_canvas.axis_x.value_to_index(curtimevalue);
                    // For the first point the previous index clamps to 0, so it is compared with
                    // itself and every mark stays None.
                    curtimeindex = curtimeindex - 1 >= 0 ? curtimeindex - 1 : 0;
                    var pretimevalue = parent_canvas.axis_x.index_to_value(curtimeindex);
                    // Both times must have entries, or the method returns without updating the
                    // title.
                    if (!kdj_dic.ContainsKey(curtimevalue) || !kdj_dic.ContainsKey(pretimevalue))
                    {
                        return;
                    }
                    double curdata_k1 = kdj_dic[curtimevalue].k_value;
                    double curdata_d1 = kdj_dic[curtimevalue].d_value;
                    double curdata_j1 = kdj_dic[curtimevalue].j_value;
                    double predata_k1 = kdj_dic[pretimevalue].k_value;
                    double predata_d1 = kdj_dic[pretimevalue].d_value;
                    double predata_j1 = kdj_dic[pretimevalue].j_value;

                    SeriesMark m1 = SeriesMark.None;
                    // A NaN on either side fails both comparisons, leaving the mark None.
                    if (curdata_k1 > predata_k1)
                    {
                        m1 = SeriesMark.Up;
                    }
                    else if (curdata_k1 < predata_k1)
                    {
                        m1 = SeriesMark.Down;
                    }
                    SeriesMark m2 = SeriesMark.None;
                    if (curdata_d1 > predata_d1)
                    {
                        m2 = SeriesMark.Up;
                    }
                    else if (curdata_d1 < predata_d1)
                    {
                        m2 = SeriesMark.Down;
                    }
                    SeriesMark m3 = SeriesMark.None;
                    if (curdata_j1 > predata_j1)
                    {
                        m3 = SeriesMark.Up;
                    }
                    else if (curdata_j1 < predata_j1)
                    {
                        m3 = SeriesMark.Down;
                    }
                    if (list_series[0].is_show)
                    {
                        // Values use two decimals and NaN shows as 0.00. For example, period 6
                        // with 45.126 gives "RSI6 45.13".
                        tmp_StrList.Add(new summary_value("RSI" + list_param[0] + " " + (double.IsNaN(kdj_dic[curtimevalue].k_value) ? "0.00" : kdj_dic[curtimevalue].k_value.ToString("F2")), "boll.mid", m1, rsi6_series.series_pen.Brush.ToString(), ""));

                    }
                    if (list_series[1].is_show)
                    {
                        tmp_StrList.Add(new summary_value("RSI" + list_param[1] + " " + (double.IsNaN(kdj_dic[curtimevalue].d_value) ? "0.00" : kdj_dic[curtimevalue].d_value.ToString("F2")), "boll.upper", m2, rsi12_series.series_pen.Brush.ToString(), ""));

                    }
                    if (list_series[2].is_show)
                    {
                        tmp_StrList.Add(new summary_value("RSI" + list_param[2] + " " + (double.IsNaN(kdj_dic[curtimevalue].j_value) ? "0.00" : kdj_dic[curtimevalue].j_value.ToString("F2")), "boll.lower", m3, rsi24_series.series_pen.Brush.ToString(), ""));

                    }
                    updateUI.FillTitleBarContent(tmp_StrList, this.GetType());
                }
                else
                {
                    // When the mouse time has no entry, the newest time is compared with the one
                    // before it.
                    if (kdj_dic.Any())
                    {
                        List<DateTime> keys = kdj_dic.Keys.ToList();
                        DateTime third = keys[keys.Count - 1];
                        // With a single entry the index clamps to 0, so both times are the same
                        // and the marks stay None.
                        int secondindex = keys.Count - 2 >= 0 ? keys.Count - 2 : 0;
                        DateTime second = keys[secondindex];
                        if (!kdj_dic.ContainsKey(third) || !kdj_dic.ContainsKey(second))
                        {
                            return;
                        }
                        double curdata_k1 = kdj_dic[third].k_value;
                        double curdata_d1 = kdj_dic[third].d_value;
                        double curdata_j1 = kdj_dic[third].j_value;
                        double predata_k1 = kdj_dic[second].k_value;
                        double predata_d1 = kdj_dic[second].d_value;
                        double predata_j1 = kdj_dic[second].j_value;

                        SeriesMark m4 = SeriesMark.None;
                        if (curdata_k1 > predata_k1)
                        {
                            m4 = SeriesMark.Up;
                        }
                        else if (curdata_k1 < predata_k1)
                        {
                            m4 = SeriesMark.Down;
                        }
                        SeriesMark m5 = SeriesMark.None;
                        if (curdata_d1 > predata_d1)
                        {
                            m5 = SeriesMark.Up;
                        }
                        else if (curdata_d1 < predata_d1)
                        {
                            m5 = SeriesMark.Down;
                        }
                        SeriesMark m6 = SeriesMark.None;
                        if (curdata_j1 > predata_j1)
                        {
                            m6 = SeriesMark.Up;
                        }
                        else if (curdata_j1 < predata_j1)
                        {
                            m6 = SeriesMark.Down;
                        }


                        if (list_series[0].is_show)
                        {
                            tmp_StrList.Add(new summary_value("RSI" + list_param[0] + " " + (double.IsNaN(kdj_dic[third].k_value) ? "0.00" : kdj_dic[third].k_value.ToString("F2")), "boll.mid", m4, rsi6_series.series_pen.Brush.ToString(), ""));

                        }
                        if (list_series[1].is_show)
                        {
                            tmp_StrList.Add(new summary_value("RSI" + list_param[1] + " " + (double.IsNaN(kdj_dic[third].d_value) ? "0.00" : kdj_dic[third].d_value.ToString("F2")), "boll.upper", m5, rsi12_series.series_pen.Brush.ToString(), ""));

                        }
                        if (list_series[2].is_show)
                        {
                            tmp_StrList.Add(new summary_value("RSI" + list_param[2] + " " + (double.IsNaN(kdj_dic[third].j_value) ? "0.00" : kdj_dic[third].j_value.ToString("F2")), "boll.lower", m6, rsi24_series.series_pen.Brush.ToString(), ""));
                        }
                    }
                    // Also runs when kdj_dic is empty, so the title then carries only the
                    // RSI(period list) header.
                    updateUI.FillTitleBarContent(tmp_StrList, this.GetType());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores mouse_x for UpdateTitleData, maps it to a time the same way, and finds the
        /// previous time on the x axis.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(double mouse_x)
        {
            pre_mouse_x = mouse_x;
            var xRatio = (mouse_x - parent_canvas.jihe_area.Width - parent_canvas.axis_y_area.Width) / parent_canvas.plot_area.Width;
            var dtvalue = parent_canvas.axis_x.ratio_to_value(xRatio);
            // A time with no entry falls back to the newest entry when there is one; with an empty
            // table the mapped time is kept, and the overload then returns an empty list.
            if (!this.kdj_dic.ContainsKey(dtvalue) && this.kdj_dic.Count != 0)
            {
                dtvalue = this.kdj_dic.Last().Key;
            }
            int c = parent_canvas.axis_x.value_to_index(dtvalue);
            // Index 0 or 1 both give 0, so at index 1 the previous time is index 0, and at index 0
            // the point is compared with itself.
            c = c - 1 > 0 ? c - 1 : 0;
            DateTime pre = parent_canvas.axis_x.index_to_value(c);
            return this.summary_from_position(dtvalue, pre);
        }

        /// <summary>
        /// Builds a list of label and value pairs for both given times, with the same up, down and
        /// NaN rules as UpdateTitleData, and returns an empty list unless both times have entries.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_date_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_date_time))
            {
                List<KeyValuePair<string, summary_value>> tmp_StrList = new List<KeyValuePair<string, summary_value>>();
                // Unlike the title bar, the header text goes in the key and its summary_value text
                // is empty.
                tmp_StrList.Add(new KeyValuePair<string, summary_value>
                    ("RSI(" + list_param[0]
                          + ", " + list_param[1] + ", " + list_param[2] + ")",
                        new summary_value("", "Brush.SecurityName", SeriesMark.None)));
                double curdata_k1 = kdj_dic[date_time].k_value;
                double predata_k1 = kdj_dic[before_date_time].k_value;

                SeriesMark m1 = SeriesMark.None;
                if (curdata_k1 > predata_k1)
                {
                    m1 = SeriesMark.Up;
                }
                else if (curdata_k1 < predata_k1)
                {
                    m1 = SeriesMark.Down;
                }
                double curdata_d1 = kdj_dic[date_time].d_value;
                double predata_d1 = kdj_dic[before_date_time].d_value;

                SeriesMark m2 = SeriesMark.None;
                if (curdata_d1 > predata_d1)
                {
                    m2 = SeriesMark.Up;
                }
                else if (curdata_d1 < predata_d1)
                {
                    m2 = SeriesMark.Down;
                }
                double curdata_j1 = kdj_dic[date_time].j_value;
                double predata_j1 = kdj_dic[before_date_time].j_value;

                SeriesMark m3 = SeriesMark.None;
                if (curdata_j1 > predata_j1)
                {
                    m3 = SeriesMark.Up;
                }
                else if (curdata_j1 < predata_j1)
                {
                    m3 = SeriesMark.Down;
                }
                if (list_series[0].is_show)
                {
                    tmp_StrList.Add(new KeyValuePair<string, summary_value>("RSI" + list_param[0] + " ", new summary_value((double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2")), "boll.mid", m1, rsi6_series.series_pen.Brush.ToString(), "")));

                }
                if (list_series[1].is_show)
                {
                    tmp_StrList.Add(new KeyValuePair<string, summary_value>("RSI" + list_param[1] + " ", new summary_value((double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2")), "boll.upper", m2, rsi12_series.series_pen.Brush.ToString(), "")));

                }
                if (list_series[2].is_show)
                {
                    tmp_StrList.Add(new KeyValuePair<string, summary_value>("RSI" + list_param[2] + " ", new summary_value((double.IsNaN(kdj_dic[date_time].j_value) ? "0.00" : kdj_dic[date_time].j_value.ToString("F2")), "boll.lower", m3, rsi24_series.series_pen.Brush.ToString(), "")));
                }
                return tmp_StrList;
            }
            else
            {
                // An empty list is returned when either time has no entry in kdj_dic.
                return new List<KeyValuePair<string, summary_value>>();
            }
        }
    }
}
