/*
 * Builds a moving-average overlay for a candle chart: up to eight polyline lines, each averaging
 * closes over its own period from list_param. ReCalculateDicData rebuilds kdj_dic, keyed by bar
 * time, with each bar's candle point and line values. It must run before GetSeriesData copies the
 * visible window into fresh series data and sets the vertical range. plot_series_data then hands
 * that data to lines whose period is positive. UpdateTitleData and summary_from_position label
 * each shown line at a chosen time, formatting with the security's decimal count and marking the
 * move from the preceding time.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Linq;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using System.Windows.Controls;
using System.ComponentModel.Composition.Hosting;
using Weldalio.Sdk.Controls;
using Weldalio.UI;
using Weldalio.Core;

namespace Weldalio.Widgets
{
    /// <summary>
    /// This pack draws no candle series of its own, so the range in GetSeriesData comes only from
    /// line values.
    /// </summary>
    public class CandleMaPack:CandleBasePack
    {
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get { return "MA"; }
        }

        public override string display_name
        {
            get { return "MA"; }
        }
        /// <summary>
        /// Fields read from each bar by indexer in ReCalculateDicData; all four must be present.
        /// </summary>
        readonly List<QuoteField> request_fields = new List<QuoteField>
        {
            QuoteFields.close, QuoteFields.high,
            QuoteFields.low, QuoteFields.open
        };

        /// <summary>
        /// Per-bar cache sorted by time; a new entry holds NaN line values until ReCalculateDicData
        /// writes them.
        /// </summary>
        SortedDictionary<DateTime,expma_item_data> kdj_dic = new SortedDictionary<DateTime,expma_item_data>();

        /// <summary>
        /// Point lists for the visible window, rebuilt on each GetSeriesData call and assigned to
        /// list_series by plot_series_data.
        /// </summary>
        List<polyline_series_data> list_series_data = new List<polyline_series_data>();
        /// <summary>
        /// Allowed range 0 to 999 for each of the eight periods, matching is_param_correct.
        /// </summary>
        List<KeyValuePair<int,int>> list_min_max = new List<KeyValuePair<int,int>>
        {
            new KeyValuePair<int,int>(0,999),new KeyValuePair<int,int>(0,999),new KeyValuePair<int,int>(0,999),
            new KeyValuePair<int,int>(0,999),new KeyValuePair<int,int>(0,999),new KeyValuePair<int,int>(0,999),
            new KeyValuePair<int,int>(0,999),new KeyValuePair<int,int>(0,999)
        };
		public CandleMaPack(ChartWidget chart_navi,bool is_main_series_in_group = false,int main_chart_group_manager = -1,bool param_is_in_quotation = false):base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            
            List<string> default_color = get_default_color();
            for (int i =0;i<8;++i)
            {
                polyline_series temp = new polyline_series();
                string color = IndexedPalette.IndexToBrushKey(default_color[i]);
                temp.series_pen = new Pen(Theme.ResourceBrush(color), 1);
                temp.name = "MA" + (i + 1).ToString();
                list_series.Add(temp);
                temp.family = chart_family.MA;
                if (i != 0 && i >= 5)
					temp.is_show = false;
            }
            
            list_param = new List<int>(){5,10,20,30,60,0,0,0};
            list_check = new List<int>(){1,1,1,1,1,0,0,0};

			m_group_manager_id = main_chart_group_manager;
            _is_main_serise_in_group = is_main_series_in_group;
		}
		/// <summary>
		/// Empties the computed cache only; lines keep their series data until ClearReDraw.
		/// </summary>
		public override void ClearDataCache()
		{
			kdj_dic.Clear();
        }
        /// <summary>
        /// Detaches data from every line, then lets the base clear its own state.
        /// </summary>
        public override void ClearReDraw()
        {
            foreach (var item in list_series)
            {
                item.series_data = null;
            }
            base.ClearReDraw();
        }
        /// <summary>
        /// Rebuilds kdj_dic in two passes: the first stores each cached bar's candle point and
        /// collects closes in time order, and the second writes each period's average into the
        /// entry for sorted_time[i].
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, System.Collections.Generic.Dictionary<Field, FieldValue>> dic)
        {
            List<double> list_close = new List<double>();
            kdj_dic.Clear();
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime item = sorted_time[i];
                if (dic.ContainsKey(item))
                {
                    double close = dic[item][QuoteFields.close].ValueAs<double>();
                    double high = dic[item][QuoteFields.high].ValueAs<double>();
                    double low = dic[item][QuoteFields.low].ValueAs<double>();
                    double open = dic[item][QuoteFields.open].ValueAs<double>();

                    // A NaN high, low or open takes the close, e.g. close 8.2 with a NaN low gives
                    // low 8.2.
                    high = double.IsNaN(high) ? close : high;
                    low = double.IsNaN(low) ? close : low;
                    open = double.IsNaN(open) ? close : open;
                    candle_point cp = new candle_point(item, high, low, open, close);

                    list_close.Add(close);

                    expma_item_data kdj_data = null;

                    if (!kdj_dic.TryGetValue(item, out kdj_data))
                    {
                        kdj_data = new expma_item_data();
                    }
                    kdj_data.points = cp;
                    kdj_dic[item] = kdj_data;
                }

            }
            double[] close_array = list_close.ToArray();
            List<List<double>> list_expma_line = new List<List<double>>();
            for (int i = 0; i < 8; i++)
            {
                list_expma_line.Add(new List<double>());
            }
            // Lines past list_param's count stay empty lists; the rest come from
            // formulas.moving_average over the collected closes with that line's period.
            for (int j = 0; j < 8;j++ )
            {
                if (j >= list_param.Count)
                {
                    list_expma_line[j] = new List<double>();
                    continue;
                }
                list_expma_line[j] = formulas.moving_average(list_close,list_param[j]);
            }
            

            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime item = sorted_time[i];
                expma_item_data kdj_data = null;
                if (!kdj_dic.TryGetValue(item, out kdj_data))
                {
                    kdj_data = new expma_item_data();
                }
                // Only the first list_param.Count values are written; a position past a line's
                // length becomes NaN, so a shorter result leaves later bars without a value
                // instead of indexing past the list.
                for (int j = 0; j < list_param.Count; j++)
                {
                    if (i < list_expma_line[j].Count)
                        kdj_data.list_expma_item_value[j] = list_expma_line[j][i];
                    else
                        kdj_data.list_expma_item_value[j] = double.NaN;
                }
                kdj_dic[item] = kdj_data;
            }
        }
        /// <summary>
        /// Times come out in ascending order because kdj_dic is sorted.
        /// </summary>
        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }
        /// <summary>
        /// Builds the window series and the range. The window starts at m_plot_start_index of this
        /// group's candle info and spans visible_count(true) bars, ending early at the end of
        /// sorted_time. Returns the latest visited cached time, or DateTime(1, 1, 1) when none, and
        /// sets last_time_before to the time just before it.
        /// </summary>
        public override System.DateTime GetSeriesData(List<DateTime> sorted_time,ref DateTime last_time_before)
        {
            max = double.NaN;
            min = double.NaN;
            list_series_data = new List<polyline_series_data>();
            for (int i = 0; i < 8; i++)
            {
                list_series_data.Add(new polyline_series_data());
            }
            DateTime first_time = new DateTime(1, 1, 1);
            candle_info candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            int index = 0;
            int number = visible_count(true);
            for (int i = candle_info.m_plot_start_index; i < candle_info.m_plot_start_index + number;++i )
            {
                if (i > sorted_time.Count - 1)
                    break;
                DateTime item = sorted_time[i];
                if (kdj_dic.ContainsKey(item))
                {
                    first_time = item;
                    // The first bar has no predecessor, so it stands in as its own previous time.
                    last_time_before = sorted_time[(i - 1)>=0? i - 1:0 ];
                    expma_item_data kdj_data = kdj_dic[item];
                    for (int j = 0; j < 8; ++j)
                    {
                        list_series_data[j].points.Add(new polyline_point(kdj_data.list_expma_item_value[j], item));
                    }
                    if (index == 0)
                    {
                        // The range starts from line 1's first visible value; a NaN there or a
                        // hidden line 1 becomes -1 so the Max and Min below still give numbers.
                        max = (!list_series[0].is_show || double.IsNaN(kdj_data.list_expma_item_value[0])) ? -1 : kdj_data.list_expma_item_value[0];
                        min = (!list_series[0].is_show || double.IsNaN(kdj_data.list_expma_item_value[0])) ? -1 : kdj_data.list_expma_item_value[0];
                    }
                    ++index;
                }
            }

            for (int i = 0; i < 8; i++)
            {
                list_series_data[i].stick_interval = candle_info.interval_width;
                list_series_data[i].stick_width = candle_info.point_width;
            }
            // Each shown line can raise max with a positive highest and lower min with a positive
            // lowest; while min is still -1 or 0, the first positive lowest replaces it. E.g. a
            // start of -1 and one shown line with highest 12.3 and lowest 10.1 gives max 12.3 and
            // min 10.1.
            for (int i = 0; i < 8;++i )
            {
                if (list_series[i].is_show)
                {
                    double highest = list_series_data[i].highest;
                    if (!double.IsNaN(highest))
                    {
                        if (highest > 0)
                        {
                            max = Math.Max(max, list_series_data[i].highest);
                        }
                    }
                    double lowest = list_series_data[i].lowest;
                    if (!double.IsNaN(highest))
                    {
                        if (lowest > 0)
                        {
                            if (min <= 0)
                                min = list_series_data[i].lowest;
                            else
                            min = Math.Min(min, list_series_data[i].lowest);
                        }
                    }
                }
            }
            return first_time;
        }
        /// <summary>
        /// Sets each line's window data for indices within list_param; a period of 0 or less clears
        /// that line's data so it is not drawn.
        /// </summary>
        public override void plot_series_data(Security CurPacksSecurity)
        {
            for (int i = 0; i < list_param.Count; ++i)
            {
                if (list_param[i] <= 0)
                {
                    list_series[i].series_data = null;
                    continue;
                }
                if (i < list_series_data.Count)
                    list_series[i].series_data = list_series_data[i];

            }
        }
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            uint point_count = Security.GetCodeDecimal();
            string formate = "F" + point_count.ToString();
            
            var temp = parent_chart_Widget;
            if (kdj_dic.Any())
            {
                try
                {
                    DateTime current_select_time = select_time;
                    expma_item_data current_item = null;
                    List<double> list_value = new List<double>();
                    if (kdj_dic.TryGetValue(current_select_time, out current_item))
                    {
                        list_value = current_item.list_expma_item_value;
                    }
                    else
                    {
                        list_value.Add(0.00);
                    }
                    List<double> list_value_before = new List<double>();
                    if (kdj_dic.TryGetValue(select_before_date, out current_item))
                    {
                        list_value_before = current_item.list_expma_item_value;
                    }
                    else
                    {
                        list_value_before.Add(0.00);
                    }
                    List<summary_value> items = new List<summary_value>();
                    for (int i = 0; i < list_param.Count; ++i )
                    {
                        if (list_param[i] <= 0 || i >= list_value.Count || !list_series[i].is_show || i >= list_value_before.Count)
                            continue;
                        SeriesMark mark = Weldalio.Sdk.SeriesMark.None;
                        if (list_value[i] > list_value_before[i])
                        {
                            mark = Weldalio.Sdk.SeriesMark.Up;
                        }
                        else if (list_value[i] < list_value_before[i])
                        {
                            mark = Weldalio.Sdk.SeriesMark.Down;
                        }
                        // NaN shows as 0.00 whatever the decimal count.
                        items.Add(new summary_value("MA" + list_param[i].ToString() + ":" + (double.IsNaN(list_value[i]) ? "0.00" : list_value[i].ToString(formate)),
                         "kdj.k", mark, list_series[i].series_pen.Brush.ToString(), "", false));
                    }
                    temp.FillTitleBarContent(items, this.GetType(), null);
                }
                catch (System.Exception e)
                {

                }
            }
        }
        /// <summary>
        /// Returns labels only when both times are cached, otherwise an empty list. Each key looks
        /// like MA20: and each value carries the formatted current value, the palette key of the
        /// line's ColorIndex, and an Up, Down or None mark against before_time.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time,DateTime before_time)
		{
			uint point_count = Security.GetCodeDecimal();
			string formate = "F" + point_count.ToString();

            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
                List<KeyValuePair<string, summary_value>> summary_items = new List<KeyValuePair<string, summary_value>>();

                string param = "";
                for (int i = 0; i < list_param.Count; i++)
                {
                    if (list_param[i] > 0 && list_series[i].is_show)
                        param += list_param[i] + ",";
                }
                if (!string.IsNullOrEmpty(param))
                    param = param.Remove(param.Length - 1);

                if (!string.IsNullOrEmpty(param))
                {
                    param.Remove(param.Length - 1);
                }
                for (int i = 0; i < list_param.Count; i++)
                {
                    if (list_param[i] > 0 && list_series[i].is_show)
                    {
                        var index = IndexedPalette.IndexToBrushKey(list_series[i].ColorIndex);
                        SeriesMark mark = SeriesMark.None;
                        if (kdj_dic[date_time].list_expma_item_value[i] > kdj_dic[before_time].list_expma_item_value[i])
                        {
                            mark = SeriesMark.Up;
                        }
                        else if (kdj_dic[date_time].list_expma_item_value[i] < kdj_dic[before_time].list_expma_item_value[i])
                        {
                            mark = SeriesMark.Down;
                        }
                        summary_items.Add(new KeyValuePair<string, summary_value>("MA" + list_param[i].ToString() + ":",
                        new summary_value((double.IsNaN(kdj_dic[date_time].list_expma_item_value[i])) ? "0.00" : kdj_dic[date_time].list_expma_item_value[i].ToString(formate), index, mark, "", "", true)));
                    }
                }
                return summary_items;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }
        public override void move_to_first_point(bool is_first)
        {

        }
        /// <summary>
        /// Same periods the constructor sets, used when parameters are reset.
        /// </summary>
        public override List<int> get_default_param()
        {
            return new List<int>{5,10,20,30,60,0,0,0};
        }
        /// <summary>
        /// Five flags, marking the first five lines as shown.
        /// </summary>
        public override List<int> get_default_show()
        {
            return new List<int> { 1, 1, 1, 1, 1 };
        }
        /// <summary>
        /// Palette index strings for the eight lines in order; the constructor maps each through
        /// IndexedPalette.
        /// </summary>
        public override List<string> get_default_color()
        {
            return new List<string>{"15","7","13","3","6","12","1","0"};
        }

        /// <summary>
        /// Builds a solid brush from RGB bytes and freezes it, making it read-only and usable
        /// across threads.
        /// </summary>
        private Brush MakeBrush(byte r, byte g, byte b)
        {
            SolidColorBrush brush = new SolidColorBrush(Color.FromRgb(r, g, b));
            brush.Freeze();
            return brush;
        }
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return this.list_min_max;
        }
        /// <summary>
        /// One label per parameter, the same text for all eight.
        /// </summary>
        public override List<string> get_left_param_name()
        {
            List<string> ret = new List<string>();
            for (int i = 0; i < 8;++i )
                ret.Add("移动平均周期");
            return ret;
        }

        /// <summary>
        /// Accepts one to eight periods, each from 0 to 999; e.g. [5, 1000] fails, and so does an
        /// empty list.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count >= 1 && load_list_param.Count <= 8)
            {
                foreach (var item in load_list_param)
                {
                    if (item < 0 || item > 999)
                        return false;
                    
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// One bar's cache entry; its eight line values start as NaN, so a bar without an average
        /// reads NaN, which the range code skips and the title shows as 0.00.
        /// </summary>
        public class expma_item_data
        {
            public candle_point points;
            public List<double> list_expma_item_value = new List<double>
            {
                double.NaN, double.NaN, double.NaN, double.NaN,
                double.NaN, double.NaN, double.NaN, double.NaN
            };
        }
    }
}
