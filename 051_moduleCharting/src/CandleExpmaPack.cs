/*
 * Builds an EXPMA overlay for a candle chart: eight polyline lines drawn over a candle series,
 * each with its own period from list_param. ReCalculateDicData must run first; it rebuilds
 * kdj_dic, keyed by bar time, with each bar's candle point and its eight line values.
 * GetSeriesData then copies the visible window of kdj_dic into fresh series data and works out the
 * vertical range. plot_series_data hands that data to the lines whose period is positive.
 * UpdateTitleData and summary_from_position read kdj_dic at a chosen time and its preceding time
 * to label each shown line with its value and an up or down mark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Sdk;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Controls;
using Weldalio.Core;
namespace Module.Charting
{
    /// <summary>
    /// The loops in this class assume eight lines: list_series, each bar's list_expma_item_value
    /// and the computed arrays are all indexed 0 to 7.
    /// </summary>
    public class CandleExpmaPack:CandleBasePack
    {
        /// <summary>
        /// Tells the caller which quote fields to fetch; ReCalculateDicData reads all four from
        /// each bar.
        /// </summary>
        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get { return "EXPMA"; }
        }

        public override string display_name
        {
            get { return "EXPMA"; }
        }

        /// <summary>
        /// Fields read from each bar by indexer in ReCalculateDicData, so a bar's dictionary must
        /// hold all four keys.
        /// </summary>
        readonly List<Field> request_fields = new List<Field>
        {
            QuoteFields.close, QuoteFields.high,
            QuoteFields.low, QuoteFields.open
        };

        /// <summary>
        /// Candle series drawn under the lines; ClearReDraw detaches its data.
        /// </summary>
        american_candle_series american_series = new american_candle_series();

		/// <summary>
		/// Per-bar cache sorted by time, holding the candle point and eight line values; filled
		/// only by ReCalculateDicData and emptied by ClearDataCache.
		/// </summary>
		SortedDictionary<DateTime,expma_item_data> kdj_dic = new SortedDictionary<DateTime,expma_item_data>();

		/// <summary>
		/// Eight point lists for the visible window, rebuilt by GetSeriesData and assigned to
		/// list_series by plot_series_data.
		/// </summary>
		List<polyline_series_data> list_series_data = new List<polyline_series_data>();

		/// <summary>
		/// Candle points of the visible window; its highest and lowest seed the range in
		/// GetSeriesData.
		/// </summary>
		candle_series_data series_data = new candle_series_data();
		/// <summary>
		/// Allowed range for each of the eight periods, 0 to 999, the same bounds is_param_correct
		/// checks.
		/// </summary>
		List<KeyValuePair<int,int>> list_min_max = new List<KeyValuePair<int,int>>
		{
			new KeyValuePair<int,int>(0,999),new KeyValuePair<int,int>(0,999),new KeyValuePair<int,int>(0,999),
			new KeyValuePair<int,int>(0,999),new KeyValuePair<int,int>(0,999),new KeyValuePair<int,int>(0,999),
			new KeyValuePair<int,int>(0,999),new KeyValuePair<int,int>(0,999)
		};
		public CandleExpmaPack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
            : base(chart_navi)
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
                if (i != 0 && i >= 4)
                    temp.is_show = false;
            }
            
            list_param = new List<int>(){5,10,20,60,120,250,0,0};
            list_check = new List<int>(){1,1,1,1,0,0,0,0};

			m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
        }

        /// <summary>
        /// Drops only the computed cache; data already handed to the lines stays until ClearReDraw.
        /// </summary>
        public override void ClearDataCache()
        {
           kdj_dic.Clear();
        }
        /// <summary>
        /// Detaches data from every line and from the candle series before the base clears its own
        /// state.
        /// </summary>
        public override void ClearReDraw()
        {
            foreach (var item in list_series)
            {
                item.series_data = null;
            }
            american_series.series_data = null;
            base.ClearReDraw();
        }
        /// <summary>
        /// Rebuilds kdj_dic from scratch in two passes. The first takes each time in sorted_time
        /// that dic holds, stores its candle point and collects closes in time order; the second
        /// writes position i of each computed line into the entry for sorted_time[i], creating the
        /// entry if needed.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time,SortedDictionary<DateTime,System.Collections.Generic.Dictionary<Field, FieldValue>> dic)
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
					
					// A missing high, low or open falls back to the close, so a bar with only a
					// close draws flat at that price; e.g. close 10.5 with a NaN high gives high
					// 10.5.
					high = double.IsNaN(high) ? close : high;
					low = double.IsNaN(low) ? close : low;
					open = double.IsNaN(open) ? close : open;
					candle_point cp = new candle_point(item,high,low,open,close);

                    list_close.Add(close);

                    expma_item_data kdj_data = null;

                    // kdj_dic was just cleared, so this lookup only finds an entry when
                    // sorted_time holds the same time twice; the later bar then overwrites the
                    // earlier one's point.
                    if (!kdj_dic.TryGetValue(item, out kdj_data))
                    {
                        kdj_data = new expma_item_data();
                    }
					kdj_data.points = cp;
                    kdj_dic[item] = kdj_data;
                }

            }
            // Each output array gets one slot per collected close, matching close_array's length.
            double[] close_array = list_close.ToArray();
            List<double[]> list_expma_line = new List<double[]>();
            for (int i = 0; i < 8; i++)
            {
                list_expma_line.Add(new double[list_close.Count]);
            }
            // Computes all eight lines in one call with all eight periods; periods missing from
            // list_param are passed as 0.
            List<int> expma_param = new List<int>(list_param);
            while (expma_param.Count < 8)
                expma_param.Add(0);
            formulas.get_expma_data
            (close_array, list_expma_line[0], list_expma_line[1], list_expma_line[2], list_expma_line[3],
            list_expma_line[4], list_expma_line[5], list_expma_line[6], list_expma_line[7],
            expma_param[0],expma_param[1],expma_param[2],expma_param[3],
            expma_param[4],expma_param[5],expma_param[6],expma_param[7]
            );

            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime item = sorted_time[i];
                expma_item_data kdj_data = null;
                if (!kdj_dic.TryGetValue(item, out kdj_data))
                {
                    kdj_data = new expma_item_data();
                }
                for (int j = 0; j < 8; j++)
                {
                    // Value j of a bar therefore belongs to period list_param[j], the order the
                    // title and summary code rely on.
                    kdj_data.list_expma_item_value[j] = list_expma_line[j][i];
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
        /// Fills the window series and sets max and min for the vertical scale. The window starts
        /// at m_plot_start_index of this group's candle info and spans visible_count(true) bars,
        /// stopping early at the end of sorted_time; e.g. start 10, count 50 and 40 times visits
        /// indices 10 to 39. Returns the latest visited time found in kdj_dic, or DateTime(1, 1, 1)
        /// when none is, and last_time_before ends as the time just before it.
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
            series_data = new candle_series_data();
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
                    // At index 0 there is no earlier bar, so the first time stands in for its own
                    // predecessor.
                    last_time_before = sorted_time[(i - 1)>=0? i - 1:0 ];
                    expma_item_data kdj_data = kdj_dic[item];
                    for (int j = 0; j < 8; ++j)
                    {
                        list_series_data[j].points.Add(new polyline_point(kdj_data.list_expma_item_value[j], item));
                    }
					series_data.points.Add(kdj_data.points);
                    if (index == 0)
                    {
                        max = kdj_data.list_expma_item_value[0];
                        min = kdj_data.list_expma_item_value[0];
                    }
                    ++index;
                }
            }

            for (int i = 0; i < 8; i++)
            {
                // Every line takes the bar spacing and width from the candle info so its points
                // line up with the candles.
                list_series_data[i].stick_interval = candle_info.interval_width;
                list_series_data[i].stick_width = candle_info.point_width;
            }
			series_data.stick_interval = candle_info.interval_width;
			series_data.stick_width = candle_info.point_width;
			// The range starts from the candles' extremes, 0 when an extreme is NaN, and is then
			// widened by each shown line; a line's lowest counts only when positive, so zero
			// values in a line do not pull min down to 0.
			min = double.IsNaN(series_data.lowest) ? 0 : series_data.lowest;
			max = double.IsNaN(series_data.highest) ? 0 : series_data.highest;
            for (int i = 0; i < 8;++i )
            {
                if (list_series[i].is_show)
                {
                    max = Math.Max(max, list_series_data[i].highest);
                    if (list_series_data[i].lowest > 0)
                    {
                        min = Math.Min(min, list_series_data[i].lowest);
                    }
                }
            }
            return first_time;
        }
        /// <summary>
        /// Assigns each line its window data, stopping at the first index past list_param; a period
        /// of 0 or less clears that line's data so it is not drawn.
        /// </summary>
        public override void plot_series_data()
        {
            for (int i = 0; i < 8; ++i)
            {
                if (i >= list_param.Count)
                    return;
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
            if (kdj_dic.Any())
            {
                try
                {

                    DateTime current_select_time = select_time;
                    expma_item_data current_item = null;
                    List<double> list_value = new List<double>();
                    if (kdj_dic.TryGetValue(current_select_time, out current_item))
                    {
                        list_value = kdj_dic[current_select_time].list_expma_item_value;
                    }
                    else
                    {
                        list_value.Add(0.00);
                    }

                    List<double> list_value_before = new List<double>();
                    if (kdj_dic.TryGetValue(select_before_date, out current_item))
                    {
                        list_value_before = kdj_dic[select_before_date].list_expma_item_value;
                    }
                    else
                    {
                        list_value_before.Add(0.00);
                    }

                    List<summary_value> items = new List<summary_value>();

                    for (int i = 0; i < list_param.Count; ++i)
                    {
                        // A missing previous value leaves the mark at None; a failure ends in the
                        // empty catch below.
                        if (list_param[i] <= 0 || i >= list_value.Count || !list_series[i].is_show)
                            continue;
                        SeriesMark mark = Weldalio.Sdk.SeriesMark.None;
                        if (i < list_value_before.Count && list_value[i] > list_value_before[i])
                        {
                            mark = Weldalio.Sdk.SeriesMark.Up;
                        }
                        else if (i < list_value_before.Count && list_value[i] < list_value_before[i])
                        {
                            mark = Weldalio.Sdk.SeriesMark.Down;
                        }
                        // NaN shows as 0.00; other values are fixed to two decimals.
                        items.Add(new summary_value("MA" + list_param[i].ToString() + ":" + (double.IsNaN(list_value[i]) ? "0.00" : list_value[i].ToString("F2")),
                         "kdj.k", mark, list_series[i].series_pen.Brush.ToString(), "", false));
                    }
                    parent_chart_Widget.FillTitleBarContent(items, this.GetType(), null);
                }
                catch (System.Exception e)
                {

                }
            }
        }
        /// <summary>
        /// Gives the same per-line labels as key and value pairs for a position, but only when both
        /// times are cached, otherwise an empty list. The previous entry is indexed directly here,
        /// so both entries need eight values, which expma_item_data always provides.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            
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
                        new summary_value((double.IsNaN(kdj_dic[date_time].list_expma_item_value[i])) ? "0.00" : kdj_dic[date_time].list_expma_item_value[i].ToString("F2"), "kdj.k", mark, list_series[i].series_pen.Brush.ToString(), "", true)));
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
            return new List<int>{5,10,20,60,120,250,0,0};
        }
        /// <summary>
        /// Only four flags, marking the first four lines as shown.
        /// </summary>
        public override List<int> get_default_show()
        {
            return new List<int> { 1, 1, 1, 1 };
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
        public override List<KeyValuePair<int,int>> get_list_min_max()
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
        /// Accepts one to eight periods, each from 0 to 999; e.g. [5, 10, 1000] fails, and so does
        /// an empty list.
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
        /// One bar's cache entry; the constructor fills eight zeros so indices 0 to 7 can be read
        /// or written before any line value exists.
        /// </summary>
        public class expma_item_data
        {
            public candle_point points;
            public List<double> list_expma_item_value = new List<double>();

            public expma_item_data()
            {
                for (int i = 0; i < 8; i++)
                {
                    list_expma_item_value.Add(0.0);
                }
            }
        }
    }

}
