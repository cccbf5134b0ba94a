/*
 * Computes and draws the BIAS indicator as three line series on the candle chart's time axis.
 * ReCalculateDicData reads the close of each bar and passes the closes and the three periods in
 * list_param to formulas.get_bias_data. It caches the three results per bar time in kdj_dic.
 * GetSeriesData copies the visible window of that cache into the three series and fits the y axis,
 * and UpdateTitleData and summary_from_position read the same cache to build value labels with up
 * or down marks. The cache has to be filled before drawing or labelling; ClearDataCache empties it
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Weldalio.Sdk;
using Weldalio;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Api.Quotes;
using Weldalio.Core.DataModel;
using Weldalio.Core.Common;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// Reuses kdj_item_data to hold the three BIAS lines: k_value holds the first period's line,
    /// d_value the second and j_value the third.
    /// </summary>
    public class CandleBiasPack : CandleBasePack
    {

        /// <summary>
        /// Only the close is requested, since ReCalculateDicData reads no other field from each
        /// bar's dictionary; the same list instance is returned on every call.
        /// </summary>
        private readonly List<QuoteField> request_fields = new List<QuoteField>() {
            QuoteFields.close

        };

        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        /// <summary>
        /// Both names are fixed; the empty setters discard any assigned value.
        /// </summary>
        public override string pack_name { get { return "BIAS"; } set { } }
        public override string display_name { get { return "BIAS"; } set { } }

        /// <summary>
        /// One series per period, in list_param order; the constructor registers each on
        /// parent_canvas and adds it to list_series, whose indexes 0 to 2 are later read for
        /// visibility and pens.
        /// </summary>
        polyline_series BIAS1_series = new polyline_series();
        polyline_series BIAS2_series = new polyline_series();
        polyline_series BIAS3_series = new polyline_series();
        /// <summary>
        /// Keyed by bar time and kept sorted. Recalculation overwrites entries time by time, and
        /// only ClearDataCache removes them.
        /// </summary>
        private SortedDictionary<DateTime, kdj_item_data> kdj_dic = new SortedDictionary<DateTime, kdj_item_data>();
        /// <summary>
        /// Inclusive lower and upper bounds for each of the three periods, checked by
        /// is_param_correct; every period may range from 1 to 300.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>> {
            new KeyValuePair<int, int>(1, 300),
            new KeyValuePair<int, int>(1, 300),
            new KeyValuePair<int, int>(1, 300),
        };
        /// <summary>
        /// group_manager_id selects the shared candle_info that GetSeriesData uses for bar spacing,
        /// and is_main_series_in_group is stored alongside it.
        /// </summary>
        public CandleBiasPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi, 0)
        {
            this.parent_chart_navi = chart_navi;
            parent_canvas.add_series(BIAS1_series, true);
            parent_canvas.add_series(BIAS2_series, false);
            parent_canvas.add_series(BIAS3_series, false);

            BIAS1_series.name = "BIAS1";
            BIAS2_series.name = "BIAS2";
            BIAS3_series.name = "BIAS3";
            this.list_series.Add(BIAS1_series);
            this.list_series.Add(BIAS2_series);
            this.list_series.Add(BIAS3_series);

            parent_canvas.axis_x.family = chart_family.stock;
            parent_canvas.grid_lines.family = chart_family.stock;
            BIAS1_series.family = chart_family.stock;
            BIAS2_series.family = chart_family.stock;
            BIAS3_series.family = chart_family.stock;

            this.m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            // Redraws from the main series on each resize, but only while IsNeedReSize is set and
            // the canvas is visible, so a hidden panel skips the work.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (IsNeedReSize && parent_canvas.IsVisible)
                    UpdateSeriseFromMainSeries(Security);
            };
        }
        /// <summary>
        /// Drops the drawn points of all three series before the base class clears its own state;
        /// the cached values in kdj_dic are not touched here.
        /// </summary>
        public override void ClearReDraw()
        {
            BIAS1_series.series_data = BIAS3_series.series_data = BIAS2_series.series_data = null;
            base.ClearReDraw();
        }
        /// <summary>
        /// Empties the per-time cache. Until ReCalculateDicData runs again, GetSeriesData adds no
        /// points, UpdateTitleData leaves the title bar alone and summary_from_position returns an
        /// empty list.
        /// </summary>
        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }

        /// <summary>
        /// Rebuilds the cache entries for the given times from the closes in dic. A time missing
        /// from dic contributes no close, and a cached time not in sorted_time keeps its old entry.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> closes = new List<double>();
            // Walking sorted_time in order keeps the closes in time order for the formula.
            for (int i = 0; i < sorted_time.Count; i++)
            {
                var time = sorted_time[i];
                if (dic.ContainsKey(time))
                {
                    var close = dic[time][QuoteFields.close].ValueAsDouble();
                    closes.Add(close);
                }
            }
            var c = closes.ToArray();
            double[] BIASs_data = new double[closes.Count];
            double[] BIASm_data = new double[closes.Count];
            double[] BIASl_data = new double[closes.Count];
            // Fills the three output arrays, each as long as closes, with list_param[0], [1] and
            // [2] as the periods, so list_param must hold at least three entries here.
            formulas.get_bias_data(closes.ToArray(), BIASs_data, BIASm_data, BIASl_data, list_param[0], list_param[1], list_param[2]);
            {
                // Bounds the loop by the shorter list, so neither sorted_time nor the result
                // arrays is read past its end.
                int min_count = Math.Min(sorted_time.Count, closes.Count);
                kdj_item_data data;
                for (int i = 0; i < min_count; i++)
                {

                    var time = sorted_time[i];
                    data = new kdj_item_data
                    {
                        k_value = BIASs_data[i],
                        d_value = BIASm_data[i],
                        j_value = BIASl_data[i],
                    };
                    // The indexer replaces an existing entry for the same time instead of throwing
                    // on a duplicate key as Add would.
                    kdj_dic[time] = data;
                }

            }
        }
        /// <summary>
        /// Keys come back in ascending time order because kdj_dic is a SortedDictionary.
        /// </summary>
        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }
        /// <summary>
        /// Fills the three series with visible_count() bars starting at info.m_plot_start_index,
        /// fits the y axis to them and returns the time of the last bar drawn; last_time_before
        /// receives the time of the bar before it.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            // Year-1 sentinel, returned when no index of the window falls inside sorted_time, for
            // example an empty list or a start index past its end.
            var last_time = new DateTime(1, 1, 1);
            // Layout comes from the candle_info of this pack's group, and the same interval and
            // width are copied to the series data, x axis and grid lines so the lines stay aligned
            // with the candles.
            candle_info info = candle_instance.get_instance().get_candle_info(m_group_manager_id);

            polyline_series_data BIAS1_data = new polyline_series_data();
            polyline_series_data BIAS2_data = new polyline_series_data();
            polyline_series_data BIAS3_data = new polyline_series_data();

            BIAS2_data.stick_interval = BIAS1_data.stick_interval = BIAS3_data.stick_interval = BIAS1_data.stick_interval = info.interval_width;
            BIAS2_data.stick_width = BIAS1_data.stick_width = BIAS3_data.stick_width = BIAS1_data.stick_width = info.point_width;

            parent_canvas.axis_x.stick_interval = info.interval_width;
            parent_canvas.axis_x.stick_width = info.point_width;
            parent_canvas.grid_lines.stick_interval = info.interval_width;
            parent_canvas.grid_lines.stick_width = info.point_width;

            // Both bounds start at 0, so the fitted range always includes 0: values 1.5 to 4.0
            // give a range of 0 to 4.0, while values -2.0 to 3.0 give -2.0 to 3.0.
            double minorvalue = 0.0;
            double maxvalue = 0.0;
            bool havaData = false;
            int pushcount = visible_count();
            // The window may start at a negative index or run past the end of sorted_time;
            // negative indexes are skipped and the loop stops at the first index past the end.
            for (int i = info.m_plot_start_index; i < info.m_plot_start_index + pushcount; i++)
            {
                if (i > sorted_time.Count - 1)
                {
                    break;
                }
                if (i >= 0)
                {
                    var time = sorted_time[i];
                    last_time = time;
                    // The previous bar's time, clamped to the first bar when i is 0; it is
                    // overwritten on each pass, so it ends as the bar before last_time.
                    last_time_before = sorted_time[(i - 1) >= 0 ? i - 1 : 0];

                    // A time with no cache entry adds no point to any series, so the three point
                    // lists always stay the same length.
                    if (kdj_dic.ContainsKey(time))
                    {
                        var item = kdj_dic[time];
                        BIAS1_data.points.Add(new polyline_point(item.k_value, time));
                        BIAS2_data.points.Add(new polyline_point(item.d_value, time));
                        BIAS3_data.points.Add(new polyline_point(item.j_value, time));

                        // A NaN value is still added as a point but is left out of the y range.
                        if (!double.IsNaN(item.k_value))
                        {
                            maxvalue = Math.Max(maxvalue, item.k_value);
                            minorvalue = Math.Min(minorvalue, item.k_value);
                            havaData = true;
                        }
                        if (!double.IsNaN(item.d_value))
                        {
                            maxvalue = Math.Max(maxvalue, item.d_value);
                            minorvalue = Math.Min(minorvalue, item.d_value);
                            havaData = true;
                        }
                        if (!double.IsNaN(item.j_value))
                        {
                            maxvalue = Math.Max(maxvalue, item.j_value);
                            minorvalue = Math.Min(minorvalue, item.j_value);
                            havaData = true;
                        }
                        if (!double.IsNaN(item.extra_value))
                        {
                            maxvalue = Math.Max(maxvalue, item.extra_value);
                            minorvalue = Math.Min(minorvalue, item.extra_value);
                            havaData = true;
                        }

                    }

                }

            }
            parent_canvas.axis_y.base_value = 0.0;
            parent_canvas.axis_ya.base_value = 0.0;
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            var y_ratios = get_y_ratios();
            parent_canvas.axes.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(y_ratios);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            // When no cached bar is visible or every visible value is NaN, the y range keeps its
            // earlier setting instead of collapsing to 0 to 0.
            if (havaData)
            {
                parent_canvas.axis_y.set_single_range(minorvalue, maxvalue);
                parent_canvas.axis_ya.set_single_range(minorvalue, maxvalue);

            }

            BIAS1_series.series_pen = list_series[0].series_pen;
            BIAS2_series.series_pen = list_series[1].series_pen;
            BIAS3_series.series_pen = list_series[2].series_pen;

            parent_canvas.axis_x.clear();
            BIAS1_series.series_data = BIAS1_data;
            BIAS2_series.series_data = BIAS2_data;
            BIAS3_series.series_data = BIAS3_data;


            return last_time;

        }
        /// <summary>
        /// Fills the title bar with the values at select_time and their direction against
        /// select_before_date; if either time has no cache entry, the title bar is left as it was.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (kdj_dic.Any())
            {
                var select_date_time = select_time;

                kdj_item_data data = null;
                double k_value = 0, d_value = 0, j_value = 0;
                // Both times must be cached, since each mark compares a value with the one at
                // select_before_date.
                if (kdj_dic.TryGetValue(select_date_time, out data) && kdj_dic.TryGetValue(select_before_date, out data))
                {
                    k_value = kdj_dic[select_date_time].k_value;
                    d_value = kdj_dic[select_date_time].d_value;
                    j_value = kdj_dic[select_date_time].j_value;

                    var k_value_last = kdj_dic[select_before_date].k_value;
                    var d_value_last = kdj_dic[select_before_date].d_value;
                    var j_value_last = kdj_dic[select_before_date].j_value;

                    // A mark is up or down when the value rose or fell. Equal values, or a NaN on
                    // either side, leave it as none, because every ordered comparison with NaN is
                    // false.
                    SeriesMark k_mark = SeriesMark.none;

                    if (k_value > k_value_last)
                    {
                        k_mark = SeriesMark.up;
                    }
                    else if (k_value < k_value_last)
                    {
                        k_mark = SeriesMark.down;
                    }
                    SeriesMark d_mark = SeriesMark.none;

                    if (d_value > d_value_last)
                    {
                        d_mark = SeriesMark.up;
                    }
                    else if (d_value < d_value_last)
                    {
                        d_mark = SeriesMark.down;
                    }
                    SeriesMark j_mark = SeriesMark.none;
                    if (j_value > j_value_last)
                    {
                        j_mark = SeriesMark.up;
                    }
                    else if (j_value < j_value_last)
                    {
                        j_mark = SeriesMark.down;
                    }




                    List<summary_value> items = new List<summary_value>();
                    // The header names the three periods, for example BIAS(6,12,24) with the
                    // defaults, in a fixed gray brush and with no mark.
                    items.Add(new summary_value("BIAS(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")"
                        , BrushKeys.Gray8, SeriesMark.none, "", ""));
                    // Only lines flagged is_show get a label such as BIAS6:1.23; a NaN value is
                    // shown as 0.00, and the line's pen brush, as text, is passed as its colour.
                    if (list_series[0].is_show)
                        items.Add(new summary_value("BIAS" + list_param[0].ToString() + ":" + (double.IsNaN(k_value) ? "0.00" : k_value.ToString("F2"))
                            , "kdj.k", k_mark, BIAS1_series.series_pen.Brush.ToString(), ""));
                    if (list_series[1].is_show)
                        items.Add(new summary_value("BIAS" + list_param[1].ToString() + ":" + (double.IsNaN(d_value) ? "0.00" : d_value.ToString("F2"))
                            , "kdj.d", d_mark, BIAS2_series.series_pen.Brush.ToString(), ""));
                    if (list_series[2].is_show)
                        items.Add(new summary_value("BIAS" + list_param[2].ToString() + ":" + (double.IsNaN(j_value) ? "0.00" : j_value.ToString("F2")), "kdj.j"
                            , j_mark, BIAS3_series.series_pen.Brush.ToString(), ""));

                    parent_chart_Widget.FillTitleBarContent(items, this.GetType());
                }
            }
        }

        /// <summary>
        /// Same values and marks as UpdateTitleData for the given times, but returned as pairs: the
        /// key holds the label up to the colon and the value the two-decimal number.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> items = new List<KeyValuePair<string, summary_value>>();
                var k_value = kdj_dic[date_time].k_value;
                var k_value_last = kdj_dic[before_time].k_value;
                SeriesMark k_mark = SeriesMark.none;

                if (k_value > k_value_last)
                {
                    k_mark = SeriesMark.up;
                }
                else if (k_value < k_value_last)
                {
                    k_mark = SeriesMark.down;
                }
                var d_value = kdj_dic[date_time].d_value;
                var d_value_last = kdj_dic[before_time].d_value;
                SeriesMark d_mark = SeriesMark.none;
                if (d_value > d_value_last)
                {
                    d_mark = SeriesMark.up;
                }
                else if (d_value < d_value_last)
                {
                    d_mark = SeriesMark.down;
                }
                var j_value = kdj_dic[date_time].j_value;
                var j_value_last = kdj_dic[before_time].j_value;
                SeriesMark j_mark = SeriesMark.none;
                if (j_value > j_value_last)
                {
                    j_mark = SeriesMark.up;
                }
                else if (j_value < j_value_last)
                {
                    j_mark = SeriesMark.down;
                }

                // The header pair has the period list as its key and an empty gray value.
                items.Add(new KeyValuePair<string, summary_value>("BIAS(" + list_param[0].ToString() + "," + list_param[1].ToString() + "," + list_param[2].ToString() + ")"
                                             , new summary_value("", BrushKeys.Gray8, SeriesMark.none, "", "")));
                if (list_series[0].is_show)
                    items.Add(new KeyValuePair<string, summary_value>("BIAS" + list_param[0].ToString() + ":"
                                             , new summary_value(double.IsNaN(kdj_dic[date_time].k_value) ? "0.00" : kdj_dic[date_time].k_value.ToString("F2")
                                                                                                                            , "kdj.k", k_mark, BIAS1_series.series_pen.Brush.ToString(), "")));
                if (list_series[1].is_show)
                    items.Add(new KeyValuePair<string, summary_value>("BIAS" + list_param[1].ToString() + ":"
                                             , new summary_value(double.IsNaN(kdj_dic[date_time].d_value) ? "0.00" : kdj_dic[date_time].d_value.ToString("F2")
                                                                                                                            , "kdj.d", d_mark, BIAS2_series.series_pen.Brush.ToString(), "")));
                if (list_series[2].is_show)
                    items.Add(new KeyValuePair<string, summary_value>("BIAS" + list_param[2].ToString() + ":"
                                             , new summary_value(double.IsNaN(kdj_dic[date_time].j_value) ? "0.00" : kdj_dic[date_time].j_value.ToString("F2")
                                                                                                                            , "kdj.j", j_mark, BIAS3_series.series_pen.Brush.ToString(), "")));
                return items;
            }
            // Returns an empty list, never null, when either time is missing from the cache.
            return new List<KeyValuePair<string, summary_value>>();

        }

        /// <summary>
        /// Positioning is driven by the first series only.
        /// </summary>
        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, BIAS1_series);
        }
        /// <summary>
        /// Default periods 6, 12 and 24, used for the three lines in order; each lies within the 1
        /// to 300 bounds of list_min_max.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int>
            {
                6,12,24
            };
        }
        /// <summary>
        /// Colour settings for the three lines, given as strings in line order.
        /// </summary>
        public override List<string> get_default_color()
        {
            return new List<string>()
            {
                "4","6","10"
            };
        }
        /// <summary>
        /// All three lines are shown by default.
        /// </summary>
        public override List<int> get_default_show()
        {
            return new List<int>()
            {
                1,1,1
            };
        }
        /// <summary>
        /// Returns the field itself, so a caller that edits the list also changes the bounds
        /// is_param_correct checks.
        /// </summary>
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }
        /// <summary>
        /// One parameter label per line, with the same text for all three.
        /// </summary>
        public override List<string> get_left_param_name()
        {
            return new List<string>()
            {
                "乖离率","乖离率","乖离率"
            };
        }
        /// <summary>
        /// True only for exactly three periods, each within its inclusive bounds. {6, 12, 24}
        /// passes, {0, 12, 24} fails on the first lower bound, and a list of two or four values
        /// fails on the count.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 3)
            {
                if (load_list_param[0] >= list_min_max[0].Key)
                {
                    if (load_list_param[0] <= list_min_max[0].Value)
                    {

                        if (load_list_param[1] >= list_min_max[1].Key)
                        {
                            if (load_list_param[1] <= list_min_max[1].Value)
                            {

                                if (load_list_param[2] >= list_min_max[2].Key)
                                {
                                    if (load_list_param[2] <= list_min_max[2].Value)
                                    {

                                        return true;
                                    }
                                }
                            }
                        }
                    }

                }
            }
            return false;
        }
    }
}
