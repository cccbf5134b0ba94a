/*
 * Computes the On-Balance Volume (OBV) line for a candle chart pane and draws it as one polyline.
 * ReCalculateDicData reads the close and volume for each date and builds a running total with
 * gotOBVData. It stores that total per date in kdj_dic, which GetSeriesData, UpdateTitleData,
 * summary_from_position and GetListDateTime then read. So ReCalculateDicData must run before any
 * drawing or title text can show values. GetSeriesData cuts the visible window out of the group's
 * shared candle_info, builds the points and sets the axis ranges. The remaining overrides supply
 * default parameters, colors, input bounds and parameter validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.UI;
using Weldalio.Widgets;
using Weldalio.DataVisualization;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Sdk;
using System.Windows.Input;
using System.Drawing.Printing;
using Microsoft.Win32;
using System.Drawing;
using System.Collections.Concurrent;

namespace Weldalio.Widgets
{
    /// <summary>
    /// OBV指标
    /// </summary>
    public class CandleOBV_Pack : CandleBasePack
    {
        /// <summary>
        /// ReCalculateDicData indexes each date's field dictionary by exactly these two fields, so
        /// the indexer there throws if either one is missing from the supplied data.
        /// </summary>
        readonly List<QuoteField> request_fields = new List<QuoteField>
        {
            QuoteFields.close,
            QuoteFields.transaction_volume
        };
        public override List<QuoteField> get_need_request_data_ids()
        {
            return request_fields;
        }

        /// <summary>
        /// Both name properties return the fixed text "OBV", and their setters discard any value
        /// assigned.
        /// </summary>
        public override string pack_name
        {
            get { return "OBV"; }
            set { }
        }

        public override string display_name
        {
            get { return "OBV"; }
            set { }
        }

        #region CandlePack 抽象方法

        /// <summary>
        /// obv_series is the line on the canvas, and obv_series_data is rebuilt on every
        /// GetSeriesData call. kdj_dic holds the computed OBV per date in ascending date order and
        /// is the single source for drawing, titles and summaries.
        /// </summary>
        polyline_series obv_series = new polyline_series();
        polyline_series_data obv_series_data = new polyline_series_data();
        SortedDictionary<DateTime, OBV_Item_Data> kdj_dic = new SortedDictionary<DateTime, OBV_Item_Data>();

        /// <summary>
        /// Registers the OBV series with the canvas and with list_series, where it becomes the
        /// series that later code reads as list_series[0] for visibility and pen.
        /// </summary>
        public CandleOBV_Pack(ChartWidget chart_navi, bool is_main_series_in_group = false, int group_manager_id = -1) : base(chart_navi)
        {
            parent_chart_navi = chart_navi;
            parent_canvas.add_series(obv_series, true);
            obv_series.name = "OBV";
            list_series.Add(obv_series);
            parent_canvas.axis_x.family = chart_family.candle;
            obv_series.family = chart_family.candle;
            parent_canvas.grid_lines.family = chart_family.candle;
            m_group_manager_id = group_manager_id;
            _is_main_serise_in_group = is_main_series_in_group;
            // On resize, redraws from the cached dictionary without recalculating, and only while
            // resizing is enabled and the canvas is visible.
            parent_canvas.SizeChanged += (sender, e) =>
            {
                if (IsNeedReSize && parent_canvas.IsVisible)
                {
                    UpdateSeriseFromMainSeries(Security, is_need_re_cal: false);
                }
            };
        }
        //清空绘图的data
        public override void ClearReDraw()
        {
            // Drops only the drawn points. kdj_dic is kept, so a later GetSeriesData can redraw
            // without recalculation.
            obv_series.series_data = null;
            base.ClearReDraw();
        }

        public override void ClearDataCache()
        {
            // After this call, titles and summaries show nothing until ReCalculateDicData runs
            // again.
            kdj_dic.Clear();
        }

        /// <summary>
        /// Collects close and volume in sorted_time order for the dates present in dic, computes
        /// the running OBV, and rebuilds kdj_dic keyed by date. An empty sorted_time leaves kdj_dic
        /// empty.
        /// </summary>
        public override void ReCalculateDicData(List<DateTime> sorted_time, SortedDictionary<DateTime, Dictionary<Field, FieldValue>> dic)
        {
            List<double> close = new List<double>();
            List<double> vHandNum = new List<double>(); 
            for (int i = 0; i < sorted_time.Count; i++)
            {
                DateTime run_data_time = sorted_time[i];
                if (dic.ContainsKey(run_data_time))
                {
                    double close_value = dic[run_data_time][QuoteFields.close].ValueAsDouble();
                    double vHandNum_value = dic[run_data_time][QuoteFields.transaction_volume].ValueAsDouble();

                    close.Add(close_value);
                    vHandNum.Add(vHandNum_value);
                }
            }
            List<double> obvData = new List<double>();
            gotOBVData(close, vHandNum, obvData);
            // Clearing before refilling keeps dates that are no longer in sorted_time from
            // lingering in the dictionary.
            kdj_dic.Clear();
            // The i-th computed value is stored under sorted_time[i], pairing values with dates by
            // position.
            for (int i = 0; i < close.Count; i++)
            {
                DateTime run_data_time = sorted_time[i];
                OBV_Item_Data pack = new OBV_Item_Data()
                {
                    obv_value = obvData[i],
                };
                kdj_dic[run_data_time] = pack;
            }
        }//计算OBV;

        private bool IsTrueOrFalse(double x, double y) 
        {
            if (x > y)
                return true;
            return false;
        }
        /// <summary>
        /// Returns a only when x is strictly greater than y. Equal values, or a NaN on either side,
        /// give b.
        /// </summary>
        private double OBV_IF_Exception(double x, double y, double a, double b)
        {
            if (IsTrueOrFalse(x,y))
                return a;
            return b;
        }
        /// <summary>
        /// Fills obvData with one running total per bar. For example, closes 10, 11, 10.5 with
        /// volumes 20000, 30000, 10000 give the totals 0, 3 and 2.
        /// </summary>
        private void gotOBVData(List<double> close, List<double> vol, List<double> obvData)
        {
            int numOfData = close.Count;

            List<double> prevPrice = new List<double>();
            List<double> OBVHand = new List<double>();

            double OBVAll = 0;

            for (int i = 0; i < numOfData; i++)
            {
                // The first bar compares against itself, so it never counts as up or down and adds
                // 0.
                if ((i - 1) < 0)
                    prevPrice.Add(close[0]);
                else
                    prevPrice.Add(close[i - 1]);

                // These two selections give -volume when the close fell, +volume when it rose, and
                // 0 when it did not change.
                double OBVHandTemp = OBV_IF_Exception(prevPrice[i], close[i], -vol[i], 0);
                double OBVHandCurr = OBV_IF_Exception(close[i], prevPrice[i], vol[i], OBVHandTemp);
                // Each bar's signed volume is divided by 10000 before it is added to the running
                // total.
                OBVAll += OBVHandCurr/10000;
                obvData.Add(OBVAll);
                OBVHand.Add(OBVHandCurr);
            }
        }//取得代表OBV的list数据集合；

        /// <summary>
        /// Builds the points for the visible window, sets the stick geometry, the layout ratios and
        /// the y range on the canvas, and returns the last visible date that has data.
        /// </summary>
        public override DateTime GetSeriesData(List<DateTime> sorted_time,ref DateTime last_time_before)
        {
            // These start at the opposite extremes so that the first non-NaN value sets both the
            // minimum and the maximum.
            double all_time_max = Double.MinValue;
            double all_time_min = Double.MaxValue;
            candle_info all_view_info = candle_instance.get_instance().get_candle_info(m_group_manager_id);
            obv_series_data = new polyline_series_data()
            {
                stick_interval = all_view_info.interval_width,
                stick_width = all_view_info.point_width,
            };
            // If no visible date has data, this sentinel is returned unchanged.
            DateTime end_time = new DateTime(1, 1, 1);
            bool is_has_value = false; //是否有数据
            int visible_count_num = visible_count();
            // The window starts at m_plot_start_index and covers visible_count() bars. Indices
            // past the end stop the loop, and negative ones are skipped.
            for (int i = all_view_info.m_plot_start_index; i < all_view_info.m_plot_start_index + visible_count_num; i++)
            {
                if (i > sorted_time.Count - 1)
                {
                    break;
                }

                if (i >= 0)
                {

                    DateTime run_date = sorted_time[i];
                    // Overwritten on each pass, so it ends as the date just before the last
                    // visible index. Index 0 uses itself.
                    last_time_before = sorted_time[i - 1 >= 0 ? i - 1 : 0];
                    if (kdj_dic.ContainsKey(run_date))
                    {
                        end_time = run_date;
                        OBV_Item_Data item_data = kdj_dic[run_date];
                        obv_series_data.points.Add(new polyline_point(item_data.obv_value, run_date));
                        // NaN values are still added as points but are kept out of the y range.
                        if (!double.IsNaN(item_data.obv_value))
                        {
                            all_time_max = Math.Max(all_time_max, item_data.obv_value); //处理 Nan 
                            all_time_min = Math.Min(all_time_min, item_data.obv_value);
                            is_has_value = true;
                        }
                    }
                }
            }
            obv_series_data.stick_interval = all_view_info.interval_width;
            obv_series_data.stick_width = all_view_info.point_width;


            parent_canvas.axis_x.stick_interval = all_view_info.interval_width;
            parent_canvas.axis_x.stick_width = all_view_info.point_width;

            parent_canvas.grid_lines.stick_interval = all_view_info.interval_width;
            parent_canvas.grid_lines.stick_width = all_view_info.point_width;

            uint v_ratios = get_y_ratios();

            parent_canvas.axis_y.base_value = 0;
            parent_canvas.axis_ya.base_value = 0;

            parent_canvas.axes.x_ratios = Misc.average_layout(8);
            parent_canvas.axes.y_ratios = Misc.average_layout(v_ratios);
            parent_canvas.grid_lines.y_ratios = Misc.average_layout(v_ratios);
            parent_canvas.grid_lines.x_ratios = Misc.average_layout(1);

            // The y range is set only when at least one visible value is a number. Otherwise the
            // axes keep their previous range.
            if (is_has_value == true)
            {
                parent_canvas.axis_y.set_single_range(all_time_min, all_time_max);
                parent_canvas.axis_ya.set_single_range(all_time_min, all_time_max);
            }
            obv_series.series_pen = list_series[0].series_pen;
            parent_canvas.axis_x.clear();
            obv_series.series_data = obv_series_data;
            return end_time;
        }

        //获取关联参考日期
        public override List<DateTime> GetListDateTime()
        {
            return kdj_dic.Keys.ToList();
        }

        public override void move_to_first_point(bool is_first)
        {
            move_to_first_point(is_first, obv_series);
        }

        /// <summary>
        /// Fills the title bar only when both select_time and select_before_date have computed
        /// values. The arrow compares the current value with the earlier one.
        /// </summary>
        public override void UpdateTitleData(DateTime select_before_date,DateTime select_time)
        {
            if (kdj_dic.Any())
            {
                DateTime start_date = select_time;
                OBV_Item_Data obv_data = null;
                double OBV_Value = 0;
                if (kdj_dic.TryGetValue(start_date, out obv_data))
                {
                    if (kdj_dic.TryGetValue(select_before_date, out obv_data))
                    {
                        OBV_Value = kdj_dic[start_date].obv_value; //取到当前值
                        double obv_value_pre = kdj_dic[select_before_date].obv_value;  //起始值

                        // An equal or NaN comparison leaves the neutral mark, because both
                        // comparisons are false.
                        SeriesMark obv_mark = SeriesMark.Zero;  //表示 “UpArrow”、 “DownArrow”上下箭头   
                        if (OBV_Value > obv_value_pre)
                        {
                            obv_mark = SeriesMark.UpArrow;
                        }
                        else if (OBV_Value < obv_value_pre)
                        {
                            obv_mark = SeriesMark.DownArrow;
                        }
                        List<summary_value> Sum_Values = new List<summary_value>();
                        Sum_Values.Add(new summary_value("能量潮", BrushKeys.Gray8, SeriesMark.Zero, "", "", true));
                        if (list_series[0].is_show)
                        {
                            // A NaN value is shown as "0.00", and all other values are shown with
                            // two decimals.
                            Sum_Values.Add(new summary_value("OBV:" + (double.IsNaN(OBV_Value) == true ? "0.00" : OBV_Value.ToString("F2")), "", obv_mark, obv_series.series_pen.Brush.ToString(), "", false));
                        }
                        parent_chart_Widget.FillTitleBarContent(Sum_Values, GetType(), null);
                    }
                }
            }
		}
		public override List<KeyValuePair<string, summary_value>> summary_from_position(DateTime date_time,DateTime before_time)
		{
            // Returns an empty list when either date has no computed value.
            if(kdj_dic.ContainsKey(date_time) && kdj_dic.ContainsKey(before_time))
			{
                List<KeyValuePair<string, summary_value>> Sum_Values = new List<KeyValuePair<string, summary_value>>();
                // When the OBV series is hidden, the list stays empty, so even the label row is
                // omitted.
                if (list_series[0].is_show)
                {
                    double OBV_Value = kdj_dic[date_time].obv_value; //取到当前值
                    double obv_value_pre = kdj_dic[before_time].obv_value;  //起始值

                    SeriesMark obv_mark = SeriesMark.Zero;  //表示 “UpArrow”、 “DownArrow”上下箭头   
                    if (OBV_Value > obv_value_pre)
                    {
                        obv_mark = SeriesMark.UpArrow;
                    }
                    else if (OBV_Value < obv_value_pre)
                    {
                        obv_mark = SeriesMark.DownArrow;
                    }
                    Sum_Values.Add(new KeyValuePair<string, summary_value>("能量潮", new summary_value("",BrushKeys.Gray8, SeriesMark.Zero, "", "", true)));
                    if (list_series[0].is_show)
                    {
                        Sum_Values.Add(new KeyValuePair<string, summary_value>("OBV:", new summary_value(double.IsNaN(kdj_dic[date_time].obv_value) == true ? "0.00" : kdj_dic[date_time].obv_value.ToString("F2"), "boll.mid", obv_mark, obv_series.series_pen.Brush.ToString(), "", true)));
                    }
                }

                return Sum_Values;
            }
            else
            {
                return new List<KeyValuePair<string, summary_value>>();
            }
        }

        #endregion

        /// <summary>
        /// Holds the value stored for one date in kdj_dic.
        /// </summary>
        public class OBV_Item_Data
        {
            public double obv_value;
        }


        //获取默认参数
        public override List<int> get_default_param() { return new List<int>() { 14, 6 }; }
        public override List<int> get_default_show() { return new List<int>() { 1,1,1,1 }; }

        //获取默认颜色
        public override List<string> get_default_color() { return new List<string>() { "4", "10","5","9" }; }
        //获取输入框的大小和个数
        List<KeyValuePair<int, int>> list_min_max = new List<KeyValuePair<int, int>>() { new KeyValuePair<int, int>(1, 300), new KeyValuePair<int, int>(1, 300) };
        /// <summary>
        /// Returns the same list instance that is_param_correct checks against, so a caller that
        /// changes it also changes the validation bounds.
        /// </summary>
        public override List<KeyValuePair<int, int>> get_list_min_max()
        {
            return list_min_max;
        }

        //获取左边的名称
        public override List<string> get_left_param_name() { return new List<string>() { "计算周期","计算周期" }; }

        //判断输入参数之间的正常关系
        public override bool is_param_correct(List<int> load_list_param)
        {
            // Requires exactly two parameters, each within 1..300. For example, {14, 6} passes,
            // while {0, 6} or a three-item list fails.
            if (load_list_param.Count == 2)
            {
                if (load_list_param[0] >= list_min_max[0].Key && load_list_param[0] <= list_min_max[0].Value)
                {
                    if (load_list_param[1] >= list_min_max[1].Key && load_list_param[1] <= list_min_max[1].Value)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
