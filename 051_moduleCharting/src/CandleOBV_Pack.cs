/*
 * Draws an On-Balance Volume line in its own chart pane. It takes close and transaction-volume
 * quotes, builds a running total in ReCalculateDicData and gotOBVData, and caches the result by
 * bar time in kdj_dic. GetSeriesData later reads only the visible window of that cache and turns
 * it into a polyline, sets the axes and returns the last time it plotted. UpdateTitleData and
 * summary_from_position read the same cache to show a value and an up, down or flat mark against
 * an earlier bar. ClearDataCache empties the cache, so ReCalculateDicData must run again before
 * anything is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Weldalio.Sdk;
using Newtonsoft.Json;
using System.Reflection;
using Weldalio.Core;

namespace Module.Charting
{
    public class CandleOBV_Pack : CandleBasePack
    {
        /// <summary>
        /// Holds one computed OBV value for a single bar time.
        /// </summary>
        public class OBV_Item_Data
        {
            public double obv_value;
        }

        /// <summary>
        /// The two quote fields ReCalculateDicData reads from each bar; the same list instance is
        /// returned to callers on every request.
        /// </summary>
        private readonly List<Field> request_fields = new List<Field> { QuoteFields.close, QuoteFields.transaction_volume };

        polyline_series obv_series = new polyline_series();

        polyline_series_data obv_series_data = new polyline_series_data();
        /// <summary>
        /// OBV cache keyed by bar time; being sorted, GetListDateTime returns its keys in ascending
        /// time order.
        /// </summary>
        SortedDictionary<DateTime, OBV_Item_Data> kdj_dic = new SortedDictionary<DateTime, OBV_Item_Data>();

        /// <summary>
        /// Inclusive lower and upper bounds for the two settings, checked by is_param_correct.
        /// </summary>
        private List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>
             { new KeyValuePair<int,int>(1,300), new KeyValuePair<int,int>(1,300)
         
        };
        #region 构造函数
        /// <summary>
        /// Adds the single OBV polyline to the pane, gives it the themed pen and puts the axis,
        /// grid and series in the KLine family so they share the candle layout.
        /// </summary>
        public CandleOBV_Pack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1)
          : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(obv_series);
            obv_series.name = "OBV";
            list_series.Add(obv_series);

            obv_series.series_pen = Theme.SpecifiedResourceAs<Pen>(ChartModule.ChartResource, "Pen.Exclaimation");
            parent_canvas.axis_x.family = chart_family.KLine;
            obv_series.family = chart_family.KLine;
            parent_canvas.grid_lines.family = chart_family.KLine;

            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;


            // Resizing a visible pane makes it update from the main series; a hidden pane skips
            // this.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (parent_canvas.IsVisible)
                    UpdateSeriseFromMainSeries(true);
            };
        }
        #endregion

        public override List<Field> get_need_request_data_ids()
        {
            return request_fields;
        }

        public override string pack_name
        {
            get
            {
                return "OBV";
            }
        }
        public override string display_name
        {
            get
            {
                return "OBV";
            }
        }

        /// <summary>
        /// Drops the drawn points before the base redraw, while the kdj_dic cache stays filled.
        /// </summary>
        public override void ClearReDraw()
        {
            obv_series.series_data = null;
      
            base.ClearReDraw();
        }
        /// <summary>
        /// Empties only the cache; the series keeps its last drawn points until GetSeriesData or
        /// ClearReDraw replaces them.
        /// </summary>
        public override void ClearDataCache()
        {
            kdj_dic.Clear();
        }

      
        /// <summary>
        /// Rebuilds kdj_dic from the quote dictionary in sorted_time order, through gotOBVData.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            #region 请求数据
           
            List<double> list_close = new List<double>();
            List<double> list_volume = new List<double>();
            List<double> list_obv = new List<double>();
            

            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime cur_time = sorted_time[i];
                // Times with no quote entry are skipped, so list_close can be shorter than
                // sorted_time.
                if (dic.ContainsKey(cur_time))
                {
                    double  cur_close = dic[cur_time][QuoteFields.close].ValueAs<double>();
                    double cur_volume = dic[cur_time][QuoteFields.transaction_volume].ValueAs<double>();
                    list_close.Add(cur_close);
                    list_volume.Add(cur_volume);
                }
            }

            // Fills list_obv with one running value per entry of list_close.
            gotOBVData(list_close, list_volume,  list_obv );

            // The cache is cleared before refilling so values from an earlier data set don't
            // linger.
            kdj_dic.Clear();
            for (int i = 0; i < list_close.Count; i++)
            {
                var cur_time = sorted_time[i];
                var item_data = new OBV_Item_Data();
                item_data.obv_value = list_obv[i];
                kdj_dic[cur_time] = item_data;
            }
            #endregion
        }

        /// <summary>
        /// Strict comparison: equal values, or either one NaN, give false.
        /// </summary>
        private bool IsTrueOrFalse(double x,double y) {
            if (x > y) {
                return true;
            } else {
                return false;
            }      
        }

        /// <summary>
        /// Returns a when x is strictly greater than y, otherwise b.
        /// </summary>
        private double OBV_IF_Exception(double x, double y, double a, double b) {
            if (IsTrueOrFalse(x, y)) {
                return a;
            } 
            return b;
        }
       

        /// <summary>
        /// Running OBV, with volume scaled down by 10000. On the first bar the previous close is
        /// the bar's own close, so it adds 0. Example: closes 10, 11, 10.5 with volumes 5000,
        /// 20000, 10000 give 0, then 0 + 20000/10000 = 2, then 2 - 10000/10000 = 1.
        /// </summary>
        private void gotOBVData( List<double> close, List<double> vol,List<double> obvData) {
            int StockLen = close.Count;
            List<double> CloseYesterdayList = new List<double>();
            double theOBV = 0.00;
            for (int i = 0; i < StockLen; i++)
            {
                if ((i - 1) < 0)
                {
                    CloseYesterdayList.Add(close[0]);
                }
                else
                {
                    CloseYesterdayList.Add(close[i - 1]);
                }

                // tmp1 is minus the volume when the close fell, else 0.
                double tmp1 = OBV_IF_Exception(CloseYesterdayList[i], close[i], -vol[i], 0);
                // tmp2 is plus the volume when the close rose, else tmp1, so an unchanged close
                // adds 0.
                double tmp2 = OBV_IF_Exception(close[i], CloseYesterdayList[i],vol[i],tmp1);
                
                theOBV = theOBV + tmp2 / 10000;
                obvData.Add(theOBV);
            }
        }


        /// <summary>
        /// Builds points for the bars now on screen and sets the axes; returns the last plotted
        /// time, or 1/1/0001 when no cached time is visible.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time, ref DateTime last_time_before)
        {
            
            double max_value = double.MinValue;
            double min_value = double.MaxValue;

            var candle_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            obv_series_data = new polyline_series_data
            {
                stick_interval = candle_info.interval_width,
                stick_width = candle_info.point_width,
            };
            DateTime last_cur_time1 = new DateTime(1, 1, 1);
            bool b_first_data1 = false;
            int count_comp1 = visible_count(true);
            // The window starts at the shared plot start index and spans visible_count bars; it
            // stops early at the end of sorted_time.
            for (int i = candle_info.m_plot_start_index; i < candle_info.m_plot_start_index + count_comp1; i++)
            {
                if (i > sorted_time.Count - 1)
                    break;
                DateTime cur_time = sorted_time[i];
                // The bar before the current one; on index 0 it falls back to the first bar.
                last_time_before = i - 1 >= 0 ? sorted_time[i - 1] : sorted_time[0];
                if (kdj_dic.ContainsKey(cur_time))
                {
                    last_cur_time1 = cur_time;
                    var item_data = kdj_dic[cur_time];
                    obv_series_data.points.Add(new polyline_point(item_data.obv_value, cur_time));
                    // NaN values are still added as points but take no part in the y range.
                    if (!double.IsNaN(item_data.obv_value))
                    {
                        max_value = Math.Max(max_value, item_data.obv_value);
                        min_value = Math.Min(min_value, item_data.obv_value);
                        b_first_data1 = true;
                    }
                }
            }

            obv_series_data.stick_interval = candle_info.interval_width;
            obv_series_data.stick_width = candle_info.point_width;
            parent_canvas.axis_x.stick_interval = candle_info.interval_width;
            parent_canvas.axis_x.stick_width = candle_info.point_width;
            parent_canvas.grid_lines.stick_interval = candle_info.interval_width;
            parent_canvas.grid_lines.stick_width = candle_info.point_width;

            // 设置y轴刻度
            uint n = get_y_ratios();
            parent_canvas.axis_y.base_value = 0.0;
            parent_canvas.axis_ya.base_value = 0.0;
            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(n);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(n);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);
            // The y range only changes when at least one non-NaN value was seen; otherwise the
            // axes keep their previous range.
            if (b_first_data1)
            {
                parent_canvas.axis_y.set_single_range(min_value, max_value);
                parent_canvas.axis_ya.set_single_range(min_value, max_value);
            }
            obv_series.series_pen = list_series[0].series_pen;
            parent_canvas.axis_x.clear();
            obv_series.series_data = obv_series_data;
            return last_cur_time1;
        }

        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, obv_series);
        }

        /// <summary>
        /// The title line is written only when both the selected time and the earlier time are in
        /// the cache; the mark shows whether OBV rose or fell between them.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date, DateTime select_time)
        {
            if (kdj_dic.Any())
            {
                DateTime select_date = select_time;
                OBV_Item_Data item_data = null;
                double obv_v = 0;
                if (kdj_dic.TryGetValue(select_date, out item_data)
                   && kdj_dic.TryGetValue(select_before_date, out item_data))
                {
                    obv_v = kdj_dic[select_date].obv_value;
                    var obv_before = kdj_dic[select_before_date].obv_value;

                    SeriesMark mark1 = SeriesMark.none;
                    if (obv_v > obv_before)
                    {
                        mark1 = SeriesMark.up;
                    }
                    else if (obv_v < obv_before)
                    {
                        mark1 = SeriesMark.down;
                    }
                    List<summary_value> print_text = new List<summary_value>();
                    print_text.Add(new summary_value("能量潮", "Brush.SecurityName", SeriesMark.none, "", "", true));
                // The value entry shows only when the first series is visible; NaN is printed as
                // 0.00, and other values use two decimals.
                if(list_series[0].is_show)
                    print_text.Add(new summary_value("OBV:" + (double.IsNaN(obv_v) ? "0.00" : obv_v.ToString("F2")), "", mark1, obv_series.series_pen.Brush.ToString(), "", false));
                    parent_chart_Widget.FillTitleBarContent(print_text, this.GetType());
                }
            }
        }
        /// <summary>
        /// Returns the heading and the value entry only when both times are cached and the first
        /// series is shown; otherwise it returns an empty list.
        /// </summary>
        public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time, DateTime before_time)
        {
            if (kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
            {
               
                List<KeyValuePair<string, summary_value>> result_list = new List<KeyValuePair<string, summary_value>>();
                if (list_series[0].is_show)
                {
                    var obv_v = kdj_dic[date_time].obv_value;
                    var obv_before = kdj_dic[before_time].obv_value;

                    SeriesMark mark1 = SeriesMark.none;
                    if (obv_v > obv_before)
                    {
                        mark1 = SeriesMark.up;
                    }
                    else if (obv_v < obv_before)
                    {
                        mark1 = SeriesMark.down;
                    }
                    result_list.Add(new KeyValuePair<string, summary_value>("能量潮", new summary_value("", "Brush.SecurityName", SeriesMark.none, "", "", true)));

                    if (list_series[0].is_show)
                        result_list.Add(new KeyValuePair<string, summary_value>("OBV:", new summary_value(double.IsNaN(kdj_dic[date_time].obv_value) ? "0.00" : kdj_dic[date_time].obv_value.ToString("F2"), "boll.mid", mark1, obv_series.series_pen.Brush.ToString(), "", true)));

                }
                return result_list;
            }
            return new List<KeyValuePair<string, summary_value>>();
        }

        public override List<int> get_default_param()
        {
            // Two default settings; each falls within list_min_max.
            return new List<int> { 14, 6 };
        }
  
        public override List<int> get_default_show()
        {
            // Four show flags and four colour entries are returned, even though this pack draws
            // one series.
            return new List<int> { 1, 1, 1, 1 };
        }
        public override List<string> get_default_color()
        {
            return new List<string> { "7", "10", "5", "9" };
        }

        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        // 显示指标设置界面中指标参数的名称
        public override List<string> get_left_param_name()
        {
            return new List<string> { "计算周期", "计算周期"};
        }
        /// <summary>
        /// Accepts exactly two values, each within its inclusive bounds; for example {14, 6}
        /// passes, while {0, 6} or {301, 6} fail.
        /// </summary>
        public override bool is_param_correct(List<int> load_list_param)
        {
            if (load_list_param.Count == 2)
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                        return true;
            return false;
        }
    }
}
