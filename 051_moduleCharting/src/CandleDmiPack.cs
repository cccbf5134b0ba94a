/*
 * Computes the Directional Movement Index (two directional lines DI1 and DI2, plus ADX and ADXR)
 * from open, high, low and close candles, and draws them as four polylines on a chart canvas.
 * ReCalculateDicData turns the quote dictionary into candle points and runs get_dmi_data with the
 * two user parameters. It then caches one dmi_item_data per timestamp in kdj_dic. GetSeriesData
 * reads that cache for the visible window to build the polylines and fit the y-axis, and
 * UpdateTitleData and summary_from_position read the same cache to show values with rise or fall
 * marks. The cache must be recalculated before drawing or summarizing, and ClearDataCache empties
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;

namespace Module.Charting
{
    public class CandleDmiPack : CandleBasePack
    {
        /// <summary>
        /// The four quote fields ReCalculateDicData reads from every entry;
        /// get_need_request_data_ids hands out this same list object rather than a copy.
        /// </summary>
        private readonly List<Weldalio.Core.Field> request_fields = new List<Weldalio.Core.Field> { QuoteFields.close, QuoteFields.high, QuoteFields.low, QuoteFields.open };
        /// <summary>
        /// One polyline per output line; each is registered with the canvas and list_series in the
        /// constructor and receives fresh data on every GetSeriesData call.
        /// </summary>
        private polyline_series di1_series = new polyline_series();
        private polyline_series di2_series = new polyline_series();
        private polyline_series adx_series = new polyline_series();
        private polyline_series adxr_series = new polyline_series();
        /// <summary>
        /// Cached DMI values for one timestamp; a value is NaN where the calculation produced no
        /// entry at that index.
        /// </summary>
        public class dmi_item_data
        {

            public double di1_value;
            public double di2_value;
            public double adx_value;
            public double adxr_value;
            public candle_point point;
        }

        /// <summary>
        /// Per-timestamp cache of DMI values in ascending time order, written only by
        /// ReCalculateDicData and read by the drawing, title and summary code; its keys also serve
        /// as the pack's time list.
        /// </summary>
        private SortedDictionary<DateTime, dmi_item_data> kdj_dic = new SortedDictionary<DateTime, dmi_item_data>();
        /// <summary>
        /// Replaced with a new instance on every GetSeriesData call and then assigned to the
        /// matching series.
        /// </summary>
        private polyline_series_data di1_series_data = new polyline_series_data();
        private polyline_series_data di2_series_data = new polyline_series_data();
        private polyline_series_data adx_series_data = new polyline_series_data();
        private polyline_series_data adxr_series_data = new polyline_series_data();
        /// <summary>
        /// Inclusive allowed range for each of the two parameters, N first and M second;
        /// is_param_correct checks against it by position.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max =
           new List<KeyValuePair<int, int>> {
               // 设置可以修改参数的范围
               new KeyValuePair<int, int>(1, 300),  // <DI参数  >
               new KeyValuePair<int, int>(1, 300)  // <DI参数2  >
                };

        /// <summary>
        /// Registers the four series with the canvas (the first with the extra true flag) and keeps
        /// group_manager_id, which selects the candle_info that later supplies the plot start index
        /// and stick sizes.
        /// </summary>
        public CandleDmiPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
          : base(chart_navi)
        {
            parent_chart_navi = chart_navi;

            parent_canvas.add_series(di1_series, true);
            parent_canvas.add_series(di2_series);
            parent_canvas.add_series(adx_series);
            parent_canvas.add_series(adxr_series);
            di1_series.name = "DI1";
            di2_series.name = "DI2";
            adx_series.name = "ADX";
            adxr_series.name = "ADXR";
            list_series.Add(di1_series);
            list_series.Add(di2_series);
            list_series.Add(adx_series);
            list_series.Add(adxr_series);
            // These pens are only initial values; GetSeriesData reassigns each series pen from
            // list_series by position.
            di1_series.series_pen = Theme.SpecifiedResourceAs<System.Windows.Media.Pen>(ChartModule.ChartResource, "Pen.Exclaimation");
            di2_series.series_pen = new System.Windows.Media.Pen(Theme.ResourceBrush("Brush.Macro"), 1.0);
            adx_series.series_pen = QuickPens.rsi_upper;

            adxr_series.series_pen = Theme.SpecifiedResourceAs<System.Windows.Media.Pen>(ChartModule.ChartResource, "dmi.pen.adrx");

            // The x-axis, the grid lines and all four series use the finance family, so they share
            // one stick layout.
            this.parent_canvas.axis_x.family = Weldalio.Sdk.chart_family.finance;
            this.parent_canvas.grid_lines.family = Weldalio.Sdk.chart_family.finance;
            di1_series.family = Weldalio.Sdk.chart_family.finance;
            di2_series.family = Weldalio.Sdk.chart_family.finance;
            adx_series.family = Weldalio.Sdk.chart_family.finance;
            adxr_series.family = Weldalio.Sdk.chart_family.finance;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            // All four lines start checked, matching get_default_show.
            list_check = new List<int> { 1, 1, 1, 1 };

            // Resizing redraws from the main series only while the canvas is visible, so hidden
            // panes skip the work.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(true, false, false);
                }
            };



        }
        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get { return "DMI"; }
        }
        public override string display_name { get { return "DMI"; } }
        /// <summary>
        /// Detaches the data from all four series before the base redraw, so stale lines are not
        /// painted.
        /// </summary>
        public override void ClearReDraw()
        {
            di1_series.series_data = di2_series.series_data = adx_series.series_data = adxr_series.series_data = null;
            base.ClearReDraw();
        }
        /// <summary>
        /// Only the DMI cache is emptied; the series keep their data until the next GetSeriesData
        /// or ClearReDraw.
        /// </summary>
        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }
        /// <summary>
        /// Builds candle points for each time in sorted_time that exists in dic. A NaN high, low or
        /// open falls back to close, e.g. a NaN high with close 10.5 becomes 10.5, so the true
        /// range stays defined.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {

            List<candle_point> trans_list = new List<candle_point>();
            List<double> close_prices = new List<double>();
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime time = sorted_time[i];
                if (dic.ContainsKey(time))
                {
                    double high = dic[time][QuoteFields.high].ValueAs<double>();
                    double low = dic[time][QuoteFields.low].ValueAs<double>();
                    double open = dic[time][QuoteFields.open].ValueAs<double>();
                    double close = dic[time][QuoteFields.close].ValueAs<double>();
                    high = double.IsNaN(high) ? close : high;
                    low = double.IsNaN(low) ? close : low;
                    open = double.IsNaN(open) ? close : open;
                    candle_point candle_point = new candle_point(time, high, low, open, close);
                    close_prices.Add(close);
                    trans_list.Add(candle_point);
                }

            }

            List<double> result_di1 = new List<double>();
            List<double> result_di2 = new List<double>();
            List<double> result_adx = new List<double>();
            List<double> result_adxr = new List<double>();
            // list_param[0] is N, the summing window for DI1 and DI2; list_param[1] is M, the ADX
            // smoothing length and the ADXR lag.
            get_dmi_data(trans_list, result_di1, result_di2, result_adx, result_adxr, list_param[0], list_param[1]);
            // The cache is rebuilt from scratch, so entries for times no longer present disappear.
            kdj_dic.Clear();
            // Result index i is stored under sorted_time[i]. Where a result list is shorter than
            // the candle count, the remaining entries get NaN, so every cached time has all four
            // fields set.
            for (int i = 0; i < close_prices.Count; i++)
            {
                DateTime time = sorted_time[i];
                dmi_item_data item_data = new dmi_item_data();
                if (i < result_di1.Count)
                {
                    item_data.di1_value = result_di1[i];
                }
                else
                {
                    item_data.di1_value = double.NaN;
                }
                if (i < result_di2.Count)
                {
                    item_data.di2_value = result_di2[i];
                }
                else
                {
                    item_data.di2_value = double.NaN;
                }
                if (i < result_adx.Count)
                {
                    item_data.adx_value = result_adx[i];
                }
                else
                {
                    item_data.adx_value = double.NaN;
                }
                if (i < result_adxr.Count)
                {
                    item_data.adxr_value = result_adxr[i];
                }
                else
                {
                    item_data.adxr_value = double.NaN;
                }
                kdj_dic[time] = item_data;
            }

        }

        /// <summary>
        /// Keys come out in ascending time order because kdj_dic is a SortedDictionary.
        /// </summary>
        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// Builds the four polylines for the visible window and fits the y-axis to them. Returns
        /// the last plotted time, or DateTime(1,1,1) if nothing was plotted, and reports the time
        /// before it through last_time_before.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            // Bounds start inverted so the first real value sets both of them.
            double max = double.MinValue;
            double min = double.MaxValue;
            candle_info item = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            di1_series_data = new polyline_series_data();
            di2_series_data = new polyline_series_data();

            adx_series_data = new polyline_series_data();
            adxr_series_data = new polyline_series_data();

            di1_series_data.stick_interval = di2_series_data.stick_interval = adx_series_data.stick_interval = adxr_series_data.stick_interval = item.interval_width;
            di1_series_data.stick_width = di2_series_data.stick_width = adx_series_data.stick_width = adxr_series_data.stick_width = item.point_width;
            DateTime last_time = new DateTime(1, 1, 1);
            bool has_value = false;
            // 数据区域数据
            {
                // The window starts at the group's shared plot start index and spans
                // visible_count(true) bars, cut short at the end of sorted_time.
                int count = visible_count(true);

                for (int i = item.m_plot_start_index; i < item.m_plot_start_index + count; i++)
                {

                    if (i > sorted_time.Count - 1)
                    {
                        break;
                    }
                    DateTime now_time = sorted_time[i];
                    if (kdj_dic.ContainsKey(now_time))
                    {
                        last_time = now_time;
                        // At index 0 there is no earlier bar, so the bar's own time is reported.
                        last_time_before = sorted_time[i - 1 >= 0 ? (i - 1) : 0];
                        var kdj_unit = kdj_dic[now_time];
                        // NaN values are still added as points so positions stay aligned with
                        // time; only the min/max tracking skips them.
                        di1_series_data.points.Add(new polyline_point(kdj_unit.di1_value, now_time));
                        di2_series_data.points.Add(new polyline_point(kdj_unit.di2_value, now_time));
                        adx_series_data.points.Add(new polyline_point(kdj_unit.adx_value, now_time));
                        adxr_series_data.points.Add(new polyline_point(kdj_unit.adxr_value, now_time));
                        // Values 25, 18, NaN and 30 across the lines give min 18 and max 30.
                        if (!double.IsNaN(kdj_unit.di1_value))
                        {
                            max = Math.Max(max, kdj_unit.di1_value);
                            min = Math.Min(min, kdj_unit.di1_value);
                            has_value = true;
                        }
                        if (!double.IsNaN(kdj_unit.di2_value))
                        {
                            max = Math.Max(max, kdj_unit.di2_value);
                            min = Math.Min(min, kdj_unit.di2_value);
                            has_value = true;
                        }
                        if (!double.IsNaN(kdj_unit.adx_value))
                        {
                            max = Math.Max(max, kdj_unit.adx_value);
                            min = Math.Min(min, kdj_unit.adx_value);
                            has_value = true;
                        }
                        if (!double.IsNaN(kdj_unit.adxr_value))
                        {
                            max = Math.Max(max, kdj_unit.adxr_value);
                            min = Math.Min(min, kdj_unit.adxr_value);
                            has_value = true;
                        }
                    }
                }
            }
            di1_series_data.stick_interval = di2_series_data.stick_interval = adx_series_data.stick_interval = adxr_series_data.stick_interval = item.interval_width;
            di1_series_data.stick_width = di2_series_data.stick_width = adx_series_data.stick_width = adxr_series_data.stick_width = item.point_width;
            parent_canvas.axis_x.stick_interval = item.interval_width;
            parent_canvas.axis_x.stick_width = item.point_width;
            parent_canvas.grid_lines.stick_interval = item.interval_width;
            parent_canvas.grid_lines.stick_width = item.point_width;

            uint count_ratio = get_y_ratios();

            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(count_ratio);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(count_ratio);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // With no real value in the window, the range call is skipped and the y-axes keep
            // their previous range.
            if (has_value == true)
            {
                parent_canvas.axis_y.set_single_range(min, max);
                parent_canvas.axis_ya.set_single_range(min, max);
            }
            // Pens are re-read from list_series by position, so a pen changed through list_series
            // takes effect on this redraw.
            di1_series.series_pen = list_series[0].series_pen;
            di2_series.series_pen = list_series[1].series_pen;
            adx_series.series_pen = list_series[2].series_pen;
            adxr_series.series_pen = list_series[3].series_pen;
            this.parent_canvas.axis_x.clear();
            di1_series.series_data = di1_series_data;
            di2_series.series_data = di2_series_data;
            adx_series.series_data = adx_series_data;
            adxr_series.series_data = adxr_series_data;
            return last_time;
        }
        /// <summary>
        /// Computes DMI over the candles in order and appends to the four output lists; long_N is
        /// the summing window and long_M the smoothing length and lag. Returns true in every case.
        /// </summary>
        public bool get_dmi_data(List<candle_point> vect_close_price, List<double> result_di1, List<double> result_di2,
           List<double> result_adx, List<double> result_adxr, int long_N, int long_M)
        {
            int count = vect_close_price.Count;
            List<double> close_list = new List<double>();
            List<double> double_list_high_low_max = new List<double>();
            List<double> result_hd = new List<double>();
            List<double> result_ld = new List<double>();
            foreach (var value in vect_close_price)
                close_list.Add(value.close);
            formulas.moving_average(close_list, long_N);
            for (int i = 0; i < count; ++i)
            {
                double high1 = vect_close_price[i].high;
                double low1 = vect_close_price[i].low;
                // For the first candle the previous candle is itself, so its true range is high
                // minus low and both directional moves are 0.
                double pre_close = vect_close_price[i - 1 < 0 ? 0 : (i - 1)].close;
                double high2 = vect_close_price[i - 1 < 0 ? 0 : (i - 1)].high;
                double low2 = vect_close_price[i - 1 < 0 ? 0 : (i - 1)].low;
                double high_close = Math.Abs(high1 - pre_close);
                double low_close = Math.Abs(low1 - pre_close);
                // True range is the largest of the bar's span and its distances from the previous
                // close: high 12, low 8 and previous close 10 give max(4, 2, 2) = 4.
                double high_low_max = Math.Max(Math.Max(high1 - low1, high_close), low_close);
                double_list_high_low_max.Add(high_low_max);

                // hd is the up-move and ld the down-move. Previous high 10 and low 9 with this
                // high 12 and low 8 give hd 2 and ld 1, so the plus move is 2 and the minus move
                // 0.
                double hd = high1 - high2;
                double ld = low2 - low1;
                // A move counts only when positive and larger than the opposite move by more than
                // 1e-8; equal moves give 0 on both sides.
                double hdPulish = (hd > 0 && get_hd_value(hd, ld)) ? hd : 0;
                double ldMinus = (ld > 0 && get_hd_value(ld, hd)) ? ld : 0;
                result_hd.Add(hdPulish);
                result_ld.Add(ldMinus);

            }
            for (int i = 0; i < count; ++i)
            {
                // Each sum comes from formulas.Calc_Sum with window long_N at index i, applied to
                // true range and to both move lists.
                double sum_tr1 = formulas.Calc_Sum(double_list_high_low_max, long_N, i);
                double sum_hd = formulas.Calc_Sum(result_hd, long_N, i);
                double sum_ld = formulas.Calc_Sum(result_ld, long_N, i);
                // This is double division, so a zero true-range sum yields NaN or infinity rather
                // than throwing.
                result_di1.Add(sum_hd * 100 / sum_tr1);
                result_di2.Add(sum_ld * 100 / sum_tr1);

            }
            List<double> list_int = new List<double>();
            for (int i = 0; i < result_di1.Count; i++)
            {
                double one = result_di1[i];
                double two = result_di2[i];
                // DX is the absolute gap between the lines over their sum, times 100: DI1 30 and
                // DI2 10 give |(10-30)/40|*100 = 50. If both are 0, the result is NaN.
                double value = Math.Abs(((two - one) / (one + two)) * 100);
                list_int.Add(value);

            }
            // ADX is formulas.moving_average of DX over long_M; its length is whatever that call
            // returns, which sets how many ADX and ADXR values exist.
            var aa = formulas.moving_average(list_int, long_M);
            foreach (var ff in aa)
            {
                result_adx.Add(ff);
            }

            for (int i = 0; i < result_adx.Count; i++)
            {
                // ADXR averages ADX with the value long_M bars earlier, clamped to index 0. With M
                // 6, i 3 uses ADX[0] and i 10 uses ADX[4]. The index already lies in 0..i, so the
                // modulo leaves it unchanged.
                double before = result_adx[(((i - long_M) < 0 ? 0 : (i - long_M))) % result_adx.Count];
                result_adxr.Add((result_adx[i] + before) / 2);

            }

            return true;
        }
        /// <summary>
        /// True only when v1 exceeds v2 by more than 1e-8; near-equal or smaller values give false.
        /// </summary>
        private bool get_hd_value(double v1, double v2)
        {
            if (Math.Abs(v1 - v2) < 0.00000001) return false;
            if (v1 - v2 > 0.00000001)
                return true;
            return false;

        }

        /// <summary>
        /// The DI1 series is the reference the base positioning works on.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, di1_series);
        }

        /// <summary>
        /// Fills the title bar for select_time, marking each line Rise, Fall or NoChange against
        /// select_before_date. Nothing is sent unless both times are cached. A NaN compares false
        /// both ways, so it is marked NoChange and printed as "0.00".
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (kdj_dic.Any())
            {
                DateTime date_time = select_time;
                dmi_item_data dmi_item = null;
                double di1 = 0, di2 = 0, adx = 0, adxr = 0;
                if (kdj_dic.TryGetValue(date_time, out dmi_item))
                {
                    if (kdj_dic.TryGetValue(select_before_date, out dmi_item))
                    {
                        di1 = kdj_dic[date_time].di1_value;
                        di2 = kdj_dic[date_time].di2_value;
                        adx = kdj_dic[date_time].adx_value;
                        adxr = kdj_dic[date_time].adxr_value;
                        double di1_before = kdj_dic[select_before_date].di1_value;
                        double di2_before = kdj_dic[select_before_date].di2_value;

                        double adx_before = kdj_dic[select_before_date].adx_value;
                        double adxr_before = kdj_dic[select_before_date].adxr_value;

                        SeriesMark mark_di1 = SeriesMark.NoChange;
                        if (di1 > di1_before)
                        {
                            mark_di1 = SeriesMark.Rise;
                        }
                        else if (di1 < di1_before)
                        {
                            mark_di1 = SeriesMark.Fall;
                        }
                        SeriesMark mark_di2 = SeriesMark.NoChange;
                        if (di2 > di2_before)
                        {
                            mark_di2 = SeriesMark.Rise;
                        }
                        else if (di2 < di2_before)
                        {
                            mark_di2 = SeriesMark.Fall;
                        }
                        SeriesMark mark_adx = SeriesMark.NoChange;
                        if (adx > adx_before)
                        {
                            mark_adx = SeriesMark.Rise;
                        }
                        else if (adx < adx_before)
                        {
                            mark_adx = SeriesMark.Fall;
                        }

                        SeriesMark mark_adxr = SeriesMark.NoChange;
                        if (adxr > adxr_before)
                        {
                            mark_adxr = SeriesMark.Rise;
                        }
                        else if (adxr < adxr_before)
                        {
                            mark_adxr = SeriesMark.Fall;
                        }

                        List<summary_value> list_values = new List<summary_value>();
                        // The header comes first with the current parameters, e.g. "DMI(14,6)",
                        // followed by one entry per line the user has shown.
                        list_values.Add(new summary_value("DMI(" + list_param[0].ToString() + "," + list_param[1].ToString() + ")", "Brush.SecurityName", SeriesMark.NoChange, "", "", true));
                        if (list_series[0].is_show == true)
                        {
                            list_values.Add(new summary_value("DI1:" + (double.IsNaN(di1) ? "0.00" : di1.ToString("F2")), "boll.mid", mark_di1, di1_series.series_pen.Brush.ToString(), "", false));
                        }
                        if (list_series[1].is_show == true)
                        {
                            list_values.Add(new summary_value("DI2:" + (double.IsNaN(di2) ? "0.00" : di2.ToString("F2")), "Brush.Rise", mark_di2, di2_series.series_pen.Brush.ToString(), "", false));
                        }
                        if (list_series[2].is_show == true)
                        {
                            list_values.Add(new summary_value("ADX:" + (double.IsNaN(adx) ? "0.00" : adx.ToString("F2")), "Brush.Fall", mark_adx, adx_series.series_pen.Brush.ToString(), "", false));
                        }

                        if (list_series[3].is_show == true)
                        {
                            list_values.Add(new summary_value("ADXR:" + (double.IsNaN(adxr) ? "0.00" : adxr.ToString("F2")), "Brush.Fall", mark_adxr, adxr_series.series_pen.Brush.ToString(), "", false));
                        }

                        parent_chart_Widget.FillTitleBarContent(list_values, this.GetType(), null);

                    }
                }

            }
        }

        /// <summary>
        /// Gives the same values and marks as the title bar, keyed by label; returns an empty list
        /// unless both times are cached.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> lst_summary = new List<KeyValuePair<string, summary_value>>();
                var k = kdj_dic[date_time].di1_value;
                var k_before = kdj_dic[before_time].di1_value;
                SeriesMark mark1 = SeriesMark.NoChange;
                if (k > k_before)
                {
                    mark1 = SeriesMark.Rise;
                }
                else if (k < k_before)
                {
                    mark1 = SeriesMark.Fall;
                }

                var j = kdj_dic[date_time].di2_value;
                var j_before = kdj_dic[before_time].di2_value;
                SeriesMark mark2 = SeriesMark.NoChange;
                if (j > j_before)
                {
                    mark2 = SeriesMark.Rise;
                }
                else if (j < j_before)
                {
                    mark2 = SeriesMark.Fall;
                }



                var d = kdj_dic[date_time].adx_value;
                var d_before = kdj_dic[before_time].adx_value;
                SeriesMark mark3 = SeriesMark.NoChange;
                if (d > d_before)
                {
                    mark3 = SeriesMark.Rise;
                }
                else if (d < d_before)
                {
                    mark3 = SeriesMark.Fall;
                }


                var adxr = kdj_dic[date_time].adxr_value;
                var adxr_before = kdj_dic[before_time].adxr_value;
                SeriesMark mark4 = SeriesMark.NoChange;
                if (adxr > adxr_before)
                {
                    mark4 = SeriesMark.Rise;
                }
                else if (adxr < adxr_before)
                {
                    mark4 = SeriesMark.Fall;
                }

                // The header key carries the parameters, and its value text is empty.
                lst_summary.Add(new KeyValuePair<string, summary_value>("DMI(" + list_param[0].ToString() + "," + list_param[1].ToString() + ")", new summary_value("", "Brush.SecurityName", SeriesMark.NoChange, "", "", true)));
                if (list_series[0].is_show == true)
                {
                    lst_summary.Add(new KeyValuePair<string, summary_value>("DI1:", new summary_value(double.IsNaN(kdj_dic[date_time].di1_value) ? "0.00" : kdj_dic[date_time].di1_value.ToString("F2"), "boll.mid", mark1, di1_series.series_pen.Brush.ToString(), "", true)));
                }
                if (list_series[1].is_show == true)
                {
                    lst_summary.Add(new KeyValuePair<string, summary_value>("DI2:", new summary_value(double.IsNaN(kdj_dic[date_time].di2_value) ? "0.00" : kdj_dic[date_time].di2_value.ToString("F2"), "Brush.Rise", mark2, di2_series.series_pen.Brush.ToString(), "", true)));
                }
                if (list_series[2].is_show == true)
                {
                    lst_summary.Add(new KeyValuePair<string, summary_value>("ADX:", new summary_value(double.IsNaN(kdj_dic[date_time].adx_value) ? "0.00" : kdj_dic[date_time].adx_value.ToString("F2"), "Brush.Fall", mark3, adx_series.series_pen.Brush.ToString(), "", true)));
                }

                if (list_series[3].is_show == true)
                {
                    lst_summary.Add(new KeyValuePair<string, summary_value>("ADXR:", new summary_value(double.IsNaN(kdj_dic[date_time].adxr_value) ? "0.00" : kdj_dic[date_time].adxr_value.ToString("F2"), "Brush.Fall", mark4, adxr_series.series_pen.Brush.ToString(), "", true)));
                }

                return lst_summary;

            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// N is 14 and M is 6, in the order ReCalculateDicData reads list_param.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int> { 14, 6 };
        }
        public override List<int> get_default_show()
        {
            return new List<int> { 1, 1, 1, 1 };
        }
        public override List<string> get_default_color()
        {
            // One color entry per series, in the order DI1, DI2, ADX, ADXR.
            return new List<string> { "7", "10", "5", "9" };
        }
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return this.list_min_max;
        }
        public override List<string> get_left_param_name()
        {
            // One label per parameter; both use the same text.
            return new List<string> { "计算周期", "计算周期" };
        }

        /// <summary>
        /// Accepts exactly two parameters, each within its list_min_max range inclusive: {14, 6}
        /// passes, while {0, 6} and {14, 6, 1} fail.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            // 计算参数长度是否正确
            if (load_list_param.Count == 2)
            {
                // 参数大小范围判断
                if (load_list_param[0] >= this.list_min_max[0].Key && load_list_param[0] <= this.list_min_max[0].Value
                    && load_list_param[1] >= this.list_min_max[1].Key && load_list_param[1] <= this.list_min_max[1].Value)
                {
                    return true;
                }
            }
            return false;
        }


    }
}
