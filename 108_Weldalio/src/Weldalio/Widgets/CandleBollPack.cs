/*
 * Computes Bollinger-style bands plus two moving averages over candle closes and draws them,
 * together with the candles, as polylines on a chart pane. ReCalculateDicData fills the time-keyed
 * cache kdj_dic from raw quote fields. GetSeriesData then slices that cache to the visible window,
 * building per-line point data and the vertical min/max. plot_series_data hands the built data to
 * the five series. UpdateTitleData and summary_from_position read the same cache to label values
 * at a selected time with an up/down mark against the previous time. The cache must be
 * recalculated before the other readers see anything, because each returns nothing when its key
 * times are missing.
 */
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Pack that plots a middle, upper and lower band and two optional moving averages over
    /// candles. It relies on list_param holding four integers: band period, band width, MA1 period
    /// and MA2 period.
    /// </summary>
    public class CandleBollPack : CandleBasePack
    {
        /// <summary>
        /// Tells the data layer which quote fields to fetch. ReCalculateDicData reads each of these
        /// four fields for every time it processes.
        /// </summary>
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get { return "BOLL"; }
            set { }
        }

        public override string display_name
        {
            get { return "BOLL"; }
            set { }
        }

        /// <summary>
        /// Every entry here is indexed in ReCalculateDicData for each present time, so removing one
        /// would make that lookup fail.
        /// </summary>
        private readonly List<QuoteField> request_fields = new List<QuoteField>
        {
            QuoteFields.close,  QuoteFields.high, QuoteFields.low,  QuoteFields.open
        };


        /// <summary>
        /// The five series below are added to list_series in this declaration order. Code elsewhere
        /// addresses them by index 0–4 in that order: mid, upper, lower, MA1, MA2.
        /// </summary>
        private polyline_series mid_series = new polyline_series();
        private polyline_series upper_series = new polyline_series();
        private polyline_series lower_series = new polyline_series();
        private polyline_series ma1_series = new polyline_series();
        private polyline_series ma2_series = new polyline_series();


        /// <summary>
        /// Only chart_navi, is_main_series_in_group and main_chart_group_manager are used. The
        /// group id selects which shared candle layout GetSeriesData reads.
        /// </summary>
        public CandleBollPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int main_chart_group_manager = -1) : base(chart_navi, 0)
        {
            parent_chart_navi = chart_navi;

            mid_series.name = "MID";
            upper_series.name = "UPPER";
            lower_series.name = "LOWER";
            ma1_series.name = "MA1";
            ma2_series.name = "MA2";
            // The two moving averages start hidden. This matches the last two zeros in list_check.
            ma1_series.is_show = false;
            ma2_series.is_show = false;

            // This order fixes the list_series indices used by plot_series_data, UpdateTitleData
            // and summary_from_position.
            list_series.Add(mid_series);
            list_series.Add(upper_series);
            list_series.Add(lower_series);
            list_series.Add(ma1_series);
            list_series.Add(ma2_series);

            // The axis, the grid and all five lines share the hline family so they render
            // consistently.
            parent_canvas.axis_x.family = chart_family.hline;
            parent_canvas.grid_lines.family = chart_family.hline;
            mid_series.family = chart_family.hline;
            upper_series.family = chart_family.hline;
            lower_series.family = chart_family.hline;
            ma1_series.family = chart_family.hline;
            ma2_series.family = chart_family.hline;
            m_group_manager_id = main_chart_group_manager;
            _is_main_serise_in_group = is_main_series_in_group;
            // One visibility flag per series in list_series order: the three bands on, the two
            // averages off.
            list_check = new List<int>() { 1, 1, 1, 0, 0 };
        }

        /// <summary>
        /// Detaches the built data from every series before the base redraw, so stale lines are not
        /// drawn again.
        /// </summary>
        public override void ClearReDraw()
        {
            mid_series.series_data = upper_series.series_data = lower_series.series_data = ma1_series.series_data = ma2_series.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// Empties only the computed cache. The series keep whatever data they were last given
        /// until the next GetSeriesData and plot_series_data.
        /// </summary>
        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }

        /// <summary>
        /// Rebuilds kdj_dic from the quote dictionary. Times in sorted_time that are absent from
        /// dic are skipped when collecting closes and candles. After the band and MA calculations,
        /// the results are keyed back by position in sorted_time.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> close_list = new List<double>();
            List<candle_point> temp_point_list = new List<candle_point>();
            for (int i = 0; i < sorted_time.Count; i++)
            {
                var temp_time = sorted_time[i];
                if (dic.ContainsKey(temp_time))
                {
                    var temp_high = dic[temp_time][QuoteFields.high].ValueAsDouble();
                    var temp_low = dic[temp_time][QuoteFields.low].ValueAsDouble();
                    var temp_open = dic[temp_time][QuoteFields.open].ValueAsDouble();
                    var temp_close = dic[temp_time][QuoteFields.close].ValueAsDouble();

                    // A missing high, low or open falls back to the close. For example, close 10.2
                    // with a NaN high gives a candle high of 10.2, so the candle still draws and
                    // min/max stay finite.
                    temp_high = double.IsNaN(temp_high) ? temp_close : temp_high;
                    temp_low = double.IsNaN(temp_low) ? temp_close : temp_low;
                    temp_open = double.IsNaN(temp_open) ? temp_close : temp_open;

                    var temp_p = new candle_point(temp_time, temp_high, temp_low, temp_open, temp_close);
                    // close_list and temp_point_list grow in step, so index i in both refers to
                    // the same bar.
                    close_list.Add(temp_close);
                    temp_point_list.Add(temp_p);

                }
            }

            // The three output arrays are sized to the number of collected closes, and
            // get_boll_data fills them in place.
            var temp_close_list = close_list.ToArray();
            var out_mid = new double[close_list.Count];
            var out_upper = new double[close_list.Count];
            var out_lower = new double[close_list.Count];
            // list_param[0] and list_param[1] feed the band calculation. They default to 20 and 2
            // from get_default_param.
            formulas.get_boll_data(temp_close_list, out_mid, out_upper, out_lower, list_param[0], list_param[1]);


            // Two empty lists are added first so that the indices 0 and 1 exist. They are then
            // replaced by the moving-average results.
            var temp_ma_list = new List<List<double>>();
            temp_ma_list.Add(new List<double>());
            temp_ma_list.Add(new List<double>());

            // moving_average may return fewer values than close_list. The fill loop below pads any
            // missing tail with NaN.
            temp_ma_list[0] = formulas.moving_average(close_list, list_param[2]);
            temp_ma_list[1] = formulas.moving_average(close_list, list_param[3]);

            // The cache is cleared right before refilling, so times no longer present do not
            // survive from an earlier calculation.
            kdj_dic.Clear();
            for (int i = 0; i < close_list.Count; i++)
            {
                // The key is taken from sorted_time at the same index i used for the computed
                // arrays.
                var temp_time = sorted_time[i];
                // Field mapping for the cache: k_value holds the middle band, d_value the upper
                // band, j_value the lower band. The readers below rely on this mapping.
                var temp_series_item = new boll_item_data
                {
                    k_value = out_mid[i],
                    d_value = out_upper[i],
                    j_value = out_lower[i],
                    ma1_value = i < temp_ma_list[0].Count ? temp_ma_list[0][i] : double.NaN,
                    ma2_value = i < temp_ma_list[1].Count ? temp_ma_list[1][i] : double.NaN,
                    point = temp_point_list[i],
                };

                kdj_dic[temp_time] = temp_series_item;
            }
        }

        /// <summary>
        /// Returns the cached times in ascending order, because kdj_dic is a SortedDictionary.
        /// </summary>
        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        /// <summary>
        /// Builds the visible slice of all five lines plus candle points, and recomputes max and
        /// min for vertical scaling. It returns the last visible time found in the cache, or
        /// 0001-01-01 if none is found. It sets last_time_before to the time just before that bar.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            // Both bounds start as NaN. They stay NaN if no visible bar has both a band value and
            // a candle value.
            max = double.NaN;
            min = double.NaN;
            // Bar spacing, bar width and the first plotted index come from the shared candle
            // layout for this pack's group. This keeps the bands aligned with the main candles.
            var temp_candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            mid_series_data = new polyline_series_data();
            upper_series_data = new polyline_series_data();
            lower_series_data = new polyline_series_data();
            ma1_series_data = new polyline_series_data();
            ma2_series_data = new polyline_series_data();
            candle_series_data temp_candle_data = new candle_series_data();
            // Every line and the candle data share one interval and one width, so points land on
            // the same x positions.
            mid_series_data.stick_interval = upper_series_data.stick_interval = lower_series_data.stick_interval = temp_candle_data.stick_interval = ma1_series_data.stick_interval = ma2_series_data.stick_interval = temp_candle_info.interval_width;
            mid_series_data.stick_width = upper_series_data.stick_width = lower_series_data.stick_width = temp_candle_data.stick_width = ma1_series_data.stick_width = ma2_series_data.stick_width = temp_candle_info.point_width;

            var temp_dt_time = new DateTime(1, 1, 1);
            var temp_flag = true;
            // The loop covers count bars starting at m_plot_start_index. For example, a start of
            // -2 and a count of 5 skips i = -2 and -1 and processes 0 to 2, stopping early if
            // sorted_time is shorter.
            var count = visible_count(true);
            for (int i = temp_candle_info.m_plot_start_index; i < temp_candle_info.m_plot_start_index + count; i++)
            {
                // Stops at the end of the data rather than reading past sorted_time.
                if (i > sorted_time.Count - 1)
                {
                    break;
                }
                // Negative indices occur when the plot start lies before the first bar. They are
                // skipped without ending the loop.
                if (i >= 0)
                {
                    var item_time = sorted_time[i];
                    if (kdj_dic.ContainsKey(item_time))
                    {
                        temp_dt_time = item_time;
                        // For the first bar (i = 0), there is no earlier time, so the previous
                        // time is clamped to sorted_time[0].
                        last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                        var temp_box_item = kdj_dic[item_time];
                        mid_series_data.points.Add(new polyline_point(temp_box_item.k_value, item_time));
                        upper_series_data.points.Add(new polyline_point(temp_box_item.d_value, item_time));
                        lower_series_data.points.Add(new polyline_point(temp_box_item.j_value, item_time));
                        ma1_series_data.points.Add(new polyline_point(temp_box_item.ma1_value, item_time));
                        ma2_series_data.points.Add(new polyline_point(temp_box_item.ma2_value, item_time));
                        temp_candle_data.points.Add(temp_box_item.point);

                        // The top of the view is the larger of the upper band and the candle high.
                        // For example, upper 12.5 and high 12.1 give 12.5. NaN warm-up bars are
                        // ignored.
                        if (!double.IsNaN(temp_box_item.d_value) && !double.IsNaN(temp_box_item.point.high))
                        {
                            var temp_max_view = Math.Max(temp_box_item.d_value, temp_box_item.point.high);

                            if (!double.IsNaN(max))
                            {
                                max = Math.Max(max, temp_max_view);
                            }
                            else
                            {
                                max = temp_max_view;
                            }
                        }
                        // The bottom is the smaller of the lower band and the candle low.
                        // temp_flag marks the first valid bar, which seeds min instead of
                        // comparing against NaN.
                        if (!double.IsNaN(temp_box_item.j_value) && !double.IsNaN(temp_box_item.point.low))
                        {
                            if (temp_flag)
                            {
                                min = Math.Min(temp_box_item.j_value, temp_box_item.point.low);
                                temp_flag = false;
                            }
                            else
                            {
                                var temp_min_view = Math.Min(temp_box_item.j_value, temp_box_item.point.low);
                                min = Math.Min(min, temp_min_view);
                            }
                        }
                    }
                }
            }
            // Callers get the last bar that actually had cached data, not simply the last index
            // scanned.
            return temp_dt_time;
        }

        /// <summary>
        /// Copies each series' pen from its list_series slot and attaches the data built by
        /// GetSeriesData. It must follow GetSeriesData or it plots the previous data.
        /// </summary>
        public override void plot_series_data(Security CurPacksSecurity)
        {
            mid_series.series_pen = list_series[0].series_pen;
            mid_series.series_data = mid_series_data;
            upper_series.series_pen = list_series[1].series_pen;
            upper_series.series_data = upper_series_data;
            lower_series.series_pen = list_series[2].series_pen;
            lower_series.series_data = lower_series_data;
            ma1_series.series_pen = list_series[3].series_pen;
            ma1_series.series_data = ma1_series_data;
            ma2_series.series_pen = list_series[4].series_pen;
            ma2_series.series_data = ma2_series_data;

        }

        /// <summary>
        /// Scrolling to the first point is keyed on the middle band series.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, mid_series);
        }

        /// <summary>
        /// Fills the chart title bar with the values at select_time. Each value gets a mark
        /// comparing it with select_before_date. Nothing is written unless both times are in the
        /// cache.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (kdj_dic.Any())
            {
                var temp_select_time = select_time;
                boll_item_data temp_KDJ_item = null;
                double k_value = 0;
                double d_value = 0;
                double j_value = 0;
                double ma1_value = 0;
                double ma2_value = 0;

                // Both lookups must succeed. The values themselves are then read again by indexer
                // from kdj_dic.
                if (kdj_dic.TryGetValue(temp_select_time, out temp_KDJ_item) && kdj_dic.TryGetValue(select_before_date, out temp_KDJ_item))
                {
                    k_value = kdj_dic[temp_select_time].k_value;
                    d_value = kdj_dic[temp_select_time].d_value;
                    j_value = kdj_dic[temp_select_time].j_value;
                    ma1_value = kdj_dic[temp_select_time].ma1_value;
                    ma2_value = kdj_dic[temp_select_time].ma2_value;

                    var temp_k_before_value = kdj_dic[select_before_date].k_value;
                    var temp_d_before_value = kdj_dic[select_before_date].d_value;
                    var temp_j_before_value = kdj_dic[select_before_date].j_value;
                    var temp_ma1_before_value = kdj_dic[select_before_date].ma1_value;
                    var temp_ma2_before_value = kdj_dic[select_before_date].ma2_value;


                    // Up when the value rose since the previous time, Down when it fell, None when
                    // it is equal or when either side is NaN, since every NaN comparison is false.
                    var temp_k_mark = SeriesMark.None;
                    if (k_value > temp_k_before_value)
                    {
                        temp_k_mark = SeriesMark.Up;
                    }
                    else if (k_value < temp_k_before_value)
                    {
                        temp_k_mark = SeriesMark.Down;
                    }


                    var temp_d_mark = SeriesMark.None;
                    if (d_value > temp_d_before_value)
                    {
                        temp_d_mark = SeriesMark.Up;
                    }
                    else if (d_value < temp_d_before_value)
                    {
                        temp_d_mark = SeriesMark.Down;
                    }

                    var temp_j_mark = SeriesMark.None;
                    if (j_value > temp_j_before_value)
                    {
                        temp_j_mark = SeriesMark.Up;
                    }
                    else if (j_value < temp_j_before_value)
                    {
                        temp_j_mark = SeriesMark.Down;
                    }


                    var temp_ma1_mark = SeriesMark.None;
                    if (ma1_value > temp_ma1_before_value)
                    {
                        temp_ma1_mark = SeriesMark.Up;
                    }
                    else if (ma1_value < temp_ma1_before_value)
                    {
                        temp_ma1_mark = SeriesMark.Down;
                    }

                    var temp_ma2_mark = SeriesMark.None;
                    if (ma2_value > temp_ma2_before_value)
                    {
                        temp_ma2_mark = SeriesMark.Up;
                    }
                    else if (ma2_value < temp_ma2_before_value)
                    {
                        temp_ma2_mark = SeriesMark.Down;
                    }

                    // The first entry is the fixed indicator heading. Value entries follow only
                    // for series whose is_show flag is set.
                    var temp_items_list = new List<summary_value>
                    {
                        new summary_value("BOLL", BrushKeys.Gray8, SeriesMark.None,"","",true),
                    };
                    // NaN values, such as bars before the period is filled, are shown as 0.00.
                    // Others use two decimals, so 12.345 is shown as 12.35 under the default
                    // numeric rounding.
                    if (list_series[0].is_show)
                    {
                        temp_items_list.Add(new summary_value("MID:" + (double.IsNaN(k_value) ? "0.00" : k_value.ToString("F2")), "boll.mid", temp_k_mark, mid_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[1].is_show)
                    {
                        temp_items_list.Add(new summary_value("UPPER:" + (double.IsNaN(d_value) ? "0.00" : d_value.ToString("F2")), BrushKeys.DataRise, temp_d_mark, upper_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[2].is_show)
                    {
                        temp_items_list.Add(new summary_value("LOWER:" + (double.IsNaN(j_value) ? "0.00" : j_value.ToString("F2")), BrushKeys.DataFall, temp_j_mark, lower_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[3].is_show)
                    {
                        temp_items_list.Add(new summary_value("MA" + list_param[2].ToString() + ":" + (double.IsNaN(ma1_value) ? "0.00" : ma1_value.ToString("F2")), BrushKeys.DataFall, temp_ma1_mark, ma1_series.series_pen.Brush.ToString(), "", false));
                    }
                    if (list_series[4].is_show)
                    {
                        temp_items_list.Add(new summary_value("MA" + list_param[3].ToString() + ":" + (double.IsNaN(ma2_value) ? "0.00" : ma2_value.ToString("F2")), BrushKeys.DataFall, temp_ma2_mark, ma2_series.series_pen.Brush.ToString(), "", false));
                    }
                    // GetType() identifies this pack to the title bar, so its entries are kept
                    // apart from other packs.
                    parent_chart_Widget.FillTitleBarContent(temp_items_list, GetType(), null);
                }
            }
        }

        /// <summary>
        /// Gives the same values and marks as UpdateTitleData, but as label/value pairs for a
        /// position readout. The value strings are kept separate from their labels. It returns an
        /// empty list if either time is not cached.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                var k_value = kdj_dic[date_time].k_value;
                var k_before_value = kdj_dic[before_time].k_value;
                var temp_k_mark = SeriesMark.None;
                if (k_value > k_before_value)
                {
                    temp_k_mark = SeriesMark.Up;
                }
                else if (k_value < k_before_value)
                {
                    temp_k_mark = SeriesMark.Down;
                }

                var d_value = kdj_dic[date_time].d_value;
                var d_before_value = kdj_dic[before_time].d_value;
                var temp_d_mark = SeriesMark.None;
                if (d_value > d_before_value)
                {
                    temp_d_mark = SeriesMark.Up;
                }
                else if (d_value < d_before_value)
                {
                    temp_d_mark = SeriesMark.Down;
                }

                var j_value = kdj_dic[date_time].j_value;
                var j_before_value = kdj_dic[before_time].j_value;
                var temp_j_mark = SeriesMark.None;
                if (j_value > j_before_value)
                {
                    temp_j_mark = SeriesMark.Up;
                }
                else if (j_value < j_before_value)
                {
                    temp_j_mark = SeriesMark.Down;
                }
                var ma1_value = kdj_dic[date_time].ma1_value;
                var ma1_before_value = kdj_dic[before_time].ma1_value;
                var temp_ma1_mark = SeriesMark.None;
                if (ma1_value > ma1_before_value)
                {
                    temp_ma1_mark = SeriesMark.Up;
                }
                else if (ma1_value < ma1_before_value)
                {
                    temp_ma1_mark = SeriesMark.Down;
                }

                var ma2_value = kdj_dic[date_time].ma2_value;
                var ma2_before_value = kdj_dic[before_time].ma2_value;
                var temp_ma2_mark = SeriesMark.None;
                if (ma2_value > ma2_before_value)
                {
                    temp_ma2_mark = SeriesMark.Up;
                }
                else if (ma2_value < ma2_before_value)
                {
                    temp_ma2_mark = SeriesMark.Down;
                }

                // The heading pair comes first, and visible series follow in list_series order.
                // The MA labels include their periods, for example "MA5:" and "MA10:" with the
                // defaults.
                List<KeyValuePair<string, summary_value>> return_items = new List<KeyValuePair<string, summary_value>>
                {
                    new KeyValuePair<string, summary_value>("BOLL", new summary_value("", BrushKeys.Gray8, SeriesMark.None,"","",true)),
                };

                if (list_series[0].is_show)
                {
                    return_items.Add(new KeyValuePair<string, summary_value>("MID:", new summary_value(double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2"), "boll.mid", temp_k_mark,
                        mid_series.series_pen.Brush.ToString(), "", true)));
                }
                if (list_series[1].is_show)
                {
                    return_items.Add(new KeyValuePair<string, summary_value>("UPPER:", new summary_value(double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2"), BrushKeys.DataRise, temp_d_mark,
                        upper_series.series_pen.Brush.ToString(), "", true)));
                }
                if (list_series[2].is_show)
                {
                    return_items.Add(new KeyValuePair<string, summary_value>("LOWER:", new summary_value(double.IsNaN(kdj_dic[date_time].j_value) ? "0.00" : kdj_dic[date_time].j_value.ToString("F2"), BrushKeys.DataFall, temp_j_mark,
                        lower_series.series_pen.Brush.ToString(), "", true)));
                }
                if (list_series[3].is_show)
                {
                    return_items.Add(new KeyValuePair<string, summary_value>("MA" + list_param[2].ToString() + ":", new summary_value(double.IsNaN(kdj_dic[date_time].ma1_value) ? "0.00" : kdj_dic[date_time].ma1_value.ToString("F2"), BrushKeys.DataFall, temp_ma1_mark,
                        ma1_series.series_pen.Brush.ToString(), "", true)));
                }
                if (list_series[4].is_show)
                {
                    return_items.Add(new KeyValuePair<string, summary_value>("MA" + list_param[3].ToString() + ":", new summary_value(double.IsNaN(kdj_dic[date_time].ma2_value) ? "0.00" : kdj_dic[date_time].ma2_value.ToString("F2"), BrushKeys.DataFall, temp_ma2_mark,
                        ma2_series.series_pen.Brush.ToString(), "", true)));
                }
                return return_items;
            }
            // An empty list means there is nothing to show for this position.
            return new List<KeyValuePair<string, summary_value>>();
        }

        /// <summary>
        /// The defaults are the band period 20, band width 2, and MA periods 5 and 10. Each falls
        /// within its range in list_min_max.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int> { 20, 2, 5, 10 };
        }

        public override List<int> get_default_show()
        {
            return new List<int> { 1, 1, 1, 0 };
        }

        /// <summary>
        /// One colour key per series, in list_series order.
        /// </summary>
        public override List<string> get_default_color()
        {
            return new List<string> { "10", "0", "6", "15", "4" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>
        /// Labels for the four parameters, in list_param order. The two moving-average periods
        /// share the same label.
        /// </summary>
        public override List<string> get_left_param_name()
        {
            return new List<string> { "计算周期", "股票参数特性", "移动平均周期", "移动平均周期" };
        }

        /// <summary>
        /// Accepts only exactly four parameters, each inclusive within its list_min_max range. For
        /// example, {20,2,5,10} passes, while {1,2,5,10} fails because the period minimum is 2.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 4)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                    {
                        if (load_list_param[2] >= list_min_max[2].Key && load_list_param[2] <= list_min_max[2].Value)
                        {
                            if (load_list_param[3] >= list_min_max[3].Key && load_list_param[3] <= list_min_max[3].Value)
                            {
                                return true;
                            }
                        }
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Cache of computed values per bar time. It is written only by ReCalculateDicData and
        /// cleared by ClearDataCache, and every reader in this class reads it.
        /// </summary>
        private SortedDictionary<DateTime, boll_item_data> kdj_dic = new SortedDictionary<DateTime, boll_item_data>();

        /// <summary>
        /// Per-line point buffers. GetSeriesData replaces them on each call, and plot_series_data
        /// assigns them to the series.
        /// </summary>
        private polyline_series_data mid_series_data = new polyline_series_data();
        private polyline_series_data upper_series_data = new polyline_series_data();
        private polyline_series_data lower_series_data = new polyline_series_data();
        private polyline_series_data ma1_series_data = new polyline_series_data();
        private polyline_series_data ma2_series_data = new polyline_series_data();
        /// <summary>
        /// Inclusive bounds per parameter, as (min, max): band period 2–120, band width 1–100, and
        /// each MA period 1–999.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(2, 120), new KeyValuePair<int, int>(1, 100), new KeyValuePair<int, int>(1, 999), new KeyValuePair<int, int>(1, 999) };
        /// <summary>
        /// One cached bar: the three band values in k/d/j, the two moving averages (NaN where none
        /// was computed), and the candle used for drawing and for min/max.
        /// </summary>
        public class boll_item_data
        {
            public double k_value;
            public double d_value;
            public double j_value;
            public double ma1_value;
            public double ma2_value;
            public candle_point point;
        }
    }
}
