/*
 * Builds an EXPMA overlay for a candle chart: from per-time close, high, low and open rows it
 * fills a time-sorted cache (kdj_dic) with one candle point and eight line values per bar, the
 * values coming from formulas.get_expma_data. The calls run in order: ReCalculateDicData rebuilds
 * the cache, GetSeriesData copies the visible window of it into fresh polyline and candle data and
 * derives the price range, and plot_series_data attaches those polylines to the eight series made
 * in the constructor. UpdateTitleData and summary_from_position read the same cache to label a
 * chosen bar and mark each line as up or down against an earlier bar. list_param holds one period
 * per line; a period of zero or less switches that line off in plotting and labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Media;
using Weldalio.Core.DataModel;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.Core;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.Sdk.Controls;

namespace Weldalio.Widgets
{
    public class CandleExpmaPack : CandleBasePack
    {
        /// <summary>
        /// ReCalculateDicData reads all four fields from every row it handles, so each must be
        /// requested.
        /// </summary>
        readonly List<QuoteField> request_fields = new List<QuoteField> { QuoteFields.close, QuoteFields.high, QuoteFields.low, QuoteFields.open };

        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        /// <summary>
        /// The setter ignores any assignment, so the name stays "EXPMA".
        /// </summary>
        public override string pack_name
        {
            get
            {
                return "EXPMA";
            }
            set
            {
            }
        }

        public override string display_name
        {
            get
            {
                return "EXPMA";
            }
            set
            {
            }
        }

        private american_candle_series american_series = new american_candle_series();
        /// <summary>
        /// Cache keyed by bar time and kept in time order; each entry holds the bar's candle point
        /// and its eight computed values.
        /// </summary>
        private SortedDictionary<DateTime, expma_item_data> kdj_dic = new SortedDictionary<DateTime, expma_item_data>();

        /// <summary>
        /// The constructor fills eight slots with 0.0, so the writes at indexes 0 to 7 always fit
        /// and a bar with no computed value reads as zero.
        /// </summary>
        public class expma_item_data
        {
            public candle_point points;
            public List<double> list_expma_item_value = new List<double>();

            public expma_item_data()
            {
                for (int idx = 0; idx < 8; idx++)
                {
                    list_expma_item_value.Add(0.0);
                }
            }
        }

        private List<polyline_series_data> list_series_data = new List<polyline_series_data>();

        /// <summary>
        /// One (0, 999) range per period slot, the same bounds that is_param_correct enforces.
        /// </summary>
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>
        {
            new KeyValuePair<int,int>(0, 999),
            new KeyValuePair<int,int>(0, 999),
            new KeyValuePair<int,int>(0, 999),
            new KeyValuePair<int,int>(0, 999),
            new KeyValuePair<int,int>(0, 999),
            new KeyValuePair<int,int>(0, 999),
            new KeyValuePair<int,int>(0, 999),
            new KeyValuePair<int,int>(0, 999),
        };

        private candle_series_data series_data = new candle_series_data();
        /// <summary>
        /// Base always receives 0 here. Eight polyline series are built in slot order, coloured
        /// from get_default_color; slots 4 to 7 start hidden, so only MA1 to MA4 show by default.
        /// </summary>
        public CandleExpmaPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int main_chart_group_manager = -1)
            : base(chart_navi, 0)
        {
            parent_chart_navi = chart_navi;

            var list_color = get_default_color();
            for (int idx = 0; idx < 8; idx++)
            {
                polyline_series series = new polyline_series();
                var brush_key = IndexedPalette.IndexToBrushKey(list_color[idx]);
                series.series_pen = Pens.MakePen(brush_key);
                series.name = "MA" + (idx + 1).ToString();
                list_series.Add(series);
                series.family = chart_family.price;
                if (idx != 0 && idx >= 4)
                {
                    series.is_show = false;
                }
            }

            // Slots 6 and 7 default to period 0, which keeps those lines out of the plot and the
            // title.
            list_param = new List<int> { 5, 10, 20, 60, 120, 250, 0, 0 };
            list_check = new List<int> { 1, 1, 1, 1, 0, 0, 0, 0 };
            m_group_manager_id = main_chart_group_manager;
            _is_main_serise_in_group = is_main_series_in_group;

        }

        /// <summary> 清空数据缓存字典 </summary>
        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }

        /// <summary>
        /// Detaching the data from every line before the base redraw keeps stale lines from being
        /// drawn.
        /// </summary>
        public override void ClearReDraw()
        {
            foreach (var each in list_series)
            {
                each.series_data = null;
            }
            american_series.series_data = null;
            base.ClearReDraw();
        }

        /// <summary>
        /// Runs in two passes: the first caches a candle per time that has a row and collects
        /// closes in time order; the second writes element i of each result array onto
        /// sorted_time[i].
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time,
            SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> list_close = new List<double>();

            // Because the cache is emptied first, the lookup in the loop below finds an item only
            // when sorted_time repeats a time.
            kdj_dic.Clear();

            for (int i = 0; i < sorted_time.Count; ++i)
            {
                DateTime time = sorted_time[i];

                if (dic.ContainsKey(time))
                {
                    double close = dic[time][QuoteFields.close].ValueAsDouble();
                    double high = dic[time][QuoteFields.high].ValueAsDouble();
                    double low = dic[time][QuoteFields.low].ValueAsDouble();
                    double open = dic[time][QuoteFields.open].ValueAsDouble();
                    // A missing price falls back to close: with high NaN and close 10.5 the
                    // candle's high is 10.5.
                    high = double.IsNaN(high) ? close : high;
                    low = double.IsNaN(low) ? close : low;
                    open = double.IsNaN(open) ? close : open;

                    candle_point cpoint = new candle_point(time, high, low, open, close);

                    list_close.Add(close);

                    expma_item_data item = null;
                    if (kdj_dic.TryGetValue(time, out item) == false)
                    {
                        item = new expma_item_data();
                    }
                    item.points = cpoint;
                    kdj_dic[time] = item;
                }
            }

            var close_array = list_close.ToArray();

            List<double[]> list_ma_array = new List<double[]>();
            for (int idx = 0; idx < 8; idx++)
            {
                list_ma_array.Add(new double[list_close.Count]);
            }

            // Slots beyond list_param stay 0; with six parameters, periods[6] and periods[7] are
            // passed as 0.
            int[] periods = new int[8];
            for (int idx = 0; idx < 8 && idx < list_param.Count; idx++)
            {
                periods[idx] = list_param[idx];
            }
            formulas.get_expma_data(list_close.ToArray(), list_ma_array[0], list_ma_array[1], list_ma_array[2], list_ma_array[3],
                list_ma_array[4], list_ma_array[5], list_ma_array[6], list_ma_array[7], periods[0], periods[1],
                periods[2], periods[3], periods[4], periods[5], periods[6], periods[7]);

            // Times with no row still get an entry here, holding only the values, with points left
            // null.
            for (int i = 0; i < sorted_time.Count; ++i)
            {
                DateTime time = sorted_time[i];

                expma_item_data item = null;
                if (kdj_dic.TryGetValue(time, out item) == false)
                {
                    item = new expma_item_data();
                }
                for (int idx = 0; idx < 8; idx++)
                {
                    item.list_expma_item_value[idx] = list_ma_array[idx][i];
                }
                kdj_dic[time] = item;
            }
        }

        /// <summary> 取得kdj的日期列表，使用sorted方式 </summary>
        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList<DateTime>();
        }

        /// <summary> 根据所给的信息将绘制坐标轴和曲线的坐标都绘制出来 </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            max = double.NaN;
            min = double.NaN;
            // Fresh lists on every call, so the series attached by earlier plot_series_data calls
            // keep their old points.
            list_series_data = new List<polyline_series_data> { };
            for (int idx = 0; idx < 8; idx++)
            {
                list_series_data.Add(new polyline_series_data());
            }
            series_data = new candle_series_data();
            DateTime last_time = new DateTime(1, 1, 1);
            var candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int count = 0;

            int visable_count = this.visible_count(true);

            for (int i = candle_info.m_plot_start_index; i < candle_info.m_plot_start_index + visable_count; ++i)
            {
                if (i > sorted_time.Count - 1)
                {
                    break;
                }
                if (i >= 0)
                {
                    var time = sorted_time[i];

                    if (kdj_dic.ContainsKey(time) == true)
                    {
                        last_time = time;
                        // The bar before the cached one; at index 0 it clamps to the bar itself.
                        last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                        var item = kdj_dic[time];
                        for (int idx = 0; idx < 8; idx++)
                        {
                            list_series_data[idx].points.Add(new polyline_point(item.list_expma_item_value[idx], time));
                        }
                        series_data.points.Add(item.points);

                        if (count == 0)
                        {
                            max = item.list_expma_item_value[0];
                            min = item.list_expma_item_value[0];
                        }
                        ++count;
                    }
                }
            }

            // Lines share the candles' stick spacing and width so their points line up with the
            // bars.
            for (int idx = 0; idx < 8; idx++)
            {
                list_series_data[idx].stick_interval = candle_info.interval_width;
                list_series_data[idx].stick_width = candle_info.point_width;
            }
            series_data.stick_interval = candle_info.interval_width;
            series_data.stick_width = candle_info.point_width;
            // The range starts from the candles' extremes (0 when NaN) and is widened by each
            // shown line; a line's lowest widens min only when above zero, so all-zero lines do
            // not drag min to 0.
            min = double.IsNaN(series_data.lowest) ? 0.0 : series_data.lowest;
            max = double.IsNaN(series_data.highest) ? 0.0 : series_data.highest;
            for (int idx = 0; idx < 8; idx++)
            {
                if (true == list_series[idx].is_show)
                {
                    max = Math.Max(max, list_series_data[idx].highest);
                    if (list_series_data[idx].lowest > 0.0)
                    {
                        min = Math.Min(min, list_series_data[idx].lowest);
                    }
                }
            }
            return last_time;
        }

        /// <summary> 将局部变量的数据绘制到chart上。series是该app生成的曲线线条，curve是该chart原有的曲线数据 </summary>
        public override void plot_series_data(Security CurPacksSecurity)
        {
            for (int idx = 0; idx < 8; idx++)
            {
                if (idx >= list_param.Count)
                {
                    return;
                }
                if (list_param[idx] <= 0)
                {
                    list_series[idx].series_data = null;
                }
                else
                {
                    if (idx < list_series_data.Count)
                    {
                        list_series[idx].series_data = list_series_data[idx];
                    }
                }
            }
        }

        /// <summary> 更新标题的数据 </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            try
            {
                if (kdj_dic.Any())
                {
                    DateTime select = select_time;
                    expma_item_data item = null;

                    List<double> item_value = new List<double> { };
                    if (kdj_dic.TryGetValue(select, out item) == true)
                    {
                        item_value = kdj_dic[select].list_expma_item_value;
                    }
                    else
                    {
                        // With no entry for the selected time the list holds one zero, so only
                        // slot 0 can pass the idx < item_value.Count check below.
                        item_value.Add(0.0);
                    }

                    List<double> item_before_value = new List<double> { };
                    if (kdj_dic.TryGetValue(select_before_date, out item) == true)
                    {
                        item_before_value = kdj_dic[select_before_date].list_expma_item_value;
                    }
                    else
                    {
                        // With no entry for the previous bar every slot holds zero.
                        item_before_value = new expma_item_data().list_expma_item_value;
                    }

                    List<summary_value> value = new List<summary_value>();

                    value.Add(new summary_value("EXPMA", BrushKeys.Gray8, SeriesMark.NONE, "", "", true));
                    for (int idx = 0; idx < list_param.Count; idx++)
                    {
                        if (list_param[idx] > 0 && idx < item_value.Count && list_series[idx].is_show == true)
                        {
                            SeriesMark mark = SeriesMark.NONE;
                            if (item_value[idx] > item_before_value[idx])
                            {
                                mark = SeriesMark.UP;
                            }
                            else if (item_value[idx] < item_before_value[idx])
                            {
                                mark = SeriesMark.DOWN;
                            }
                            // For period 20 and value 12.3456 the label reads "MA20:12.35"; a NaN
                            // value shows as "0.00".
                            value.Add(new summary_value("MA" + list_param[idx].ToString() + ":" + (double.IsNaN(item_value[idx]) ? "0.00" : item_value[idx].ToString("F2")), "kdj.k", mark, list_series[idx].series_pen.Brush.ToString(), "", false));
                        }
                    }

                    parent_chart_Widget.FillTitleBarContent(value, this.GetType());
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary> 得到一段时间间隔内变化的summary信息，从一个时间到另一个时间 </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> value = new List<KeyValuePair<string, summary_value>> { };

                // Joins the shown periods with commas and trims the last one: periods 5, 10, 20,
                // 60 give "5,10,20,60".
                string param_string = "";
                for (int i = 0; i < list_param.Count; i++)
                {
                    if (list_param[i] > 0 && list_series[i].is_show)
                    {
                        param_string += list_param[i].ToString() + ",";
                    }
                }
                if (false == string.IsNullOrEmpty(param_string))
                {
                    param_string = param_string.Remove(param_string.Length - 1);
                }

                if (string.IsNullOrEmpty(param_string) == false)
                {
                    param_string.Remove(param_string.Length - 1);
                }

                value.Add(new KeyValuePair<string, summary_value>("EXPMA", new summary_value("", BrushKeys.Gray8, SeriesMark.NONE, "", "", true)));
                for (int idx = 0; idx < list_param.Count; idx++)
                {
                    if (list_param[idx] > 0 && list_series[idx].is_show)
                    {
                        SeriesMark mark = SeriesMark.NONE;
                        // Equal values leave the mark as NONE.
                        if (kdj_dic[date_time].list_expma_item_value[idx] > kdj_dic[before_time].list_expma_item_value[idx])
                        {
                            mark = SeriesMark.UP;
                        }
                        else if (kdj_dic[date_time].list_expma_item_value[idx] < kdj_dic[before_time].list_expma_item_value[idx])
                        {
                            mark = SeriesMark.DOWN;
                        }
                        value.Add(new KeyValuePair<string, summary_value>("MA" + list_param[idx].ToString() + ":", new summary_value(double.IsNaN(kdj_dic[date_time].list_expma_item_value[idx]) ? "0.00" : kdj_dic[date_time].list_expma_item_value[idx].ToString("F2"), "kdj.k", mark, list_series[idx].series_pen.Brush.ToString(), "", true)));
                    }

                }

                return value;
            }
            return new List<KeyValuePair<string, summary_value>> { };
        }

        public override void move_to_first_point(bool is_first)
        {
        }

        /// <summary>
        /// Same eight periods the constructor sets in list_param.
        /// </summary>
        public override System.Collections.Generic.List<int> get_default_param()
        {
            return new System.Collections.Generic.List<int> { 5, 10, 20, 60, 120, 250, 0, 0 };
        }

        /// <summary>
        /// Flags only the first four lines, matching the series the constructor leaves visible.
        /// </summary>
        public override System.Collections.Generic.List<int> get_default_show()
        {
            return new System.Collections.Generic.List<int> { 1, 1, 1, 1 };
        }

        /// <summary>
        /// Palette indexes as strings, one per line in slot order, turned into brush keys by
        /// IndexedPalette.IndexToBrushKey in the constructor.
        /// </summary>
        public override System.Collections.Generic.List<string> get_default_color()
        {
            return new System.Collections.Generic.List<string> { "15", "4", "18", "6", "10", "2", "14", "1", };
        }

        /// <summary>
        /// Returns a frozen solid brush for the given RGB bytes.
        /// </summary>
        Brush MakeBrush(byte r, byte g, byte b)
        {
            SolidColorBrush brush = Factory.CreateFrozenSolidColorBrush(System.Windows.Media.Color.FromRgb(r, g, b));
            brush.Freeze();
            return brush;
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        /// <summary>
        /// All eight parameters share one label.
        /// </summary>
        public override List<string> get_left_param_name()
        {
            List<string> list_name = new List<string>();
            for (int idx = 0; idx < 8; idx++)
            {
                list_name.Add("移动平均周期");
            }

            return list_name;
        }

        /// <summary>
        /// Accepts one to eight values, each from 0 to 999: {5, 10, 20} passes, {5, 1000} and an
        /// empty list fail.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count >= 1 && load_list_param.Count <= 8)
            {
                foreach (var each in load_list_param)
                {
                    if (each < 0)
                    {
                        return false;
                    }
                    else if (each > 999)
                    {
                        return false;
                    }
                }

                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Holds named point lists keyed by string plus a completion flag that starts true.
    /// </summary>
    public class RetClass
    {
        public Dictionary<string, SeriesListPoint> dicListPoint = new Dictionary<string, SeriesListPoint>();
        public bool is_run_finish = true;
    }

    /// <summary>
    /// Holds a last time, the time before it and a list of computed point lists.
    /// </summary>
    public class ClassCalculateData
    {
        public DateTime lasttime;
        public DateTime lasttimebefore;
        public List<SeriesListPoint> caled_data = new List<SeriesListPoint>();
    }
}
